using System;

namespace Teldelix.Combustion.Utilities
{
    public static class EnumUtils
    {
        /// <summary>
        /// Gets a list of all values in the given Enum type.
        /// </summary>
        public static T[] GetValues<T>()
        {
            // Enum.GetValues throws ArgumentException when T is not an enum.
            return (T[]) Enum.GetValues(typeof(T));
        }

        /// <summary>
        /// Gets an array of all values in the given Enum type, and returns them as strings.
        /// </summary>
        public static string[] GetValuesAsStrings<T>()
        {
            var list = GetValues<T>();
            var stringArray = new string[list.Length];

            for (var i = 0; i < list.Length; ++i)
            {
                // Values without a named member become their numeric string, and flag combinations
                // become comma-separated names.
                stringArray[i] = list[i].ToString();
            }

            return stringArray;
        }

        /// <summary>
        /// Gets the number of values in the given enum.
        /// </summary>
        public static int GetCount<T>()
        {
            return GetValues<T>().Length;
        }

        /// <summary>
        /// Hand-written because Enum.TryParse is missing in the .NET 3.5 profile.
        /// </summary>
        public static bool TryParse<TEnum>(string source, bool ignoreCase, out TEnum value) where TEnum : struct
        {
            if (typeof(TEnum).IsEnum == false)
            {
                value = default ( TEnum );
                return false;
            }

            if(ignoreCase == false)
            {
                // IsDefined matches names exactly and throws on a null source. It also accepts
                // only defined values, so numeric strings like "1" fail here while the ignoreCase
                // path below accepts them.
                if (Enum.IsDefined(typeof(TEnum), source) == false)
                {
                    value = default(TEnum);
                    return false;
                }

                value = (TEnum)Enum.Parse(typeof(TEnum), source);
                return true;
            }

            bool result = false;
            TEnum val = default(TEnum);
            try
            {
                // Parse failures return false with value set to default(TEnum).
                val = (TEnum)Enum.Parse(typeof(TEnum), source, true);
                result = true;
            }
            catch(Exception e)
            {
            }

            value = val;
            return result;
        }
    }
}
