using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace Teldelix.Combustion.CommandLine
{
    /// <summary>
    /// Represents a very customizable and simple command-line argument parser.
    /// </summary>
    public sealed class CommandLineParser
    {
        private bool _successful;
        /// <summary>
        /// Keyed by the option name without leading dashes. Lookups are case-sensitive, with the
        /// default string comparer.
        /// </summary>
        private readonly Dictionary<string, CommandLineOption> _options = new Dictionary<string, CommandLineOption>();

        public CommandLineParser()
        {
        }

        /// <returns>
        /// An array of <see cref="CommandLineOption"/>s containing all injected <see cref="CommandLineOption"/>s
        /// </returns>
        public CommandLineOption[] Options
        {
            get
            {
                var arr = new CommandLineOption[_options.Values.Count];
                _options.Values.CopyTo(arr, 0);
                return arr;
            }
        }

        /// <summary>
        /// Injects a <see cref="CommandLineOption"/> into the parser.
        /// </summary>
        /// <param name="option">Valid <see cref="CommandLineOption"/></param>
        /// <returns>False if an option by the same name already exists</returns>
        public bool AddOption(CommandLineOption option)
        {
            // When a name is a duplicate, the first option stays registered and the new one is
            // ignored.
            if (_options.ContainsKey(option.Name))
            {
                return false;
            }

            _options.Add(option.Name, option);
            return true;
        }

        /// <summary>
        /// Process a given array of <see cref="System.String"/>s using a <see cref="CommandLineParser"/>
        /// </summary>
        /// <param name="args">Array of <see cref="System.String"/>s to match against the injected <see cref="CommandLineOption"/>s</param>
        /// <returns>True if all required command-line options were found, otherwise false</returns>
        public bool Parse(string[] args)
        {
            // Null or empty args match no options, so any required option makes the parse fail.
            _successful = true;
            if (args == null || args.Length == 0)
            {
                args = new string[0];
            }

            for (var i = 0; i < args.Length; ++i)
            {
                // Any number of leading dashes is stripped, so "-x", "--x" and "x" all match
                // option x.
                var key = args[i].TrimStart(new []{'-'});
                if (!_options.ContainsKey(key))
                {
                    continue;
                }

                var commandLineOption = _options[key];
                // Only the first occurrence of an option is used. Later repeats are skipped, along
                // with their values.
                if (commandLineOption.WasFound)
                {
                    continue;
                }
                commandLineOption.WasFound = true;

                switch (commandLineOption.OptionType)
                {
                    case CommandLineOptionType.Integer:
                        // A valued option as the last argument has no value to read, so it is
                        // marked invalid.
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            int tempInt;
                            commandLineOption.IsValid = GetInt(args[i + 1], out tempInt);
                            if (commandLineOption.IsValid)
                            {
                                commandLineOption.IntValue = tempInt;
                            }
                        }
                        break;

                    case CommandLineOptionType.Boolean:
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            bool tempBool;
                            commandLineOption.IsValid = GetBool(args[i + 1], out tempBool);
                            if (commandLineOption.IsValid)
                            {
                                commandLineOption.BoolValue = tempBool;
                            }
                        }
                        break;

                    case CommandLineOptionType.Float:
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            float tempFloat;
                            commandLineOption.IsValid = GetFloat(args[i + 1], out tempFloat);
                            if (commandLineOption.IsValid)
                            {
                                commandLineOption.FloatValue = tempFloat;
                            }
                        }
                        break;

                    case CommandLineOptionType.String:
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            // Like the other typed options, the String option rejects a next
                            // argument that names an option, with or without leading dashes.
                            if (IsArgumentAnOption(args[i + 1]))
                            {
                                commandLineOption.IsValid = false;
                            }
                            else
                            {
                                commandLineOption.StringValue = args[i + 1];
                                commandLineOption.IsValid = true;
                            }
                        }
                        break;

                    case CommandLineOptionType.File:
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            FileInfo tempFileInfo;
                            // The value argument is not skipped after use, so it is also tested as
                            // a key on the next loop pass.
                            commandLineOption.IsValid = GetInfo<FileInfo>(args[i + 1], out tempFileInfo);
                            if (commandLineOption.IsValid)
                            {
                                commandLineOption.FileValue = tempFileInfo;
                            }
                        }
                        break;

                    case CommandLineOptionType.Directory:
                        if (i == args.Length - 1)
                        {
                            commandLineOption.IsValid = false;
                        }
                        else
                        {
                            DirectoryInfo tempDirectoryInfo;
                            commandLineOption.IsValid = GetInfo<DirectoryInfo>(args[i + 1], out tempDirectoryInfo);
                            if (commandLineOption.IsValid)
                            {
                                commandLineOption.DirectoryValue = tempDirectoryInfo;
                            }
                        }
                        break;

                    // A flag takes no value. Being present is all that is needed.
                    case CommandLineOptionType.Flag:
                        commandLineOption.IsValid = true;
                        commandLineOption.BoolValue = true;
                        break;
                }
            }

            foreach (var commandLineOption in _options.Values)
            {
                // Only required options affect the result. Optional options that are invalid or
                // missing still allow success.
                if (commandLineOption.IsRequired && !commandLineOption.IsValid)
                {
                    _successful = false;
                }
            }

            return _successful;
        }

        /// <summary>
        /// Returns a descriptive <see cref="System.String"/> containing a descriptive string for each <see cref="CommandLineOption"/>,
        ///     containing a verbose error string when <see cref="CommandLineParser.Parse"/> has failed.
        /// </summary>
        /// <returns>Error string for each unused <see cref="CommandLineOption"/></returns>
        public string ErrorMessage
        {
            get
            {
                // This reflects the most recent Parse call. Before any Parse it is false, so the
                // full list appears.
                if (_successful)
                {
                    return string.Empty;
                }

                var buffer = new StringBuilder();
                buffer.AppendLine("Invalid or missing options:");

                // Lists every invalid option, optional ones included, not just the required ones
                // that caused the failure.
                foreach (var option in _options.Values)
                {
                    if (option.IsValid)
                    {
                        continue;
                    }

                    buffer.AppendFormat("- '{0}': {1}", option.Name, option.Description);
                    buffer.AppendLine();
                }

                return buffer.ToString();
            }
        }

        private bool GetInt(string arg, out int value)
        {
            if (string.IsNullOrEmpty(arg))
            {
                value = 0;
                return false;
            }

            // Rejects a value that is itself a registered option name, so that "-a -b" does not
            // consume -b as a's value.
            if (IsArgumentAnOption(arg))
            {
                value = 0;
                return false;
            }

            return int.TryParse(arg, out value);
        }

        private bool GetBool(string arg, out bool value)
        {
            if (string.IsNullOrEmpty(arg))
            {
                value = false;
                return false;
            }

            if (IsArgumentAnOption(arg))
            {
                value = false;
                return false;
            }

            return bool.TryParse(arg, out value);
        }

        private bool GetFloat(string arg, out float value)
        {
            if ( string.IsNullOrEmpty(arg) )
            {
                value = 0f;
                return false;
            }

            if (IsArgumentAnOption(arg))
            {
                value = 0f;
                return false;
            }

            // Parsing uses the invariant culture, so the decimal separator is a dot on every
            // machine.
            return float.TryParse(arg, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
        }

        private bool GetInfo<TInfo>(string arg, out TInfo value)
        {
            if (string.IsNullOrEmpty(arg))
            {
                value = default(TInfo);
                return false;
            }

            if (IsArgumentAnOption(arg))
            {
                value = default(TInfo);
                return false;
            }

            // Builds a FileInfo or DirectoryInfo from the path through its string constructor. The
            // path does not have to exist.
            value = (TInfo) Activator.CreateInstance(typeof (TInfo), new object[] {arg});
            return true;
        }

        private bool IsArgumentAnOption(string arg)
        {
            var key = arg.TrimStart(new[] {'-'});
            return _options.ContainsKey(key);
        }
    }
}
