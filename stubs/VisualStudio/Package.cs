// Stand-in for the part of Visual Studio's managed package framework (Microsoft.VisualStudio.Shell)
// that the toolbox installer packages use; Visual Studio 2008/2010 cannot run on this machine.
using System;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// Base class of a package: Visual Studio sites it (SetSite), which initializes it, and raises the
    /// toolbox events through ResetDefaults.
    /// </summary>
    public abstract class Package
    {
        private IServiceProvider _site;

        public event EventHandler ToolboxInitialized;

        public event EventHandler ToolboxUpgraded;

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Only the site is asked, whereas the real Package first looks among services added to the
        /// package itself.
        /// </summary>
        protected virtual object GetService(Type serviceType)
        {
            return _site == null ? null : _site.GetService(serviceType);
        }

        /// <summary>
        /// Takes System.IServiceProvider, where the real Package takes the OLE interop
        /// IServiceProvider, so a plain ServiceContainer can site it.
        /// </summary>
        public int SetSite(IServiceProvider site)
        {
            _site = site;
            Initialize();
            return 0;
        }

        /// <summary>
        /// Flag 1 (the toolbox is set up) raises ToolboxInitialized, flag 2 (it is upgraded)
        /// ToolboxUpgraded.
        /// </summary>
        public int ResetDefaults(uint flags)
        {
            EventHandler handler = flags == 1 ? ToolboxInitialized : flags == 2 ? ToolboxUpgraded : null;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return 0;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute
    {
        public bool UseManagedResourcesOnly { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultRegistryRootAttribute : Attribute
    {
        public DefaultRegistryRootAttribute(string root)
        {
            Root = root;
        }

        public string Root { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideLoadKeyAttribute : Attribute
    {
        public ProvideLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, short resourceId)
        {
            MinimumEdition = minimumEdition;
            ProductVersion = productVersion;
            ProductName = productName;
            CompanyName = companyName;
            ResourceId = resourceId;
        }

        public string MinimumEdition { get; }

        public string ProductVersion { get; }

        public string ProductName { get; }

        public string CompanyName { get; }

        public short ResourceId { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideToolboxItemsAttribute : Attribute
    {
        public ProvideToolboxItemsAttribute(int version)
        {
            Version = version;
        }

        public int Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : Attribute
    {
        public InstalledProductRegistrationAttribute(bool useInterface, string productName, string details, string productId)
        {
            UseInterface = useInterface;
            ProductName = productName;
            Details = details;
            ProductId = productId;
        }

        public bool UseInterface { get; }

        public string ProductName { get; }

        public string Details { get; }

        public string ProductId { get; }

        public int IconResourceID { get; set; }
    }
}
