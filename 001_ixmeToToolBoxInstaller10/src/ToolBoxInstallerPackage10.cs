namespace _ixmeTo.ToolBoxInstaller10
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </para>
    /// <para>
    /// The entry point for the VS shell will be at the Initialize, and all setup work 
    /// should be moved there. Managed contructors should be used for .NET related 
    /// setup work, but not for VS-related setup work.
    /// </para>
    /// <para>
    /// The attributes on this package class allow the Visual Studio package
    /// registration process (regpkg.exe) to register pkgdef file entries for items
    /// such as menus if any and Visual Studio options pages if any.
    /// </para>
    /// </remarks>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // A Visual Studio component can be registered under different regitry roots; for instance
    // when you debug your package you want to register it in the experimental hive. This
    // attribute specifies the registry root to use if no one is provided to regpkg.exe with
    // the /root switch.
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\10.0")]
    [Guid(GuidList.guidToolBoxInstallerPkgString)]
    [ProvideLoadKey("Standard", "1.0", "FramewokToolboxInstaller", "lordaVik.mobi", 114)]
    [ProvideToolboxItems(1)]
    [InstalledProductRegistration(false, "#110", "#112", "1.0", IconResourceID = 400)]
    public sealed class ToolBoxInstallerPackage10 : Package
    {
        /// <summary>
        /// Starts empty so the refresh handler has a list even before Initialize fills it.
        /// </summary>
        private List<ToolboxItem> _toolboxItemsList = new List<ToolboxItem>();

        /// <summary>
        /// Used both as the toolbox tab name and as the category passed to the toolbox service, so
        /// both must stay equal.
        /// </summary>
        private const string CategoryTab = "lordaVik.mobi";

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public ToolBoxInstallerPackage10()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overridden Package Implementation
        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // Base initialization must run first so GetService and the toolbox events are
            // available.
            base.Initialize();

            // Both the first-time setup and an upgrade rebuild the tab the same way.
            ToolboxInitialized += OnRefreshToolbox;
            ToolboxUpgraded += OnRefreshToolbox;

            // The item list is built once per session; the refresh handler reuses it rather than
            // reloading the library.
            _toolboxItemsList = ToolBoxUtility.GetToolBoxItems();
        }
        #endregion

        /// <summary>
        /// Callback to thread to refresh the toolbox
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Additional information about the event</param>
        private void OnRefreshToolbox(Object sender, EventArgs e)
        {
            // Get the general IToolboxService and IVsToolbox toolbox interfaces
            IToolboxService toolboxService = GetService(typeof(IToolboxService)) as IToolboxService;
            // Both services are assumed present; a null from GetService would throw at the first
            // use below.
            IVsToolbox vsToolbox = GetService(typeof(IVsToolbox)) as IVsToolbox;

            // First, we remove our tab if it was already loaded - along with its toolbox items
            foreach (ToolboxItem tlbxItem in toolboxService.GetToolboxItems(CategoryTab))
            {
                // Items are removed before the tab so a rebuild never leaves duplicates behind.
                toolboxService.RemoveToolboxItem(tlbxItem);
            }

            // Removing the tab as well clears any stale entries the service did not report.
            vsToolbox.RemoveTab(CategoryTab);

            // Readd our items by adding them to the tab
            foreach (ToolboxItem item in _toolboxItemsList)
            {
                toolboxService.AddToolboxItem(item, CategoryTab);
            }

            // Switches the toolbox to the rebuilt tab, then refreshes so the changes show.
            toolboxService.SelectedCategory = CategoryTab;
            toolboxService.Refresh();
        }
    }
}
