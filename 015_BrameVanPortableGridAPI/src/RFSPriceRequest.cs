/*
 * Describes what a client asks for in an RFS price request. This covers the pair, dealt currency
 * and amounts, near and far value dates, tenors and fixing dates, side, price type, routing and
 * regulatory fields, and the providers to ask. RFSRequest copies the reference id, view id and
 * turbo flag from it at construction. RFSRequest also reads PriceType, SortType and Providers to
 * decide provider ordering. The automation log and event it returns are empty strings.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using System.Collections.Generic;
    using BrameVan.Portable.Utils;
    using BrameVan.Portable.GlobalData;

    public class RFSPriceRequest : IAutomationData
    {
        private string referenceId;
        private bool turboMode;


        public RFSPriceRequest()
        {
            // Providers starts as an empty list, so RFSRequest can enumerate it immediately; the
            // setter can still replace it with null.
            this.Providers = new List<string>();
        }
        public string GetAutomationLog()
        {
            return string.Empty;
        }

        public string GetAutomationEvent()
        {
            return string.Empty;
        }


        public void ApplyFormatting(string PropertyName)
        {
            FormatterBase formatter = FormatterBase.Instance;
            if (formatter == null || string.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            switch (PropertyName)
            {
                case "DealtAmount":
                    break;
            }
        }
        /// <summary>
        /// Backed by referenceId; RFSRequest copies this value into its own ClientReferenceId when
        /// it is built.
        /// </summary>
        public string ClientReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        public string CcyPair { get; set; }

        public string DealtCcy { get; set; }

        public int Expiry { get; set; }

        public bool FullBookRequired { get; set; }

        public int BookDepth { get; set; }

        public string Channel { get; set; }

        public decimal DealtAmount { get; set; }

        public DateTime ValueDate { get; set; }

        public string Tenor { get; set; }

        public decimal FarDealtAmount { get; set; }

        public DateTime FarValueDate { get; set; }

        public string FarTenor { get; set; }

        public RFSTradeSides TradeSide { get; set; }

        public TradeTypes PriceType { get; set; }

        public string Account { get; set; }

        public string Organization { get; set; }

        public DateTime FixingDate { get; set; }

        public DateTime FarFixingData { get; set; }

        public string ViewId { get; set; }

        public bool TurboMode
        {
            get { return turboMode; }
            set { turboMode = value; }
        }

        /// <summary>
        /// List order matters for FwdFwd and Swap requests, because RFSRequest ranks the providers
        /// 1, 2, 3 and so on in this order.
        /// </summary>
        public List<string> Providers { get; set; }

        /// <summary>
        /// Only CUSTOMBOOK combined with a Swap or FwdFwd price type turns on provider-priority
        /// sorting in RFSRequest.
        /// </summary>
        public RFSPriceSortType SortType { get; set; }

        public bool IsCustomerSpreadsEnabled { get; set; }

        /// <summary>
        /// Nullable, so "not specified" stays distinct from false.
        /// </summary>
        public Nullable<bool> MTF { get; set; }

        public string InvestmentDecisionMaker { get; set; }

        public string TradingCapacity { get; set; }

        public string SettlementInstructions { get; set; }
    }
}
