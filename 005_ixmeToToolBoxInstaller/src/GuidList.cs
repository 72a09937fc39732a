/*
 * Holds the fixed GUID strings for the package and its commands. The command-set string is also
 * parsed once into a typed Guid value.
 */
using System;

namespace _ixmeTo.ToolBoxInstaller {

    static class GuidList {
        /// <summary>
        /// The Guid attribute on ToolBoxInstallerPackage takes this string.
        /// </summary>
        public const string guidToolBoxInstallerPkgString = "74cfa689-1e02-4eb5-8074-d44bc231e6d9";
        public const string guidToolBoxInstallerCmdSetString = "9b7024f1-cd86-4163-b317-a4bb3844ac12";
        public const string guidToolWindowPersistanceString = "1ba6ed98-8e5c-4967-8c6d-3d6070cf0d4d";

        public static readonly Guid guidToolBoxInstallerCmdSet = new Guid(guidToolBoxInstallerCmdSetString);
    };
}
