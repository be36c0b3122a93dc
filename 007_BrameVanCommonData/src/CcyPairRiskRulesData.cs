using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// A pair's risk policy rules as the risk warehouse views show them: the server's rules plus
    /// their display texts, which ApplyFormatting rebuilds when the number format changes.
    /// </summary>
    public class CcyPairRiskRulesData : CcyPairRiskRules
    {
        public CcyPairRiskRulesData(CcyPairRiskRules CcyPairRiskRulesObj) : base(CcyPairRiskRulesObj)
        {
            ApplyFormatting();
        }

        public string DisplayLongPositionMaxLimit { get; private set; }
        public string DisplayShortPositionMaxLimit { get; private set; }
        public string DisplayUnrealizedPnLStopLossLimit { get; private set; }
        public string DisplayUnrealizedPnLTakeProfitLimit { get; private set; }

        public void ApplyFormatting()
        {
            DisplayLongPositionMaxLimit = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.LongPositionMaxLimit);
            DisplayShortPositionMaxLimit = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.ShortPositionMaxLimit);
            DisplayUnrealizedPnLStopLossLimit = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.UnrealizedPnLStopLossLimit);
            DisplayUnrealizedPnLTakeProfitLimit = FormatterBase.Instance.GetFormattedAbbreviatedAmount(this.UnrealizedPnLTakeProfitLimit);
        }
    }
}
