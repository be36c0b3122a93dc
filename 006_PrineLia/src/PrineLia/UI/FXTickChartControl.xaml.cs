using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXTickChartControl.xaml
    /// </summary>
    public partial class FXTickChartControl : UserControl
    {
        #region Delegates

        private delegate void AddMarketPriceDelegate(ChartData TickDataObj);
        private delegate void AddTradeTicksDelegate(List<ChartData> TradeTickCollection);
        private delegate void UpdateUIDelegate();

        #endregion

        #region Variables

        /// <summary>
        /// Each visible tick needs about 6 pixels; a 600 px plot area gives 100 points.
        /// </summary>
        private double PIXELS_PER_DATAPOINT = 6;
        AddMarketPriceDelegate addMarketPriceDelegate;
        AddTradeTicksDelegate addTradeTicksDelegate;
        LiveDataViewModel model;
        FXIRefData fxiRefData;
        #endregion

        #region Constructor

        // Default Constructor
        public FXTickChartControl()
        {
            InitializeComponent();
            this.rdChart.SizeChanged += OnChartResized;
            model = new LiveDataViewModel();
            this.rdChart.DataContext = model;
            // The delegates wrap model methods so feed threads can marshal data onto the UI
            // thread.
            addMarketPriceDelegate = new AddMarketPriceDelegate(model.AddMarketData);
            addTradeTicksDelegate = new AddTradeTicksDelegate(model.AddTradeTicks);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the model once login is successful
        /// </summary>
        public void InitializePostLogin()
        {
            // Reference data is available only after login, so it is fetched here and not in the
            // constructor.
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;
        }

        /// <summary>
        /// Method to add market data
        /// </summary>
        /// <param name="ChartDataObj">ChartData</param>
        public void AddMarketData(ChartData ChartDataObj)
        {
            // Queued asynchronously: the model is updated later on the UI thread, so the count
            // checked below can still reflect earlier data.
            this.Dispatcher.BeginInvoke(addMarketPriceDelegate, ChartDataObj);

            //Update number of datapoints to display on the chart
            if (this.model.TickChartDataCollection.Count == 1)
            {
                // The point count is recalculated when the first tick is present, because the plot
                // area may not have had its size earlier.
                UpdateDataPointsCount();
            }

        }
        /// <summary>
        /// Method to add the historical trade tick data
        /// </summary>
        /// <param name="TradeTicks">List<ChartData></param>
        public void AddTradeTicks(System.Collections.Generic.List<ChartData> TradeTicks)
        {
            // The list is handed over as is; callers should not change it until the dispatcher has
            // run.
            this.Dispatcher.BeginInvoke(addTradeTicksDelegate, TradeTicks);
        }

        /// <summary>
        /// Change the CcyPair when user selects in the Grid
        /// </summary>
        /// <param name="CcyPairName">string</param>
        public void ChangeCcyPair(string CcyPairName)
        {
            model.CcyPair = CcyPairName;
        }

        /// <summary>
        /// Clears the Dat in the model
        /// </summary>
        public void ClearData()
        {
            this.model.ClearData();
        }

        /// <summary>
        /// Method to apply various chart properties like
        /// chartSeries/titleproperties/trackball templates.etc..
        /// </summary>
        public void FormatDisplayData()
        {
            // Create the label template for Y-axis
            this.linearYAxis.LabelTemplate = null;
            this.linearYAxis.LabelTemplate = Application.Current.Resources["chartAxisLabelTemplate"] as DataTemplate;
            // Setting MidRate to 0 and then back raises a change notification even when the value
            // is unchanged, so the annotation label is re-rendered with the new template.
            double? ratevalue = this.model.MidRate;
            this.model.MidRate = 0;
            this.model.MidRate = ratevalue;
        }

        /// <summary>
        /// API to apply the current theme
        /// </summary>
        public void ApplyTheme()
        {
            // Apply background
            this.rdChart.Background = Application.Current.Resources["FXIChartBackgroundColor"] as Brush;

            // Apply track ball line color
            this.rdChart.TrackBallLineStyle = Application.Current.Resources["fxTickChartTrackBallLineStyle"] as Style;

            // Apply grid line style
            this.rdChart.Grid.MajorXLineStyle = Application.Current.Resources["fxTickChartMajorYLineStyle"] as Style;
            // Both grid directions use the same style resource.
            this.rdChart.Grid.MajorYLineStyle = Application.Current.Resources["fxTickChartMajorYLineStyle"] as Style;

            // Apply appropriate properties for chart axis'
            this.linearYAxis.ElementBrush = Application.Current.Resources["FXIChartGridLineColor"] as Brush;
            this.xAxis.ElementBrush = Application.Current.Resources["FXIChartGridLineColor"] as Brush;

            // Apply appropriate properties for chart annotation
            if (this.cartesianGridLineAnnotation != null)
            {
                this.cartesianGridLineAnnotation.Stroke = Application.Current.Resources["FXIChartAnnotationForeColor"] as Brush;
            }

            // Create the label definition
            ChartAnnotationLabelDefinition labelDefinition = new ChartAnnotationLabelDefinition();
            // Label sits to the right of the mid-rate line, centred vertically and offset 5 px.
            labelDefinition.Location = ChartAnnotationLabelLocation.Right;
            labelDefinition.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            labelDefinition.HorizontalOffset = 5;
            labelDefinition.DefaultVisualStyle = Application.Current.Resources["chartAnnotationLabelStyle"] as Style;

            if (this.cartesianGridLineAnnotation != null)
            {
                this.cartesianGridLineAnnotation.LabelDefinition = labelDefinition;
            }

            // Apply appropraite properties for ChartSeries
            if (this.BidLineSeries != null)
            {
                this.BidLineSeries.Stroke = Application.Current.Resources["FXIChartBidSeriesForeColor"] as Brush;
                this.BidLineSeries.TrackBallTemplate = Application.Current.Resources["tickChartBidLineTrackBallTemplate"] as DataTemplate;
            }

            if (this.OfferLineSeries != null)
            {
                this.OfferLineSeries.Stroke = Application.Current.Resources["FXIChartOfferSeriesForeColor"] as Brush;
                this.OfferLineSeries.TrackBallTemplate = Application.Current.Resources["tickChartOfferLineTrackBallTemplate"] as DataTemplate;
            }

            // Apply the styles for tradeTicks
            if (this.bidTradeTicks != null)
            {
                this.bidTradeTicks.DefaultVisualStyle = Application.Current.Resources["tickChartBidTradeTickPointStyle"] as Style;
            }

            if (this.offerTradeTicks != null)
            {
                this.offerTradeTicks.DefaultVisualStyle = Application.Current.Resources["tickChartOfferTradeTickPointStyle"] as Style;
            }

            // Create the label template for Y-axis
            this.linearYAxis.LabelTemplate = Application.Current.Resources["chartAxisLabelTemplate"] as DataTemplate;

            // Apply trackball info template of chart series
            this.BidLineSeries.TrackBallInfoTemplate = Application.Current.Resources["tickChartBidLineTrackBallInfoTemplate"] as DataTemplate;
            // These two lines have no null check, unlike the series styling above, and assume both
            // series exist.
            this.OfferLineSeries.TrackBallInfoTemplate = Application.Current.Resources["tickChartOfferLineTrackBallInfoTemplate"] as DataTemplate;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// get the width of the chart when it is reloaded
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">SizeChangedEventArgs</param>
        private void OnChartResized(object sender, SizeChangedEventArgs e)
        {
            // Every size change recomputes how many ticks fit the new width.
            UpdateDataPointsCount();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Method to update the number of data points to be displayed in the chart control
        /// </summary>
        private void UpdateDataPointsCount()
        {
            // Called from data-feed threads as well, so it re-posts itself onto the UI thread
            // before reading layout.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new UpdateUIDelegate(UpdateDataPointsCount));
                return;
            }
            // The width is cast to int before the division, dropping the fractional part of the
            // pixel width.
            model.DataPointsCount = (int)this.rdChart.PlotAreaClip.Width / PIXELS_PER_DATAPOINT;
        }

        #endregion
    }
}
