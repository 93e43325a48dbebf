using System;
using System.Linq;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// Contains info about a package file that is invalid.
    /// This may reference a scenario where the file on disk does not actually belong to a valid package file,
    /// or that the package is in some way corrupted.
    /// </summary>
    public class InvalidPackageException : Exception
    {
        public readonly string PackageFullPath;
        public readonly string _Message = "The library failed to unpack the package file provided.";
        public readonly string _Reason = String.Empty;

        /// <summary>
        /// innerException.Message is read while building the base message, so a null innerException
        /// throws NullReferenceException before this constructor body runs.
        /// </summary>
        public InvalidPackageException(string fullPath, Exception innerException) : base(String.Concat("Invalid package file: (", fullPath, "): ", innerException.Message), innerException)
        {
            // Kept apart from Message so callers can get the path without parsing the text.
            this.PackageFullPath = fullPath;
        }

        /// <summary>
        /// The message ends in "): " with nothing after it. Use the other constructor when a cause
        /// is known, so the text carries its reason.
        /// </summary>
        public InvalidPackageException(string fullPath) : base(String.Concat("Invalid package file: (", fullPath, "): "))
        {
            this.PackageFullPath = fullPath;
        }

    }
}
