/*
 * Drives a WPF screen where a dealer manually prices one RFQ request. It shows the request details
 * and feeds the request's rates into a sales-rate panel and a customer-rate panel. When the dealer
 * edits customer spot rates, forward points, spreads or final prices, it keeps the related fields,
 * the mid rate, the PnL and the settlement amount consistent. Once the dealer has typed into any
 * customer price field, a shared freeze flag stops incoming rate updates from recomputing the
 * customer spreads. Request property changes can arrive on other threads; each handler re-queues
 * itself on the Dispatcher. Send, withdraw and reject go to GridAPIClient on background tasks.
 */
using PrineLia.UI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using BrameVan;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for ManualPricer.xaml
    /// </summary>
    public partial class ManualPricer : UserControl
    {
        /// <summary>
        /// Starts false and becomes true the first time the dealer overrides a focused customer
        /// price, points or final-price field. Nothing in this class sets it back to false. While
        /// it is false, programmatic spot and points changes stop before recomputing final prices,
        /// and UpdateDynamicFieldsUI still recomputes spreads from incoming rates. Write it through
        /// FreezeCustomerRateUpdate so the customer control gets the same value.
        /// </summary>
        private bool freezeCustomerRateUpdate = false;
        /// <summary>
        /// Built from the request's pair at the end of the request constructor and used to decide
        /// which leg is base or variable. It stays null when the parameterless constructor is used.
        /// </summary>
        private CurrencyPair selectedCcyPairObj;

        /// <summary>
        /// Set in IntializePostLogin; fxRateBasis is the pair's quote convention, used for pip
        /// conversions and for the precision of mid-price formatting.
        /// </summary>
        private FXIRefData fxiRefData = null;
        private FXRateBasis fxRateBasis = null;
        private ManualRFQManager manualRFQManager = null;
        private ManualRFQRequest requestObj = null;
        /// <summary>
        /// First control that failed validation; it gets focus when the error alert closes.
        /// </summary>
        private Control errorControl;

        /// <summary>
        /// Combo sources for the MiFID pickers; index 0 is always a "None" entry whose Id is also
        /// "None".
        /// </summary>
        private List<RadComboBoxItemEx> invDecisionMakerItems = new List<RadComboBoxItemEx>();
        private List<RadComboBoxItemEx> executiveUsersItems = new List<RadComboBoxItemEx>();

        /// <summary>
        /// Only wires the child-control events; with no request, OnViewLoaded skips UpdateUI.
        /// </summary>
        public ManualPricer()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Order matters here: requestObj and the manager are assigned before IntializePostLogin,
        /// which reads CcyPair, TradeType and RequestedSide. The PropertyChanged subscription is in
        /// place before StartQuoteEdit is called with the request Id.
        /// </summary>
        public ManualPricer(ManualRFQRequest MRFQRequest, ManualRFQManager ManualRFQManagerObj)
        {
            this.InitializeComponent();
            Initialize();
            this.requestObj = MRFQRequest;
            this.manualRFQManager = ManualRFQManagerObj;
            IntializePostLogin();
            MRFQRequest.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnMRFQRequestPropertyChanged);
            this.manualRFQManager.StartQuoteEdit(MRFQRequest.Id);
            selectedCcyPairObj = new CurrencyPair(requestObj.CcyPair);
        }

        /// <summary>
        /// Public entry for a change of number format; re-applies the current decimal separator to
        /// every price entry control.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            UpdateNumberFormat();
        }

        /// <summary>
        /// The UI is filled on Loaded rather than in the constructor, and only when a request was
        /// supplied.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (this.requestObj != null)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Runs on every change of the final offer price. The spot or points fields are back-filled
        /// only for a dealer edit, meaning the price is overridden and the field has focus.
        /// Programmatic updates from UpdateCustomerFinalPrice therefore do not loop back into the
        /// points or spot fields.
        /// </summary>
        private void OnFinalOfferPriceChanged(object sender, EventArgs e)
        {
            if (customerRateControl.peFinalOfferPrice.PriceOverriden && customerRateControl.peFinalOfferPrice.IsFocusedEx)
            {
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }

                // For a swap the final price is spot plus points, so the points are recovered as
                // final minus spot. For example, final 1.1050 and spot 1.1000 give 0.0050, which
                // is converted to pips with the pair's rate basis. For other trade types the final
                // price is copied into the spot field.
                if (requestObj.TradeType == TradeTypes.Swap)
                {
                    decimal finalpriceOffer = customerRateControl.peFinalOfferPrice.GetPrice();
                    decimal spotRateOffer = customerRateControl.peOfferSpotRate.GetPrice();
                    decimal points = finalpriceOffer - spotRateOffer;
                    customerRateControl.upDownCustRateOfferPoints.Value = (double)BrameVan.Portable.Finance.Utils.GetForwardPointsInPips(points, fxRateBasis);
                    UpdateCustomerPointsSpread(true);
                }
                else
                {
                    string formattedPrice = customerRateControl.peFinalOfferPrice.GetFormattedPrice();
                    customerRateControl.peOfferSpotRate.UpdatePrice(formattedPrice);
                    UpdateCustomerSpotRateSpread(true);
                }
            }

            // Offer-side PnL is refreshed here only after the freeze. Before that, UpdatePrices
            // recomputes both sides whenever the request rates change.
            if (freezeCustomerRateUpdate)
            {
                UpdatePnL(false);
            }

            // Runs on every change, typed or not, so the settlement amount follows the latest
            // final price.
            CaculateSettleCcyAmount();
        }

        /// <summary>
        /// Bid-side mirror of OnFinalOfferPriceChanged, using the bid fields and recomputing the
        /// bid PnL with IsBid true.
        /// </summary>
        private void OnFinalBidPriceChanged(object sender, EventArgs e)
        {
            if (customerRateControl.peFinalBidPrice.PriceOverriden && customerRateControl.peFinalBidPrice.IsFocusedEx)
            {
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }

                if (requestObj.TradeType == TradeTypes.Swap)
                {
                    decimal finalpriceBid = customerRateControl.peFinalBidPrice.GetPrice();
                    decimal spotRateBid = customerRateControl.peBidSpotRate.GetPrice();
                    decimal points = finalpriceBid - spotRateBid;
                    customerRateControl.upDownCustRateBidPoints.Value = (double)BrameVan.Portable.Finance.Utils.GetForwardPointsInPips(points, fxRateBasis);
                    UpdateCustomerPointsSpread(true);
                }
                else
                {
                    string formattedPrice = customerRateControl.peFinalBidPrice.GetFormattedPrice();
                    customerRateControl.peBidSpotRate.UpdatePrice(formattedPrice);
                    UpdateCustomerSpotRateSpread(true);
                }
            }
            if (freezeCustomerRateUpdate)
            {
                UpdatePnL(true);
            }

            CaculateSettleCcyAmount();
        }

        /// <summary>
        /// For requests that are not Dealer (two-way), shows the request's MidRateNear, or "--"
        /// when it is null. For Dealer requests it averages the buy and sell rates: spot rates for
        /// Spot, near-leg forward rates for Swap. For example, 1.1000 and 1.1004 give 1.1002. Any
        /// other trade type, or a missing rate, leaves "--".
        /// </summary>
        private void UpdateMidPrice()
        {
            string sMidPrice = "--";
            if (requestObj == null || requestObj.RequestedSide != RFSTradeSides.Dealer)
            {
                if (requestObj.MidRateNear == null)
                {
                    customerRateControl.peMidPrice.UpdatePrice("--");
                    return;
                }
                sMidPrice = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedPrice(requestObj.MidRateNear ?? 0, fxRateBasis.CcyPairString, false, fxRateBasis.ForwardPointsPrecision);
                customerRateControl.peMidPrice.UpdatePrice(sMidPrice);
                return;
            }
            decimal? buySide = null;
            decimal? sellSide = null;
            if (requestObj.TradeType == TradeTypes.Spot)
            {
                buySide = requestObj.BuyRate.SpotRate;
                sellSide = requestObj.SellRate.SpotRate;
            }
            else if (requestObj.TradeType == TradeTypes.Swap)
            {
                buySide = requestObj.BuyRate.NearLegDetails.FwdRate;
                sellSide = requestObj.SellRate.NearLegDetails.FwdRate;
            }
            if (buySide != null && sellSide != null)
            {
                decimal midRate = ((decimal)buySide + (decimal)sellSide) / 2;
                sMidPrice = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedPrice(midRate, fxRateBasis.CcyPairString, false, fxRateBasis.ForwardPointsPrecision);
            }
            customerRateControl.peMidPrice.UpdatePrice(sMidPrice);
        }

        /// <summary>
        /// Picks the customer rate by requested side. Dealer uses the customer control's final mid,
        /// BuyOnly uses the final bid, and every other side uses the final offer.
        /// </summary>
        private void CaculateSettleCcyAmount()
        {
            if (requestObj == null)
            {
                return;
            }
            decimal midPrice = 0;
            if (requestObj.RequestedSide == RFSTradeSides.Dealer)
            {
                midPrice = customerRateControl.GetFinalMidPrice();
            }
            else if (requestObj.RequestedSide == RFSTradeSides.BuyOnly)
            {
                midPrice = customerRateControl.peFinalBidPrice.GetPrice();
            }
            else
            {
                midPrice = customerRateControl.peFinalOfferPrice.GetPrice();
            }

            // A zero rate clears the text instead of dividing by zero below.
            if (midPrice != 0)
            {
                decimal amount = 0;
                string ccy = string.Empty;
                // Converts the dealt amount into the other currency of the pair. For EURUSD at
                // 1.1000, dealt 1,000,000 EUR gives 1,100,000 USD (multiply). Dealt 1,100,000 USD
                // gives 1,000,000 EUR (divide).
                if (selectedCcyPairObj.BaseCurrency == requestObj.DealtCcy)
                {
                    amount = (decimal)requestObj.DealtAmount * midPrice;
                    ccy = selectedCcyPairObj.VariableCurrency;
                }
                else
                {
                    amount = (decimal)requestObj.DealtAmount / midPrice;
                    ccy = selectedCcyPairObj.BaseCurrency;
                }

                this.textBlockSettleAmount.Text = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedAmount(amount, ccy) + "  " + ccy;
            }
            else
            {
                this.textBlockSettleAmount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Spread and skew edits on the points control both go to
        /// HandleCustomerPointsSkewSpreadUpdate. The two spot-rate handlers below go to the
        /// spot-rate version.
        /// </summary>
        private void OnCustSpreadPointsUpdated(object sender, SpreadUpdatedEventArgs e)
        {
            HandleCustomerPointsSkewSpreadUpdate();
        }

        private void OnCustPointsSkewUpdated(object sender, SkewUpdatedEventArgs e)
        {
            HandleCustomerPointsSkewSpreadUpdate();
        }

        private void OnCustSpotRateSkewUpdated(object sender, SkewUpdatedEventArgs e)
        {
            HandleCustomerSpotRateSkewSpreadUpdate();
        }

        private void OnCustSpotSpreadUpdated(object sender, SpreadUpdatedEventArgs e)
        {
            HandleCustomerSpotRateSkewSpreadUpdate();
        }

        /// <summary>
        /// A dealer edit (overridden and focused) sets the freeze and forces the points spread to
        /// be recomputed from the points. A programmatic change goes on only once frozen, and it
        /// keeps an overridden spread. The final offer is rebuilt unless the dealer is typing in
        /// it, so their input is not overwritten.
        /// </summary>
        private void OnCustOfferPointsChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            bool IsUserInput = false;
            if (customerRateControl.upDownCustRateOfferPoints.PriceOverriden && customerRateControl.upDownCustRateOfferPoints.IsFocusedEx)
            {
                IsUserInput = true;
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            if (!freezeCustomerRateUpdate)
            {
                return;
            }
            UpdateCustomerPointsSpread(IsUserInput);
            if (!customerRateControl.peFinalOfferPrice.IsFocusedEx)
            {
                UpdateCustomerFinalPrice(false);
            }
        }

        /// <summary>
        /// Bid-side mirror of OnCustOfferPointsChanged; rebuilds the final bid unless it has focus.
        /// </summary>
        private void OnCustBidPointsChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            bool IsUserInput = false;
            if (customerRateControl.upDownCustRateBidPoints.PriceOverriden && customerRateControl.upDownCustRateBidPoints.IsFocusedEx)
            {
                IsUserInput = true;
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            if (!freezeCustomerRateUpdate)
            {
                return;
            }
            UpdateCustomerPointsSpread(IsUserInput);
            if (!customerRateControl.peFinalBidPrice.IsFocusedEx)
            {
                UpdateCustomerFinalPrice(true);
            }
        }

        /// <summary>
        /// Same flow as the points handlers, but it maintains the spot-rate spread and rebuilds the
        /// final offer from the new spot.
        /// </summary>
        private void OnCustOfferSpotRateChanged(object sender, EventArgs e)
        {
            bool IsUserInput = false;
            if (customerRateControl.peOfferSpotRate.PriceOverriden && customerRateControl.peOfferSpotRate.IsFocusedEx)
            {
                IsUserInput = true;
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            if (!freezeCustomerRateUpdate)
            {
                return;
            }
            UpdateCustomerSpotRateSpread(IsUserInput);
            if (!customerRateControl.peFinalOfferPrice.IsFocusedEx)
            {
                UpdateCustomerFinalPrice(false);
            }
        }

        /// <summary>
        /// Bid-side mirror of OnCustOfferSpotRateChanged.
        /// </summary>
        private void OnCustBidSpotRateChanged(object sender, EventArgs e)
        {
            bool IsUserInput = false;
            if (customerRateControl.peBidSpotRate.PriceOverriden && customerRateControl.peBidSpotRate.IsFocusedEx)
            {
                IsUserInput = true;
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            if (!freezeCustomerRateUpdate)
            {
                return;
            }
            UpdateCustomerSpotRateSpread(IsUserInput);
            if (!customerRateControl.peFinalBidPrice.IsFocusedEx)
            {
                UpdateCustomerFinalPrice(true);
            }
        }

        /// <summary>
        /// Routes request property changes by name; names not listed are ignored. The called
        /// methods marshal to the UI thread themselves, because this event is not guaranteed to
        /// arrive on it.
        /// </summary>
        private void OnMRFQRequestPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BuyRate" || e.PropertyName == "SellRate")
            {
                UpdatePrices();
            }
            else if (e.PropertyName == "ExpiryTimeRemaining")
            {
                UpdateExpiryTime();
            }
            else if (e.PropertyName == "State")
            {
                HandleStateChange();
            }
            else if (e.PropertyName == "DisplayValueDate")
            {
                UpdateTenorUI();
            }
            else if (e.PropertyName == "MifidInvDecisionMaker")
            {
                PopulateInvesDecisionMaker();
            }
            else if (e.PropertyName == "MifidExecutingUser")
            {
                PopulateExecUser();
            }
            else if (e.PropertyName == "SettlementInst")
            {
                PopulateSettlementInst();
            }
            else if (e.PropertyName == "MifidTradingCapcity")
            {
                PopulateTradingCapacity();
            }
            else if (e.PropertyName == "DisplayIsMTF")
            {
                UpdateMTFUI();
            }
            else if (e.PropertyName == "QuoteValidityRemaining")
            {
                UpdateQuoteValidityRemaining();
            }
        }

        /// <summary>
        /// The GridAPIClient call runs on a thread-pool task so the UI thread is not blocked; the
        /// handler does not wait for it.
        /// </summary>
        private void OnRejectButtonClick(object sender, RoutedEventArgs e)
        {
            Action taskAction = () =>
            {
                BrameVan.Common.GridAPI.GridAPIClient.Instance.RejectManualRFQRequest(requestObj);
            };
            Task rejectTask = new Task(taskAction);
            rejectTask.Start();
        }

        /// <summary>
        /// Same fire-and-forget pattern as reject, for withdrawing a price already sent.
        /// </summary>
        private void OnWithDrawButtonClick(object sender, RoutedEventArgs e)
        {
            Action taskAction = () =>
            {
                BrameVan.Common.GridAPI.GridAPIClient.Instance.WithdrawManualRFQPrice(this.requestObj);
            };
            Task withdrawTask = new Task(taskAction);
            withdrawTask.Start();
        }

        /// <summary>
        /// Validation failures show an alert and stop the send. Otherwise the spreads shown in the
        /// UI are pushed into the customer control's price provision. With MiFID enabled, the
        /// selected executing user, decision maker and capacity text are copied onto the request,
        /// and a "None" selection writes the string "None". The request is then sent on a
        /// background task.
        /// </summary>
        private void OnSendButtonClick(object sender, RoutedEventArgs e)
        {
            PrineLia.UI.ValidationResult validationResult = ValidateControls();
            if (!validationResult.IsValid)
            {
                ShowValidationResult(validationResult);
                return;
            }
            customerRateControl.UpdatePriceProvisionSpreadsFromUI();

            if (IsMifidEnabled)
            {
                RadComboBoxItemEx execUser = this.comboExecUser.SelectedItem as RadComboBoxItemEx;
                if (execUser != null)
                {
                    requestObj.MifidExecutingUser = execUser.Id;
                }
                RadComboBoxItemEx invmaker = this.comboInvDecision.SelectedItem as RadComboBoxItemEx;
                if (invmaker != null)
                {
                    requestObj.MifidInvDecisionMaker = invmaker.Id;
                }
                requestObj.MifidTradingCapcity = this.comboCapacity.Text;
            }

            Action taskAction = () =>
            {
                BrameVan.Common.GridAPI.GridAPIClient.Instance.SendManualRFQPrice(this.requestObj);
            };
            Task OfferPriceTask = new Task(taskAction);
            OfferPriceTask.Start();
        }

        /// <summary>
        /// Raised when the capacity combo holds text that is not one of its items. It returns args
        /// with ResetValue set to true.
        /// </summary>
        private void OnTradingCapacityNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            e.ResetValue = true;
        }

        /// <summary>
        /// Called from both constructors before requestObj is assigned. It wires the customer
        /// control's price, points, skew/spread and button events, hands the customer control the
        /// lock panel, and hooks Loaded.
        /// </summary>
        private void Initialize()
        {
            customerRateControl.peBidSpotRate.PriceChanged += new EventHandler(this.OnCustBidSpotRateChanged);
            customerRateControl.peOfferSpotRate.PriceChanged += new EventHandler(this.OnCustOfferSpotRateChanged);
            customerRateControl.upDownCustRateBidPoints.ValueChanged += new EventHandler<Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs>(this.OnCustBidPointsChanged);
            customerRateControl.upDownCustRateOfferPoints.ValueChanged += new EventHandler<Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs>(this.OnCustOfferPointsChanged);
            customerRateControl.peFinalBidPrice.PriceChanged += new EventHandler(this.OnFinalBidPriceChanged);
            customerRateControl.peFinalOfferPrice.PriceChanged += new EventHandler(this.OnFinalOfferPriceChanged);
            customerRateControl.spotRateSkewSpreadControl.SpreadUpdated += new EventHandler<SpreadUpdatedEventArgs>(this.OnCustSpotSpreadUpdated);
            customerRateControl.spotRateSkewSpreadControl.SkewUpdated += new EventHandler<SkewUpdatedEventArgs>(this.OnCustSpotRateSkewUpdated);
            customerRateControl.pointsSkewSpreadControl.SpreadUpdated += new EventHandler<SpreadUpdatedEventArgs>(this.OnCustSpreadPointsUpdated);
            customerRateControl.pointsSkewSpreadControl.SkewUpdated += new EventHandler<SkewUpdatedEventArgs>(this.OnCustPointsSkewUpdated);

            customerRateControl.btnSend.Click += new RoutedEventHandler(this.OnSendButtonClick);
            customerRateControl.btnWithDraw.Click += new RoutedEventHandler(this.OnWithDrawButtonClick);
            customerRateControl.btnReject.Click += new RoutedEventHandler(this.OnRejectButtonClick);
            customerRateControl.GridMPLockPanel = gridMPLockPanel;

            this.Loaded += new RoutedEventHandler(OnViewLoaded);
        }

        /// <summary>
        /// Acts only when the dealer has overridden the spot spread or skew. It re-derives both
        /// spot rates from the mid, then rebuilds both final prices; each rebuild also refreshes
        /// that side's PnL.
        /// </summary>
        private void HandleCustomerSpotRateSkewSpreadUpdate()
        {
            if (!customerRateControl.spotRateSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }
            customerRateControl.UpdateSpotRateFromMid();
            UpdateCustomerFinalPrice(true);
            UpdateCustomerFinalPrice(false);
        }

        /// <summary>
        /// Points counterpart of HandleCustomerSpotRateSkewSpreadUpdate: re-derives both points
        /// values from the mid, then rebuilds both final prices.
        /// </summary>
        private void HandleCustomerPointsSkewSpreadUpdate()
        {
            if (!customerRateControl.pointsSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }
            customerRateControl.UpdatePointsFromMid();
            UpdateCustomerFinalPrice(true);
            UpdateCustomerFinalPrice(false);
        }

        /// <summary>
        /// With IsForceUpdate, the override flag is cleared so the spread is recomputed from the
        /// points even if the dealer had set it. Without it, an overridden spread is left alone.
        /// </summary>
        private void UpdateCustomerPointsSpread(bool IsForceUpdate = false)
        {
            if (IsForceUpdate)
            {
                customerRateControl.pointsSkewSpreadControl.IsValueOverrriden = false;
            }

            if (customerRateControl.pointsSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            // Spread is offer points minus bid points, for example 12.5 − 10.0 = 2.5; if either
            // value is null the spread is 0.
            if (customerRateControl.upDownCustRateBidPoints.Value != null && customerRateControl.upDownCustRateOfferPoints.Value != null)
            {
                customerRateControl.pointsSkewSpreadControl.Spread = (decimal)((double)customerRateControl.upDownCustRateOfferPoints.Value - (double)customerRateControl.upDownCustRateBidPoints.Value);
            }
            else
            {
                customerRateControl.pointsSkewSpreadControl.Spread = 0;
            }

            // Only a forced update re-derives the mid points, so the mid follows the dealer's new
            // points.
            if (IsForceUpdate)
            {
                customerRateControl.UpdateMidPoints();
            }
        }

        /// <summary>
        /// Final price = spot rate + forward points. Points apply only for swaps, converted from
        /// pips to an absolute amount for the pair. For example, with a pip of 0.0001, spot 1.1000
        /// plus 25 pips gives 1.1025. A zero spot shows "--". PnL for the same side is refreshed
        /// either way.
        /// </summary>
        private void UpdateCustomerFinalPrice(bool IsBid)
        {
            var pePriceControl = IsBid ? customerRateControl.peBidSpotRate : customerRateControl.peOfferSpotRate;
            var peFinalPriceControl = IsBid ? customerRateControl.peFinalBidPrice : customerRateControl.peFinalOfferPrice;
            FXNumbericUpDownControl nudControlPoints = IsBid ? customerRateControl.upDownCustRateBidPoints : customerRateControl.upDownCustRateOfferPoints;

            decimal spotRate = pePriceControl.GetPrice();
            if (spotRate == 0)
            {
                peFinalPriceControl.UpdatePrice("--");
            }
            else
            {
                decimal points = 0;
                if (requestObj.TradeType == TradeTypes.Swap)
                {
                    if (nudControlPoints.Value != null)
                    {
                        points = BrameVan.Portable.Finance.Utils.GetAbsolutePips((decimal)nudControlPoints.Value, requestObj.CcyPair);
                    }
                }
                decimal finalPrice = spotRate + points;
                string sfinalPrice = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedPrice(finalPrice, requestObj.CcyPair, false);
                peFinalPriceControl.UpdatePrice(sfinalPrice);
            }

            UpdatePnL(IsBid);
        }

        /// <summary>
        /// Same override and force rules as UpdateCustomerPointsSpread, applied to the spot rates.
        /// The spread is offer minus bid converted to pips, or 0 when either rate is 0.
        /// </summary>
        private void UpdateCustomerSpotRateSpread(bool IsForceUpdate = false)
        {
            if (IsForceUpdate)
            {
                customerRateControl.spotRateSkewSpreadControl.IsValueOverrriden = false;
            }

            if (customerRateControl.spotRateSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            decimal bidPrice = customerRateControl.peBidSpotRate.GetPrice();
            decimal offerPrice = customerRateControl.peOfferSpotRate.GetPrice();
            if (bidPrice == 0 || offerPrice == 0)
            {
                customerRateControl.spotRateSkewSpreadControl.Spread = 0;
            }
            else
            {
                decimal spread = offerPrice - bidPrice;
                customerRateControl.spotRateSkewSpreadControl.Spread = (decimal)(BrameVan.Portable.Finance.Utils.GetSpreadInPips(fxRateBasis, (double)spread));
            }

            // Only a forced update re-derives the spot mid rate.
            if (IsForceUpdate)
            {
                customerRateControl.UpdateSpotMidRate();
            }
        }

        /// <summary>
        /// Shows "--" for the side the customer did not ask for. The bid difference is sales all-in
        /// minus customer price; the offer difference is customer price minus sales all-in. When
        /// the dealt currency is the variable one, the amount is divided by the customer price to
        /// get a base amount. The result is difference × amount, shown with 2 decimals in the
        /// variable currency. For example, offer 1.1010, sales 1.1000 and 1,000,000 EUR give
        /// 1,000.00.
        /// </summary>
        private void UpdatePnL(bool IsBid)
        {
            TextBlock txtBlockPnL = IsBid ? customerRateControl.txtBlockBidPnL : customerRateControl.txtBlockOfferPnL;
            if ((IsBid && requestObj.RequestedSide == RFSTradeSides.SellOnly) ||
                (!IsBid && requestObj.RequestedSide == RFSTradeSides.BuyOnly))
            {
                txtBlockPnL.Text = "--";
                return;
            }

            decimal salesAllInRate = salesRateControl.GetSalesDealerAllInRate(IsBid);
            var peFinalPriceControl = IsBid ? customerRateControl.peFinalBidPrice : customerRateControl.peFinalOfferPrice;
            decimal customerAllInPrice = peFinalPriceControl.GetPrice();
            decimal diff = 0;
            if (IsBid)
            {
                diff = salesAllInRate - customerAllInPrice;
            }
            else
            {
                diff = customerAllInPrice - salesAllInRate;
            }

            decimal DealtAmount = (decimal)requestObj.DealtAmount;
            // A zero customer price skips the division and leaves the dealt amount unconverted.
            if (customerAllInPrice != 0 && selectedCcyPairObj != null && requestObj.DealtCcy == selectedCcyPairObj.VariableCurrency)
            {
                DealtAmount /= customerAllInPrice;
            }

            decimal pnl = diff * DealtAmount;
            txtBlockPnL.Text = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedValue(pnl, 2);
        }

        /// <summary>
        /// Refreshes both sides; used after new request rates arrive.
        /// </summary>
        private void UpdatePnL()
        {
            UpdatePnL(true);
            UpdatePnL(false);
        }

        /// <summary>
        /// Fills the fixed request details. The progress bar maximum is set to Expiry before any
        /// expiry update, because UpdateExpiryTime only accepts values inside the bar's range.
        /// State and prices are applied last.
        /// </summary>
        private void UpdateUI()
        {
            textBlockReason.Text = string.Empty;
            textBlockId.Text = requestObj.Id;
            txtBlockCcyPairRFSType.Text = requestObj.CcyPair + "- " + requestObj.DisplayTradeType;
            UpdateTenorUI();
            textBlockDealtAmount.Text = requestObj.DisplayDealtAmount + " " + requestObj.DealtCcy;
            textBlockCounterPartyLE.Text = requestObj.CounterPartyLE;
            textBlockCounterPartyLongName.Text = requestObj.CounterPartyOrgLongName;
            textBlockState.Text = requestObj.DisplayState;
            customerRateControl.expiryStatusProgressBarMP.Maximum = requestObj.Expiry;
            HandleStateChange();
            UpdatePrices();
        }

        /// <summary>
        /// The Dispatcher pattern used by the update methods: when called off the UI thread, the
        /// method re-queues itself with BeginInvoke and runs later on the UI thread.
        /// </summary>
        private void UpdateTenorUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateTenorUI));
            }
            else
            {
                textBlockValueDate.Text = "(" + requestObj.DisplayValueDate + ")";
            }
        }

        /// <summary>
        /// Quote validity is editable in every state except BeingPriced.
        /// </summary>
        private void HandleStateChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(HandleStateChange));
            }
            else
            {
                textBlockState.Text = requestObj.DisplayState;
                UpdateButtonStates();
                if (requestObj.State == MRFQRequestStates.BeingPriced)
                {
                    customerRateControl.txtQuoteValidity.IsEnabled = false;
                }
                else
                {
                    customerRateControl.txtQuoteValidity.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// A closed request disables the three buttons, hides the expiry display and disables the
        /// customer control, and this is checked first. Submitted or Withdrawn offers Send.
        /// BeingPriced offers Withdraw. Other states leave the buttons as they are.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (requestObj.IsClosed)
            {
                customerRateControl.btnWithDraw.IsEnabled = false;
                customerRateControl.btnReject.IsEnabled = false;
                customerRateControl.btnSend.IsEnabled = false;
                customerRateControl.expiryStatusProgressBarMP.Visibility = Visibility.Collapsed;
                customerRateControl.stackpanelExpiry.Visibility = Visibility.Collapsed;
                customerRateControl.DisableControl();
            }
            else if (requestObj.State == MRFQRequestStates.Submitted || requestObj.State == MRFQRequestStates.Withdrawn)
            {
                customerRateControl.btnSend.Visibility = Visibility.Visible;
                customerRateControl.btnWithDraw.Visibility = Visibility.Collapsed;
            }
            else if (requestObj.State == MRFQRequestStates.BeingPriced)
            {
                customerRateControl.btnWithDraw.Visibility = Visibility.Visible;
                customerRateControl.btnSend.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Values outside the progress bar's Minimum–Maximum range are ignored, leaving the last
        /// shown value in place.
        /// </summary>
        private void UpdateExpiryTime()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateExpiryTime));
            }
            else
            {
                int expiryTimeRemaining = requestObj.ExpiryTimeRemaining;
                if (expiryTimeRemaining >= customerRateControl.expiryStatusProgressBarMP.Minimum && expiryTimeRemaining <= customerRateControl.expiryStatusProgressBarMP.Maximum)
                {
                    customerRateControl.expiryStatusProgressBarMP.Value = expiryTimeRemaining;
                    customerRateControl.textBlockExpiryTimeRemainingMP.Text = BrameVan.Portable.Utils.Converter.ConvertToString(expiryTimeRemaining);
                }
            }
        }

        /// <summary>
        /// A remaining value of 0 falls back to showing the request's QuoteValidity string.
        /// </summary>
        private void UpdateQuoteValidityRemaining()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateQuoteValidityRemaining));
            }
            else
            {
                if (requestObj.QuoteValidityRemaining != 0)
                {
                    customerRateControl.txtQuoteValidity.Text = BrameVan.Portable.Utils.Converter.ConvertToString(requestObj.QuoteValidityRemaining);
                }
                else
                {
                    customerRateControl.txtQuoteValidity.Text = requestObj.QuoteValidity;
                }
            }
        }

        /// <summary>
        /// The sales control is updated for both sides before the customer control and the PnL,
        /// because UpdatePnL reads the sales all-in rate from it. The all-in spread text comes from
        /// the spot spread for Spot and the forward spread otherwise.
        /// </summary>
        private void UpdatePrices()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdatePrices));
                return;
            }

            salesRateControl.UpdateUI(this.requestObj, true);
            salesRateControl.UpdateUI(this.requestObj, false);
            customerRateControl.UpdateUI(this.requestObj);

            if (this.requestObj.TradeType == TradeTypes.Spot)
            {
                this.salesRateControl.txtBlockAllInSpread.Text = this.requestObj.DisplaySpotRateSpread;
            }
            else
            {
                this.salesRateControl.txtBlockAllInSpread.Text = this.requestObj.DisplayFwdRateSpread;
            }

            UpdateDynamicFieldsUI();
            UpdatePnL();
            UpdateMidPrice();
        }

        /// <summary>
        /// Before the freeze, incoming rates recompute both customer spreads. The update is not
        /// forced, so spreads the dealer overrode are kept. After the freeze, nothing is recomputed
        /// here.
        /// </summary>
        private void UpdateDynamicFieldsUI()
        {
            if (freezeCustomerRateUpdate)
            {
                return;
            }
            UpdateCustomerSpotRateSpread();
            UpdateCustomerPointsSpread();
        }

        /// <summary>
        /// Reads the separator from the shared formatter. It updates the two points controls only
        /// when the separator differs, and re-initializes every price entry and both skew/spread
        /// controls.
        /// </summary>
        private void UpdateNumberFormat()
        {
            string newSeparator = BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
            if (customerRateControl.upDownCustRateBidPoints.NumberDecimalSeparator != newSeparator)
            {
                customerRateControl.upDownCustRateBidPoints.NumberDecimalSeparator = newSeparator;
            }
            if (customerRateControl.upDownCustRateOfferPoints.NumberDecimalSeparator != newSeparator)
            {
                customerRateControl.upDownCustRateOfferPoints.NumberDecimalSeparator = newSeparator;
            }

            customerRateControl.peBidSpotRate.InitializeDecimalSeparator(BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj, BrameVan.Portable.Utils.FormatterBase.Instance.NumberStyle);
            customerRateControl.peOfferSpotRate.InitializeDecimalSeparator(BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj, BrameVan.Portable.Utils.FormatterBase.Instance.NumberStyle);
            customerRateControl.peFinalBidPrice.InitializeDecimalSeparator(BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj, BrameVan.Portable.Utils.FormatterBase.Instance.NumberStyle);
            customerRateControl.peFinalOfferPrice.InitializeDecimalSeparator(BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj, BrameVan.Portable.Utils.FormatterBase.Instance.NumberStyle);
            customerRateControl.peMidPrice.InitializeDecimalSeparator(BrameVan.Portable.Utils.FormatterBase.Instance.NumberFormatInfoObj, BrameVan.Portable.Utils.FormatterBase.Instance.NumberStyle);
            customerRateControl.spotRateSkewSpreadControl.HandleNumberFormatChange();
            customerRateControl.pointsSkewSpreadControl.HandleNumberFormatChange();
        }

        /// <summary>
        /// The rate basis must be fetched before the number format and layout steps, since the
        /// customer control takes it as its quote convention. Without MiFID, the MiFID grid is
        /// hidden and its header rows collapse to zero height.
        /// </summary>
        private void IntializePostLogin()
        {
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
            this.fxRateBasis = fxiRefData.GetQuoteConvention(requestObj.CcyPair);
            UpdateNumberFormat();
            customerRateControl.FXRateBasisObj = fxRateBasis;
            customerRateControl.UpdatePriceEntryControlQuoteConvention(fxRateBasis);
            customerRateControl.InitializePostLogin(requestObj);

            if (IsMifidEnabled)
            {
                InitalizeMifidControls();
            }
            else
            {
                rowMifidControls.Height = new GridLength(0);
                gridMifidControls.Visibility = Visibility.Collapsed;
                headerRow2.Height = new GridLength(0);
                headerRow3.Height = new GridLength(0);
            }

            if (requestObj.TradeType == TradeTypes.Spot)
            {
                salesRateControl.UpdateSpotLayout();
                customerRateControl.UpdateSpotLayout();
            }
            else
            {
                salesRateControl.UpdateNonSpotLayout();
                customerRateControl.UpdateNonSpotLayout();
            }
            // Both PnL currency labels show the variable currency, matching the unit UpdatePnL
            // produces.
            CurrencyPair ccyPair = new CurrencyPair(requestObj.CcyPair);
            customerRateControl.txtBlockOfferPnLCcy.Text = customerRateControl.txtBlockBidPnLCcy.Text = ccyPair.VariableCurrency;

            // Only Dealer requests show spreads. One-sided requests show "--" and disable the
            // unused side's inputs: BuyOnly disables the offer fields, and SellOnly disables the
            // bid fields.
            if (requestObj.RequestedSide == RFSTradeSides.Dealer)
            {
                customerRateControl.pointsSkewSpreadControl.HandleNumberFormatChange();
                customerRateControl.spotRateSkewSpreadControl.HandleNumberFormatChange();
            }
            else
            {
                customerRateControl.pointsSkewSpreadControl.tbSpread.Text = "--";
                customerRateControl.spotRateSkewSpreadControl.tbSpread.Text = "--";
                if (requestObj.RequestedSide == RFSTradeSides.BuyOnly)
                {
                    customerRateControl.peFinalOfferPrice.IsEnabled = false;
                    customerRateControl.peOfferSpotRate.IsEnabled = false;
                    customerRateControl.upDownCustRateOfferPoints.IsEnabled = false;
                }
                else if (requestObj.RequestedSide == RFSTradeSides.SellOnly)
                {
                    customerRateControl.peFinalBidPrice.IsEnabled = false;
                    customerRateControl.peBidSpotRate.IsEnabled = false;
                    customerRateControl.upDownCustRateBidPoints.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Builds the capacity list and both entity combos, each with "None" first and selected. It
        /// subscribes to the not-in-list check, then applies any values the request already carries
        /// through the Populate methods.
        /// </summary>
        private void InitalizeMifidControls()
        {
            List<string> Capcities = PrineLia.UI.RFSUtils.GetMifidTakerCapacityList();
            comboCapacity.Items.Clear();
            comboCapacity.Items.Add("None");
            foreach (string item in Capcities)
            {
                comboCapacity.Items.Add(item);
            }
            comboCapacity.SelectedIndex = 0;

            textBlockMTF.Visibility = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF ? Visibility.Visible : Visibility.Collapsed;

            Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            List<BrameVan.Portable.GridAPI.MifidEntity> managerList = optionsObj.GetInvestmentDecisionMakers(UserInfo.UserOrganizationName);
            invDecisionMakerItems = new List<RadComboBoxItemEx>();
            invDecisionMakerItems.Add(new RadComboBoxItemEx() { Id = "None", Content = "None", Tag = "None" });
            foreach (BrameVan.Portable.GridAPI.MifidEntity entity in managerList)
            {
                invDecisionMakerItems.Add(new RadComboBoxItemEx() { Id = entity.Id, Content = entity.Name, Tag = entity.Id });
            }
            comboInvDecision.ItemsSource = invDecisionMakerItems;
            comboInvDecision.DisplayMemberPath = "Content";
            comboInvDecision.SelectedItem = invDecisionMakerItems[0];

            List<BrameVan.Portable.GridAPI.MifidEntity> execUserList = optionsObj.GetExecutingUsers(UserInfo.UserOrganizationName);
            executiveUsersItems = new List<RadComboBoxItemEx>();
            executiveUsersItems.Add(new RadComboBoxItemEx() { Id = "None", Content = "None", Tag = "None" });
            foreach (BrameVan.Portable.GridAPI.MifidEntity entity in execUserList)
            {
                executiveUsersItems.Add(new RadComboBoxItemEx() { Id = entity.Id, Content = entity.Name, Tag = entity.Id });
            }
            comboExecUser.ItemsSource = executiveUsersItems;
            comboExecUser.DisplayMemberPath = "Content";
            comboExecUser.SelectedItem = executiveUsersItems[0];

            comboCapacity.ItemNotFoundInList += OnTradingCapacityNotFoundInList;
            PopulateInvesDecisionMaker();
            PopulateExecUser();
            PopulateTradingCapacity();
            UpdateMTFUI();
        }

        /// <summary>
        /// MiFID controls apply only when the user has the ShowMifid permission and the trade is
        /// not Spot.
        /// </summary>
        private bool IsMifidEnabled
        {
            get
            {
                bool result = false;
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && requestObj.TradeType != TradeTypes.Spot)
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Selects the item whose Id matches the request's value. An empty or unknown value leaves
        /// the current selection unchanged.
        /// </summary>
        private void PopulateInvesDecisionMaker()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(PopulateInvesDecisionMaker));
                return;
            }

            if (!IsMifidEnabled)
            {
                return;
            }

            if (invDecisionMakerItems.Count > 0 && !string.IsNullOrEmpty(requestObj.MifidInvDecisionMaker))
            {
                RadComboBoxItemEx investDesMaker = invDecisionMakerItems.FirstOrDefault(x => x.Id == requestObj.MifidInvDecisionMaker);
                if (investDesMaker != null)
                {
                    this.comboInvDecision.SelectedItem = investDesMaker;
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread and lets the customer control refresh its settlement
        /// instruction.
        /// </summary>
        private void PopulateSettlementInst()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(PopulateSettlementInst));
                return;
            }

            this.customerRateControl.UpdateSettlementInst();
        }

        /// <summary>
        /// Same matching rule as PopulateInvesDecisionMaker, for the executing user combo.
        /// </summary>
        private void PopulateExecUser()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(PopulateExecUser));
                return;
            }
            if (!IsMifidEnabled)
            {
                return;
            }

            if (executiveUsersItems.Count > 0 && !string.IsNullOrEmpty(requestObj.MifidExecutingUser))
            {
                RadComboBoxItemEx executive = executiveUsersItems.FirstOrDefault(x => x.Id == requestObj.MifidExecutingUser);
                if (executive != null)
                {
                    this.comboExecUser.SelectedItem = executive;
                }
            }
        }

        /// <summary>
        /// Selects the request's capacity only if that exact string is already an item; otherwise
        /// the selection stays.
        /// </summary>
        private void PopulateTradingCapacity()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(PopulateTradingCapacity));
                return;
            }
            if (!IsMifidEnabled)
            {
                return;
            }

            if (this.comboCapacity.Items.Count > 0 && !string.IsNullOrEmpty(requestObj.MifidTradingCapcity) && this.comboCapacity.Items.Contains(requestObj.MifidTradingCapcity))
            {
                this.comboCapacity.SelectedItem = requestObj.MifidTradingCapcity;
            }
        }

        /// <summary>
        /// Shows the request's MTF display text; it does nothing when MiFID is off.
        /// </summary>
        private void UpdateMTFUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateMTFUI));
                return;
            }

            if (!IsMifidEnabled)
            {
                return;
            }

            this.textBlockMTFValue.Text = requestObj.DisplayIsMTF;
        }

        /// <summary>
        /// Opens the validation alert with OK only. Focus moves to errorControl when the window
        /// closes.
        /// </summary>
        private void ShowErrorAlert(string ErrorMessage, FrameworkElement ErrorControl)
        {
            FXIAlertWindow alertWindow = new FXIAlertWindow(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION"), ErrorMessage, AlertImages.Error);
            alertWindow.Closed += new EventHandler<WindowClosedEventArgs>(OnErrorAlertWindowClosed);
            alertWindow.ShowValidationError(ErrorControl, PrineLia.UI.ValidationErrorWindowButtons.OkOnly, PrineLia.UI.ValidationErrorWindowButtons.OkOnly);
        }

        private void OnErrorAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            if (errorControl != null)
            {
                errorControl.Focus();
            }
        }

        /// <summary>
        /// Joins all error messages after a summary header. The control of the first error in the
        /// collection's order is remembered for refocusing, and the alert is shown against this
        /// control.
        /// </summary>
        private void ShowValidationResult(PrineLia.UI.ValidationResult ValidationResultObj)
        {
            this.errorControl = null;
            if (ValidationResultObj != null && ValidationResultObj.Errors.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY")).Append("\r\n").Append("\r\n");
                foreach (System.Collections.Generic.KeyValuePair<Control, string> item in ValidationResultObj.Errors)
                {
                    sb.Append(item.Value);
                    sb.Append("\r\n");
                    if (this.errorControl == null)
                    {
                        this.errorControl = item.Key;
                    }
                }
                ShowErrorAlert(sb.ToString(), this);
            }
        }

        /// <summary>
        /// Only quote validity is checked: when the field is visible and holds an integer, a value
        /// of 0 is an error. Text that is not an integer adds no error here. IsValid is true
        /// exactly when no errors were collected.
        /// </summary>
        private PrineLia.UI.ValidationResult ValidateControls()
        {
            PrineLia.UI.ValidationResult validationResult = new PrineLia.UI.ValidationResult();
            if ((customerRateControl.txtQuoteValidity.Visibility == Visibility.Visible) && PrineLia.UI.RFSUtils.IsValidInteger(customerRateControl.txtQuoteValidity.Text))
            {
                var quoteValidity = BrameVan.Portable.Utils.Converter.ConvertToInt32(customerRateControl.txtQuoteValidity.Text.Trim());
                if (quoteValidity == 0)
                {
                    validationResult.Errors[customerRateControl.txtQuoteValidity] = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_QUOTE_VALIDITY");
                }
            }

            if (validationResult.Errors.Count > 0)
            {
                validationResult.IsValid = false;
            }
            else
            {
                validationResult.IsValid = true;
            }

            return validationResult;
        }

        /// <summary>
        /// Copies the flag to the customer control only when the value actually changes.
        /// </summary>
        protected bool FreezeCustomerRateUpdate
        {
            get { return freezeCustomerRateUpdate; }
            set
            {
                if (value != freezeCustomerRateUpdate)
                {
                    freezeCustomerRateUpdate = value;
                    customerRateControl.FreezeCustomerRateUpdate = value;
                }
            }
        }

        /// <summary>
        /// Id of the request being priced, or an empty string when there is none.
        /// </summary>
        public string RequestId
        {
            get
            {
                if (this.requestObj != null)
                {
                    return this.requestObj.Id;
                }
                return string.Empty;
            }
        }
    }
}
