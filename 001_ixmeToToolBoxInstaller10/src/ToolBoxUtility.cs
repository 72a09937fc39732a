namespace _ixmeTo.ToolBoxInstaller10
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Design;
    using System.Reflection;

    /// <summary>
    /// Only the class name clashes with the namespace, so the naming rule is suppressed rather than
    /// the type renamed.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "We snarf the file from the other VSPackage")]
    internal class ToolBoxUtility
    {
        /// <summary>
        /// Shared across calls; every call to CreateItemList replaces it with a fresh list rather
        /// than appending.
        /// </summary>
        private static List<ToolboxItem> _toolboxItemList;

        internal static List<ToolboxItem> GetToolBoxItems()
        {
            // Loads by simple name, so the library must be resolvable from the probing paths; a
            // missing assembly throws here and stops package initialization.
            Assembly assembly = Assembly.Load("LorbeRo.Framework");
            CreateItemList(assembly);
            return _toolboxItemList;
        }

        private static void CreateItemList(Assembly assembly)
        {
            _toolboxItemList = new List<ToolboxItem>();
            ToolboxItem item;

            // GetTypes throws ReflectionTypeLoadException if any type in the library cannot load,
            // and then no items are collected.
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                // Check for toolbox item and add to list
                item = CreateToolboxItem(type);
                if (item != null)
                {
                    _toolboxItemList.Add(item);
                }
            }

            // Sort by display name
            _toolboxItemList.Sort(delegate(ToolboxItem t1, ToolboxItem t2)
            {
                // Ordinal-or-culture comparison of DisplayName via String.CompareTo; a null
                // display name on the left would throw.
                return t1.DisplayName.CompareTo(t2.DisplayName);
            });
        }

        /// <summary>
        /// Provides access to create a custom ToolboxItem per the ToolboxItemAttribute if specified for 
        /// this component. Returns null if the declared item is not creatable with its particular
        /// constructors.
        /// </summary>
        /// <param name="possibleItem">the possible ToolboxItem to create</param>
        /// <returns>the ToolboxItem</returns>
        private static ToolboxItem CreateToolboxItem(Type possibleItem)
        {
            // is it a component and not abstract
            if (!typeof(IComponent).IsAssignableFrom(possibleItem) || possibleItem.IsAbstract)
            {
                // Only concrete IComponent types can be placed on a designer surface.
                return null;
            }

            // we need a way to set the CompanyInfo and file locations to use the CustomToolboxItem type - 
            // if there is a constructor that takes Type, we will also.
            if (possibleItem.GetConstructor(new[] { typeof(Type) }) == null
                && possibleItem.GetConstructor(new Type[0]) == null)
            {
                // A component with neither a Type constructor nor a parameterless one is skipped
                // entirely.
                return null;
            }

            // create the toolbox item
            ToolboxItem item = null;

            // now that we know it is to be included, check for ToolboxItemAttribute
            AttributeCollection attributes = TypeDescriptor.GetAttributes(possibleItem);
            // Only types carrying a ToolboxItemAttribute other than None produce an item; without
            // the attribute the result stays null.
            ToolboxItemAttribute tbiAttr = attributes[typeof(ToolboxItemAttribute)] as ToolboxItemAttribute;

            if (tbiAttr != null && !tbiAttr.Equals(ToolboxItemAttribute.None))
            {
                // A non-default attribute names a custom ToolboxItem subclass that must be built
                // by reflection.
                if (!tbiAttr.IsDefaultAttribute())
                {
                    // we must contruct the ToolboxItem
                    Type toolItemType = tbiAttr.ToolboxItemType;
                    ConstructorInfo itemConstructor = toolItemType.GetConstructor(new[] { typeof(Type) });
                    // Prefers the ToolboxItem(Type) constructor; falls back to a parameterless one
                    // followed by Initialize, which does the same binding in two steps.
                    if ((itemConstructor == null) || (toolItemType == null))
                    {
                        itemConstructor = toolItemType.GetConstructor(new Type[0]);
                        if (itemConstructor != null)
                        {
                            // If the custom type has neither constructor, item stays null and the
                            // component is left out.
                            item = (ToolboxItem)itemConstructor.Invoke(new Object[0]);
                            item.Initialize(possibleItem);
                        }
                    }
                    else
                    {
                        item = (ToolboxItem)itemConstructor.Invoke(new Object[] { possibleItem });
                    }
                }
                else
                {
                    // Use default
                    item = new ToolboxItem(possibleItem);
                }
            }

            // look for a DisplayNameAttribute to provide the toolbox display name
            DisplayNameAttribute displayNameAttr = attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
            // Overrides the name the ToolboxItem derived from the type, so sorting uses this
            // display name.
            if (item != null && displayNameAttr != null && !displayNameAttr.IsDefaultAttribute())
            {
                item.DisplayName = displayNameAttr.DisplayName;
            }

            return item;
        }
    }
}
