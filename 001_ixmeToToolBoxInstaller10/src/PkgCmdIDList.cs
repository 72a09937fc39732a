namespace _ixmeTo.ToolBoxInstaller10
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Helper class that encapsulates all CommandIDs uses across VS Package.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// Command identifier within the command set GUID; must match the value used in the command
        /// table.
        /// </summary>
        public const uint cmdidMyTool = 0x101;
    };
}
