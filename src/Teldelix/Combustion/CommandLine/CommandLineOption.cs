/*
 * Holds one named option's settings and its parsed result, which a separate parser fills in. The
 * type, name, description and required flag are fixed by the constructors; only the one value
 * property that matches the option type is meant to be set. IsValid and WasFound can only be set
 * from inside the assembly, so callers read them after parsing but cannot fake a result.
 */
using System;
using System.IO;

namespace Teldelix.Combustion.CommandLine
{
    /// <summary>
    /// Represents a <see cref="CommandLineOption"/> that can be injected into a <see cref="CommandLineParser"/>
    /// </summary>
    public sealed class CommandLineOption
    {
        /// <summary>
        /// One backing field per possible value type. Only the field that matches _optionType is
        /// filled in; the others keep the defaults set in the constructor.
        /// </summary>
        private int _intValue;
        private bool _boolValue;
        private float _floatValue;
        private string _stringValue;
        private FileInfo _fileValue;
        private DirectoryInfo _directoryValue;

        private CommandLineOptionType _optionType;
        private string _name;
        private string _description;
        private bool _required;

        /// <summary>
        /// Gives an empty description and makes the option optional, so a missing or bad value
        /// never makes a parse fail.
        /// </summary>
        public CommandLineOption(CommandLineOptionType type, string name)
            : this(type, name, string.Empty, false)
        {
        }

        public CommandLineOption(CommandLineOptionType type, string name, string description)
            : this(type, name, description, false)
        {
        }

        /// <summary>
        /// Starts every option as not found and not valid. A required option therefore counts as
        /// failed until a parse both finds it and reads a usable value.
        /// </summary>
        public CommandLineOption(CommandLineOptionType type, string name, string description, bool required)
        {
            IsValid = false;
            WasFound = false;

            _optionType = type;
            _name = name;
            _description = description;
            _required = required;

            _boolValue = false;
            _intValue = 0;
            _floatValue = 0f;
            _stringValue = null;
            _fileValue = null;
            _directoryValue = null;
        }

        public CommandLineOptionType OptionType { get { return _optionType; } }
        /// <summary>
        /// Set by the parser. It turns true only after a well-formed value is read, or for a flag
        /// that is present.
        /// </summary>
        public bool IsValid { get; internal set; }
        /// <summary>
        /// Set by the parser on the first time the name appears, even if the value that follows is
        /// then rejected.
        /// </summary>
        public bool WasFound { get; internal set; }
        public bool IsRequired { get { return _required; } }
        public string Name { get { return _name; } }
        public string Description { get { return _description; } }

        // Values
        public int IntValue
        {
            get { return _intValue; }
            set
            {
                _intValue = value;
            }
        }

        /// <summary>
        /// Also holds the result for Flag options, which are set to true when present and stay
        /// false when absent.
        /// </summary>
        public bool BoolValue
        {
            get { return _boolValue; }
            set
            {
                _boolValue = value;
            }
        }

        public float FloatValue
        {
            get { return _floatValue; }
            set
            {
                _floatValue = value;
            }
        }

        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                _stringValue = value;
            }
        }

        public FileInfo FileValue
        {
            get { return _fileValue; }
            set
            {
                _fileValue = value;
            }
        }

        public DirectoryInfo DirectoryValue
        {
            get { return _directoryValue; }
            set
            {
                _directoryValue = value;
            }
        }

        /// <summary>
        /// The String and Flag types have no case in this switch, so their value part prints empty.
        /// An Integer option that is not valid prints 0, for example "Name: port, Type: Integer,
        /// Valid: False, Value: 0".
        /// </summary>
        public override string ToString()
        {
            var valueString = string.Empty;
            switch (_optionType)
            {
                case CommandLineOptionType.Integer:
                    valueString = _intValue.ToString();
                    break;
                case CommandLineOptionType.Boolean:
                    valueString = _boolValue.ToString();
                    break;
                case CommandLineOptionType.Float:
                    valueString = _floatValue.ToString();
                    break;
                case CommandLineOptionType.File:
                    // File and Directory options that were never parsed hold null, so ToString
                    // prints an empty value for them.
                    valueString = _fileValue != null ? _fileValue.FullName : string.Empty;
                    break;
                case CommandLineOptionType.Directory:
                    valueString = _directoryValue != null ? _directoryValue.FullName : string.Empty;
                    break;
            }

            return string.Format("Name: {0}, Type: {1}, Valid: {2}, Value: {3}",
                _name, _optionType.ToString(), IsValid.ToString(), valueString);
        }
    }
}
