using System;
using System.IO;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for Microsoft's <see cref="FileInfo"/> object.
    /// </summary>
    public static class FileInfoExtensions
    {
        public static string GetNameWithoutExtension(this FileInfo fileInfo)
        {
            // A name with no extension, such as "Makefile", comes back unchanged.
            if (string.IsNullOrEmpty(fileInfo.Extension))
               return fileInfo.Name;

            // Only the last extension is removed. For example, "a.tar.gz" becomes "a.tar".
            var index = fileInfo.Name.LastIndexOf('.');
            return fileInfo.Name.Remove(index);
        }

        /// <summary>
        ///   Converts the current <see cref="FileInfo" /> object's <see cref="FileInfo.FullName" />'s
        ///   separators from backslashes to forward slashes.
        /// </summary>
        /// <param name="fileInfo">
        ///   The <see cref="FileInfo" /> instance to convert
        /// </param>
        /// <returns>
        ///   A <see cref="string" /> representing the full absolute path of the given <see cref="FileInfo" />
        /// </returns>
        public static string ToPathString(this FileInfo fileInfo)
        {
            return fileInfo.FullName.Replace("\\", "/");
        }

        /// <summary>
        ///   Returns the path of the current file relative to another directory within which it resides.
        /// </summary>
        /// <param name="fileInfo">
        ///   The current <see cref="FileInfo" />
        /// </param>
        /// <param name="directoryInfo">
        ///   The <see cref="DirectoryInfo" /> to use as the base relative-from path
        /// </param>
        /// <returns>
        ///   The path representing the current file relative to another containing directory
        /// </returns>
        public static string GetPathRelativeUnderDirectory(this FileInfo fileInfo, DirectoryInfo directoryInfo)
        {
            if (directoryInfo == null)
                return null;

            if (!fileInfo.DirectoryName.StartsWith( directoryInfo.FullName ))
                return null;

            // The result is taken from the full file path, so it includes subfolders below the
            // base directory.
            return fileInfo.FullName.Substring(directoryInfo.FullName.Length + 1);
        }
    }
}
