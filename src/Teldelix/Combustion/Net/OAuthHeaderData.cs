namespace Teldelix.Combustion.Net
{
    /// <summary>
    /// Simple data holder struct for exchanging key/value pairs for OAuth header construction data.
    /// </summary>
    public struct OAuthHeaderData
    {
        #region Fields

        /// <summary>
        /// Backing field for the "Header" property.
        /// </summary>
        private string _header;

        /// <summary>
        /// Backing field for the "Contents" property.
        /// </summary>
        private string _contents;

        #endregion // Fields


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthHeaderData"/> struct.
        /// </summary>
        /// <param name="header">Header.</param>
        /// <param name="contents">Contents.</param>
        public OAuthHeaderData(string header, string contents)
        {
            // Header holds the HTTP header name and Contents its full value; a default instance
            // has both null.
            _header = header;
            _contents = contents;
        }

        #endregion // Constructors


        #region Properties

        /// <summary>
        /// Gets the header.
        /// </summary>
        public string Header
        {
            get { return _header; }
        }

        /// <summary>
        /// Gets the contents.
        /// </summary>
        public string Contents
        {
            get { return _contents; }
        }

        #endregion // Properties


        #region Methods

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Teldelix.Combustion.Net.OAuthHeaderData"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Teldelix.Combustion.Net.OAuthHeaderData"/>.</returns>
        public override string ToString()
        {
            // Contents is printed in full, which includes the signature.
            return string.Format("Header: {0}, Contents: {1}", _header, _contents);
        }

        #endregion // Methods
    }
}
