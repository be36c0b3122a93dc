/*
 * Code-behind for a WPF control that shows FX positions in a Telerik tree list bound to the shared
 * PositionDataStore collection. InitializePostLogin must run after login: it checks permissions,
 * initializes the store and helper, binds the grid and attaches the filter and selection handlers.
 * Trade date changes, theme changes and resource release are passed to the store or to application
 * resources. The selection handler keeps each tree selected as a whole, so selecting or
 * deselecting one row spreads to its root and every descendant.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using PrineLia;

#endregion

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for PositionsView.xaml
    /// </summary>
    public partial class PositionsView : UserControl
    {
        private delegate void PositionSubscriptionEventHandler(bool UpdatesRquiredForOrg);

        PositionsViewHelper helper;

        public PositionsView()
        {
            InitializeComponent();
            this.helper = new PositionsViewHelper(this);
        }

        public void InitializePostLogin()
        {
            // Users who may view neither trader nor organization positions get no store setup,
            // binding or handlers, so the grid stays empty.
            if (!AppData.UserPermissionsObj.ViewPositionsForTrader && !AppData.UserPermissionsObj.ViewPositionsForOrganization)
            {
                return;
            }
            try
            {
                PositionDataStore.GetInstance().InitializePostLogin();
                this.helper.InitializePostLogin();

                this.positionsTreeListView.ItemsSource = PositionDataStore.GetInstance().PositionDataCollection;
                // Removing a handler that is not attached does nothing, so detaching first and
                // then attaching leaves exactly one subscription each, even if this method runs
                // more than once.
                try
                {
                    this.positionsTreeListView.FilterOperatorsLoading -= OnFilterOperatorsLoading;
                    this.positionsTreeListView.SelectionChanged -= OnSelectionChanged;
                }
                finally
                {
                    this.positionsTreeListView.FilterOperatorsLoading += OnFilterOperatorsLoading;
                    this.positionsTreeListView.SelectionChanged += OnSelectionChanged;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the rest of post-login setup continues.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionsView.InitializePostLogin.", ex);
            }
        }

        /// <summary>
        /// Clearing the store also empties the grid, since the grid is bound to the store's
        /// collection.
        /// </summary>
        public void HandleTradeDateChange()
        {
            PositionDataStore.GetInstance().ClearPositions();
        }

        public void ApplyTheme()
        {
            // Resources are looked up by key; a missing or differently typed resource yields null
            // through the as cast.
            gridPositionBlotter.Background = Application.Current.Resources["FXIBlotterGridBackColor"] as System.Windows.Media.SolidColorBrush;
            positionsTreeListView.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
        }
        public void ReleaseResources()
        {
            PositionDataStore.GetInstance().ReleaseResources();
        }

        /// <summary>
        /// Removes these operators from the column filter menus so they are not offered. Whatever
        /// else the grid offers, such as equality, Contains or StartsWith, stays available.
        /// </summary>
        private void OnFilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
        {
            e.AvailableOperators.Remove(FilterOperator.DoesNotContain);
            e.AvailableOperators.Remove(FilterOperator.EndsWith);
            e.AvailableOperators.Remove(FilterOperator.IsContainedIn);
            e.AvailableOperators.Remove(FilterOperator.IsEmpty);

            e.AvailableOperators.Remove(FilterOperator.IsGreaterThan);
            e.AvailableOperators.Remove(FilterOperator.IsGreaterThanOrEqualTo);

            e.AvailableOperators.Remove(FilterOperator.IsLessThan);

            e.AvailableOperators.Remove(FilterOperator.IsLessThanOrEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsNotContainedIn);

            e.AvailableOperators.Remove(FilterOperator.IsNotEmpty);
            e.AvailableOperators.Remove(FilterOperator.IsNotEqualTo);
            e.AvailableOperators.Remove(FilterOperator.IsNotNull);
            e.AvailableOperators.Remove(FilterOperator.IsNull);
        }

        /// <summary>
        /// This method recursively locates/traverses given FXPOsition object to locate all of its child nodeS
        /// and selects all of conetent within rows when the given object itself is selected.
        /// </summary>
        /// <param name="FXPositionObj"></param>
        private void SelectChildItems(FXPosition FXPositionObj)
        {
            if (FXPositionObj == null)
            {
                return;
            }
            // The Contains check keeps a node from being added twice when trees are reselected.
            // Selection runs depth-first: the node, then each child's subtree.
            if (!this.positionsTreeListView.SelectedItems.Contains(FXPositionObj)) this.positionsTreeListView.SelectedItems.Add(FXPositionObj);
            if (FXPositionObj.ChildItems == null)
            {
                return;
            }
            foreach (FXPosition childItem in FXPositionObj.ChildItems)
            {
                SelectChildItems(childItem);
            }
        }

        /// <summary>
        /// This method recursively locates/traverses given FXPOsition object to locate all of its child nodeS
        /// and deselects all of conetent within rows.
        /// </summary>
        /// <param name="FXPositionObj"></param>
        private void DeSelectChildItems(FXPosition FXPositionObj)
        {
            if (FXPositionObj == null)
            {
                return;
            }
            if (this.positionsTreeListView.SelectedItems.Contains(FXPositionObj)) this.positionsTreeListView.SelectedItems.Remove(FXPositionObj);
            if (FXPositionObj.ChildItems == null)
            {
                return;
            }
            foreach (FXPosition childItem in FXPositionObj.ChildItems)
            {
                DeSelectChildItems(childItem);
            }
        }

        /// <summary>
        /// Follows RootNode links until a node has none, so the result is the top of the tree
        /// whether RootNode points to the parent or straight to the root.
        /// </summary>
        private FXPosition GetRootNode(FXPosition FXPositionObj)
        {
            if (FXPositionObj == null)
            {
                return null;
            }

            if (FXPositionObj.RootNode == null)
            {
                return FXPositionObj;
            }

            return this.GetRootNode(FXPositionObj.RootNode);
        }

        /// <summary>
        /// For each added row, a root with children selects its whole tree, and a child row selects
        /// the whole tree from its root. A root with no children falls through both branches and
        /// stays selected alone.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            foreach (object item in e.AddedItems)
            {
                FXPosition FXPositionObj = item as FXPosition;
                if (FXPositionObj.RootNode == null && FXPositionObj.ChildItems != null && FXPositionObj.ChildItems.Count > 0)
                {
                    SelectChildItems(FXPositionObj);
                }
                else if (FXPositionObj.RootNode != null)
                {
                    FXPosition rootNodeObj = GetRootNode(FXPositionObj);
                    if (rootNodeObj != null)
                    {
                        if (!this.positionsTreeListView.SelectedItems.Contains(item))
                        {
                            this.positionsTreeListView.SelectedItems.Remove(FXPositionObj);
                        }

                        SelectChildItems(rootNodeObj);
                    }
                }
            }

            // For each removed row, deselecting a root with children clears its descendants, and
            // deselecting any child clears the entire tree from its root, the root included.
            foreach (object item in e.RemovedItems)
            {
                FXPosition FXPositionObj = item as FXPosition;
                if (FXPositionObj.RootNode == null && FXPositionObj.ChildItems != null && FXPositionObj.ChildItems.Count > 0)
                {
                    DeSelectChildItems(FXPositionObj);
                }
                else if (FXPositionObj.RootNode != null)
                {
                    FXPosition rootNodeObj = GetRootNode(FXPositionObj);
                    if (rootNodeObj != null)
                    {
                        DeSelectChildItems(rootNodeObj);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the helper through its base type.
        /// </summary>
        public MonitoringChildViewHelperBase Helper
        {
            get
            {
                return this.helper as MonitoringChildViewHelperBase;
            }
        }
    }
}
