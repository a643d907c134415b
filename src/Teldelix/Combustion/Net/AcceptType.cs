/*
 * Accept-type choices: JSON, XML, PNG and JPEG, plus a DontCare option.
 */
namespace Teldelix.Combustion.Net
{
        public enum AcceptType
        {
                DontCare,
                ApplicationJson,
                ApplicationXml,
                ImagePng,
                ImageJpg,
        }
}
