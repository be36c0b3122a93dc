namespace PrineLia.UI
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BrameVan.Common.OrderManagement;
    using BrameVan.Portable.GlobalData;
    using System.Collections.Generic;
    using BrameVan;
    
    #endregion
    
    /// <summary>
    /// Class that represents the RFS swap points view of the FXIPro application
    /// </summary>
    public partial class RFSSwapPointsBoard : UserControl, IDealingViewBase
    {
        #region Member Variables

        /// <summary>
        /// Holds the four child panels in grid order, top-left, top-right, bottom-left,
        /// bottom-right; layout save and restore match entries by this index.
        /// </summary>
        private List<RFSSwapPointsView> swapPointsViewCollection;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RFSSwapPointsBoard class.
        /// </summary>
        public RFSSwapPointsBoard()
        {
            // InitializeComponent must run first so the named child views exist before Initialize
            // collects them.
            this.InitializeComponent();
            this.Initialize();
          }

        #endregion

      #region Public Methods & Properties

        /// <summary>
        /// Initializes the user control once the login was successful
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            // Removing the handler before the finally block adds it back keeps exactly one
            // subscription per panel, even when this method runs after every login.
            try
            {
                foreach (var rfs in this.swapPointsViewCollection)
                {
                    // Each panel subscribes to the points store here, so no live updates arrive
                    // before login.
                    rfs.InitializePostLogin();
                    rfs.SwapPointControlClicked -= this.OnSwapPointControlClicked;
                }
            }
            finally
            {
                // Runs even if a panel throws during post-login setup, so clicks on every panel
                // are still forwarded.
                foreach (var rfs in this.swapPointsViewCollection)
                {
                    rfs.SwapPointControlClicked += this.OnSwapPointControlClicked;
                }
            }
        }

        /// <summary>
        /// In compact OCX layout only the top-left panel stays visible; any other layout shows all
        /// four panels again.
        /// </summary>
        public void UpdateOCXLayout(bool AnimationRequired)
        {
            // Exact type match, so a type derived from CompactOCXLayout takes the else branch.
            if (AppData.CurrentLayout.GetType() == typeof(CompactOCXLayout))
            {
                //In OCX mode, hide half of the priceboards to reduce width
                
                if (this.priceGridContainer.RowDefinitions.Count >= 2)
                {
                    // A zero height collapses the bottom row while its panels stay alive and
                    // subscribed.
                    this.priceGridContainer.RowDefinitions[1].Height = new GridLength(0);
                }

                if (this.priceGridContainer.ColumnDefinitions.Count >= 2)
                {
                    this.priceGridContainer.ColumnDefinitions[1].Width = new GridLength(0);
                }
            }
            else
            {
                if (this.priceGridContainer.RowDefinitions.Count >= 2)
                {
                    // Restores the equal star sizing declared in the XAML.
                    this.priceGridContainer.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }

                if (this.priceGridContainer.ColumnDefinitions.Count >= 2)
                {
                    this.priceGridContainer.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Applies the color-scheme and theme of the application to this instance of the user control.
        /// </summary>
        public void ApplyTheme()
        {
            foreach (var rfs in this.swapPointsViewCollection)
            {
                rfs.ApplyTheme();
            }
        }

        /// <summary>
        /// Applies changes to the Options to the user control
        /// </summary>
        public void ApplySettings()
        {
            foreach (var rfs in this.swapPointsViewCollection)
            {
                rfs.ApplySettings();
            }
        }

        /// <summary>
        /// Displays status- success/fail when the order is submitted
        /// </summary>
        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
        }

        /// <summary>
        /// Provides information about the configuration of the dealing view
        /// </summary>
        public List<RFSSwapPointsViewLayout> GetLayoutDetails()
        {
            // One entry per panel in grid order; RestoreLayout reads them back by that same index.
            List<RFSSwapPointsViewLayout> list = new List<RFSSwapPointsViewLayout>();

            for (int i = 0; i < this.swapPointsViewCollection.Count; i++)
            {
                if (this.swapPointsViewCollection[i] != null)
                {
                    list.Add(this.swapPointsViewCollection[i].GetLayoutDetails());
                }
            }

            return list;
        }

        public void CreateDefaultLayout()
        {
        }

        /// <summary>
        /// Restores the layout of the dealing view based on the previously saved configuration
        /// </summary>
        public void RestoreLayout(List<RFSSwapPointsViewLayout> LayoutObj)
        {
            // If the saved list is shorter than the panel count, or null, the remaining panels get
            // a null layout and fall back to the first configured pair.
            for (int i = 0; i < swapPointsViewCollection.Count; i++)
            {
                if (this.swapPointsViewCollection[i] != null)
                {
                    RFSSwapPointsViewLayout viewLayout = null;
                    if (LayoutObj != null && LayoutObj.Count > i)
                    {
                        viewLayout = LayoutObj[i];
                    }

                    this.swapPointsViewCollection[i].RestoreLayout(viewLayout);
                }
            }
        }

        /// <summary>
        /// Gets the type of this dealing view
        /// </summary>
        public FXIViews FXIView
        {
            get
            {
                return FXIViews.RFSWithSwapPoints;
            }
        }

        /// <summary>
        /// Clears prices on all the child panels
        /// </summary>
        public void ClearPrices()
        {
            foreach (var rfs in this.swapPointsViewCollection)
            {
                rfs.ClearPoints();
            }
        }
  
        /// <summary>
        /// Releases resources held by the view as the application is closing.
        /// </summary>
        public void ReleaseResources()
        {
            foreach (var rfs in this.swapPointsViewCollection)
            {
                // Detaches only the board's click forwarding; each panel's subscription to the
                // points store is left as it is.
                rfs.SwapPointControlClicked -= this.OnSwapPointControlClicked;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event that is triggered to update the layout values in the UI Layout
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        /// <summary>
        /// Event that is triggered to submit order to OMS
        /// </summary>
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;

        /// <summary>
        /// Event triggered to request the main window to send the 'TradingRequestReady' notification to OMS
        /// </summary>
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;

        /// <summary>
        /// Event triggered to request the main window to bundle the orders and submit to the OMS as an atomic operation. 
        /// </summary>
        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        /// <summary>
        /// Event that is triggered when a swap points control of a child panel is clicked
        /// </summary>
        public event EventHandler<SwapPointsLinkEventArgs> SwapPointControlClicked;

        #endregion

        #region Member Methods

        /// <summary>
        /// Initializes the UserControl.
        /// </summary>
        private void Initialize()
        {            
            // The order here must match the order GetLayoutDetails writes and RestoreLayout reads.
            this.swapPointsViewCollection = new List<RFSSwapPointsView>();
            this.swapPointsViewCollection.Add(this.rfsSwapPointsView1);
            this.swapPointsViewCollection.Add(this.rfsSwapPointsView2);
            this.swapPointsViewCollection.Add(this.rfsSwapPointsView3);
            this.swapPointsViewCollection.Add(this.rfsSwapPointsView4);
        }

        private void OnSwapPointControlClicked(object sender, SwapPointsLinkEventArgs e)
        {
            // Re-raised with the board as the sender, so listeners do not see which panel raised
            // it.
            if (this.SwapPointControlClicked != null)
            {
                this.SwapPointControlClicked(this, e);
            }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            
        }

        public void HandlePreferredProviderChange()
        {
        }

        public void HandleNumberFormattingChange()
        {
        }
        /// <summary>
        /// Sets the focus on this user control.
        /// </summary>
        public void SetFocus()
        {
        }
        public void EnablAdvancedTrading(bool Enable)
        {
        }
        #endregion
    }
}
