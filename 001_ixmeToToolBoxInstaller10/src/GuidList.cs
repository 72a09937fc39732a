namespace _ixmeTo.ToolBoxInstaller10
{
    using System;

    /// <summary>
    /// Helper class that exposes all GUIDs used across VS Package.
    /// </summary>
    internal static class GuidList
    {
        /// <summary>
        /// Must match the Guid attribute on the package class; changing it registers a different
        /// package.
        /// </summary>
        public const string guidToolBoxInstallerPkgString = "c37bae61-ed1b-4fca-adae-fe1f28b31d4b";
        public const string guidToolBoxInstallerCmdSetString = "E5FB4C66-CB39-4D4A-93F2-789DF05C8A9B";
        public const string guidToolWindowPersistanceString = "A892369B-66ED-45E1-B0BC-B1023B5727C4";

        /// <summary>
        /// Parsed once from the string form so command handlers can compare against a Guid value.
        /// </summary>
        public static readonly Guid guidToolBoxInstallerCmdSet = new Guid(guidToolBoxInstallerCmdSetString);
    };
}
