// Stand-in for Visual Studio's project model over a project folder on disk, for the template wizard;
// Visual Studio cannot run on this machine. Members that no caller uses throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace VisualStudio.Stubs
{
    /// <summary>
    /// A project whose FullName is its .csproj or .vbproj file; each file or folder under it is one
    /// item, kept so that its properties read back what was set.
    /// </summary>
    public sealed class HostProject : Project
    {
        private readonly Dictionary<string, HostProjectItem> _items = new Dictionary<string, HostProjectItem>();

        public HostProject(string fullName)
        {
            FullName = Path.GetFullPath(fullName);
            // Items come from the folder on disk, not from the project file's item list as in
            // Visual Studio, so any file under the folder is found whether or not the project
            // includes it.
            ProjectItems = new HostProjectItems(this, Path.GetDirectoryName(FullName));
            CodeModel = new HostCodeModel(Path.GetExtension(FullName).Equals(".vbproj", StringComparison.OrdinalIgnoreCase)
                ? CodeModelLanguageConstants.vsCMLanguageVB : CodeModelLanguageConstants.vsCMLanguageCSharp);
        }

        public string FullName { get; }

        public ProjectItems ProjectItems { get; }

        public CodeModel CodeModel { get; }

        internal HostProjectItem ItemAt(string path)
        {
            HostProjectItem item;
            if (!_items.TryGetValue(path, out item))
            {
                item = new HostProjectItem(this, path);
                _items.Add(path, item);
            }
            return item;
        }

        string Project.Name { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        string Project.FileName => throw new NotImplementedException();
        bool Project.IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        Projects Project.Collection => throw new NotImplementedException();
        DTE Project.DTE => throw new NotImplementedException();
        string Project.Kind => throw new NotImplementedException();
        Properties Project.Properties => throw new NotImplementedException();
        string Project.UniqueName => throw new NotImplementedException();
        object Project.Object => throw new NotImplementedException();
        object Project.get_Extender(string ExtenderName) => throw new NotImplementedException();
        object Project.ExtenderNames => throw new NotImplementedException();
        string Project.ExtenderCATID => throw new NotImplementedException();
        bool Project.Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        ConfigurationManager Project.ConfigurationManager => throw new NotImplementedException();
        Globals Project.Globals => throw new NotImplementedException();
        ProjectItem Project.ParentProjectItem => throw new NotImplementedException();
        void Project.SaveAs(string NewFileName) => throw new NotImplementedException();
        void Project.Save(string FileName) => throw new NotImplementedException();
        void Project.Delete() => throw new NotImplementedException();
    }

    public sealed class HostProjectItems : ProjectItems
    {
        private readonly HostProject _project;
        private readonly string _folder;

        internal HostProjectItems(HostProject project, string folder)
        {
            _project = project;
            _folder = folder;
        }

        /// <summary>
        /// The item of the file or sub-folder of that name; it must be on disk.
        /// </summary>
        public ProjectItem Item(object index)
        {
            // Only a name is taken; an integer index, which the EnvDTE collection also accepts,
            // fails the string cast.
            string path = Path.Combine(_folder, (string)index);
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                throw new ArgumentException("No project item " + index + " in " + _folder);
            }
            return _project.ItemAt(path);
        }

        public ProjectItem AddFromFileCopy(string FilePath)
        {
            string path = Path.Combine(_folder, Path.GetFileName(FilePath));
            // The copy is not entered in the project file, unlike in Visual Studio, and File.Copy
            // throws if a file of that name is already in the folder.
            File.Copy(FilePath, path);
            return _project.ItemAt(path);
        }

        object ProjectItems.Parent => throw new NotImplementedException();
        int ProjectItems.Count => throw new NotImplementedException();
        DTE ProjectItems.DTE => throw new NotImplementedException();
        string ProjectItems.Kind => throw new NotImplementedException();
        Project ProjectItems.ContainingProject => throw new NotImplementedException();
        IEnumerator ProjectItems.GetEnumerator() => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() => throw new NotImplementedException();
        ProjectItem ProjectItems.AddFromFile(string FileName) => throw new NotImplementedException();
        ProjectItem ProjectItems.AddFromTemplate(string FileName, string Name) => throw new NotImplementedException();
        ProjectItem ProjectItems.AddFromDirectory(string Directory) => throw new NotImplementedException();
        ProjectItem ProjectItems.AddFolder(string Name, string Kind) => throw new NotImplementedException();
    }

    public sealed class HostProjectItem : ProjectItem
    {
        internal HostProjectItem(HostProject project, string path)
        {
            ProjectItems = new HostProjectItems(project, path);
        }

        public ProjectItems ProjectItems { get; }

        public Properties Properties { get; } = new HostProperties();

        bool ProjectItem.IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        string ProjectItem.get_FileNames(short index) => throw new NotImplementedException();
        short ProjectItem.FileCount => throw new NotImplementedException();
        string ProjectItem.Name { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        ProjectItems ProjectItem.Collection => throw new NotImplementedException();
        DTE ProjectItem.DTE => throw new NotImplementedException();
        string ProjectItem.Kind => throw new NotImplementedException();
        bool ProjectItem.get_IsOpen(string ViewKind) => throw new NotImplementedException();
        object ProjectItem.Object => throw new NotImplementedException();
        object ProjectItem.get_Extender(string ExtenderName) => throw new NotImplementedException();
        object ProjectItem.ExtenderNames => throw new NotImplementedException();
        string ProjectItem.ExtenderCATID => throw new NotImplementedException();
        bool ProjectItem.Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        ConfigurationManager ProjectItem.ConfigurationManager => throw new NotImplementedException();
        FileCodeModel ProjectItem.FileCodeModel => throw new NotImplementedException();
        Document ProjectItem.Document => throw new NotImplementedException();
        Project ProjectItem.SubProject => throw new NotImplementedException();
        Project ProjectItem.ContainingProject => throw new NotImplementedException();
        bool ProjectItem.SaveAs(string NewFileName) => throw new NotImplementedException();
        Window ProjectItem.Open(string ViewKind) => throw new NotImplementedException();
        void ProjectItem.Remove() => throw new NotImplementedException();
        void ProjectItem.ExpandView() => throw new NotImplementedException();
        void ProjectItem.Save(string FileName) => throw new NotImplementedException();
        void ProjectItem.Delete() => throw new NotImplementedException();
    }

    public sealed class HostProperties : Properties
    {
        private readonly Dictionary<string, HostProperty> _properties = new Dictionary<string, HostProperty>();

        public Property Item(object index)
        {
            HostProperty property;
            // An unknown property name is created empty on first use instead of failing as in
            // Visual Studio, so a read before any write gives null.
            if (!_properties.TryGetValue((string)index, out property))
            {
                property = new HostProperty();
                _properties.Add((string)index, property);
            }
            return property;
        }

        object Properties.Application => throw new NotImplementedException();
        object Properties.Parent => throw new NotImplementedException();
        int Properties.Count => throw new NotImplementedException();
        DTE Properties.DTE => throw new NotImplementedException();
        IEnumerator Properties.GetEnumerator() => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() => throw new NotImplementedException();
    }

    public sealed class HostProperty : Property
    {
        /// <summary>
        /// A set value is kept only in memory and the project file does not change, whereas in
        /// Visual Studio setting a property such as ItemType updates the project.
        /// </summary>
        public object Value { get; set; }

        void Property.let_Value(object lppvReturn) => throw new NotImplementedException();
        object Property.get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => throw new NotImplementedException();
        void Property.set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) => throw new NotImplementedException();
        short Property.NumIndices => throw new NotImplementedException();
        object Property.Application => throw new NotImplementedException();
        Properties Property.Parent => throw new NotImplementedException();
        string Property.Name => throw new NotImplementedException();
        Properties Property.Collection => throw new NotImplementedException();
        object Property.Object { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        DTE Property.DTE => throw new NotImplementedException();
    }

    public sealed class HostCodeModel : CodeModel
    {
        internal HostCodeModel(string language)
        {
            Language = language;
        }

        public string Language { get; }

        DTE CodeModel.DTE => throw new NotImplementedException();
        Project CodeModel.Parent => throw new NotImplementedException();
        CodeElements CodeModel.CodeElements => throw new NotImplementedException();
        bool CodeModel.IsCaseSensitive => throw new NotImplementedException();
        CodeType CodeModel.CodeTypeFromFullName(string Name) => throw new NotImplementedException();
        CodeNamespace CodeModel.AddNamespace(string Name, object Location, object Position) => throw new NotImplementedException();
        CodeClass CodeModel.AddClass(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access) => throw new NotImplementedException();
        CodeInterface CodeModel.AddInterface(string Name, object Location, object Position, object Bases, vsCMAccess Access) => throw new NotImplementedException();
        CodeFunction CodeModel.AddFunction(string Name, object Location, vsCMFunction Kind, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        CodeVariable CodeModel.AddVariable(string Name, object Location, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        CodeStruct CodeModel.AddStruct(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access) => throw new NotImplementedException();
        CodeEnum CodeModel.AddEnum(string Name, object Location, object Position, object Bases, vsCMAccess Access) => throw new NotImplementedException();
        CodeDelegate CodeModel.AddDelegate(string Name, object Location, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        CodeAttribute CodeModel.AddAttribute(string Name, object Location, string Value, object Position) => throw new NotImplementedException();
        void CodeModel.Remove(object Element) => throw new NotImplementedException();
        bool CodeModel.IsValidID(string Name) => throw new NotImplementedException();
        CodeTypeRef CodeModel.CreateCodeTypeRef(object Type) => throw new NotImplementedException();
    }
}
