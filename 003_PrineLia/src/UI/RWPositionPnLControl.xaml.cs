/*
 * Hosts the position, skew and unrealized PnL gauges as one control and holds the state they
 * share: the current rules, the latest snapshot, cached theme brushes, and the two balance
 * intervals used by the two-phase animations. UpdateRules stores rules only when key limits
 * differ, then rescales the gauges and redraws without animation. Update stores a snapshot and
 * redraws with animation. Both redraw paths need rules and a snapshot, so a snapshot arriving
 * before rules is stored but not drawn until rules come. Helper methods clamp the raw values to
 * the rule limits before they reach the gauges.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Gauge;

namespace PrineLia.UI
{
    public partial class RWPositionPnLControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Both values are in milliseconds: the full length of range, marker and fade-in
        /// animations, and the shorter fade-out of a value label.
        /// </summary>
        public const int ANIMATION_INTERVAL = 500;
        public const int ANIMATION_SHORT_INTERVAL = 200;

        /// <summary>
        /// Assigned only in UpdateRules and Update; while either is null, every redraw returns
        /// early.
        /// </summary>
        private CcyPairRiskRulesData riskWarehouseRules;
        private RiskWarehouseSnapshotData riskWarehouseSnapshotData;

        /// <summary>
        /// Time left for the second phase of a position or PnL move across zero. It is written when
        /// the first phase starts and read by that phase's completion handler.
        /// </summary>
        private int animationBalanceInterval;
        private int pnlAnimationBalanceInterval;

        /// <summary>
        /// Cached by Initialize and refreshed by ApplyTheme. These brushes supply the colors that
        /// the value label fades move toward.
        /// </summary>
        private SolidColorBrush positionGaugeBackColor;
        private SolidColorBrush positionCurrentValueForeground;
        private SolidColorBrush skewCurrentValueForeground;

        private SolidColorBrush pnlGaugeBackColor;
        private SolidColorBrush unrealizedPnLCurrentValueForeground;
        #endregion
        #region Constructor

        /// <summary>
        /// Initialize runs after InitializeComponent because it uses positionMarker, which the XAML
        /// creates.
        /// </summary>
        public RWPositionPnLControl()
        {
            this.InitializeComponent();
            this.Initialize();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Ignores rules whose compared limits equal the stored ones. Otherwise it stores them,
        /// even when null, then rescales the gauges and redraws at once. With null rules, both
        /// steps return early and the gauges stay as they were.
        /// </summary>
        public void UpdateRules(CcyPairRiskRulesData Rules)
        {
            if (!this.AreRulesDifferent(Rules))
            {
                return;
            }

            this.riskWarehouseRules = Rules;
            this.UpdateRules();
            this.Update();
        }

        /// <summary>
        /// Stores the snapshot, even when null, and redraws with animation; nothing is drawn until
        /// rules have been set.
        /// </summary>
        public void Update(RiskWarehouseSnapshotData RiskWarehouseSnapshotDataObj)
        {
            this.riskWarehouseSnapshotData = RiskWarehouseSnapshotDataObj;
            this.UpdateWithAnimation();
        }

        /// <summary>
        /// Restores the normal header colors and gauge background; TurnOffRiskMode swaps in the
        /// risk-off set.
        /// </summary>
        public void TurnOnRiskMode()
        {
            this.headerLabelShort.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;
            this.headerLabelTitle.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;
            this.headerLabelLong.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;
            this.headerUnrealizedPNL.Foreground = Application.Current.Resources["mmRWPnLHeaderForeColor"] as SolidColorBrush;

            this.borderRWPositionGaugeBg.Background = Application.Current.Resources["mmRWPositionGaugeBackColor"] as SolidColorBrush;
        }

        public void TurnOffRiskMode()
        {
            this.headerLabelShort.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColorOnRiskOff"] as SolidColorBrush;
            this.headerLabelTitle.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColorOnRiskOff"] as SolidColorBrush;
            this.headerLabelLong.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColorOnRiskOff"] as SolidColorBrush;
            // In risk-off mode, the PnL header uses the position header's risk-off color.
            this.headerUnrealizedPNL.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColorOnRiskOff"] as SolidColorBrush;

            this.borderRWPositionGaugeBg.Background = Application.Current.Resources["mmRWPositionGaugeBackColorOnRiskOff"] as SolidColorBrush;
        }

        /// <summary>
        /// Reruns itself on the control's dispatcher when called from another thread; BeginInvoke
        /// returns at once, so the work happens later. It reformats the stored data and rewrites
        /// the scales, labels and skew display, but does not redraw the position or PnL ranges.
        /// </summary>
        public void ApplySettings()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.ApplySettings));
                return;
            }

            if (this.riskWarehouseRules != null)
            {
                this.riskWarehouseRules.ApplyFormatting();
            }

            if (this.riskWarehouseSnapshotData != null)
            {
                this.riskWarehouseSnapshotData.ApplyFormatting();
            }

            this.UpdateRules();
            this.UpdateSkew();
        }

        /// <summary>
        /// Re-reads the five cached fade brushes first, then repaints each element from the
        /// application resources. Both current ranges get the position normal brush until the next
        /// color update.
        /// </summary>
        public void ApplyTheme()
        {
            this.positionGaugeBackColor = Application.Current.Resources["mmRWPositionGaugeBackColor"] as SolidColorBrush;
            this.positionCurrentValueForeground = Application.Current.Resources["mmRWPositionGaugeCurrentValueLabelColor"] as SolidColorBrush;
            this.skewCurrentValueForeground = Application.Current.Resources["mmRWSkewGaugeCurrentValueLabelColor"] as SolidColorBrush;
            this.pnlGaugeBackColor = Application.Current.Resources["mmRWPnLGaugeBackColor"] as SolidColorBrush;
            this.unrealizedPnLCurrentValueForeground = Application.Current.Resources["mmRWPnLGaugeCurrentValueLabelColor"] as SolidColorBrush;

            this.positionHeader.Background = Application.Current.Resources["mmRWControlBackColor"] as SolidColorBrush;
            this.headerLabelShort.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;
            this.headerLabelTitle.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;
            this.headerLabelLong.Foreground = Application.Current.Resources["mmRWPositionHeaderForeColor"] as SolidColorBrush;

            this.positionGauge.Background = Application.Current.Resources["mmRWPositionGaugeBackColor"] as SolidColorBrush;

            this.flatPositionTick.Fill = Application.Current.Resources["mmRWPositionCustomTickColor"] as SolidColorBrush;

            this.shortPosLimitLine.Fill = Application.Current.Resources["mmRWPositionCustomTickLineColor"] as SolidColorBrush;
            this.shortPosMaintLimitLine.Fill = Application.Current.Resources["mmRWPositionCustomTickLineColor"] as SolidColorBrush;
            this.flatPosLimitLine.Fill = Application.Current.Resources["mmRWPositionCustomTickLineColor"] as SolidColorBrush;
            this.longPosMaintLimitLine.Fill = Application.Current.Resources["mmRWPositionCustomTickLineColor"] as SolidColorBrush;
            this.lognPosLimitLine.Fill = Application.Current.Resources["mmRWPositionCustomTickLineColor"] as SolidColorBrush;

            this.shortPosLimitLabel.Foreground = Application.Current.Resources["mmRWPositionGaugeLabelColor"] as SolidColorBrush;
            this.longPosLimitLabel.Foreground = Application.Current.Resources["mmRWPositionGaugeLabelColor"] as SolidColorBrush;
            this.currentPositionTextBlock.Foreground = Application.Current.Resources["mmRWPositionGaugeCurrentValueLabelColor"] as SolidColorBrush;
            this.positionMarker.Background = Application.Current.Resources["mmRWPositionGaugeMarkerColor"] as SolidColorBrush;
            this.positionOutsideLowRange.IndicatorBackground = Application.Current.Resources["mmRWPositionOutsideRangeColor"] as SolidColorBrush;
            this.positionOutsideHighRange.IndicatorBackground = Application.Current.Resources["mmRWPositionOutsideRangeColor"] as SolidColorBrush;
            this.positionCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionNormalRangeColor"] as SolidColorBrush;

            this.skewGauge.Background = Application.Current.Resources["mmRWPositionGaugeBackColor"] as SolidColorBrush;

            this.skewOutsideLowRange.IndicatorBackground = Application.Current.Resources["mmRWSkewOutsideRangeColor"] as SolidColorBrush;
            this.skewCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWSkewNormalRangeColor"] as SolidColorBrush;
            this.skewOutsideHighRange.IndicatorBackground = Application.Current.Resources["mmRWSkewOutsideRangeColor"] as SolidColorBrush;

            this.flatSkewLimitLine.Fill = Application.Current.Resources["mmRWSkewCustomTickLineColor"] as SolidColorBrush;
            this.shortSkewLimitLabel.Foreground = Application.Current.Resources["mmRWSkewGaugeLabelColor"] as SolidColorBrush;
            this.longSkewLimitLabel.Foreground = Application.Current.Resources["mmRWSkewGaugeLabelColor"] as SolidColorBrush;

            this.positiveSkewIndicatorLine.Background = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;
            this.positiveSkewArrow.Stroke = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;
            this.positiveSkewArrow.Fill = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;
            this.negativeSkewIndicatorLine.Background = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;
            this.negativeSkewArrow.Stroke = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;
            this.negativeSkewArrow.Fill = Application.Current.Resources["mmRWSkewDirectionIndicatorColor"] as SolidColorBrush;

            this.currentSkewTextBlock.Foreground = Application.Current.Resources["mmRWSkewGaugeCurrentValueLabelColor"] as SolidColorBrush;

            this.pnlHeader.Background = Application.Current.Resources["mmRWControlBackColor"] as SolidColorBrush;
            this.headerUnrealizedPNL.Foreground = Application.Current.Resources["mmRWPnLHeaderForeColor"] as SolidColorBrush;

            this.pnlMarker.Background = Application.Current.Resources["mmRWPnLGaugeMarkerColor"] as SolidColorBrush;
            this.pnlOutsideLowRange.IndicatorBackground = Application.Current.Resources["mmRWPnLOutsideRangeColor"] as SolidColorBrush;
            this.pnlOutsideHighRange.IndicatorBackground = Application.Current.Resources["mmRWPnLOutsideRangeColor"] as SolidColorBrush;
            this.pnlCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionNormalRangeColor"] as SolidColorBrush;
            this.unrealizedPnLStopLossLabel.Foreground = Application.Current.Resources["mmRWPnLGaugeLabelColor"] as SolidColorBrush;
            this.unrealizedPnLTakeProfitLabel.Foreground = Application.Current.Resources["mmRWPnLGaugeLabelColor"] as SolidColorBrush;
            this.currentUnrealizedPnLTextBlock.Foreground = Application.Current.Resources["mmRWPnLGaugeCurrentValueLabelColor"] as SolidColorBrush;

            this.bigFigureTextBlock.Foreground = Application.Current.Resources["rwpcBigFigureForeground"] as SolidColorBrush;
            this.pipsTextBlock.Foreground = Application.Current.Resources["rwpcPipsForeground"] as SolidColorBrush;
            this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["rwpcFractionalPipsForeground"] as SolidColorBrush;

            this.verticalSeparator.Stroke = Application.Current.Resources["mmRWPositionPnLSeparatorColor"] as SolidColorBrush;
        }

        /// <summary>
        /// Shows an empty state: markers jump to zero, the current ranges shrink to nothing at 0 in
        /// the outside color, and the labels show "--". The stored rules and snapshot are kept, and
        /// the outside ranges and skew ranges are left as they are.
        /// </summary>
        public void Clear()
        {
            this.positionMarker.IsAnimated = false;
            this.positionMarker.Value = 0;
            this.positionMarker.IsAnimated = true;

            this.positionCurrentRange.Min = 0;
            this.positionCurrentRange.Max = 0;
            this.positionCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPositionOutsideRangeColor"] as SolidColorBrush;

            ScaleObject.SetValue(this.currentPositionTextBlock, 0d);
            this.currentPositionTextBlock.Text = "--";

            this.positiveSkewIndicator.Visibility = Visibility.Collapsed;
            this.negativeSkewIndicator.Visibility = Visibility.Collapsed;
            ScaleObject.SetValue(this.currentSkewTextBlock, 0d);
            this.currentSkewTextBlock.Text = "--";

            this.UpdateSkewRangeBarIndicatorValue();

            this.pnlMarker.IsAnimated = false;
            this.pnlMarker.Value = 0;
            this.pnlMarker.IsAnimated = true;

            ScaleObject.SetValue(this.currentUnrealizedPnLTextBlock, 0d);
            this.currentUnrealizedPnLTextBlock.Text = "--";

            this.bigFigureTextBlock.Text = string.Empty;
            this.pipsTextBlock.Text = string.Empty;
            this.fractionalPipsTextBlock.Text = string.Empty;

            this.pnlCurrentRange.Min = 0;
            this.pnlCurrentRange.Max = 0;
            this.pnlCurrentRange.IndicatorBackground = Application.Current.Resources["mmRWPnLOutsideRangeColor"] as SolidColorBrush;
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Gives the position marker the same 500 ms duration as the range animations, and caches
        /// the brushes that ApplyTheme also refreshes.
        /// </summary>
        private void Initialize()
        {
            this.positionMarker.Duration = new Duration(new TimeSpan(0, 0, 0, 0, ANIMATION_INTERVAL));

            // Save colors.
            this.positionGaugeBackColor = Application.Current.Resources["mmRWPositionGaugeBackColor"] as SolidColorBrush;
            this.positionCurrentValueForeground = Application.Current.Resources["mmRWPositionGaugeCurrentValueLabelColor"] as SolidColorBrush;
            this.skewCurrentValueForeground = Application.Current.Resources["mmRWSkewGaugeCurrentValueLabelColor"] as SolidColorBrush;
            this.pnlGaugeBackColor = Application.Current.Resources["mmRWPnLGaugeBackColor"] as SolidColorBrush;
            this.unrealizedPnLCurrentValueForeground = Application.Current.Resources["mmRWPnLGaugeCurrentValueLabelColor"] as SolidColorBrush;
        }

        /// <summary>
        /// Returns true when either side is null, so the first rules, or a null, are always
        /// applied. Otherwise only seven members are compared. Rules that differ only elsewhere,
        /// such as LongPositionDistributionFactor or the PnL display limits, count as equal and are
        /// dropped.
        /// </summary>
        private bool AreRulesDifferent(CcyPairRiskRulesData NewRules)
        {
            if (this.riskWarehouseRules == null || NewRules == null)
            {
                return true;
            }

            if ((this.riskWarehouseRules.ShortPositionMaxLimit == NewRules.ShortPositionMaxLimit)
                && (this.riskWarehouseRules.ShortPositionMaintenanceLimit == NewRules.ShortPositionMaintenanceLimit)
                && (this.riskWarehouseRules.LongPositionMaintenanceLimit == NewRules.LongPositionMaintenanceLimit)
                && (this.riskWarehouseRules.LongPositionMaxLimit == NewRules.LongPositionMaxLimit)
                && (this.riskWarehouseRules.UnrealizedPnLStopLossLimit == NewRules.UnrealizedPnLStopLossLimit)
                && (this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit == NewRules.UnrealizedPnLTakeProfitLimit)
                && (this.riskWarehouseRules.DisplayShortPositionMaxLimit == NewRules.DisplayShortPositionMaxLimit))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the position as drawn: 0 without rules or a snapshot; otherwise the raw value
        /// clamped to ShortPositionMaxLimit and LongPositionMaxLimit, with positive results
        /// multiplied by LongPositionDistributionFactor. With LongPositionMaxLimit 1000 and a
        /// factor of 0.5, a position of 1500 clamps to 1000 and returns 500. A position of -1500
        /// with ShortPositionMaxLimit -1000 returns -1000, unscaled.
        /// </summary>
        private double GetNetOpenPosition()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return 0;
            }

            double result = (double)this.riskWarehouseSnapshotData.NetOpenPosition;

            if (this.riskWarehouseSnapshotData.NetOpenPosition > 0
                && this.riskWarehouseSnapshotData.NetOpenPosition > this.riskWarehouseRules.LongPositionMaxLimit)
            {
                result = (double)this.riskWarehouseRules.LongPositionMaxLimit;
            }
            else if (this.riskWarehouseSnapshotData.NetOpenPosition < 0
                && this.riskWarehouseSnapshotData.NetOpenPosition < this.riskWarehouseRules.ShortPositionMaxLimit)
            {
                result = (double)this.riskWarehouseRules.ShortPositionMaxLimit;
            }

            if (result > 0)
            {
                result = result * (double)this.riskWarehouseRules.LongPositionDistributionFactor;
            }

            return result;
        }

        /// <summary>
        /// Clamps the raw PnL to the stop-loss and take-profit limits, with no scaling. With limits
        /// of -500 and 1000, a PnL of -700 returns -500 and a PnL of 1200 returns 1000. Returns 0
        /// without rules or a snapshot.
        /// </summary>
        private double GetUnrealizedPnL()
        {
            if (this.riskWarehouseRules == null || this.riskWarehouseSnapshotData == null)
            {
                return 0;
            }

            double result = (double)this.riskWarehouseSnapshotData.UnrealizedPnL;

            if (this.riskWarehouseSnapshotData.UnrealizedPnL > 0
                && this.riskWarehouseSnapshotData.UnrealizedPnL > this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit)
            {
                result = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit;
            }
            else if (this.riskWarehouseSnapshotData.UnrealizedPnL < 0
                && this.riskWarehouseSnapshotData.UnrealizedPnL < this.riskWarehouseRules.UnrealizedPnLStopLossLimit)
            {
                result = (double)this.riskWarehouseRules.UnrealizedPnLStopLossLimit;
            }

            return result;
        }

        /// <summary>
        /// Builds a symmetric range from the skew's magnitude: (-1, 1) for zero; otherwise a
        /// half-width of 2 up to 1, 4 above 1 up to 2, and 6 above 2. If that width does not exceed
        /// the skew, it becomes the truncated skew plus one, so the skew lies strictly inside: a
        /// skew of 6 gives 7, and 7.5 gives 8. A null snapshot returns (0, 0).
        /// </summary>
        private SkewRange GetSkewRange()
        {
            SkewRange skewRange = new SkewRange(0, 0);

            if (this.riskWarehouseSnapshotData == null)
            {
                return skewRange;
            }

            decimal skew = Math.Abs(this.riskWarehouseSnapshotData.Skew);
            decimal lowRange = -1;
            decimal highRange = 1;

            if (skew != 0)
            {
                int positiveValue = 2;

                if (skew > 1 && skew <= 2)
                {
                    positiveValue = 4;
                }
                else if (skew > 2)
                {
                    positiveValue = 6;
                }

                if (positiveValue <= skew)
                {
                    positiveValue = (int)skew + 1;
                }
                
                lowRange = (decimal)(positiveValue * (-1));

                highRange = (decimal)positiveValue;
            }

            skewRange = new SkewRange(lowRange, highRange);

            return skewRange;
        }

        /// <summary>
        /// Rescales both gauges from the stored rules. Each scale changes only when its two limits
        /// differ, but the limit label texts are always rewritten.
        /// </summary>
        private void UpdateRules()
        {
            if (this.riskWarehouseRules == null)
            {
                return;
            }

            if (this.riskWarehouseRules.ShortPositionMaxLimit != this.riskWarehouseRules.LongPositionMaxLimit)
            {
                double shortPositionMaxLimit = (double)this.riskWarehouseRules.ShortPositionMaxLimit;
                double longPositionMaxLimit = (double)this.riskWarehouseRules.LongPositionMaxLimit;

                double positionDistributionFactor = (double)this.riskWarehouseRules.LongPositionDistributionFactor;

                // The position scale runs from the short limit to the scaled long limit, matching
                // the values GetNetOpenPosition returns, and the outside ranges reach the scale
                // ends.
                this.positionScale.Min = this.positionOutsideLowRange.Min = shortPositionMaxLimit;
                this.positionScale.Max = this.positionOutsideHighRange.Max = longPositionMaxLimit * positionDistributionFactor;


                // The offset is 1% of the scale's width and pushes both limit lines just past the
                // scale ends. With ShortPositionMaxLimit -1000, LongPositionMaxLimit 1000 and a
                // factor of 0.5, the width is 1500, the offset is 15, and the lines sit at -1015
                // and 515.
                double shortPositionMaxLimitOffSet = ((Math.Abs(shortPositionMaxLimit) + longPositionMaxLimit * positionDistributionFactor) * 1) / 100;

                ScaleObject.SetValue(this.shortPosLimitLine, shortPositionMaxLimit - shortPositionMaxLimitOffSet);
                ScaleObject.SetValue(this.shortPosMaintLimitLine, (double)this.riskWarehouseRules.ShortPositionMaintenanceLimit);
                // The long maintenance line is scaled like every positive value; the short one is
                // not.
                ScaleObject.SetValue(this.longPosMaintLimitLine, (double)this.riskWarehouseRules.LongPositionMaintenanceLimit * positionDistributionFactor);
                ScaleObject.SetValue(this.lognPosLimitLine, longPositionMaxLimit * positionDistributionFactor + shortPositionMaxLimitOffSet);
                ScaleObject.SetValue(this.shortPosLimitLabel, shortPositionMaxLimit);
                ScaleObject.SetValue(this.longPosLimitLabel, longPositionMaxLimit * positionDistributionFactor);

                this.barIndicator.Value = (double)this.riskWarehouseRules.LongPositionMaxLimit * positionDistributionFactor;

            }

            this.shortPosLimitLabel.Text = this.riskWarehouseRules.DisplayShortPositionMaxLimit;
            this.longPosLimitLabel.Text = this.riskWarehouseRules.DisplayLongPositionMaxLimit;

            if (this.riskWarehouseRules.UnrealizedPnLStopLossLimit != this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit)
            {
                double unrealizedPnLStopLossLimit = (double)this.riskWarehouseRules.UnrealizedPnLStopLossLimit;
                double unrealizedPnLTakeProfitLimit = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit;

                // The PnL scale spans the display limits, which may be wider than the stop-loss
                // and take-profit limits that end the outside ranges. Each display range gets
                // equal Min and Max, placed at its scale end.
                this.pnlScale.Min = this.pnlMinDisplayRange.Min = this.pnlMinDisplayRange.Max = (double)this.riskWarehouseRules.UnrealizedPnLStopLossDisplayLimit;
                this.pnlScale.Max = this.pnlMaxDisplayRange.Min = this.pnlMaxDisplayRange.Max = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitDisplayLimit;
                this.pnlOutsideLowRange.Min = unrealizedPnLStopLossLimit;
                this.pnlOutsideHighRange.Max = unrealizedPnLTakeProfitLimit;

                ScaleObject.SetValue(this.unrealizedPnLStopLossLabel, unrealizedPnLStopLossLimit);
                ScaleObject.SetValue(this.unrealizedPnLTakeProfitLabel, unrealizedPnLTakeProfitLimit);

                this.pnlBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitLimit;
                this.pnlInnerBarIndicator.Value = (double)this.riskWarehouseRules.UnrealizedPnLTakeProfitDisplayLimit;
            }

            this.unrealizedPnLStopLossLabel.Text = this.riskWarehouseRules.DisplayUnrealizedPnLStopLossLimit;
            this.unrealizedPnLTakeProfitLabel.Text = this.riskWarehouseRules.DisplayUnrealizedPnLTakeProfitLimit;
        }

        /// <summary>
        /// Redraws all three gauges without animation, in the order position, skew, PnL, once both
        /// rules and snapshot are present.
        /// </summary>
        private void Update()
        {
            if (this.riskWarehouseRules == null)
            {
                return;
            }

            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            this.UpdatePosition();
            this.UpdateSkew();
            this.UpdatePnL();
        }

        /// <summary>
        /// Animated counterpart of Update, with the same preconditions and the same order.
        /// </summary>
        private void UpdateWithAnimation()
        {
            if (this.riskWarehouseRules == null)
            {
                return;
            }

            if (this.riskWarehouseSnapshotData == null)
            {
                return;
            }

            this.UpdatePositionWithAnimation();
            this.UpdateSkewWithAnimation();
            this.UpdatePnLWithAnimation();
        }
        #endregion
    }
}
