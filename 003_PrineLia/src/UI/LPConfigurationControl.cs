using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for LPConfigurationControl.xaml
    /// </summary>
    public partial class LPConfigurationControl : UserControl
    {
        /// <summary>
        /// Holds the rows bound to listBoxLP; it is replaced on every load, so the list box only
        /// sees changes made after ItemsSource is set again.
        /// </summary>
        protected ObservableCollection<LiquidityProvider> liquidityProviders;
        protected string errorMsg;
        /// <summary>
        /// Set only by ValidateControls, so the handlers that clear the error do nothing until a
        /// validation has failed once.
        /// </summary>
        private bool hasError = false;

        public LPConfigurationControl()
        {
            this.InitializeComponent();

            this.btnAllOn.Click += new RoutedEventHandler(OnAllOnClicked);
            this.btnAllOff.Click += new RoutedEventHandler(OnAllOffClicked);
            this.btnUp.Click += new RoutedEventHandler(OnUpClicked);
            this.btnDown.Click += new RoutedEventHandler(OnDownClicked);

            this.listBoxLP.SelectionChanged += new SelectionChangedEventHandler(OnListBoxLPSelectionChanged);

            this.listBoxLP.GotFocus += this.OnListBoxGotFocus;
            this.listBoxLP.LostFocus += this.OnListBoxLostFocus;

            // Registered with handledEventsToo set to true so the feedback handler still runs when
            // the list box has already marked the event handled.
            DragDropManager.AddGiveFeedbackHandler(listBoxLP, OnListBoxGiveFeedback, true);
            UIHelpers.SetValidationBinding(listBoxLP, ListBox.TagProperty);

            // Subclasses may overwrite this after base() returns, as PGCcyConfigControl does for
            // currencies.
            this.errorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_SWAP_LP_CONFIG_PROVIDE_ERROR");
        }

        public virtual void LoadLPConfiguration(LiquidityProviderConfigDetails LPConfigDetails)
        {
            if (LPConfigDetails == null)
            {
                throw new ArgumentException("LPConfigDetails");
            }

            //get the list of LPs from options
            Options appOptions = AppData.OptionsObj as Options;
            // The eligible providers come from the options rather than from the passed details, so
            // a saved provider that is no longer eligible is dropped here.
            List <string> allProviders = appOptions.FXIOptionsObj.GetRFSEnabledProvidersList();

            liquidityProviders = new ObservableCollection<LiquidityProvider>();

            //Add all the LPs and set the status passed

            if (allProviders != null && allProviders.Count > 0)
            {
                // With a saved order, every provider starts unchecked and only the saved selection
                // is switched on; without one, every eligible provider starts checked.
                if (LPConfigDetails.SortedProviders != null
                    && LPConfigDetails.SortedProviders.Count() > 0)
                { 
                    //if sorted providers are passed, sort the Providers list
                    //assuming sorted providers contains only the providers that are in the Providers list
                    //we have to eliminate in case it doesnt

                    //sorting refers to arranging the available list of providers in the order the 
                    //user specified in the options file
                    //However, it does not make any changes to the PriceSort / ProviderSort enum
                    //that is set separately
                    LoadSortedProviders(LPConfigDetails.SortedProviders, allProviders);

                    if (LPConfigDetails.SelectedProviders != null
                        && LPConfigDetails.SelectedProviders.Count() > 0)
                    {
                        //set the status to true for all the selected LPs
                        //only LPs currently selected are in the list of providers
                        //User might have selected some other provider priorly
                        //but later deselected it
                        foreach (string selectedProvider in LPConfigDetails.SelectedProviders)
                        {
                            // Names are matched exactly and case-sensitively; a selected name
                            // missing from the loaded list is skipped.
                            LiquidityProvider item = liquidityProviders
                                                        .Where(i => i.Name.Equals(selectedProvider))
                                                        .FirstOrDefault();
                            if (item != null)
                            {
                                item.Status = true;
                            }
                        }
                    }
                }
                else
                {
                    //user might not have specified the sort order
                    foreach (string lp in allProviders)
                    {
                        liquidityProviders.Add(new LiquidityProvider { Name = lp, Status = true });
                    }
                }
            }

            // Sorting by name replaces the user order, so a subclass returning true discards the
            // saved order on every load.
            if (this.SortProviders)
            {
                //sort the providers by name
                List<LiquidityProvider> sortedList = liquidityProviders.OrderBy(item => item.Name).ToList();
                liquidityProviders.Clear();
                // A new collection is built from the sorted copy, which is why ItemsSource is
                // assigned only after this step.
                liquidityProviders = new ObservableCollection<LiquidityProvider>(sortedList);
            }

            //so now, liquidityProviders would contain the list of available
            //LPs in the orer the user wants them to be aranged and with the
            //selected ones checked. !

            listBoxLP.ItemsSource = liquidityProviders;

            // Any value other than Price selects the provider radio button.
            if (LPConfigDetails.RFSPriceSortType == RFSPriceSortType.Price)
            {
                this.rbPricePriority.IsChecked = true;
            }
            else
            {
                this.rbProviderPriority.IsChecked = true;
            }

        }

        /// <summary>
        /// Fails when no row is checked, including when the list is empty; this also covers the
        /// case where no provider is eligible.
        /// </summary>
        public bool ValidateControls()
        {
            bool isValid = true;

            UIHelpers.ClearValidationError(listBoxLP);

            //Check if at least one provider is selected
            IEnumerable<LiquidityProvider> selectedProviders = liquidityProviders.Where(i => i.Status);

            if (selectedProviders.Count() < 1)
            {
                UIHelpers.SetValidationError(errorMsg, listBoxLP);
                isValid = false;
            }

            // Recorded so the All On and toggle handlers know whether a validation error is
            // showing and needs clearing.
            hasError = !isValid;

            return isValid;
        }

        public LiquidityProviderConfigDetails GetLPConfiguration()
        {
            // Returns null rather than partial details, so callers must check the result before
            // saving.
            if (!ValidateControls())
            {
                return null;
            }

            // Both sequences are lazy LINQ queries over the live collection, so reordering or
            // toggling after this call changes what the caller later enumerates.
            IEnumerable<String> sortedProviders = liquidityProviders.Select(i => i.Name);
            IEnumerable<String> selectedProviders = liquidityProviders.Where(i => i.Status).Select(i => i.Name);

            // IsChecked is a nullable bool; an unset or false price button both map to Provider.
            RFSPriceSortType priceSortType = (this.rbPricePriority.IsChecked.HasValue
                                              && this.rbPricePriority.IsChecked.Value)
                                             ? RFSPriceSortType.Price
                                             : RFSPriceSortType.Provider;

            LiquidityProviderConfigDetails details = 
                new LiquidityProviderConfigDetails(sortedProviders, selectedProviders, priceSortType);
            return details;
        }

        public void ApplyTheme()
        {

        }

        /// <summary>
        /// This could be used to modify the User Control based on some data/user Info
        /// available after the Login, which would not be known at the time of Initialization
        /// For eg. Global > AppData > User Permissions, which are updated from the server after
        /// login. So, would not be available at the time of UserControl Init
        /// </summary>
        public void InitializePostLogin()
        {
            // Runs after login because the permission is only known then; hiding the sort choice
            // leaves its radio buttons still read by GetLPConfiguration.
            if (!AppData.UserPermissionsObj.ShowRFSSwapFullBook)
            {
                this.gridProviderSortBy.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Base controls keep the saved order; a subclass returns true to show the list sorted by
        /// name.
        /// </summary>
        protected virtual bool SortProviders
        {
            get
            {
                return false;
            }
        }


        #region Private Functions
        private void LoadProviders(IEnumerable<string> Providers)
        {
            foreach (string lp in Providers)
            {
                liquidityProviders.Add(new LiquidityProvider { Name = lp });
            }
        }

        /// <summary>
        /// This function intersects the sorted provider - available providers to ensure
        /// that only those LPs are loaded which are currently eligible for RFS. The user
        /// might have sorted and saved a priorly eligible LP, which is after that flagged non-
        /// eligible for some reason. In such cases, the provider should not be loaded to the list
        /// !
        /// </summary>
        /// <param name="SortedProviders"></param>
        /// <param name="AvailableProviders"></param>
        private void LoadSortedProviders(IEnumerable<string> SortedProviders, 
                                            IEnumerable<string> AvailableProviders)
        {
            ////items that are in both lists ordered wrt sorted providers list
            IEnumerable<string> orderedProviders = SortedProviders.Intersect(AvailableProviders);
            // Intersect keeps the order of SortedProviders and drops duplicates; for saved order
            // C,A and eligible A,B,C this loads C then A.
            if (orderedProviders.Count() > 0)
            {
                LoadProviders(orderedProviders);
            }

            //now, items that are not part of sorted providers list appended to the end

            IEnumerable<string> nonSortedProviders = AvailableProviders.Except(SortedProviders);
            // Eligible providers missing from the saved order go after it in their options order;
            // continuing the example, B is appended last.
            if (nonSortedProviders.Count() > 0)
            {
                LoadProviders(nonSortedProviders);
            }
            
        }

        /// <summary>
        /// When the ListBox is clicked on, the dragging cursor is displayed
        /// Following function ensures that the cursor remains normal 
        /// not to be confused as dragging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            // Turns off the drag cursor when an item is clicked so the list does not look as if it
            // is being dragged.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }


        private void OnUpClicked(object sender, RoutedEventArgs e)
        {
            RadListBox lp = listBoxLP as RadListBox;
            int selectedIndex = lp.SelectedIndex;
            // The first row cannot move up, and -1 means nothing is selected.
            if (lp.SelectedIndex > 0)
            {
                LiquidityProvider toMove = lp.SelectedItem as LiquidityProvider;
                ObservableCollection<LiquidityProvider> LPs = lp.ItemsSource as ObservableCollection<LiquidityProvider>;
                // Remove shifts later rows, so the insert index is taken from the saved
                // selectedIndex instead of the live SelectedIndex.
                LPs.Remove(toMove);
                LPs.Insert(selectedIndex - 1, toMove);
                // Selection is set again because removing the item clears it; this keeps the moved
                // row selected for repeated clicks.
                lp.SelectedIndex = selectedIndex - 1;
            }
        }

        private void OnDownClicked(object sender, RoutedEventArgs e)
        {
            RadListBox lp = listBoxLP as RadListBox;
            // The last row cannot move down; with 4 rows, only indices 0 to 2 can.
            if (lp.SelectedIndex >= 0 &&
                lp.SelectedIndex < lp.Items.Count - 1)
            {
                int selectedIndex = lp.SelectedIndex;
                LiquidityProvider toMove = lp.SelectedItem as LiquidityProvider;
                ObservableCollection<LiquidityProvider> LPs = lp.ItemsSource as ObservableCollection<LiquidityProvider>;
                LPs.Remove(toMove);
                LPs.Insert(selectedIndex + 1, toMove);
                lp.SelectedIndex = selectedIndex + 1;
            }
        }

        private void OnListBoxLPSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Up and Down are enabled only for a single selected item, and only in a direction
            // where a move is possible.
            if (listBoxLP.Items.Count > 0 && listBoxLP.SelectedItems.Count == 1)
            {
                object selectedItem = listBoxLP.SelectedItems[0];
                object firstItem = listBoxLP.Items[0];
                object lastItem = listBoxLP.Items[listBoxLP.Items.Count - 1];

                if (listBoxLP.SelectedItems.Count > 0)
                {
                    btnUp.IsEnabled = (firstItem != selectedItem);
                    btnDown.IsEnabled = (lastItem != selectedItem);
                }
            }
            else
            {
                btnUp.IsEnabled = false;
                btnDown.IsEnabled = false;
            }
        }

        private void OnAllOffClicked(object sender, RoutedEventArgs e)
        {
            if (liquidityProviders != null && liquidityProviders.Count > 0)
            {
                foreach (LiquidityProvider lp in liquidityProviders)
                {
                    lp.Status = false;
                }
            }
        }

        private void OnAllOnClicked(object sender, RoutedEventArgs e)
        {
            if (liquidityProviders != null && liquidityProviders.Count > 0)
            {
                foreach (LiquidityProvider lp in liquidityProviders)
                {
                    lp.Status = true;
                }

                // Checking every row makes the list valid again, so a showing error is cleared
                // without validating again.
                if (hasError)
                {
                    UIHelpers.ClearValidationError(listBoxLP);
                }
            }
        }

        /// <summary>
        /// Wired to the toggle Checked event in the template; unchecking never clears the error.
        /// </summary>
        private void OnProviderSelected(object sender, RoutedEventArgs e)
        {
            if (hasError)
            {
                UIHelpers.ClearValidationError(listBoxLP);
            }
        }

        private void OnListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                var senderControl = sender as RadListBox;
                senderControl.BorderBrush = Application.Current.Resources["FXIListBoxBorderColor"]
                    as SolidColorBrush;
            }
        }

        private void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                var senderControl = sender as RadListBox;
                senderControl.BorderBrush = Application.Current.Resources["FXIListBoxFocusedBorderBrushColor"]
                    as SolidColorBrush;
            }
        }
        #endregion
    }

    public class RfsSPORLPConfigurationControl : LPConfigurationControl
    {
        public RfsSPORLPConfigurationControl() : base()
        {
            // Both header rows are shrunk to 8-pixel spacers, which hides the Providers header and
            // the sort-by row.
            this.rowLPHeader.Height = new GridLength(8, GridUnitType.Pixel);
            this.rowSortBy.Height = new GridLength(8, GridUnitType.Pixel);
            this.rowLPConfigContent.Height = new GridLength(1, GridUnitType.Star);
            this.borderRoot.Height = 270;
            this.listBoxLP.Height = 180;

            //hide the following controls,
            //up / down is not used as list is sorted anyway
            this.btnUp.Visibility = Visibility.Collapsed;
            this.btnDown.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This list is always shown sorted by name, so the saved user order is not kept.
        /// </summary>
        protected override bool SortProviders
        {
            get
            {
                return true;
            }
        }
    }
}
