/*
 * Registers a Visual Studio package that fills one toolbox tab, named by CategoryTab, with
 * components collected by ToolBoxUtility. Initialize builds the item list once and attaches one
 * handler to both the toolbox-initialized and toolbox-upgraded events. Each time the handler runs,
 * it removes the tab's current items and the tab itself. It then re-adds every cached item,
 * selects the tab and refreshes the toolbox, so repeated runs do not stack duplicates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace _ixmeTo.ToolBoxInstaller {
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\9.0")]
    [InstalledProductRegistration(false, "#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideLoadKey("Standard", "1.0", "FramewokToolboxInstaller", "lordaVik.mobi", 114)]
    [ProvideToolboxItems(1)]
    [Guid(GuidList.guidToolBoxInstallerPkgString)]
    public sealed class ToolBoxInstallerPackage : Package {
        private const string CategoryTab = "lordaVik.mobi";

        /// <summary>
        /// Starts empty. Initialize replaces it with the sorted items from ToolBoxUtility, and
        /// every refresh reuses that same list.
        /// </summary>
        private List<ToolboxItem> _toolboxItemsList = new List<ToolboxItem>();

        public ToolBoxInstallerPackage() {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}",
                                          this.ToString()));
        }

        protected override void Initialize() {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}",
                                          this.ToString()));
            base.Initialize();
            // Both events lead to the same full rebuild of the tab.
            base.ToolboxInitialized += OnRefreshToolbox;
            base.ToolboxUpgraded += OnRefreshToolbox;

            _toolboxItemsList = ToolBoxUtility.GetToolBoxItems();
        }

        private void OnRefreshToolbox(object sender, EventArgs e) {
            var toolboxService = GetService(typeof (IToolboxService)) as IToolboxService;

            var toolBox = GetService(typeof (IVsToolbox)) as IVsToolbox;

            //cleaning the toolbox
            foreach (ToolboxItem item in toolboxService.GetToolboxItems(CategoryTab)){
                    toolboxService.RemoveToolboxItem(item);
                    
            }
            // The tab is dropped only after its items are removed. The additions below name the
            // same category again.
            toolBox.RemoveTab(CategoryTab);
            //adding the list of Toolbox
            foreach (ToolboxItem item in _toolboxItemsList){
                    toolboxService.AddToolboxItem(item, CategoryTab);
                    
            }
            // Selecting the rebuilt category before Refresh makes it the tab the toolbox shows.
            toolboxService.SelectedCategory = CategoryTab;
            toolboxService.Refresh();
        }
    }
}
