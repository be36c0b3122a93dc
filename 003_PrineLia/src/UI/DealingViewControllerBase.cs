/*
 * Drives one or two FX price grids for a dealing view and turns their price clicks into order
 * requests. Construction runs the subclass's factory methods for the order request builder and the
 * grids, collects the grids in fxPriceGrids with the primary one first, then attaches one handler
 * per grid event. A price click goes through the builder, and when it yields a request it is
 * raised as OrderSubmissionRequested; config changes are relayed unchanged. Most other public
 * methods pass the call on to every grid in the list, and layout save and restore pair list
 * entries with grids by position.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using BrameVan.Common.OrderManagement;

    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using BrameVan.Common.RefData;
    using BrameVan;

    /// <summary>
    /// Implements methods to perform Dealing  View function and interaction.
    /// </summary>
    public abstract class DealingViewControllerBase
    {
        /// <summary>
        /// Raised with this controller as sender whenever any grid in fxPriceGrids reports a config
        /// change; the event arguments are passed through unchanged.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        /// <summary>
        /// Raised only when a price click produces a non-null order request from
        /// orderRequestBuilder.
        /// </summary>
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;

        /// <summary>
        /// Holds PriceGrid Object.
        /// </summary>
        protected FXPriceGrid fxPriceGrid;

        /// <summary>
        /// Holds Order request builder object.
        /// </summary>
        protected FXPriceGridOrderRequestBuilder orderRequestBuilder;

        /// <summary>
        /// Holds the optional second PriceGrid object, which is excluded from panel linking.
        /// </summary>
        protected FXPriceGrid fxPriceGrid2;

        /// <summary>
        /// Creates objects of the classes which take care of creating the order request.        
        /// </summary>
        protected abstract void CreateOrderRequestBuilder();

        /// <summary>
        /// Creates objects of FX Price Grid views.
        /// </summary>
        protected abstract void CreatePriceGrid();

        /// <summary>
        /// Supplies the DealtAmount saved for one grid by GetLayoutDetails; RestoreLayout later
        /// loads a value containing ';' as is and formats any other non-blank value.
        /// </summary>
        protected abstract string GetAmountForLayoutDetails(FXPriceGrid FXPriceGridObj);

        /// <summary>
        /// List of FXPriceGrid instances handled by this controller instance.
        /// </summary>
        protected List<FXPriceGrid> fxPriceGrids = new List<FXPriceGrid>();

        /// <summary>
        /// Creates and initializes the order request builder and the price grids.
        /// </summary>
        public DealingViewControllerBase()
        {
            // The abstract factory methods run here, before any derived constructor body, so
            // overrides must not depend on fields that the derived constructor assigns.
            this.Initialize();
        }

        /// <summary>
        /// Primary grid; ChangeCcyPair acts only on this one and not on fxPriceGrid2.
        /// </summary>
        public FXPriceGrid PriceGrid
        {
            get { return this.fxPriceGrid; }
        }

        /// <summary>
        /// Gets the collection of FX Price Grids.
        /// </summary>
        public List<FXPriceGrid> PriceGrids
        {
            get { return this.fxPriceGrids; }
        }



        /// <summary>
        /// Initializes the order request builder and the price grids and subscribes to their events.
        /// </summary>
        private void Initialize()
        {
            this.CreateOrderRequestBuilder();
            this.CreatePriceGrid();
            // The primary grid is always at index 0, which is the order that GetLayoutDetails and
            // RestoreLayout rely on.
            this.fxPriceGrids.Add(this.fxPriceGrid);

            // A subclass creates fxPriceGrid2 inside CreatePriceGrid if it wants a second grid;
            // that grid is kept out of panel linking and placed second in the list.
            if (this.fxPriceGrid2 != null)
            {
                this.fxPriceGrid2.ExcludeFromPanelLinking = true;
                this.fxPriceGrids.Add(this.fxPriceGrid2);
            }

            this.SubscribeToEvents();
        }

        public void ChangeCcyPair(string NewCcyPair)
        {
            this.fxPriceGrid.ChangeCcyPair(NewCcyPair);
        }

        /// <summary>
        /// Returns one entry per grid in fxPriceGrids order, so a controller with a second grid
        /// yields two entries until InitializePostLogin removes that grid, and one entry after.
        /// </summary>
        public List<CcyPairTenor> GetLayoutDetails()
        {
            List<CcyPairTenor> CcyPairTenorList = new List<CcyPairTenor>();
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                CcyPairTenorList.Add(this.GetLayoutDetails(PriceGrid));
            }

            return CcyPairTenorList;
        }

        /// <summary>
        /// Pairs entries with grids by position: entry 0 restores the primary grid and entry 1 the
        /// second grid. The list needs at least as many entries as there are grids or the indexing
        /// throws, and extra entries are ignored.
        /// </summary>
        public void RestoreLayout(List<CcyPairTenor> CcyPairTenorList)
        {
            int Idx = 0;
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                this.RestoreLayout(PriceGrid, CcyPairTenorList[Idx]);
                Idx++;
            }
        }

        /// <summary>
        /// Performs actions after successful login and initializes the price grids with the provider list.
        /// </summary>
        /// <param name="ProviderList">Providers to subscribe prices from.</param>
        public void InitializePostLogin(List<string> ProviderList)
        {
            // When the trade tick module is not hidden, the second grid is dropped before login
            // setup: it leaves the list and its handlers are detached, so later fan-out and layout
            // calls cover only the primary grid.
            if (!AppData.UserPermissionsObj.HideTradeTickModule && this.fxPriceGrid2 != null)
            {
                this.fxPriceGrids.Remove(this.fxPriceGrid2);
                this.fxPriceGrid2.PriceControlClick -= this.OnPriceControlClick;
                this.fxPriceGrid2.DealingViewConfigUpdated -= this.OnDealingViewConfigUpdated;
                this.fxPriceGrid2 = null;
            }

            // Each remaining grid gets the provider list before its own post-login setup.
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                PriceGrid.SetSubscriptionProviderList(ProviderList);
                PriceGrid.InitializePostLogin();
            }
        }

        public virtual void ApplySettings()
        {
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                PriceGrid.ApplySettings();
            }
        }

        public virtual void HandleNumberFormattingChange()
        {
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                PriceGrid.HandleNumberFormattingChange();
            }
        }

        public virtual void HandlePreferredProviderChange()
        {
            foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
            {
                PriceGrid.HandlePreferredProviderChange();
            }
        }

        private void SubscribeToEvents()
        {
            // Detaching first keeps each grid at one handler per event if this runs again; the
            // finally makes the attach loop run even if detaching throws.
            try
            {
                foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
                {
                    PriceGrid.PriceControlClick -= this.OnPriceControlClick;
                    PriceGrid.DealingViewConfigUpdated -= this.OnDealingViewConfigUpdated;
                }
            }
            finally
            {
                foreach (FXPriceGrid PriceGrid in this.fxPriceGrids)
                {
                    PriceGrid.PriceControlClick += this.OnPriceControlClick;
                    PriceGrid.DealingViewConfigUpdated += this.OnDealingViewConfigUpdated;
                }
            }
        }

        private void OnDealingViewConfigUpdated(object sender, DealingViewConfigUpdateEventArgs e)
        {
            if (this.DealingViewConfigUpdated != null)
            {
                this.DealingViewConfigUpdated(this, e);
            }
        }

        private void OnPriceControlClick(object sender, PriceControlClickEventArgs e)
        {
            // The builder decides from the clicked price control and its grid whether an order
            // exists; a null result means nothing is raised.
            OrderRequest OrderRequestObj = this.orderRequestBuilder.GetOrderRequest(e.FXPriceControlBase, e.FXPriceGridObj);
            if (this.OrderSubmissionRequested != null && OrderRequestObj != null)
            {
                this.OrderSubmissionRequested(this, new OrderSubmitRequestEventArgs { OrderRequestObj = OrderRequestObj });
            }
        }

        private CcyPairTenor GetLayoutDetails(FXPriceGrid FXPriceGridObj)
        {
            // DealtCcy becomes null if the button content is not a string.
            return new CcyPairTenor
            {
                CcyPairName = FXPriceGridObj.CcyPairCombo.Text,
                DealtCcy = FXPriceGridObj.DealtCcyButton.Content as string,
                DealtAmount = this.GetAmountForLayoutDetails(FXPriceGridObj)
            };
        }

        private void RestoreLayout(FXPriceGrid PriceGridObj, CcyPairTenor CcypairTenorObj)
        {
            // An amount containing a semicolon skips formatting and is loaded exactly as saved.
            if (!string.IsNullOrEmpty(CcypairTenorObj.DealtAmount) && CcypairTenorObj.DealtAmount.Contains(";"))
            {
                PriceGridObj.LoadData(CcypairTenorObj.CcyPairName, CcypairTenorObj.DealtCcy, CcypairTenorObj.DealtAmount);
                return;
            }

            string amount = CcypairTenorObj.DealtAmount;
            if (!string.IsNullOrWhiteSpace(amount))
            {
                // Amounts saved culture-invariant are converted to the current number formatting;
                // if conversion throws, the error is logged and the raw saved string is loaded
                // instead.
                try
                {
                    amount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(CcypairTenorObj.DealtAmount);
                }
                catch (Exception Exc)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.RestoreLayout ", Exc);
                }
            }

            // Empty or whitespace amounts reach here unchanged.
            PriceGridObj.LoadData(CcypairTenorObj.CcyPairName, CcypairTenorObj.DealtCcy, amount);
        }
    }
}
