// Stand-in for the toolbox of Visual Studio, which cannot run on this machine: the two services that
// Visual Studio hands a package, kept over tabs in memory. Members that no caller uses throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.Stubs
{
    /// <summary>
    /// Only stored here: setting it selects no tab and changes nothing in Shown, whereas in Visual
    /// Studio it selects that category in the toolbox window.
    /// </summary>
    public sealed class Toolbox : IToolboxService, IVsToolbox
    {
        /// <summary>
        /// Tab name to its items, in the order they were added.
        /// </summary>
        public Dictionary<string, List<ToolboxItem>> Tabs { get; } = new Dictionary<string, List<ToolboxItem>>();

        /// <summary>
        /// What the toolbox window shows: a copy of the tabs taken at the last Refresh.
        /// </summary>
        public Dictionary<string, ToolboxItem[]> Shown { get; } = new Dictionary<string, ToolboxItem[]>();

        public string SelectedCategory { get; set; }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            if (!Tabs.ContainsKey(category))
            {
                Tabs.Add(category, new List<ToolboxItem>());
            }
            Tabs[category].Add(toolboxItem);
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            List<ToolboxItem> items;
            return new ToolboxItemCollection(Tabs.TryGetValue(category, out items) ? items.ToArray() : new ToolboxItem[0]);
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            foreach (List<ToolboxItem> items in Tabs.Values)
            {
                items.Remove(toolboxItem);
            }
        }

        /// <summary>
        /// Visual Studio redraws its toolbox window on Refresh, but this stub draws nothing and
        /// only rebuilds Shown, clearing it first so that a tab dropped by RemoveTab also leaves
        /// Shown.
        /// </summary>
        public void Refresh()
        {
            Shown.Clear();
            foreach (KeyValuePair<string, List<ToolboxItem>> tab in Tabs)
            {
                Shown.Add(tab.Key, tab.Value.ToArray());
            }
        }

        /// <summary>
        /// Returns S_OK when the tab was there, S_FALSE when it was not.
        /// </summary>
        public int RemoveTab(string lpszTab)
        {
            return Tabs.Remove(lpszTab) ? 0 : 1;
        }

        CategoryNameCollection IToolboxService.CategoryNames => throw new NotImplementedException();
        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format) => throw new NotImplementedException();
        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) => throw new NotImplementedException();
        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => throw new NotImplementedException();
        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => throw new NotImplementedException();
        void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject) => throw new NotImplementedException();
        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        ToolboxItem IToolboxService.GetSelectedToolboxItem() => throw new NotImplementedException();
        ToolboxItem IToolboxService.GetSelectedToolboxItem(IDesignerHost host) => throw new NotImplementedException();
        ToolboxItemCollection IToolboxService.GetToolboxItems() => throw new NotImplementedException();
        ToolboxItemCollection IToolboxService.GetToolboxItems(IDesignerHost host) => throw new NotImplementedException();
        ToolboxItemCollection IToolboxService.GetToolboxItems(string category, IDesignerHost host) => throw new NotImplementedException();
        bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        bool IToolboxService.IsSupported(object serializedObject, ICollection filterAttributes) => throw new NotImplementedException();
        bool IToolboxService.IsToolboxItem(object serializedObject) => throw new NotImplementedException();
        bool IToolboxService.IsToolboxItem(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        void IToolboxService.RemoveCreator(string format) => throw new NotImplementedException();
        void IToolboxService.RemoveCreator(string format, IDesignerHost host) => throw new NotImplementedException();
        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem, string category) => throw new NotImplementedException();
        void IToolboxService.SelectedToolboxItemUsed() => throw new NotImplementedException();
        object IToolboxService.SerializeToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
        bool IToolboxService.SetCursor() => throw new NotImplementedException();
        void IToolboxService.SetSelectedToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
        int IVsToolbox.SetCursor() => throw new NotImplementedException();
        int IVsToolbox.GetData(out IDataObject ppDO) => throw new NotImplementedException();
        int IVsToolbox.DataUsed() => throw new NotImplementedException();
        int IVsToolbox.GetFrame(out IVsWindowFrame ppWindowFrame) => throw new NotImplementedException();
        int IVsToolbox.AddItem(IDataObject pDO, TBXITEMINFO[] ptif, string lpszTab) => throw new NotImplementedException();
        int IVsToolbox.RemoveItem(IDataObject pDO) => throw new NotImplementedException();
        int IVsToolbox.RegisterDataProvider(IVsToolboxDataProvider pDP, out uint pdwProvider) => throw new NotImplementedException();
        int IVsToolbox.UnregisterDataProvider(uint dwProvider) => throw new NotImplementedException();
        int IVsToolbox.GetTab(out string pbstrTab) => throw new NotImplementedException();
        int IVsToolbox.AddTab(string lpszTab) => throw new NotImplementedException();
        int IVsToolbox.SelectTab(string lpszTab) => throw new NotImplementedException();
        int IVsToolbox.EnumTabs(out IEnumToolboxTabs pEnum) => throw new NotImplementedException();
        int IVsToolbox.SelectItem(IDataObject pDO) => throw new NotImplementedException();
        int IVsToolbox.EnumItems(string lpszTab, out IEnumToolboxItems pEnum) => throw new NotImplementedException();
        int IVsToolbox.SetItemInfo(IDataObject pDO, TBXITEMINFO[] ptif) => throw new NotImplementedException();
        int IVsToolbox.AddActiveXItem(ref Guid clsid, string lpszTab, IVsHierarchy pHierarchy) => throw new NotImplementedException();
        int IVsToolbox.UpdateToolboxUI() => throw new NotImplementedException();
        int IVsToolbox.AddItemFromFile(string pszFilename, IVsHierarchy pHierSource, out int pfItemAdded) => throw new NotImplementedException();
        int IVsToolbox.IsCurrentUser(IVsToolboxUser pUser, out int pfCurrent) => throw new NotImplementedException();
        int IVsToolbox.AddTabEx(string lpszTab, VSTBXTABVIEW tv) => throw new NotImplementedException();
        int IVsToolbox.SetTabView(string lpszTab, VSTBXTABVIEW tv) => throw new NotImplementedException();
        int IVsToolbox.GetTabView(string lpszTab, VSTBXTABVIEW[] ptv) => throw new NotImplementedException();
    }
}
