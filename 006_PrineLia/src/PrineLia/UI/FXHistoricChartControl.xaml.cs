using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;


namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXHistoricChartControl.xaml
    /// </summary>
    public partial class FXHistoricChartControl : UserControl
    {
        #region Variables

        HistoricDataViewModel model;
       
        /// <summary>
        /// Decide whether to adjust the Y-Axis range as per the 
        /// historic data range that is visible in the cartesian chart control or not
        /// </summary>
        bool adjustYAxisRangeOnZoom = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FXHistoricChartControl()
        {
            InitializeComponent();
            model = new HistoricDataViewModel();
            // The chart binds to this model, so it must be assigned before data is added.
            this.rdChart.DataContext = model;
            // The pan/zoom bar exists only in the loaded visual tree, so its events are hooked on
            // Loaded.
            this.rdChart.Loaded += OnChartLoaded;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the model once login is successful
        /// </summary>
        public void InitializePostLogin()
        {

        }

        /// <summary>
        /// Method to add the bulk historic data for a selected CcyPair and period
        /// </summary>
        public void AddHistoricalData(HistoricalDataCollection DataCollection)
        {
            HideLoading();

            // The model receives the collection even when it is null; zoom and axis settings
            // change only for non-null data.
            model.AddData(DataCollection);
            if (DataCollection != null)
            {
                switch (DataCollection.Period)
                {
                    case HistoricalDataPeriod.MIN1:
                    case HistoricalDataPeriod.MIN5:
                    case HistoricalDataPeriod.MIN10:
                        // Minute-level periods group the categorical axis by minute; hour periods
                        // by hour.
                        categoricalAxis.DateTimeComponent = Telerik.Charting.DateTimeComponent.Minute;
                        break;
                    case HistoricalDataPeriod.HOUR1:
                    case HistoricalDataPeriod.HOUR4:
                        categoricalAxis.DateTimeComponent = Telerik.Charting.DateTimeComponent.Hour;
                        break;
                    // Weekly data groups by date and monthly data by week, one component finer
                    // than the period.
                    case HistoricalDataPeriod.WEEK1:
                        categoricalAxis.DateTimeComponent = Telerik.Charting.DateTimeComponent.Date;
                        break;
                    // Periods not listed keep whatever DateTimeComponent was set previously.
                    case HistoricalDataPeriod.MON1:
                        categoricalAxis.DateTimeComponent = Telerik.Charting.DateTimeComponent.Week;
                        break;
                }
                // A 3x horizontal zoom shows one third of the data; the large negative pan offset
                // moves the view toward the end of the series.
                this.rdChart.Zoom = new Size(3, 1);
                this.rdChart.PanOffset = new Point(-5000.0d, 0.0d);
            }
        }

        /// <summary>
        ///  Clears the current data
        /// </summary>
        public void ClearData()
        {
            this.model.ClearData();
        }

        /// <summary>
        /// Method to show the loader
        /// </summary>
        public void ShowLoading()
        {
            this.stackPanelProgress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Method to hide the loading
        /// </summary>
        public void HideLoading()
        {
            this.stackPanelProgress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Method to apply various chart properties like
        /// chartSeries/titleproperties/trackball templates.etc..
        /// </summary>
        public void FormatDisplayData()
        {
            // Create the label template for Y-axis
            this.linearYAxis.LabelTemplate = null;
            // Clearing the template first forces the axis to rebuild its labels even when the same
            // template instance is reassigned.
            this.linearYAxis.LabelTemplate = Application.Current.Resources["chartAxisLabelTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Change the CcyPair when user selects in the Grid
        /// </summary>
        /// <param name="CcyPairName">string</param>
        public void ChangeCcyPair(string CcyPairName)
        {
            // A failed cast or an unknown pair throws here; callers must call this only after
            // reference data is loaded.
            var fxiRefData = AppData.FXIRefDataObj as FXIRefData;

            // Get the FXRateBasis
            FXRateBasis fxcurrconv = fxiRefData.GetQuoteConvention(CcyPairName);
            // Spot precision of the pair drives the number of decimals on the price axis.
            model.DisplayPrecision = fxcurrconv.SpotPrecision;
        }

        /// <summary>
        /// API to apply the current theme
        /// </summary>
        public void ApplyTheme()
        {
            // Apply background
            this.rdChart.Background = Application.Current.Resources["FXIChartBackgroundColor"] as Brush;
            this.linearYAxis.ElementBrush = Application.Current.Resources["FXIChartGridLineColor"] as Brush;
            this.linearYAxis.LabelTemplate = Application.Current.Resources["chartAxisLabelTemplate"] as DataTemplate;
            this.categoricalAxis.ElementBrush = Application.Current.Resources["FXIChartAxisLabelForeColor"] as Brush;

            // Set the styles for candleChart
            if (this.candlestickSeries != null)
            {
                this.candlestickSeries.DefaultVisualStyle = Application.Current.Resources["fxChartCandlestickStyle"] as Style;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Method to hook up events with chart
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnChartLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hook up to certain events once the chart has been loaded..
                // To hook up for horizontal zoom selection changed..
                PanZoomBar horizontalZoomBar = this.rdChart.HorizontalAxis.ChildrenOfType<PanZoomBar>().FirstOrDefault();
                if (horizontalZoomBar != null && this.adjustYAxisRangeOnZoom)
                {
                    // Removing before adding stops a handler being attached twice when Loaded
                    // fires again.
                    horizontalZoomBar.SelectionChanged -= OnHorizontalZoomBarSelectionChanged;
                    horizontalZoomBar.SelectionChanged += OnHorizontalZoomBarSelectionChanged;
                }
            }
            catch (Exception excep)
            {
                // Failures are logged rather than thrown so a template change cannot break chart
                // loading.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception at FXHistoricChartControl.OnChartLoaded: ",
                                                    excep);
            }
        }

        /// <summary>
        /// Method to handle the selection changed event of the horizontal zoombar of price chart
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RadRoutedEventArgs</param>
        private void OnHorizontalZoomBarSelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Width per data point = plot width × zoom / count; e.g. 600 px × 3 / 300 points = 6
            // px per point. An empty collection gives an infinite margin, so start and end become
            // 0.
            try
            {
                // Get the smallest margin value
                double pointMargin = (rdChart.PlotAreaClip.Width * rdChart.Zoom.Width) / model.HistoricDataCollection.Count;

                // Get the start point
                int start = (int)(-rdChart.PanOffset.X / pointMargin);

                // Get the end point
                int end = start + (int)(rdChart.PlotAreaClip.Width / pointMargin);

                // Update the Y-axis range accordingly..
                model.UpdateYAxisRange(start, end);
            }
            catch (Exception excep)
            {
                // Errors while reading zoom state are logged and the Y-axis keeps its previous
                // range.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception at FXHistoricChartControl.OnHorizontalZoomBarSelectionChanged: ",
                                                    excep);
            }
        }
        #endregion
    }
}
