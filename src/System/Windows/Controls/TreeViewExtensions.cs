/*
 * Expands or collapses a tree view and all its descendants by recursively walking item containers,
 * generating missing ones when expanding.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Controls;

public static class TreeViewExtensions
{
    public static void SetExpansion(this TreeView treeView, bool isExpanded)
    {
        // The cast selects the private overload; a TreeView is not a TreeViewItem, so only its
        // descendants change state.
        SetExpansion((ItemsControl)treeView, isExpanded);
    }

    private static void SetExpansion(ItemsControl parent, bool isExpanded)
    {
        if (parent is TreeViewItem item)
        {
            item.IsExpanded = isExpanded;
        }

        if (parent.HasItems)
        {
            var children = from object i in parent.Items
                           select GetTreeViewItem(parent, i, isExpanded);
            // The cast query drops items whose container still does not exist, such as items never
            // shown when collapsing.
            foreach (var child in from TreeViewItem i in children
                                  where i is not null
                                  select i)
            {
                SetExpansion(child, isExpanded);
            }
        }
    }

    static TreeViewItem GetTreeViewItem(ItemsControl parent, [System.Diagnostics.CodeAnalysis.DisallowNull] object? item,
        bool isExpanded)
    {
        if (item is TreeViewItem container)
        {
            return container;
        }

        var treeViewItem = ContainerFromItem(parent, item);
        // Containers of never-displayed items are not generated yet; UpdateLayout forces
        // generation, but only when expanding, since an ungenerated item has nothing to collapse.
        if (treeViewItem is null && isExpanded)
        {
            parent.UpdateLayout();
            treeViewItem = ContainerFromItem(parent, item);
        }

        return treeViewItem;
    }

    static TreeViewItem ContainerFromItem(ItemsControl parent, object item)
        => (TreeViewItem)parent.ItemContainerGenerator.ContainerFromItem(item);
}
