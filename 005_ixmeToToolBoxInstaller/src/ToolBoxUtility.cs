using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using Microsoft.VisualStudio.Shell.Interop;

namespace _ixmeTo.ToolBoxInstaller {
    // helper class that builds the list of toolbox items from the component assembly
    internal class ToolBoxUtility {
        /// <summary>
        /// Shared across calls; each build replaces it rather than appending, so duplicates never
        /// build up.
        /// </summary>
        private static List<ToolboxItem> _toolboxItemList;
#region controls toolbox

        //this method get all the types in the assembly that you have specify 
        internal static List<ToolboxItem> GetToolBoxItems() {
            // Loaded by display name, so the library must resolve through normal probing or the
            // load throws.
            Assembly assembly = Assembly.Load("LorbeRo.Framework");
            CreateItemList(assembly);
            return _toolboxItemList;
        }

        /// <summary>
        /// Keeps only types that yield an item, then orders them by display name; an assembly with
        /// no usable types gives an empty list.
        /// </summary>
        private static void CreateItemList(Assembly assembly) {
            _toolboxItemList = new List<ToolboxItem>();
            ToolboxItem customToolboxItem;
            //in this foreach you create the list
            foreach (Type type in assembly.GetTypes()) {
                customToolboxItem = CreateToolboxItem(type);

                if (customToolboxItem != null) _toolboxItemList.Add(customToolboxItem);
            }
            // Ordinal string comparison under the current culture, so "Grid" sorts before "label"
            // only if the culture says so.
            _toolboxItemList.Sort((t1, t2) => t1.DisplayName.CompareTo(t2.DisplayName));
        }
        /// <summary>
        /// this function creates a specific control to put in the toolbox
        /// </summary>
        private static ToolboxItem CreateToolboxItem(Type possibleItem) {

            //checking that they are instanceof  IComponent
            if (!typeof (IComponent).IsAssignableFrom(possibleItem) || possibleItem.IsAbstract) return null;

            //checking the constructor of the type is ok
            if (possibleItem.GetConstructor(new[] {typeof (Type)}) == null &&
                possibleItem.GetConstructor(new Type[] {}) == null) return null;



            ToolboxItem newToolboxItem = null;
            //getting the toolboxattribut of the control
            AttributeCollection attr = TypeDescriptor.GetAttributes(possibleItem);
            // Only types carrying a toolbox attribute other than None get an item.
            var toolboxItemAttribute = attr[typeof (ToolboxItemAttribute)] as ToolboxItemAttribute;
            if (toolboxItemAttribute != null && !toolboxItemAttribute.Equals(ToolboxItemAttribute.None)) {
                //if it is not Default create the specific toolboxitem
                if (!toolboxItemAttribute.IsDefaultAttribute()) {
                    Type type = toolboxItemAttribute.ToolboxItemType;
                    //get the constructor taking the component type
                    ConstructorInfo constructorInfo = type.GetConstructor(new[] {typeof (Type)});
                    // A constructor taking the component type is preferred; otherwise a
                    // parameterless one is used and the item is initialised from the type
                    // afterwards.
                    if (constructorInfo != null && type != null) {
                        newToolboxItem = (ToolboxItem) constructorInfo.Invoke(new[] {possibleItem});
                    }
                        //if contructor is null Invoke without parameters
                    else {
                        constructorInfo = type.GetConstructor(new Type[] {});
                        if (constructorInfo != null) {
                            newToolboxItem = (ToolboxItem) constructorInfo.Invoke(new Type[] {});
                            newToolboxItem.Initialize(possibleItem);
                        }
                    }
                }
                //if it's default create a ToolBoxItem
                else {
                    newToolboxItem = new ToolboxItem(possibleItem);
                }
            }

            //SET DisplayName to the toolboxItem if it isn't a Default attribute
            var display = attr[typeof (DisplayNameAttribute)] as DisplayNameAttribute;
            // A non-default display name replaces the one taken from the type, which also changes
            // the sort order.
            if (newToolboxItem != null && display != null && !display.IsDefaultAttribute()) {
                newToolboxItem.DisplayName = display.DisplayName;
            }

            return newToolboxItem;
        }
#endregion
    }
}
