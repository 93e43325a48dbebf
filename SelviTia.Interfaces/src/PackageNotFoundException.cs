/*
 * Exception raised for a missing package file, carrying that file's full path for callers to read.
 */
using System;

namespace SelviTia.Interfaces
{
    public class PackageNotFoundException : Exception
    {
        public readonly string PackageFullPath;

        public PackageNotFoundException(string packageFullPath)
        {
            this.PackageFullPath = packageFullPath;
        }
    }
}
