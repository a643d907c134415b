/*
 * Holds one preference value of a fixed kind (integer, string, boolean or float) chosen by the
 * constructor used. Each setter stores only when the kind matches, so writes to other kinds are
 * quietly dropped.
 */
namespace Teldelix.Combustion.Preferences
{
	internal struct PrefsEntry
	{
		#region Public Properties
		
		public int IntValue
		{
			get { return _intValue; }
			set
			{
				// An entry built from 5 ignores StringValue = "x", and StringValue stays null.
				if(_valueType == PrefsValueType.Integer)
				{
					// PrefsEntry is a struct, so setting a property on a copy, such as one read
					// from a collection, leaves the stored entry unchanged.
					_intValue = value;
				}
			}
		}
		
		public string StringValue
		{
			get { return _stringValue; }
			set
			{
				if(_valueType == PrefsValueType.String)
				{
					_stringValue = value;
				}
			}
		}
		
		public bool BoolValue
		{
			get { return _boolValue; }
			set
			{
				if(_valueType == PrefsValueType.Boolean)
				{
					_boolValue = value;
				}
			}
		}
		
		public float FloatValue
		{
			get { return _floatValue; }
			set
			{
				if(_valueType == PrefsValueType.Float)
				{
					_floatValue = value;
				}
			}
		}

		
		public PrefsValueType ValueType
		{
			get { return _valueType; }
		}

		#endregion
		
		#region Private Fields
		
		private int _intValue;
		
		private string _stringValue;
		
		private bool _boolValue;
		
		private float _floatValue;

		private PrefsValueType _valueType;
		
		#endregion

		#region Public Constructors
		
		/// <summary>
		/// Calling this() first zeroes every field, so the unused fields keep their default values.
		/// </summary>
		public PrefsEntry(int value) : this()
		{
			_valueType = PrefsValueType.Integer;
			_intValue = value;
		}
		
		public PrefsEntry(string value) : this()
		{
			_valueType = PrefsValueType.String;
			_stringValue = value;
		}
		
		public PrefsEntry(bool value) : this()
		{
			_valueType = PrefsValueType.Boolean;
			_boolValue = value;
		}
		
		public PrefsEntry(float value) : this()
		{
			_valueType = PrefsValueType.Float;
			_floatValue = value;
		}
		
		#endregion
	}
}
