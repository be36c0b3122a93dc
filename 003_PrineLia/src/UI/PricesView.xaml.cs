using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using System.Collections.Generic;
using System.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Is a user control that hosts the price view controls.
    /// </summary>
    public partial class PricesView : UserControl
    {
        /// <summary>
        /// Stores the owner window.
        /// </summary>
        private FXIPanel ownerWindow;

        /// <summary>
        /// Stores the hosted price view controls.
        /// </summary>
        private List<PricesViewControl> pricesViewControls;

        /// <summary>
        /// Exposes an event to handle dealing view configuration update.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;

        /// <summary>
        /// Initializes a new instance of the <see cref="PricesView" /> class.
        /// </summary>
        public PricesView()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Initializes the data once a user logs in.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            ownerWindow = OwnerWindow as FXIPanel;
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.InitializePostLogin();
            }
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        public void ApplyTheme()
        {
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.ApplyTheme();
            }
        }

        /// <summary>
        /// Applies the settings.
        /// </summary>
        public void ApplySettings()
        {
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.ApplySettings();
            }
        }

        /// <summary>
        /// Methods handles number formatting change.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.HandleNumberFormattingChange();
            }
        }

        /// <summary>
        /// Clears the prices.
        /// </summary>
        public void ClearPrices()
        {
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.ClearPrices();
            }
        }

        /// <summary>
        /// Methods releases resources.
        /// </summary>
        public void ReleaseResources()
        {
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                pricesViewControlObj.ReleaseResources();
            }
        }

        /// <summary>
        /// Gets the layout details.
        /// </summary>
        /// <returns>Layout</returns>
        public PricesViewLayout GetLayoutDetails()
        {
            // Pairs are appended in the order of the control list, so the first control's pairs
            // come first. RestoreLayout depends on that same order when it slices the list back.
            PricesViewLayout layout = new PricesViewLayout();

            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                layout.CcyPairs.AddRange(pricesViewControlObj.GetLayoutDetails());
            }

            return layout;
        }

        /// <summary>
        /// Restores the ccy pairs in the control based on a previous state.
        /// </summary>
        /// <param name="LayoutObj">The layout.</param>
        public void RestoreLayout(PricesViewLayout LayoutObj)
        {
            if (LayoutObj == null)
            {
                LayoutObj = new PricesViewLayout();
            }

            // Two panels of eight pairs each make sixteen. Layouts with more entries keep only the
            // first sixteen.
            int ccyPairCount = 16;
            if (LayoutObj.CcyPairs.Count < ccyPairCount)
            {
                // Short layouts are padded by appending to the pairs already saved. Existing
                // entries keep their positions.
                Options options = AppData.OptionsObj as Options;
                List<string> ccyPairs = options.FXIOptionsObj.GetCcyPairList();
                if (ccyPairs.Count < ccyPairCount)
                {
                    // When the option list is shorter than sixteen, it is appended whole,
                    // repeatedly. For example, five pairs added to an empty layout give 5, 10, 15
                    // and then 20 entries, and the last four are never shown.
                    while (ccyPairs.Count > 0 && LayoutObj.CcyPairs.Count < ccyPairCount)
                    {
                        LayoutObj.CcyPairs.AddRange(ccyPairs);
                    }
                }
                else
                {
                    // When the option list has sixteen or more pairs, only its first sixteen are
                    // appended. For example, ten saved pairs plus sixteen gives twenty-six
                    // entries, and the panels show the ten saved pairs followed by the first six
                    // options.
                    LayoutObj.CcyPairs.AddRange(ccyPairs.GetRange(0, ccyPairCount));
                }
            }

            int counter = 0;
            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                // Each control takes the next eight entries: the first control gets entries 0 to 7
                // and the second gets 8 to 15. With no option pairs to pad from, a control takes
                // only the entries that are left.
                List<string> ccyPairs = LayoutObj.CcyPairs.GetRange(counter, System.Math.Min(8, LayoutObj.CcyPairs.Count - counter));
                pricesViewControlObj.RestoreLayout(ccyPairs);
                counter = counter + ccyPairs.Count;
            }
        }

        /// <summary>
        /// Occurs when the DealingViewConfigUpdated event is invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DealingViewConfigUpdateEventArgs"/> instance containing the event data.</param>
        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            // The event is re-raised with this view as the sender, so listeners see the view
            // rather than the child panel that changed.
            if (DealingViewConfigUpdated != null)
            {
                DealingViewConfigUpdated(this, e);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // The order in this list fixes which panel receives which half of the saved pairs. It
            // must match the order used by GetLayoutDetails.
            pricesViewControls = new List<PricesViewControl>();
            pricesViewControls.Add(pricesViewControl1);
            pricesViewControls.Add(pricesViewControl2);

            foreach (PricesViewControl pricesViewControlObj in pricesViewControls)
            {
                // The view subscribes once, here, and every public method then fans out over this
                // same list.
                pricesViewControlObj.DealingViewConfigUpdated += OnDealingViewConfigUpdated;
            }
        }
    }
}
