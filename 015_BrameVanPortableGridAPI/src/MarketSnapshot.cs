/*
 * Holds one price quote read from a JSON object: provider, rate, tier, size and timestamp, plus a
 * far rate and the swap points between far and near rate when a far rate is present. Numbers are
 * read from the JSON values as text in the Converter's default culture. The display strings stay
 * empty until ApplyFormatting runs. The swap-point string also needs FXRateBasisObj set before
 * that call, so callers set the basis first and format second.
 */
using System;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class MarketSnapshot
    {
        private String timeStamp;

        private String providerName;

        private Decimal rate;

        private Int32 tier;

        private Decimal size;

        private Decimal farRate;

        private Decimal swapPoints;

        /// <summary>
        /// Supplies the pip factor and display precision used only when formatting swap points.
        /// </summary>
        private FXRateBasis fxRateBasis;

        /// <summary>
        /// Display strings start empty rather than null, so they can be shown before
        /// ApplyFormatting has run.
        /// </summary>
        private String displayTier = String.Empty;

        private String displayRate = String.Empty;

        private String displaySize = String.Empty;

        private String displayScaledSwapPoints = String.Empty;

        /// <summary>
        /// Each key is read only when present and not JSON null; absent keys leave strings null and
        /// numbers zero.
        /// </summary>
        public MarketSnapshot(JObject PriceObject)
        {
            if (PriceObject.GetValue("provider") != null && PriceObject.GetValue("provider").Type != JTokenType.Null)
            {
                this.providerName = PriceObject["provider"].ToString();
            }

            if (PriceObject.GetValue("rate") != null && PriceObject.GetValue("rate").Type != JTokenType.Null)
            {
                // The value is turned to text in the default culture before conversion, so the
                // decimal separator matches what Converter expects.
                this.rate = Converter.ConvertToDecimal(((JValue)PriceObject["rate"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            if (PriceObject.GetValue("tier") != null && PriceObject.GetValue("tier").Type != JTokenType.Null)
            {
                this.tier = Converter.ConvertToInt32(((JValue)PriceObject["tier"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            if (PriceObject.GetValue("size") != null && PriceObject.GetValue("size").Type != JTokenType.Null)
            {
                this.size = Converter.ConvertToDecimal(((JValue)PriceObject["size"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            if (PriceObject.GetValue("timeStamp") != null && PriceObject.GetValue("timeStamp").Type != JTokenType.Null)
            {
                // The suffix is added to the raw text; the timestamp is never parsed as a date
                // here.
                this.timeStamp = PriceObject["timeStamp"].ToString() + " GMT";
            }

            if (PriceObject.GetValue("farRate") != null && PriceObject.GetValue("farRate").Type != JTokenType.Null)
            {
                this.farRate = Converter.ConvertToDecimal(((JValue)PriceObject["farRate"]).ToString(Converter.GetDefaultCultureInfo()));
                // Swap points are far rate minus near rate, and rate is read above before this
                // line. For example, rate 1.1000 and farRate 1.1025 give 0.0025. If rate is absent
                // it counts as zero and swap points equal the far rate.
                this.swapPoints = this.farRate - this.rate;
            }
        }

        public void ApplyFormatting()
        {
            // Rate, size and tier are formatted on every call, whether or not a basis is set.
            this.displayRate = FormatterBase.Instance.GetFormattedValue(this.rate);
            this.displaySize = FormatterBase.Instance.GetFormattedValue(this.size);
            this.displayTier = Converter.ConvertToString(this.tier);

            // A zero far rate, including an absent one, or a missing basis leaves the swap-point
            // string empty.
            if (this.FXRateBasisObj != null && this.farRate != 0)
            {
                Int32 pricePrecision = this.FXRateBasisObj.GetDisplayPointsPrecision();
                // Scales swap points to pips and rounds them to the display precision. For
                // example, 0.0025 times a PipsFactor of 10000 gives 25, rounded to
                // GetDisplayPointsPrecision places and formatted with that same precision.
                var scaledSwapPoints = this.swapPoints * (Decimal)this.FXRateBasisObj.PipsFactor;
                scaledSwapPoints = Math.Round(scaledSwapPoints, pricePrecision);
                this.displayScaledSwapPoints = FormatterBase.Instance.GetFormattedValue(scaledSwapPoints, pricePrecision);
            }
        }

        public FXRateBasis FXRateBasisObj
        {
            get { return this.fxRateBasis; }
            set { this.fxRateBasis = value; }
        }

        public String TimeStamp
        {
            get { return this.timeStamp; }
        }

        public String ProviderName
        {
            get { return this.providerName; }
        }

        public Decimal Rate
        {
            get { return rate; }
        }

        public Decimal FarRate
        {
            get { return farRate; }
        }

        public Decimal SwapPoints
        {
            get { return this.swapPoints; }
        }

        public Int32 Tier
        {
            get { return this.tier; }
        }

        public String DisplayTier
        {
            get { return this.displayTier; }
        }

        public Decimal Size
        {
            get { return this.size; }
        }

        public String DisplayRate
        {
            get { return this.displayRate; }
        }

        public String DisplaySize
        {
            get { return this.displaySize; }
        }

        public String DisplaySwapScaledSwapPoints
        {
            get { return this.displayScaledSwapPoints; }
        }

        public Boolean Highlight { get; set; }
    }
}
