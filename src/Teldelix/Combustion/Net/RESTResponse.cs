/*
 * Carries the result of a REST call: response headers plus one body held as text, a texture or
 * bytes, and an error message whose presence marks failure. Only internal constructors create
 * values, each copying the headers and setting one body form.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion.Net
{
	public struct RESTResponse
	{
		private string									_errorMessage;

		private string									_text;

		private Texture2D								_texture;

		private byte[]									_bytes;

		private Dictionary<string,string>				_headers;

		public string Text
		{
			get { return _text; }
		}

		public Texture2D Texture
		{
			get { return _texture; }
		}

		public byte[] Bytes
		{
			get { return _bytes; }
		}
                                   
		public bool HasError
		{
			// A null or empty message means no error, including in a default-constructed response.
			get { return !string.IsNullOrEmpty(_errorMessage); }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			internal set { _errorMessage = value; }
		}

		public Dictionary<string,string> Headers
		{
			get { return _headers; }
		}

		internal RESTResponse(Dictionary<string,string> headers) : this()
		{
			// Copies the headers into a new dictionary; a null argument makes that constructor
			// throw ArgumentNullException.
			_headers = new Dictionary<string,string>(headers);
		}

		internal RESTResponse(	string text,
								Dictionary<string,string> headers	) : this(headers)
		{
			_text = text;
		}

		internal RESTResponse(	Texture2D texture,
								Dictionary<string,string> headers	) : this(headers)
		{
			_texture = texture;
		}

		internal RESTResponse(	byte[] bytes,
								Dictionary<string,string> headers	) : this(headers)
		{
			// The bytes are copied, so later changes to the caller's array do not alter the
			// response, and a null array leaves Bytes null.
			if(bytes != null)
			{
				_bytes = new byte[bytes.Length];
				bytes.CopyTo(_bytes, 0);
			}
		}
	}
}
