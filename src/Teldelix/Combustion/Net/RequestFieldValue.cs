/*
 * Holds one request field value, which may be a number, a string or a boolean, with Type recording
 * which backing field is in use. The implicit conversions let callers pass plain double, string or
 * bool values wherever a field value is expected. ToString formats whichever value Type selects.
 */
using System;
using System.Globalization;
 
namespace Teldelix.Combustion.Net
{
    public struct RequestFieldValue
    {
		#region Public Properties

		public RequestFieldValueType Type
		{
			get;
			// The setter is public, so changing Type makes the value be read from a different
			// backing field; a string value retyped as Number prints as "0".
			set;
		}

		public string StringValue
		{
			get { return _string; }
		}
		
		public bool BooleanValue
		{
			get { return _boolean; }
		}
		
		public double NumberValue
		{
			get { return _number; }
		}

		#endregion

		#region Public Methods
        
		public override string ToString()
		{
			switch(Type)
			{
				case RequestFieldValueType.Number:
					// Uses the invariant culture, so the decimal separator does not vary by locale.
					return _number.ToString(CultureInfo.InvariantCulture);
				case RequestFieldValueType.Boolean:
					// bool.ToString gives "True" or "False" with a capital letter.
					return _boolean.ToString();
				case RequestFieldValueType.String:
					return _string;
	            default:
	                // An unrecognised Type prints as an empty string.
	                return String.Empty;
            }
        }
		#endregion

		#region Public Operators

		public static implicit operator RequestFieldValue(double value)
		{
			return new RequestFieldValue(value);
		}

		public static implicit operator RequestFieldValue(string value)
		{
			return new RequestFieldValue(value);
		}
		
		public static implicit operator RequestFieldValue(bool value)
		{
			return new RequestFieldValue(value);
		}

		#endregion

        #region Private Fields

        private bool _boolean;
        private double _number;
        private string _string;

		#endregion
		
		#region Internal Constructors
		
		/// <summary>
		/// Each constructor sets Type and its matching field and clears the other two.
		/// </summary>
		internal RequestFieldValue(double value) : this()
		{
			Type				= RequestFieldValueType.Number;
			_number				= value;
			_string				= null;
			_boolean			= false;
		}
		
		internal RequestFieldValue(string value) : this()
		{
			Type				= RequestFieldValueType.String;
			_number				= 0;
			_string				= value;
			_boolean			= false;
		}
		
		internal RequestFieldValue(bool value) : this()
		{
			Type				= RequestFieldValueType.Boolean;
			_number				= 0;
			_string				= null;
			_boolean			= value;
		}
		#endregion
	}
}
