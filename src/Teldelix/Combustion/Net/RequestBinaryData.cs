/*
 * Pairs a byte array with a content type label so it can be sent as binary request data;
 * ToByteArray hands back the same array the constructor received, not a copy.
 */
namespace Teldelix.Combustion.Net
{
    public sealed class RequestBinaryData : IRequestBinaryData
    {
        #region Private Fields

        private byte[] bytes;

        private string contentType;

        #endregion

        #region IRequestBinaryData Members

        public string ContentType
        {
            get { return contentType; }
        }

        #endregion

        #region Public Constructors

        public RequestBinaryData(byte[] content, string contentType)
        {
            bytes = content;
            this.contentType = contentType;
        }

        #endregion

        #region Public Methods

        public byte[] ToByteArray()
        {
            return bytes;
        }

        #endregion
    }
}
