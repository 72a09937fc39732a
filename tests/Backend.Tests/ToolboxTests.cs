/*
 * Sites each of the two toolbox packages on a fresh stub toolbox whose tab already holds a stale
 * item, then calls ResetDefaults with flags 1 and 2. After each call the tab must be selected and
 * shown holding exactly Device Redirector and MobileLabel, in that order.
 */
using System.Drawing.Design;
using System.Linq;
using _ixmeTo.ToolBoxInstaller;
using _ixmeTo.ToolBoxInstaller10;
using Microsoft.VisualStudio.Shell;
using VisualStudio.Stubs;
using Xunit;

namespace Backend.Tests
{
    public class ToolboxTests
    {
        [Fact]
        public void BothPackagesRebuildTheTabWithTheFrameworksComponentsOnSetupAndUpgrade()
        {
            foreach (Package package in new Package[] { new ToolBoxInstallerPackage10(), new ToolBoxInstallerPackage() })
            {
                Toolbox toolbox = new Toolbox();
                toolbox.AddToolboxItem(new ToolboxItem { DisplayName = "Stale" }, "lordaVik.mobi");
                VisualStudioHost.Program.Site(package, toolbox);

                foreach (uint flag in new uint[] { 1, 2 })
                {
                    // Cleared so that the assertion proves this call selected the tab.
                    toolbox.SelectedCategory = null;
                    package.ResetDefaults(flag);

                    Assert.Equal("lordaVik.mobi", toolbox.SelectedCategory);
                    Assert.Equal(new[] { "Device Redirector", "MobileLabel" }, toolbox.Shown["lordaVik.mobi"].Select(item => item.DisplayName));
                }
            }
        }
    }
}
