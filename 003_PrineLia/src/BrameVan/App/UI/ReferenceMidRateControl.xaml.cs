/*
 * Shows a benchmark mid rate. UpdateUI may be called from any thread: off the UI thread it queues
 * itself on the dispatcher and returns, and on the UI thread it passes the mid price's big figure,
 * pips and fractional pips to midRateControl.
 */
namespace PrineLia.UI
{
    using BrameVan.Common.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class ReferenceMidRateControl : UserControl
    {
        /// <summary>
        /// Created once in Initialize so that BeginInvoke can call UpdateUI again on the UI thread.
        /// </summary>
        private UpdateBenchMarkUIEventHandler uiUpdater;

        public ReferenceMidRateControl()
        {
            InitializeComponent();
            Initialize();
        }

        #region Public Members

        public void UpdateUI(DisplayFXBenchmarkPrice DisplayFXBenchmarkPriceObj)
        {
            if (DisplayFXBenchmarkPriceObj == null)
            {
                return;
            }

            // check if we are on a different thread
            if (!this.Dispatcher.CheckAccess())
            {
                // call ourselves asyncronously on the UI thread
                this.Dispatcher.BeginInvoke(uiUpdater, DisplayFXBenchmarkPriceObj);
                // The queued call passes CheckAccess, so the price is set only on the UI thread.
                return;
            }

            var displayMid = DisplayFXBenchmarkPriceObj.DisplayMid;
            midRateControl.SetPrice(displayMid.BigFigure, displayMid.Pips, displayMid.FractionalPips, 0);
        }

        public void ClearPrice()
        {
            midRateControl.ClearPrice();
        }

        public void ApplyTheme()
        {
            textBlockMidRateCaption.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            midRateControl.ApplyTheme();
        }

        #endregion

        private void Initialize()
        {
            uiUpdater = new UpdateBenchMarkUIEventHandler(UpdateUI);
        }
    }
}
