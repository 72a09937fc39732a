/*
 * Defines a single unsigned command identifier constant with value 0x101.
 */
namespace _ixmeTo.ToolBoxInstaller {
    static class PkgCmdIDList {
        public const uint cmdidMyTool = 0x101;
    };
}
