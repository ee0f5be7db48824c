/*
 * A TreeView whose generated containers are StretchingTreeViewItem at every level; each item
 * starts expanded and, once loaded, drops the first of three columns in its template's root Grid.
 * BindableSelectedItemBehavior attaches to such a tree and exposes a bindable SelectedItem
 * dependency property. The tree's SelectedItemChanged event writes into that property. Setting the
 * property from outside searches the item generators recursively for the matching container, then
 * selects it, or deselects the current one when the value is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace DalbeDex.App.Controls.Common
{
    /// <summary>
    /// StretchingTreeView 的互動邏輯
    /// </summary>
    public class StretchingTreeView : TreeView
    {
        #region Method

        /// <summary>
        /// 獲取或創建指定項目的項目容器
        /// </summary>
        /// <returns>項目容器</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Returning the custom type here makes every top-level row a StretchingTreeViewItem,
            // and each of those repeats the override for its own children.
            return new StretchingTreeViewItem();
        }

        /// <summary>
        /// 檢查項目本身是否是容器
        /// </summary>
        /// <param name="item">項目</param>
        /// <returns>true：項目為容器；false：項目不是容器</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are StretchingTreeViewItem are used as their own containers; any
            // other item gets a new one from GetContainerForItemOverride.
            return (item is StretchingTreeViewItem);
        }

        #endregion
    }

    /// <summary>
    /// StretchingTreeViewItem 的互動邏輯
    /// </summary>
    public class StretchingTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// StretchingTreeViewItem 建構式
        /// </summary>
        public StretchingTreeViewItem()
        {
            // Items start expanded, so nested containers are generated without user action, and
            // ContainerFromItem can then reach deep items.
            IsExpanded = true;
            // The column change waits for Loaded because the template's visual tree is not built
            // yet in the constructor.
            Loaded += new RoutedEventHandler(StretchingTreeViewItem_Loaded);
        }

        /// <summary>
        /// 事件：StretchingTreeViewItem_Loaded
        /// </summary>
        /// <param name="sender">傳送者</param>
        /// <param name="e">傳送參數</param>
        private void StretchingTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Before the template is applied there is no visual child, so nothing is changed.
            if (VisualChildrenCount > 0)
            {
                //從 VisualTree 取出 Grid
                Grid grid = GetVisualChild(0) as Grid;

                if (grid != null)
                {
                    // Only a root Grid with exactly three columns is altered. After the removal it
                    // has two, so a repeated Loaded event leaves it alone.
                    if ((grid.ColumnDefinitions.Count == 3))
                    {
                        //remove useless column
                        grid.ColumnDefinitions.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// 獲取或創建指定項目的項目容器
        /// </summary>
        /// <returns>項目容器</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Nested levels repeat the container override, so the custom type carries down the
            // whole tree.
            return new StretchingTreeViewItem();
        }

        /// <summary>
        /// 檢查項目本身是否是容器
        /// </summary>
        /// <param name="item">項目</param>
        /// <returns>true：項目為容器；false：項目不是容器</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is StretchingTreeViewItem);
        }
    }

    /// <summary>
    /// 允許綁定 TreeView 的 SelectedItem
    /// </summary>
    public class BindableSelectedItemBehavior : Behavior<StretchingTreeView>
    {
        #region Method

        /// <summary>
        /// 根據項具取出項目容器
        /// </summary>
        /// <param name="item">項目</param>
        /// <returns>TreeViewItem</returns>
        private static TreeViewItem ContainerFromItem(ItemContainerGenerator containerGenerator, object item)
        {
            // The item is looked up at this generator's own level first. ContainerFromItem gives
            // null when the item is not at this level or its container has not been generated.
            TreeViewItem container = (TreeViewItem)containerGenerator.ContainerFromItem(item);
            //若項目容器存在
            if (container != null)
            {
                return container;
            }
            // The search then goes depth-first through each generated child. For a root holding A,
            // A holding B, and B holding C, looking up C fails at the root and in A's generator,
            // then recursion from A's generator finds C under B.
            foreach (object item2 in containerGenerator.Items)
            {
                TreeViewItem treeViewItem = containerGenerator.ContainerFromItem(item2) as TreeViewItem;
                //若項目容器已創建
                if (treeViewItem != null)
                {
                    // This checks the item against the direct children of this child container.
                    container = (treeViewItem.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);
                    //若項目容器存在
                    if (container != null)
                    {
                        return container;
                    }
                    // Recursion searches grandchildren and deeper levels beneath this child.
                    container = ContainerFromItem(treeViewItem.ItemContainerGenerator, item);
                    //若項目容器存在
                    if (container != null)
                    {
                        return container;
                    }
                }
            }
            // The result is null when no generated container anywhere holds the item, for example
            // under a branch whose containers are not created.
            return null;
        }

        /// <summary>
        /// 根據項具取出項目容器
        /// </summary>
        /// <param name="sender">傳送者</param>
        /// <param name="item">項目</param>
        /// <returns>TreeViewItem</returns>
        private static TreeViewItem ContainerFromItem(TreeView sender, object item)
        {
            return ContainerFromItem(sender.ItemContainerGenerator, item);
        }

        /// <summary>
        /// OnSelectedItemChanged
        /// </summary>
        /// <param name="sender">傳送者</param>
        /// <param name="e">傳送參數</param>
        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StretchingTreeView treeView = ((BindableSelectedItemBehavior)sender).AssociatedObject;
            // A non-null value selects its container if one is found. The return keeps the
            // deselect branch from also running.
            if (e.NewValue != null)
            {
                TreeViewItem treeViewItem = ContainerFromItem(treeView, e.NewValue);
                if (treeViewItem != null)
                {
                    treeViewItem.IsSelected = true;
                }
                return;
            }
            // Setting the property to null clears the tree's current selection by deselecting that
            // item's container.
            if (treeView.SelectedItem != null)
            {
                TreeViewItem treeViewItem2 = ContainerFromItem(treeView, treeView.SelectedItem);
                if (treeViewItem2 != null)
                {
                    treeViewItem2.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// OnAttached
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // User selections now flow into SelectedItem, and OnDetaching removes this same
            // handler.
            base.AssociatedObject.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnTreeViewSelectedItemChanged);
        }

        /// <summary>
        /// OnDetaching
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (base.AssociatedObject != null)
            {
                // A new delegate for the same instance method compares equal to the one added in
                // OnAttached, so this removes it.
                base.AssociatedObject.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(OnTreeViewSelectedItemChanged);
            }
        }

        /// <summary>
        /// OnTreeViewSelectedItemChanged
        /// </summary>
        /// <param name="sender">傳送者</param>
        /// <param name="e">傳送參數</param>
        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The write also runs OnSelectedItemChanged, which sets IsSelected on the already
            // selected container. That value does not change, so no further change event follows.
            SelectedItem = e.NewValue;
        }

        #endregion

        #region Property & Source

        /// <summary>
        /// SelectedItemProperty
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, new PropertyChangedCallback(BindableSelectedItemBehavior.OnSelectedItemChanged)));

        /// <summary>
        /// This wrapper only forwards to GetValue and SetValue. Bindings set the dependency
        /// property directly, so change logic belongs in OnSelectedItemChanged, not here.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return base.GetValue(BindableSelectedItemBehavior.SelectedItemProperty);
            }
            set
            {
                base.SetValue(BindableSelectedItemBehavior.SelectedItemProperty, value);
            }
        }

        #endregion
    }
}
