using System.IO;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for Microsoft's <see cref="DirectoryInfo"/> object.
    /// </summary>
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Converts the current <see cref="DirectoryInfo"/> object's <see cref="DirectoryInfo.FullName"/>'s
        ///     separators from backslashes to forward slashes.
        /// </summary>
        /// <param name="directoryInfo">The <see cref="DirectoryInfo"/> instance to convert</param>
        /// <returns>A <see cref="string"/> representing the full absolute path of the given <see cref="DirectoryInfo"/></returns>
        public static string ToPathString(this DirectoryInfo directoryInfo)
        {
            // Gives forward-slash paths whatever the platform's separator is.
            return directoryInfo.FullName.Replace("\\", "/");
        }

        /// <summary>
        /// Returns a <see cref="FileInfo"/> instance describing the file provided from the associated <see cref="DirectoryInfo"/> instance.
        /// </summary>
        public static FileInfo GetFileInfo(this DirectoryInfo directoryInfo, string fileName)
        {
            // A null or empty name returns null rather than the directory itself.
            if (string.IsNullOrEmpty(fileName))
                return null;

            return new FileInfo(Path.Combine(directoryInfo.FullName, fileName));
        }

        /// <summary>
        ///   Returns the portion of the current directory path that lies under <paramref name="otherDir" />.
        /// </summary>
        /// <param name="dirInfo">
        ///   The current directory.
        /// </param>
        /// <param name="otherDir">
        ///   The other directory under which the current directory may be a sub-directory.
        /// </param>
        /// <returns>
        ///   The directory path under <paramref name="otherDir" />; or <c>null</c> if the current directory is not
        ///   a sub-directory of <paramref name="otherDir" />.
        /// </returns>
        public static string GetPathRelativeUnderDirectory(this DirectoryInfo dirInfo, DirectoryInfo otherDir)
        {
            if (otherDir == null)
                return null;

            // This is a plain prefix test, so a directory like "/a/bc" also counts as under
            // "/a/b". The match is case-sensitive.
            if (!dirInfo.FullName.StartsWith(otherDir.FullName))
                return null;

            // Skips the separator after the base path. If the two paths are equal, the result is empty.
            if (dirInfo.FullName.Length == otherDir.FullName.Length)
                return string.Empty;

            return dirInfo.FullName.Substring(otherDir.FullName.Length + 1);
        }
    }
}
