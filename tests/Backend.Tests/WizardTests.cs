/*
 * Checks what creating a project through VisualStudioHost does with the product's install folder,
 * whose path is stored in the InstalledPath value under HKEY_LOCAL_MACHINE. xUnit builds a new
 * instance for each test, so every test gets fresh temp folders holding a licence file and a data
 * file, and Dispose deletes the registry key afterwards; writing under LocalMachine needs rights
 * to that hive. The tests expect the data file to be copied into App_Data as Content and the
 * page's placeholder to be replaced by the licence text.
 */
using System;
using System.IO;
using EnvDTE;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The install folder that the product's installer would register, with the project's template
    /// files in a folder of their own.
    /// </summary>
    public sealed class WizardTests : IDisposable
    {
        /// <summary>
        /// A page that gets the licence ends up with YOUR_LICENSE_KEY_HERE replaced by the licence
        /// file's text, as in const string Key = "LICENCE-TEXT";.
        /// </summary>
        private const string Placeholder = "const string Key = \"YOUR_LICENSE_KEY_HERE\";";
        private readonly string _installed;
        private readonly string _projectFolder;

        public WizardTests()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            _installed = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            _projectFolder = Directory.CreateDirectory(Path.Combine(root, "Site")).FullName;
            File.WriteAllText(Path.Combine(_installed, "Framework.lic"), "LICENCE-TEXT");
            File.WriteAllText(Path.Combine(_installed, "GeoLiteCity.dat"), "geo data");
            Registry.LocalMachine.CreateSubKey(@"Software\lordaVik.mobi").SetValue("InstalledPath", _installed);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\lordaVik.mobi");
        }

        /// <summary>
        /// Writes an empty project file and a page holding only the placeholder line; the tests
        /// pair .csproj with .cs and .vbproj with .vb.
        /// </summary>
        private Project NewProject(string projectFile, string page)
        {
            File.WriteAllText(Path.Combine(_projectFolder, projectFile), "");
            File.WriteAllText(Path.Combine(_projectFolder, page), Placeholder);
            return VisualStudioHost.Program.NewProject(Path.Combine(_projectFolder, projectFile));
        }

        [Fact]
        public void CSharpProjectGetsTheDataFileAsContentAndTheLicenceInItsPage()
        {
            Project project = NewProject("Site.csproj", "MobilePage.cs");

            Assert.Equal("geo data", File.ReadAllText(Path.Combine(_projectFolder, "App_Data", "GeoLiteCity.dat")));
            Assert.Equal("Content", project.ProjectItems.Item("App_Data").ProjectItems.Item("GeoLiteCity.dat").Properties.Item("ItemType").Value);
            Assert.Equal("const string Key = \"LICENCE-TEXT\";", File.ReadAllText(Path.Combine(_projectFolder, "MobilePage.cs")));
        }

        [Fact]
        public void VisualBasicProjectGetsTheLicenceInItsVbPage()
        {
            NewProject("Site.vbproj", "MobilePage.vb");

            Assert.Equal("const string Key = \"LICENCE-TEXT\";", File.ReadAllText(Path.Combine(_projectFolder, "MobilePage.vb")));
        }

        [Fact]
        public void WithoutLicenceFileThePageKeepsThePlaceholderAndTheDataFileIsStillCopied()
        {
            File.Delete(Path.Combine(_installed, "Framework.lic"));

            NewProject("Site.csproj", "MobilePage.cs");

            Assert.Equal(Placeholder, File.ReadAllText(Path.Combine(_projectFolder, "MobilePage.cs")));
            Assert.True(File.Exists(Path.Combine(_projectFolder, "App_Data", "GeoLiteCity.dat")));
        }
    }
}
