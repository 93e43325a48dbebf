using System;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// Contains info about a build mismatch between a module and a given package file.
    /// This happens when you are trying to connect to a module and you supply a build package
    /// that does not correspond to the build that is currently loaded on the module.
    /// </summary>
    public class BuildUidMismatchException : Exception
    {
        public readonly String ActualSwIdTxt;
        public readonly String RpgFilePath;

        /// <summary>
        /// Both values go into the message and are also kept as fields, so callers can react to the
        /// running build without parsing text.
        /// </summary>
        public BuildUidMismatchException(String actualSwIdTxt, String rpgFullPath) 
            : base(String.Format("Could not connect to module running {0} with RPG file '{1}'", actualSwIdTxt, rpgFullPath))
        {
            // This is the software ID the module reported. RpgFilePath is the package that failed
            // to match it.
            this.ActualSwIdTxt = actualSwIdTxt;
            this.RpgFilePath = rpgFullPath;
        }

    }
}
