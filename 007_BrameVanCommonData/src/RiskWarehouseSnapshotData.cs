/*
 * Wraps two server risk warehouse types for display. The summary passes straight through to its
 * base. Each snapshot copies the server snapshot and caches display strings built with
 * FormatterBase. The position rate is split into big figure, pips and fractional pips using the
 * pair's quote convention from the reference data. The strings are cached, so ApplyFormatting must
 * run again after the format or the values change.
 */
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// The org-wide risk warehouse totals as the store keeps them.
    /// </summary>
    public class RiskWarehouseSummaryData : RiskWarehouseSummary
    {
        public RiskWarehouseSummaryData()
        {
        }

        public RiskWarehouseSummaryData(RiskWarehouseSummary Summary) : base(Summary)
        {
        }
    }

    /// <summary>
    /// One pair's risk warehouse position with the texts the risk warehouse views show. The texts
    /// are built on creation and again by ApplyFormatting when the number format changes.
    /// </summary>
    public class RiskWarehouseSnapshotData : RiskWarehouseSnapshot
    {
        public RiskWarehouseSnapshotData(RiskWarehouseSnapshot Snapshot) : base(Snapshot)
        {
            // Texts are built once here, and values changed later keep their old texts until
            // ApplyFormatting runs again.
            ApplyFormatting();
        }

        public string DisplayNetOpenPosition { get; private set; }
        public string DisplayRealizedPNL { get; private set; }
        public string DisplayUnrealizedPNL { get; private set; }
        public string DisplayAbbreviatedUnrealizedPNL { get; private set; }
        public string DisplayVolume { get; private set; }
        public string DisplayYield { get; private set; }
        public string DisplaySkew { get; private set; }
        public string DisplayPositionRateBigFigure { get; private set; }
        public string DisplayPositionRatePips { get; private set; }
        public string DisplayPositionRateFractionalPips { get; private set; }

        public void ApplyFormatting()
        {
            DisplayNetOpenPosition = FormatterBase.Instance.GetFormattedAmount(this.NetOpenPosition);
            DisplayRealizedPNL = FormatterBase.Instance.GetFormattedAmount(this.RealizedPnL);
            DisplayUnrealizedPNL = FormatterBase.Instance.GetFormattedAmount(this.UnrealizedPnL);
            // Unrealized PnL gets both a full text and an abbreviated text.
            DisplayAbbreviatedUnrealizedPNL = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.UnrealizedPnL);
            DisplayVolume = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.Volume);
            DisplayYield = FormatterBase.Instance.GetFormattedValue(this.Yield);
            DisplaySkew = FormatterBase.Instance.GetFormattedValue(this.Skew);

            // The as cast yields null when no reference data is loaded or it is of another type.
            FXIRefData refData = AppData.FXIRefDataObj as FXIRefData;
            // A zero rate or missing reference data shows "--" for the big figure and pips and
            // leaves the fractional pips empty.
            if (this.PositionRate == 0 || refData == null)
            {
                DisplayPositionRateBigFigure = DisplayPositionRatePips = "--";
                DisplayPositionRateFractionalPips = string.Empty;
                return;
            }
            // Splits the rate by the pair's quote convention; the last two arguments are fixed
            // here.
            RateComponents rate = Utils.GetFormattedSpotRateComponents(this.PositionRate, refData.GetQuoteConvention(this.CcyPairName), true, 0);
            DisplayPositionRateBigFigure = rate.BigFigure;
            DisplayPositionRatePips = rate.Pips;
            DisplayPositionRateFractionalPips = rate.FractionalPips;
        }
    }
}
