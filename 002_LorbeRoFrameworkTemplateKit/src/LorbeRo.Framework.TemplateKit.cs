using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Text;

namespace LorbeRo.Framework.TemplateKit
{
    /// <summary>
    /// Class handling Project Template operations.
    /// </summary>
    public class ProjectTemplateWizard : IWizard
    {
        #region Fields

        /// <summary>
        /// Name of the file which contains the product license.
        /// </summary>
        const string LICENSE_FILE_NAME = "Framework.lic";

        /// <summary>
        /// Default C# WEB template class name.
        /// </summary>
        const string CS_LICENSED_MOBILEPAGE_CLASS_NAME = "MobilePage.cs";

        /// <summary>
        /// Default VB WEB template class name.
        /// </summary>
        const string VB_LICENSED_MOBILEPAGE_CLASS_NAME = "MobilePage.vb";

        /// <summary>
        /// Error message when application path is an empty string or has malformed value.
        /// </summary>
        const string APPLICATION_PATH_ERROR_MESSAGE = "Failed to retrieve the information \"Product installed location\", which is required to complete the Project creation.";

        /// <summary>
        /// Name of the product manufacturer.
        /// </summary>
        const string MANUFACTURER = "lordaVik.mobi";

        /// <summary>
        /// Registry value holding the product install location.
        /// </summary>
        const string REGISTRY_VALUE_NAME = "InstalledPath";

        /// <summary>
        /// Visual Studio Projects pattern.
        /// </summary>
        private const string PROJECT_PATTERN = @"([^\\/]+\.(csproj|vbproj))$";

        /// <summary>
        /// MaxMind Data Store file name.
        /// </summary>
        private const string MAXMIND_FILE_NAME = "GeoLiteCity.dat";

        /// <summary>
        /// Segment of the license which must be replaced by the content of the obtained license.
        /// </summary>
        const string LICENSE_CODE_SEGMENT = "YOUR_LICENSE_KEY_HERE";

        /// <summary>
        /// Location where the product is installed, i.e, where wizard c# library is stored.
        /// </summary>
        private string _installedPath;

        #endregion Fields

        #region IWizard Members

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(Project project)
        {
            // File path which contains the License String
            String licenseFilePath = string.Empty;

            // License content copied from the License file
            String licenseText = string.Empty;

            // Regex to parse project name
            Regex projectRegex = new Regex(PROJECT_PATTERN, RegexOptions.Compiled);

            // FullName is the path to the .csproj or .vbproj file; removing the file name matched
            // by PROJECT_PATTERN leaves the project folder, e.g. "C:\Web\Site\Site.csproj" becomes
            // "C:\Web\Site\".
            string newProjectPath = project.FullName;
            newProjectPath = projectRegex.Replace(newProjectPath, "");

            // Stays null if the registry read threw in RunStarted, and then no data file is copied
            // and no licence is written.
            if (!String.IsNullOrEmpty(_installedPath))
            {
                licenseFilePath = Path.Combine(_installedPath, LICENSE_FILE_NAME);

                if (File.Exists(licenseFilePath))
                {
                    licenseText = File.ReadAllText(licenseFilePath);
                }

                // The same variable is reused for the geolocation data file path; licenseText has
                // already been read.
                licenseFilePath = Path.Combine(_installedPath, MAXMIND_FILE_NAME);

                // Build the App_Data folder path of the project and make sure it exists
                string app_DataPath = projectRegex.Replace(project.FullName, "App_Data");
                // Same substitution as above, so the data folder is "<project folder>\App_Data".
                if (!Directory.Exists(app_DataPath))
                {
                    Directory.CreateDirectory(app_DataPath);
                }

                // Add GeoLiteCity.dat to new project
                if (File.Exists(licenseFilePath))
                {
                    // Add the file to the project as a Content
                    ProjectItem app_data = project.ProjectItems.Item("App_Data");
                    // The copy comes from the install folder and lands under the project's
                    // App_Data item, which must already exist in the project or Item throws.
                    ProjectItem dataFileItem = app_data.ProjectItems.AddFromFileCopy(Path.Combine(_installedPath, MAXMIND_FILE_NAME));
                    // Mark files as Content resource
                    dataFileItem.Properties.Item("ItemType").Value = "Content";
                }
            }

            // Create LicensePage class if a valid license exists
            if (!string.IsNullOrEmpty(licenseText))
            {
                // With no licence file the generated page keeps the YOUR_LICENSE_KEY_HERE
                // placeholder.
                CreateLicensePageClass(project, newProjectPath, licenseText);
            }
        }

        /// <summary>
        /// Copies "MobilePage" class to support the license. New class overrides
        /// its namesake automatically created by Visual Studio.
        /// </summary>
        /// <param name="project">Project reference.</param>
        /// <param name="newProjectPath">Project path.</param>
        /// <param name="licenseKey">Template license key.</param>
        private static void CreateLicensePageClass(Project project, string newProjectPath, string licenseKey)
        {
            // Stays null for any language other than C# or VB, and then nothing is written.
            string className = null;

            // Obtain class name
            if (CodeModelLanguageConstants.vsCMLanguageCSharp == project.CodeModel.Language)
            {
                // The page file is expected in the project root, next to the project file.
                className = Path.Combine(newProjectPath, CS_LICENSED_MOBILEPAGE_CLASS_NAME);
            }
            else if (CodeModelLanguageConstants.vsCMLanguageVB == project.CodeModel.Language)
            {
                className = Path.Combine(newProjectPath, VB_LICENSED_MOBILEPAGE_CLASS_NAME);
            }

            // Find and replace license content
            if (className != null)
            {
                // The file must exist at this path; ReadAllText throws otherwise, and the
                // exception leaves the wizard.
                StringBuilder licenseTextContent = new StringBuilder(File.ReadAllText(className));
                // Replace the license in the class license created with the actual license content
                licenseTextContent.Replace(LICENSE_CODE_SEGMENT, licenseKey);
                // Every occurrence of the placeholder is replaced, and the file is rewritten in
                // place.
                File.WriteAllText(className, licenseTextContent.ToString());
            }
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
        }

        /// <summary>
        /// Runs before the project exists, so it only caches the install location for
        /// ProjectFinishedGenerating.
        /// </summary>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            // GetValue returns "NOT_FOUND" when the value is missing but the key exists, and null
            // when the key itself is missing, so ToString throws and the message below is shown. A
            // "NOT_FOUND" path is non-empty, so the later file checks simply fail.
            try
            {
                // Get installation path
                _installedPath = Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\Software\" + MANUFACTURER, REGISTRY_VALUE_NAME, "NOT_FOUND").ToString();
            }
            catch (Exception)
            {
                // Inform the user that the path could not be retrieved
                MessageBox.Show(APPLICATION_PATH_ERROR_MESSAGE, "New Project", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            // Every item in the template is kept.
            return true;
        }

        #endregion IWizard Members
    }
}
