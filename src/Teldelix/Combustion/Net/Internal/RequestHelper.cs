namespace Teldelix.Combustion.Net.Internal
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using UnityEngine;

    /// <summary>
    /// Utility class for constructing requests.
    /// </summary>
    internal static class RequestHelper
    {
        #region Static methods

        /// <summary>
        /// Creates a JSON string representing the passed key/value pairs.
        /// </summary>
        /// <param name="fields">Fields.</param>
        /// <returns>Returns a JSON string representing the field values.</returns>
        public static string CreateJSON(IDictionary<string, RequestFieldValue> fields)
        {
            StringBuilder sb = new StringBuilder();
            // Output is pretty-printed with line breaks; entries with a null or empty key are
            // skipped and do not advance the comma index.
            sb.AppendLine("{");
            int index = 0;
            foreach (KeyValuePair<string, RequestFieldValue> pair in fields)
            {
                if (string.IsNullOrEmpty(pair.Key))
                {
                    continue;
                }

                if (index > 0)
                {
                    sb.AppendLine(",");
                }
                index++;

                sb.AppendFormat("\"{0}\": ", pair.Key);
                switch (pair.Value.Type)
                {
                    case RequestFieldValueType.Boolean:
                        sb.Append(pair.Value.BooleanValue.ToString().ToLowerInvariant());
                        break;
                    case RequestFieldValueType.Number:
                        sb.Append(pair.Value.NumberValue.ToString(CultureInfo.InvariantCulture));
                        break;
                    case RequestFieldValueType.String:
                        // A quote, backslash or control character is escaped as \uXXXX.
                        sb.AppendFormat("\"{0}\"", Regex.Replace(pair.Value.StringValue, "[\"\\\\\\x00-\\x1f]", m => "\\u" + ((int) m.Value[0]).ToString("x4")));
                        break;
                }
            }
            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        /// Creates the form using the specified value fields and binary fields. At least one of the values must be non-null.
        /// </summary>
        /// <param name="fields">The value fields.</param>
        /// <param name="binaryFields">The binary fields.</param>
        /// <returns>A populated <c>WWWForm</c>.</returns>
        public static WWWForm CreateForm(IDictionary<string, RequestFieldValue> fields, IDictionary<string, IRequestBinaryData> binaryFields)
        {
            WWWForm form = new WWWForm();

            // Setup value fields
            if (fields != null)
            {
                foreach (KeyValuePair<string, RequestFieldValue> pair in fields)
                {
                    RequestFieldValue fieldValue = pair.Value;
                    switch (fieldValue.Type)
                    {
                        case RequestFieldValueType.Number:
                            // Numbers are sent in full, fractions included (2.9 is sent as 2.9),
                            // with the invariant culture.
                            form.AddField(pair.Key, fieldValue.ToString());
                            break;
                        case RequestFieldValueType.Boolean:
                            form.AddField(pair.Key, fieldValue.BooleanValue.ToString());
                            break;
                        case RequestFieldValueType.String:
                            form.AddField(pair.Key, fieldValue.StringValue);
                            break;
                    }
                }
            }

            // Setup binary fields
            if (binaryFields != null)
            {
                foreach (KeyValuePair<string, IRequestBinaryData> pair in binaryFields)
                {
                    // Image data gets a file name from GetFileName; other binary data uses an
                    // empty name when it has a content type, else the form's defaults.
                    RequestImageData imageData = pair.Value as RequestImageData;
                    byte[] data = pair.Value.ToByteArray();
                    if (imageData != null)
                    {
                        form.AddBinaryData(pair.Key, data, imageData.GetFileName(), pair.Value.ContentType);
                    }
                    else if (!string.IsNullOrEmpty(pair.Value.ContentType))
                    {
                        form.AddBinaryData(pair.Key, data, string.Empty, pair.Value.ContentType);
                    }
                    else
                    {
                        form.AddBinaryData(pair.Key, data);
                    }
                }
            }

            return form;
        }

        #endregion
    }
}
