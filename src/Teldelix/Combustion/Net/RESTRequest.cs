/*
 * Describes one REST call: a route, content and accept types, an HTTP method, headers, value
 * fields, binary fields, query parameters and optional OAuth data. Instances come only from the
 * static Create overloads, and any dictionaries handed in are copied. The Set methods add or
 * overwrite entries and return false for a disposed request, an empty name or, for string and
 * binary values, an empty or null value. Contains methods return false and Remove methods do
 * nothing after Dispose, and the collection properties then return null.
 */
using System;
using System.Collections.Generic;

namespace Teldelix.Combustion.Net
{
	public sealed class RESTRequest : IDisposable
	{
		private readonly string										_route;

		private ContentType											_contentType;

		private AcceptType											_acceptType;

		private HttpMethod											_method;

		/// <summary>
		/// Each collection starts empty, so a request is usable even when Create is given no
		/// dictionaries.
		/// </summary>
		private IDictionary<string,string>							_headers		= new Dictionary<string,string>();

		private IDictionary<string,RequestFieldValue>				_fields			= new Dictionary<string,RequestFieldValue>();

		private IDictionary<string,IRequestBinaryData>				_binaryFields	= new Dictionary<string,IRequestBinaryData>();

		private IDictionary<string,string>							_queryParameters= new Dictionary<string,string>();

		private bool												_disposed;

		private IOAuthRequest										_oAuthRequest;
		
		

		public string Route
		{
			get { return _route; }
		}

		public ContentType ContentType
		{
			get { return _contentType; }
			set { _contentType = value; }
		}

		public AcceptType AcceptType
		{
			get { return _acceptType; }
			set { _acceptType = value; }
		}

		public HttpMethod Method
		{
			get { return _method; }
			set { _method = value; }
		}

		public IOAuthRequest OAuthRequestData
		{
			get { return _oAuthRequest; }
			set { _oAuthRequest = value; }
		}

		public IDictionary<string,string> Headers
		{
			// Returns the live dictionary, so entries added through it skip the checks made by
			// SetHeader.
			get { return (!_disposed) ? _headers : null; }
		}

		public IDictionary<string,RequestFieldValue> Fields
		{
			get { return (!_disposed) ? _fields : null; }
		}

		public IDictionary<string,IRequestBinaryData> BinaryFields
		{
			get { return (!_disposed) ? _binaryFields : null; }
		}
		
		public IDictionary<string,string> QueryParameters
		{
			get { return (!_disposed) ? _queryParameters : null; }
		}
		


		private RESTRequest() {}

		/// <summary>
		/// Copies each supplied dictionary, so later changes to the caller's dictionary do not
		/// reach the request.
		/// </summary>
		private RESTRequest(string route,
							ContentType contentType,
							AcceptType acceptType,
							HttpMethod method,
							IDictionary<string,string> headers,
							IDictionary<string,RequestFieldValue> fields,
							IDictionary<string,IRequestBinaryData> binaryFields)
		{
			_route					= route;
			_contentType			= contentType;
			_acceptType				= acceptType;
			_method					= method;

			if(headers != null)
			{
				_headers			= new Dictionary<string,string>(headers);
			}

			if(fields != null)
			{
				_fields				= new Dictionary<string,RequestFieldValue>(fields);
			}

			if(binaryFields != null)
			{
				_binaryFields		= new Dictionary<string,IRequestBinaryData>(binaryFields);
			}
		}
		


		/// <summary>
		/// Uses AcceptType.DontCare and HttpMethod.Inferred; the other overloads replace these
		/// defaults one at a time.
		/// </summary>
		public static RESTRequest Create( string route,
										  ContentType contentType )
		{
			return new RESTRequest(	route,
									contentType,
									AcceptType.DontCare,
									HttpMethod.Inferred,
									null,
									null,
									null);
		}
		
		public static RESTRequest Create( string route,
										  ContentType contentType,
										  HttpMethod method )
		{
			return new RESTRequest(	route,
									contentType,
									AcceptType.DontCare,
									method,
									null,
									null,
									null);
		}
		
		public static RESTRequest Create( string route,
										  ContentType contentType,
										  AcceptType acceptType,
										  HttpMethod method )
		{
			return new RESTRequest(	route,
									contentType,
									acceptType,
									method,
									null,
									null,
									null);
		}

		/// <summary>
		/// A null dictionary leaves the matching collection empty rather than null.
		/// </summary>
		public static RESTRequest Create(	string route,
											ContentType contentType,
											AcceptType acceptType,
											HttpMethod method,
											IDictionary<string,string> headers,
											IDictionary<string,RequestFieldValue> fields,
											IDictionary<string,IRequestBinaryData> binaryFields	)
		{
			return new RESTRequest(	route,
									contentType,
									acceptType,
									method,
									headers,
									fields,
									binaryFields);
		}

		/// <summary>
		/// Clears headers, value fields and binary fields and drops the OAuth data; a second call
		/// returns at once.
		/// </summary>
		public void Dispose()
		{
			if(_disposed)
			{
				return;
			}

			_headers.Clear();
			_fields.Clear();
			_binaryFields.Clear();
			_oAuthRequest = null;
			
			_disposed = true;
		}

		/// <summary>
		/// An existing name is overwritten, so setting "page" to "1" and then to "2" leaves only
		/// "2".
		/// </summary>
		public bool SetQueryParameter(string name,
									  string value)
		{
			if(_disposed)
			{
				return false;		
			}
			
			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(value))
			{
				return false;
			}
			
			_queryParameters[name] = value;
			return true;
		}
		
		public bool ContainsQueryParameter(string name)
		{
			if(_disposed)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			return _queryParameters.ContainsKey(name);
		}
		
		public void RemoveQueryParameter(string name)
		{
			if(_disposed)
			{
				return;
			}
			
			if(!string.IsNullOrEmpty(name))
			{
				_queryParameters.Remove(name);
			}
		}
		
		public bool SetHeader(string name,
							  string value)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(value))
			{
				return false;
			}
			
			_headers[name] = value;
			return true;
		}
		
		public bool ContainsHeader(string name)
		{
			if(_disposed)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			return _headers.ContainsKey(name);
		}          

		public void RemoveHeader(string name)
		{
			if(_disposed)
			{
				return;
			}
			
			if(!string.IsNullOrEmpty(name))
			{
				_headers.Remove(name);
			}
		}

		public bool SetValueField(string name,
								  bool value)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			// The bool converts implicitly to a RequestFieldValue of type Boolean; the double
			// overload converts the same way.
			_fields[name] = value;
			return true;
		}

		public bool SetValueField(string name,
								  double value)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			_fields[name] = value;
			return true;
		}

		public bool SetValueField(string name,
								  string value)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(value))
			{
				return false;
			}
			
			_fields[name] = value;
			return true;
		}

		/// <summary>
		/// The value is stored without any check of its contents, unlike the string overload.
		/// </summary>
		public bool SetValueField(string name,
								  RequestFieldValue value)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			_fields[name] = value;
			return true;
		}
		
		public bool ContainsValueField(string name)
		{
			if(_disposed)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			return _fields.ContainsKey(name);
		}          
		
		public void RemoveValueField(string name)
		{
			if(_disposed)
			{
				return;
			}
			
			if(!string.IsNullOrEmpty(name))
			{
				_fields.Remove(name);
			}
		}

		/// <summary>
		/// A null content object is refused, and an existing entry with the same name is replaced.
		/// </summary>
		public bool SetBinaryField(	string name,
									IRequestBinaryData contents)
		{
			if(_disposed)
			{
				return false;		
			}

			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			if(contents == null)
			{
				return false;
			}
			
			_binaryFields[name] = contents;
			return true;
		}
		
		public bool ContainsBinaryField(string name)
		{
			if(_disposed)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(name))
			{
				return false;
			}
			
			return _binaryFields.ContainsKey(name);
		}          
		
		public void RemoveBinaryField(string name)
		{
			if(_disposed)
			{
				return;
			}
			
			if(!string.IsNullOrEmpty(name))
			{
				_binaryFields.Remove(name);
			}
		}
	}
}
