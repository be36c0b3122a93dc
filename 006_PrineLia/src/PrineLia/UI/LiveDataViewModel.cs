/*
 * Keeps a rolling window of live bid/offer ticks and trade ticks for one currency pair and exposes
 * the chart's axis bounds and mid-rate line as bindable properties. Market ticks for other pairs
 * are dropped, and trade ticks take the rates of the newest point. Each addition, and each change
 * of DataPointsCount, runs TrimDataSource with notifications suspended. TrimDataSource drops the
 * oldest points, renumbers XValue, then recomputes the mid rate and the X and Y ranges in that
 * order. Setting CcyPair sets the Y padding and display precision from the pair's quote
 * convention.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class LiveDataViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private RadObservableCollection<ChartData> tickChartDataCollection = new RadObservableCollection<ChartData>();
        private EventArgs eventArgsObj = new EventArgs();
        /// <summary>
        /// Smallest X span shown, and the lowest value DataPointsCount accepts.
        /// </summary>
        private double MIN_DATA_POINTS = 22;
        /// <summary>
        /// Window size; TrimDataSource keeps the count strictly below it, so at most 199 points
        /// remain with the default of 200.
        /// </summary>
        private double dataPointsCount = 200;
        /// <summary>
        /// axisXMinimum is set to 0 in the constructor and not changed afterwards; the Y bounds
        /// stay null until a trim finds a rate.
        /// </summary>
        private double? axisXMinimum;
        private double? axisXMaximum;
        private double? axisYMinimum;
        private double? axisYMaximum;

        /// <summary>
        /// Padding placed below the lowest and above the highest Y value; CcyPair replaces this
        /// default with half of one over the pair's PipsFactor.
        /// </summary>
        private double axisYRangeOffset = 0.0001;

        private double? midRate;
        private string displayMidRate;
        private double midRateLineStartPoint;
        private double midRateLineEndpoint;

        private string ccyPair;

        private int precision = 2;

        /// <summary>
        /// Gives an empty chart a default 0..22 X span before any data arrives.
        /// </summary>
        public LiveDataViewModel()
        {
            this.axisXMinimum = 0;
            this.axisXMaximum = this.MIN_DATA_POINTS;
        }

        /// <summary>
        /// A tick is kept only when its CcyPair equals the current pair, so while CcyPair is unset
        /// only ticks whose pair is also null get through. A null tick passes this check, and
        /// AddData then returns because both arguments are null.
        /// </summary>
        public void AddMarketData(ChartData TickDataObj)
        {
            if ((null != TickDataObj) &&
                (TickDataObj.CcyPair != this.ccyPair))
            {
                return;
            }

            this.AddData(TickDataObj, null);
        }

        /// <summary>
        /// Trade ticks carry no rates of their own; AddData gives them the newest point's rates, so
        /// they are ignored until a market tick has arrived.
        /// </summary>
        public void AddTradeTicks(List<ChartData> TradeTickCollection)
        {
            this.AddData(null, TradeTickCollection);
        }

        public void ClearData()
        {
            this.tickChartDataCollection.SuspendNotifications();
            this.tickChartDataCollection.Clear();
            this.tickChartDataCollection.ResumeNotifications();
        }

        /// <summary>
        /// Synchronized locks on this instance, so market and trade ticks arriving on different
        /// threads do not add to and trim the collection at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddData(ChartData MarketDataObj, List<ChartData> TradeTickCollection)
        {
            if ((null == MarketDataObj) &&
                (null == TradeTickCollection))
            {
                return;
            }

            // A non-empty trade list with no rate point to copy from is ignored.
            if ((null != TradeTickCollection) &&
                (TradeTickCollection.Count > 0) &&
                (this.tickChartDataCollection.Count == 0))
            {
                return;
            }

            try
            {
                // Notifications stay off while points are added and the window is trimmed; the
                // finally block turns them back on even when a step throws, so the chart sees one
                // update.
                this.tickChartDataCollection.SuspendNotifications();

                if (null != MarketDataObj)
                {
                    // Only rates and timestamp are copied; XValue is set when TrimDataSource
                    // renumbers the points.
                    ChartData chartDataObj = new ChartData
                    {
                        BidRate = MarketDataObj.BidRate,
                        OfferRate = MarketDataObj.OfferRate,
                        TimeStamp = MarketDataObj.TimeStamp,
                    };

                    this.tickChartDataCollection.Add(chartDataObj);
                }
                else if (null != TradeTickCollection)
                {
                    // The newest point is read once before the loop, so every trade in this list
                    // copies the same bid, offer and timestamp, even after earlier trades from the
                    // list have been appended.
                    ChartData lastChartDataObj = this.tickChartDataCollection.Last();

                    if (null != lastChartDataObj)
                    {
                        for (int i = 0; i < TradeTickCollection.Count; i++)
                        {
                            // Entries with neither trade tick would only repeat the last rates, so
                            // they are skipped.
                            if ((null == TradeTickCollection[i].BidTradeTick) &&
                                (null == TradeTickCollection[i].OfferTradeTick))
                            {
                                continue;
                            }

                            ChartData chartDataObj = new ChartData
                            {
                                BidRate = lastChartDataObj.BidRate,
                                OfferRate = lastChartDataObj.OfferRate,
                                TimeStamp = lastChartDataObj.TimeStamp,
                                BidTradeTick = TradeTickCollection[i].BidTradeTick,
                                OfferTradeTick = TradeTickCollection[i].OfferTradeTick,
                            };

                            this.tickChartDataCollection.Add(chartDataObj);
                        }
                    }
                }

                /// Remove the old data points
                this.TrimDataSource();
            }
            catch (Exception)
            {
                /// Do nothing
            }
            finally
            {
                this.tickChartDataCollection.ResumeNotifications();
            }
        }

        /// <summary>
        /// Scans bid, offer and both trade-tick values of every point, skipping nulls, for the
        /// overall low and high. If no point holds any value, the sentinels survive and the
        /// existing bounds are kept. Otherwise the range is padded by axisYRangeOffset: values from
        /// 1.1000 to 1.1010 with an offset of 0.00005 give 1.09995 to 1.10105. Each bound is raised
        /// only when it changes or was still null.
        /// </summary>
        private void UpdateAxisYRange()
        {
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            for (int i = 0; i < this.tickChartDataCollection.Count; i++)
            {
                if (null != this.tickChartDataCollection[i].BidRate)
                {
                    if (this.tickChartDataCollection[i].BidRate < minY)
                    {
                        minY = this.tickChartDataCollection[i].BidRate.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].OfferRate)
                {
                    if (this.tickChartDataCollection[i].OfferRate < minY)
                    {
                        minY = this.tickChartDataCollection[i].OfferRate.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].BidTradeTick)
                {
                    if (this.tickChartDataCollection[i].BidTradeTick < minY)
                    {
                        minY = this.tickChartDataCollection[i].BidTradeTick.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].OfferTradeTick)
                {
                    if (this.tickChartDataCollection[i].OfferTradeTick < minY)
                    {
                        minY = this.tickChartDataCollection[i].OfferTradeTick.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].BidRate)
                {
                    if (this.tickChartDataCollection[i].BidRate > maxY)
                    {
                        maxY = this.tickChartDataCollection[i].BidRate.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].OfferRate)
                {
                    if (this.tickChartDataCollection[i].OfferRate > maxY)
                    {
                        maxY = this.tickChartDataCollection[i].OfferRate.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].BidTradeTick)
                {
                    if (this.tickChartDataCollection[i].BidTradeTick > maxY)
                    {
                        maxY = this.tickChartDataCollection[i].BidTradeTick.Value;
                    }
                }

                if (null != this.tickChartDataCollection[i].OfferTradeTick)
                {
                    if (this.tickChartDataCollection[i].OfferTradeTick > maxY)
                    {
                        maxY = this.tickChartDataCollection[i].OfferTradeTick.Value;
                    }
                }
            }

            if (minY != double.MaxValue)
            {
                if (minY - this.axisYRangeOffset != this.axisYMinimum || null == this.axisYMinimum)
                {
                    this.axisYMinimum = minY - this.axisYRangeOffset;
                    this.RaisePropertyChanged("AxisYMinimum");
                }
            }

            if (maxY != double.MinValue)
            {
                if (maxY + this.axisYRangeOffset != this.axisYMaximum || null == this.axisYMaximum)
                {
                    this.axisYMaximum = maxY + this.axisYRangeOffset;
                    this.RaisePropertyChanged("AxisYMaximum");
                }
            }
        }

        /// <summary>
        /// The X maximum is the point count held between MIN_DATA_POINTS and dataPointsCount: 10
        /// points give 22, 150 points with a window of 200 give 150, and a count at or past the
        /// window gives the window size.
        /// </summary>
        private void UpdateAxisXRange()
        {
            double axisXMax = this.MIN_DATA_POINTS;

            if (this.tickChartDataCollection.Count < this.MIN_DATA_POINTS)
            {
                axisXMax = this.MIN_DATA_POINTS;
            }
            else if (this.tickChartDataCollection.Count < this.dataPointsCount)
            {
                axisXMax = this.tickChartDataCollection.Count;
            }
            else
            {
                axisXMax = this.dataPointsCount;
            }

            if (axisXMax != this.axisXMaximum || null == this.axisXMaximum)
            {
                this.axisXMaximum = axisXMax;
                this.RaisePropertyChanged("AxisXMaximum");
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string pName)
        {
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (null != temp)
            {
                temp(this, new PropertyChangedEventArgs(pName));
            }
        }
        #endregion

        /// <summary>
        /// Uses the newest point only when it has both rates. A bid of 1.1000 and an offer of
        /// 1.1010 give a mid of 1.1005, drawn from the first point's X to the newest point's X and
        /// formatted with DisplayPrecision. Without such a point all four values reset to zero or
        /// an empty string, and the four notifications are raised in either case.
        /// </summary>
        private void UpdateMidRateDataObject()
        {
            if (this.tickChartDataCollection.Count > 0 &&
                null != this.tickChartDataCollection.Last().BidRate &&
                null != this.tickChartDataCollection.Last().OfferRate)
            {
                ChartData c = this.tickChartDataCollection.Last();
                this.midRate = (c.BidRate.Value + c.OfferRate.Value) / 2;
                // Reads XValue, so it relies on TrimDataSource having numbered the points first.
                this.midRateLineStartPoint = this.tickChartDataCollection.First().XValue.Value;
                this.midRateLineEndpoint = c.XValue.Value;
                this.displayMidRate = FormatterBase.Instance.GetFormattedValue(
                    (decimal)this.midRate.Value, this.DisplayPrecision);
            }
            else
            {
                this.midRateLineStartPoint = 0;
                this.midRateLineEndpoint = 0;
                this.midRate = 0;
                this.displayMidRate = string.Empty;
            }

            this.RaisePropertyChanged("MidRate");
            this.RaisePropertyChanged("DisplayMidRate");
            this.RaisePropertyChanged("MidRateLineStartPoint");
            this.RaisePropertyChanged("MidRateLineEndPoint");
        }

        /// <summary>
        /// Removes from the front until fewer than dataPointsCount points remain: 200 points with a
        /// window of 200 lose one and keep 199.
        /// </summary>
        private void TrimDataSource()
        {
            while (true)
            {
                if (this.tickChartDataCollection.Count < this.dataPointsCount)
                {
                    break;
                }

                this.tickChartDataCollection.RemoveAt(0);
            }

            {
                // Renumbers every point from 0 so X positions stay contiguous after removals; each
                // trade-tick point gets its own X slot after the point whose rates it copied.
                int index = 0;

                foreach (var dataObj in this.tickChartDataCollection)
                {
                    dataObj.XValue = index++;
                }
            }

            // The order is needed because the mid-rate line reads the new XValue numbers and the
            // axes are fitted to the trimmed window.
            this.UpdateMidRateDataObject();
            this.UpdateAxisXRange();
            this.UpdateAxisYRange();
        }

        /// <summary>
        /// Re-applies the window after DataPointsCount changes, with the same suspension and
        /// swallowed exceptions as AddData.
        /// </summary>
        private void Refresh()
        {
            try
            {
                this.tickChartDataCollection.SuspendNotifications();
                this.TrimDataSource();
            }
            catch (Exception)
            {
                /// Do nothing
            }
            finally
            {
                this.tickChartDataCollection.ResumeNotifications();
            }
        }

        public RadObservableCollection<ChartData> TickChartDataCollection
        {
            get
            {
                return this.tickChartDataCollection;
            }
            set
            {
                // A null assignment is ignored. A new collection recomputes only the mid rate; the
                // axis bounds and XValue numbering wait for the next trim.
                if (null != value)
                {
                    this.tickChartDataCollection = value;
                    this.UpdateMidRateDataObject();

                    this.RaisePropertyChanged("TickChartDataCollection");
                }
            }
        }

        public double? AxisXMimium
        {
            get { return this.axisXMinimum; }
        }

        public double? AxisXMaximum
        {
            get { return this.axisXMaximum; }
        }

        public double? AxisYMinimum
        {
            get { return this.axisYMinimum; }
        }

        public double? AxisYMaximum
        {
            get { return this.axisYMaximum; }
        }

        public double? MidRate
        {
            get { return this.midRate; }

            set
            {
                if (this.midRate != value)
                {
                    this.midRate = value;

                    this.RaisePropertyChanged("MidRate");
                }
            }
        }

        public string DisplayMidRate
        {
            get { return this.displayMidRate; }

            set
            {
                if (this.displayMidRate != value)
                {
                    this.displayMidRate = value;

                    this.RaisePropertyChanged("DisplayMidRate");
                }
            }
        }

        public double MidRateLineStartPoint
        {
            get { return this.midRateLineStartPoint; }
        }

        public double MidRateLineEndPoint
        {
            get { return this.midRateLineEndpoint; }
        }

        public double DataPointsCount
        {
            get { return this.dataPointsCount; }
            set
            {
                // Values at or below 22 become 22, so setting 10 gives 22 while 500 stays 500.
                // Refresh then trims the oldest points at once when the window shrinks.
                if (this.dataPointsCount != value)
                {
                    /// Min values that can be displayed on the chart control is 22
                    if (value > this.MIN_DATA_POINTS)
                    {
                        this.dataPointsCount = value;
                    }
                    else
                    {
                        this.dataPointsCount = this.MIN_DATA_POINTS;
                    }

                    this.Refresh();
                }
            }
        }

        public string CcyPair
        {
            get
            {
                return this.ccyPair;
            }
            set
            {
                if (value != this.ccyPair)
                {
                    this.ccyPair = value;

                    FXIRefData refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
                    FXRateBasis QuoteConvention = refData.GetQuoteConvention(this.ccyPair);

                    // Pads the Y axis by half a pip: a PipsFactor of 10000 gives 0.5 × 0.0001 =
                    // 0.00005. Points already held are kept, and the new offset applies from the
                    // next trim.
                    this.axisYRangeOffset = 0.5 * (1.0 / QuoteConvention.PipsFactor);

                    this.RaisePropertyChanged("CcyPair");

                    // Taken from the same quote convention as the offset, so mid-rate text follows
                    // the pair's spot precision from the next update.
                    this.DisplayPrecision = QuoteConvention.SpotPrecision;
                }
            }
        }

        public int DisplayPrecision
        {
            get
            {
                return this.precision;
            }
            set
            {
                // Raised only on a real change; mid-rate text already formatted keeps its old
                // precision until UpdateMidRateDataObject runs again.
                if (value != this.precision)
                {
                    this.precision = value;
                    this.RaisePropertyChanged("DisplayPrecision");
                }
            }
        }
    }
}
