/*
 * Shows swap points for one currency pair. A combo box picks the pair, and eight child controls
 * each show bid and offer points for one tenor. Choosing a pair clears the children and subscribes
 * to that pair in the shared SwapPointsDataStore singleton. Store updates that name the current
 * pair are posted to the UI thread, where UpdateUI copies the store's per-tenor values into the
 * children. A click on a child is raised outward as a pair plus near and far tenor. The
 * suspendNotifications flag stops LoadData's rebuild of the combo from re-entering SetCcyPair.
 * Initialize runs in the constructor and builds the child list that every other method walks.
 */
namespace PrineLia.UI
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using BrameVan.Common.Data;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;
    using System.Linq;

    #endregion
    
    public partial class RFSSwapPointsView : UserControl
    {
        #region Member Variables

        /// <summary>
        /// True only while LoadData rebuilds the combo items. OnCcyPairSelectionChanged returns at
        /// once while it is set.
        /// </summary>
        private bool suspendNotifications = false;
        /// <summary>
        /// Set only by SetCcyPair. It filters store updates and is the key UpdateUI reads from the
        /// store, so it can differ from the combo text until SetCcyPair runs.
        /// </summary>
        private string ccyPair;
        /// <summary>
        /// Children in display order, built by Initialize. The child at index i receives the i-th
        /// tenor.
        /// </summary>
        private List<SwapPointsControl> swapPointsControlList = null;
        /// <summary>
        /// One delegate to UpdateUI, created once and posted to the dispatcher on every matching
        /// update.
        /// </summary>
        private Action uiUpdater;

        /// <summary>
        /// Swapped by the focus handlers. Initialize loads them, and ApplyTheme reloads them so
        /// later focus changes use the new theme's brushes.
        /// </summary>
        private Brush borderNormalColor;
        private Brush borderHighlightColor;
        #endregion
        
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RFSSwapPointsView class.
        /// </summary>
        public RFSSwapPointsView()
        {
            this.InitializeComponent();
            this.Initialize();
        }

        #endregion

        #region Public Methods & Properties

        /// <summary>
        /// Event that is triggered when a swap points control is clicked
        /// </summary>
        public event EventHandler<SwapPointsLinkEventArgs> SwapPointControlClicked;

        public void SetCcyPair(string CcyPairText)
        {
            this.ccyPair = CcyPairText;
            // Clearing before subscribing removes the previous pair's points. The children stay
            // empty until an update for the new pair reaches UpdateUI. The combo selection is not
            // touched here.
            this.Clear();
            SwapPointsDataStore.GetInstance().MakeSubscription(this.ccyPair);
        }

        /// <summary>
        /// Restores the layout of the view based on the previously saved settings
        /// </summary>
        public void RestoreLayout(RFSSwapPointsViewLayout LayoutObj)
        {
            Options optionsObj = AppData.OptionsObj as Options;

            try
            {
                if (optionsObj != null)
                {
                    List<string> CcyPairList = optionsObj.FXIOptionsObj.GetCcyPairList();
                    // Fallback when the saved layout is null, has no pair name, or names a pair no
                    // longer configured. Example: with a configured list of EURUSD and USDJPY and
                    // a saved GBPUSD, EURUSD is shown. An empty list throws here, and the empty
                    // catch swallows that error.
                    string SelectedCcyPair = CcyPairList[0];

                    if (LayoutObj != null && LayoutObj.CcyPairTenorObj != null && !string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.CcyPairName)
                        && CcyPairList.Contains(LayoutObj.CcyPairTenorObj.CcyPairName))
                    {
                        SelectedCcyPair = LayoutObj.CcyPairTenorObj.CcyPairName;
                    }

                    // LoadData fills and selects the combo before SetCcyPair subscribes, so the
                    // combo and the subscription agree.
                    this.LoadData(SelectedCcyPair);
                    this.SetCcyPair(SelectedCcyPair);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Initializes the user control once the login was successful
        /// </summary>
        public void InitializePostLogin()
        {
            try
            {
                // Removing before adding keeps a single subscription when InitializePostLogin runs
                // more than once. The finally block re-adds the handler even if the removal
                // throws.
                SwapPointsDataStore.GetInstance().PointsUpdateReceived -= new EventHandler<SwapPointsUpdateArgs>(this.OnPointsUpdateReceived);
            }
            catch (Exception)
            {
            }
            finally
            {
                SwapPointsDataStore.GetInstance().PointsUpdateReceived += new EventHandler<SwapPointsUpdateArgs>(this.OnPointsUpdateReceived);
            }

        }

        /// <summary>
        /// Releases resources held by the view as the application is closing.
        /// </summary>
        public void ReleaseResources()
        {
            // Detaches the store handler and the child click handlers. The combo and focus
            // handlers attached in Initialize stay attached.
            SwapPointsDataStore.GetInstance().PointsUpdateReceived -= new EventHandler<SwapPointsUpdateArgs>(this.OnPointsUpdateReceived);

            for (int loopIdx = 0; loopIdx < this.swapPointsControlList.Count; loopIdx++)
            {
                this.swapPointsControlList[loopIdx].Clicked -= new EventHandler(this.OnSwapPointsControlClicked);
            }
        }

        /// <summary>
        /// Clears prices on the child panel
        /// </summary>
        public void ClearPoints()
        {
            this.Clear();
        }
 
        /// <summary>
        /// Applies the color-scheme and theme of the application to this instance of the user control.
        /// </summary>
        public void ApplyTheme()
        {
            // Resources are looked up by key. A missing key, or a value of another type, gives
            // null through the as cast.
            this.comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            this.borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
            this.borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

            this.pointsViewBorder.BorderBrush = this.borderNormalColor;

            this.pointsViewGrid.Background = Application.Current.Resources["pgBackground"] as SolidColorBrush;

            Rectangle sep1 = this.separator1;
            Rectangle sep2 = this.separator2;
            Rectangle sep3 = this.separator3;
            Rectangle sep4 = this.separator4;
            Rectangle sep5 = this.separator5;
            Rectangle sep6 = this.separator6;
            Rectangle sep7 = this.separator7;

            // A single separator brush is assigned to all seven separators.
            SolidColorBrush brush = Application.Current.Resources["sppSeparatorBackground"] as SolidColorBrush;
            int i;
            Brush brushToSet = brush;
            sep7.Fill = brush;
            sep1.Fill = sep2.Fill = sep3.Fill = sep4.Fill = sep5.Fill = sep6.Fill = brushToSet;

            // Each child then applies the theme to itself.
            for (i = 0; i < this.swapPointsControlList.Count; i++)
            {
                this.swapPointsControlList[i].ApplyTheme();
            }
        }

        /// <summary>
        /// Applies changes to the Options to the user control
        /// </summary>
        public void ApplySettings()
        {
            // Requires a selected item, because ToString is called on it. The current pair is kept
            // if it is still configured; otherwise LoadData falls back to the first pair.
            string SelectCcyText = this.comboCcyPair.SelectedItem.ToString();

            this.LoadData(SelectCcyText);
            this.SetCcyPair(this.comboCcyPair.Text);
        }

        /// <summary>
        /// Provides information about the configuration of the dealing view
        /// </summary>
        internal RFSSwapPointsViewLayout GetLayoutDetails()
        {
            // The nested initializer has no new, so it sets CcyPairName on a CcyPairTenorObj that
            // the layout's constructor must already have created. Only the pair name is saved.
            return new RFSSwapPointsViewLayout()
            {
                CcyPairTenorObj = 
                {
                    CcyPairName = this.comboCcyPair.Text
                }
            };
        }

        #endregion

        #region Member Methods

        /// <summary>
        /// Initializes the UserControl.
        /// </summary>
        private void Initialize()
        {
            // Lets a click move keyboard focus to this panel, which drives the border highlight.
            this.Focusable = true;
            this.uiUpdater = this.UpdateUI;
            this.swapPointsControlList = new List<SwapPointsControl>();
            this.swapPointsControlList.Add(this.pointsControl1);
            this.swapPointsControlList.Add(this.pointsControl2);
            this.swapPointsControlList.Add(this.pointsControl3);
            this.swapPointsControlList.Add(this.pointsControl4);
            this.swapPointsControlList.Add(this.pointsControl5);
            this.swapPointsControlList.Add(this.pointsControl6);
            this.swapPointsControlList.Add(this.pointsControl7);
            this.swapPointsControlList.Add(this.pointsControl8);

            // Tenors are given out by position. There are eight controls and eight tenors, so each
            // control gets its own. Any control beyond the eighth would repeat the last tenor,
            // "1Y".
            string tenors = "ON;TN;SN;1M;3M;6M;9M;1Y";
            List<string> availableTenors = tenors.Split(new char[] { ';' }).ToList<string>();
            int s = 0;
            foreach(var swapPoints in this.swapPointsControlList)
            {
                if(s < availableTenors.Count)
                {
                    swapPoints.Tenor = availableTenors[s++];
                }
                else
                {
                    swapPoints.Tenor = availableTenors[availableTenors.Count - 1];
                }
            }

            this.ConnectToEvents();

            this.borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
            this.borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

            // GotFocus and LostFocus are routed events that bubble from child elements. Focus on
            // the combo or a child therefore highlights the whole panel.
            this.GotFocus += this.OnGotFocus;
            this.LostFocus += this.OnLostFocus;
            this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
       }

        /// <summary>
        /// Remove-then-add, with the adds in finally, leaves exactly one subscription per handler
        /// however often this runs.
        /// </summary>
        private void ConnectToEvents()
        {
            try
            {
                this.comboCcyPair.SelectedIndexChanged -= new EventHandler(this.OnCcyPairSelectionChanged);
                this.comboCcyPair.ItemNotFoundInList -= new FXIComboBoxValidateEventHandler(this.OnCcyPairNotFoundInList);

                for (int loopIdx = 0; loopIdx < this.swapPointsControlList.Count; loopIdx++)
                {
                    this.swapPointsControlList[loopIdx].Clicked -= new EventHandler(this.OnSwapPointsControlClicked);
                }
            }
            finally
            {
                this.comboCcyPair.SelectedIndexChanged += new EventHandler(this.OnCcyPairSelectionChanged);
                this.comboCcyPair.ItemNotFoundInList += new FXIComboBoxValidateEventHandler(this.OnCcyPairNotFoundInList);

                for (int loopIdx = 0; loopIdx < this.swapPointsControlList.Count; loopIdx++)
                {
                    this.swapPointsControlList[loopIdx].Clicked += new EventHandler(this.OnSwapPointsControlClicked);
                }
            }
        }

        private void LoadData(string SelectedCcyPairText)
        {
            // This clear runs with suspendNotifications set, so a selection change it raises
            // is ignored by OnCcyPairSelectionChanged.
            this.suspendNotifications = true;
            comboCcyPair.Items.Clear();
            Options optionsObj = AppData.OptionsObj as Options;

            try
            {
                if (optionsObj != null)
                {
                    this.suspendNotifications = true;

                    if (this.comboCcyPair.Items != null && this.comboCcyPair.Items.Count > 0)
                    {
                        this.comboCcyPair.Items.Clear();
                    }

                    List<string> CcyPairList = optionsObj.FXIOptionsObj.GetCcyPairList();

                    foreach (var ccyPair in CcyPairList)
                    {
                        this.comboCcyPair.Items.Add(ccyPair);
                    }

                    // Example: an empty or unknown text selects the first configured pair. An
                    // empty list throws here. The finally block still resets the flag, and the
                    // exception reaches the caller: RestoreLayout swallows it, ApplySettings does
                    // not.
                    if (string.IsNullOrEmpty(SelectedCcyPairText) || !CcyPairList.Contains(SelectedCcyPairText))
                    {
                        SelectedCcyPairText = CcyPairList[0];
                    }

                    // Any selection event this raises is ignored because the flag is still set.
                    // Callers invoke SetCcyPair themselves afterwards.
                    this.comboCcyPair.SelectedItem = SelectedCcyPairText;
                }
            }
            finally
            {
                // Reset in finally, so a throw cannot leave selection changes permanently ignored.
                suspendNotifications = false;
            }
        }

        private void Clear()
        {
            for (int loopIdx = 0; loopIdx < this.swapPointsControlList.Count; loopIdx++)
            {
                this.swapPointsControlList[loopIdx].Clear();
            }
        }

        private void UpdateUI()
        {
            // Runs on the dispatcher thread and reads ccyPair at that moment. If the pair changed
            // after the update was posted, the newer pair's data is shown.
            Dictionary<string, DisplaySwapPointsData> displayPoints = SwapPointsDataStore.GetInstance().GetSwapPoints(ccyPair);

            foreach (SwapPointsControl swapPoints in this.swapPointsControlList)
            {
                string bidPts = "--";
                string offerPts = "--";

                // A null dictionary, a missing tenor, or a null entry all leave "--". Example: if
                // the store holds only 1M, the 1M control shows its points and the other seven
                // show "--".
                if (displayPoints != null && displayPoints.ContainsKey(swapPoints.Tenor))
                {
                    DisplaySwapPointsData point = displayPoints[swapPoints.Tenor];
                    
                    if(point != null)
                    {
                        bidPts = point.DisplayBidPoints;
                        offerPts = point.DisplayOfferPoints;
                    }
                }
                
                swapPoints.BidPoints = bidPts;
                swapPoints.OfferPoints = offerPts;
            }
        }

        #endregion

        #region Events Raisers
        
        #region External Events Raisers

        private void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            if (this.suspendNotifications)
            {
                return;
            }

            // Only user-driven changes reach this line, because LoadData raises the flag around
            // its own changes.
            this.SetCcyPair(this.comboCcyPair.Text);
        }

        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Builds a warning from the display-text resource and marks the event cancelled. How
            // the combo reacts to Cancel is up to the combo.
            e = new FXIComboBoxValidateEventArgs();

            string validationErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID");
            string windowTitle = ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow validationErrorWindow = new FXIAlertWindow(windowTitle, validationErrorMsg, AlertImages.Warning);
            validationErrorWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);

            e.Cancel = true;
        }
        
        private void OnPointsUpdateReceived(object sender, SwapPointsUpdateArgs e)
        {
            // May be raised by the store on any thread. Only updates that list the current pair
            // post work to the UI thread; BeginInvoke returns without waiting.
            if (e == null || !e.CcyPairs.Contains(ccyPair))
            {
                return;
            }

            this.Dispatcher.BeginInvoke(this.uiUpdater);
        }

        private void OnSwapPointsControlClicked(object sender, EventArgs e)
        {
            SwapPointsControl spcontrol = sender as SwapPointsControl;

            if (spcontrol == null)
            {
                return;
            }

            // A tenor that is not a shortcut becomes a spot-to-tenor link, for example SPOT to 6M.
            // For shortcut tenors, RFSUtils supplies both ends.
            string nearTenor = "SPOT";
            string farTenor = string.Empty;

            if (RFSUtils.IsValidTenorShortcut(spcontrol.Tenor))
            {
                RFSUtils.GetNearAndFarTenorForTenorShortCut(spcontrol.Tenor, out nearTenor, out farTenor);
            }
            else
            {
                farTenor = spcontrol.Tenor;
            }

            // Raised only when there is a listener, both tenors are non-blank, and the tenor is
            // not "--". The sender is the clicked child, and the pair comes from the combo text
            // rather than the ccyPair field.
            if (this.SwapPointControlClicked != null && !string.IsNullOrWhiteSpace(nearTenor) && !string.IsNullOrWhiteSpace(farTenor) && spcontrol.Tenor != "--")
            {
                this.SwapPointControlClicked(spcontrol, new SwapPointsLinkEventArgs() { CcyPair = this.comboCcyPair.Text, NearTenor = nearTenor, FarTenor = farTenor });
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Resets the border to the normal brush when focus leaves the panel or one of its
            // children.
            this.pointsViewBorder.BorderBrush = this.borderNormalColor;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            this.pointsViewBorder.BorderBrush = this.borderHighlightColor;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Skipping Focus when focus is already inside keeps a click from taking focus away
            // from the combo.
            if (!this.IsKeyboardFocusWithin)
            {
                this.Focus();
            }
        }

        #endregion

        #endregion
    }
}
