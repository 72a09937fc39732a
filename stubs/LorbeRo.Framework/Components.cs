// Stand-in for LorbeRo.Framework, the component library whose components the toolbox installer
// packages put into the toolbox; the real library is not part of this program.
using System.ComponentModel;

namespace LorbeRo.Framework
{
    public class MobileLabel : Component
    {
    }

    /// <summary>
    /// Its display name sorts it ahead of MobileLabel, though its type name sorts after.
    /// </summary>
    [DisplayName("Device Redirector")]
    public class MobileRedirector : Component
    {
    }

    [ToolboxItem(false)]
    public class MobileSession : Component
    {
    }
}
