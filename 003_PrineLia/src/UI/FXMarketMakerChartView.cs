/*
 * A chart view whose currency pair is set from code through SetCcyPair rather than picked by the
 * user. After base initialization it hides the pair combo box and detaches its selection-changed
 * and item-not-found handlers. LoadData and ApplySettings are overridden to do nothing.
 */
using PrineLia.UI;
using BrameVan.Common.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace PrineLia.UI
{
    public class FXMarketMakerChartView : FXChartView
    {
        public FXMarketMakerChartView()
        {
        }

        public override void LoadData(string SelectedCcyPairText)
        {
        }

        public void SetCcyPair(string Ccypair)
        {
            this.HandleCcyPairChange(Ccypair);
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.comboCcyPair.Visibility = Visibility.Collapsed;
            this.comboCcyPair.Margin = new Thickness(4, 0, 0, 0);
            // Detaching happens after base.Initialize, which is where these handlers would be
            // attached.
            this.comboCcyPair.SelectedIndexChanged -= new EventHandler(this.OnCcyPairSelectedIndexChanged);
            this.comboCcyPair.ItemNotFoundInList -= new FXIComboBoxValidateEventHandler(this.OnCcyPairItemNotFoundInList);
        }

        public override void ApplySettings()
        {
        }
    }
}
