// Does Visual Studio's part, and no more, for the toolbox installer packages and the project template
// wizard, against the stand-ins in stubs/VisualStudio: Visual Studio cannot run on this machine.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using EnvDTE;
using LorbeRo.Framework.TemplateKit;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using VisualStudio.Stubs;

namespace VisualStudioHost
{
    public static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "toolbox")
            {
                ShowToolbox(new _ixmeTo.ToolBoxInstaller10.ToolBoxInstallerPackage10());
                ShowToolbox(new _ixmeTo.ToolBoxInstaller.ToolBoxInstallerPackage());
                return 0;
            }
            if (args.Length == 2 && args[0] == "new-project")
            {
                Project project = NewProject(args[1]);
                string appData = Path.Combine(Path.GetDirectoryName(project.FullName), "App_Data");
                foreach (string file in Directory.GetFiles(appData))
                {
                    ProjectItem item = project.ProjectItems.Item("App_Data").ProjectItems.Item(Path.GetFileName(file));
                    Console.WriteLine("App_Data/{0}: {1}", Path.GetFileName(file), item.Properties.Item("ItemType").Value);
                }
                return 0;
            }
            Console.WriteLine("usage: VisualStudioHost toolbox | new-project PATH.csproj|PATH.vbproj");
            return 1;
        }

        /// <summary>
        /// Sites the package with the toolbox as both of the toolbox services, as Visual Studio does.
        /// </summary>
        public static void Site(Package package, Toolbox toolbox)
        {
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IToolboxService), toolbox);
            services.AddService(typeof(IVsToolbox), toolbox);
            package.SetSite(services);
        }

        private static void ShowToolbox(Package package)
        {
            Toolbox toolbox = new Toolbox();
            Site(package, toolbox);
            package.ResetDefaults(1);
            Console.WriteLine("{0}: tab {1}", package.GetType().Name, toolbox.SelectedCategory);
            foreach (ToolboxItem item in toolbox.Shown[toolbox.SelectedCategory])
            {
                Console.WriteLine("  " + item.DisplayName);
            }
        }

        /// <summary>
        /// Runs the template wizard over the project whose template files are already in its folder.
        /// </summary>
        public static Project NewProject(string path)
        {
            Project project = new HostProject(path);
            IWizard wizard = new ProjectTemplateWizard();
            wizard.RunStarted(null, new Dictionary<string, string>(), WizardRunKind.AsNewProject, new object[0]);
            wizard.ProjectFinishedGenerating(project);
            wizard.RunFinished();
            return project;
        }
    }
}
