/*
 * Holds historical price bars for a chart and exposes Y-axis bounds and a display precision as
 * bindable properties. AddData replaces the list in one suspended-notification batch. It then fits
 * the Y range from the lowest Low and highest High, and takes the spot precision from the quote
 * convention for the collection's currency pair. The index-based UpdateYAxisRange overload narrows
 * the range to a visible window later, and both overloads publish the bounds through
 * PropertyChanged.
 */
using Telerik.Windows.Data;
using BrameVan.Portable.GridAPI;
using System;
using System.Linq;
using Telerik.Windows.Controls;
using System.ComponentModel;
using BrameVan.Portable;
using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    public class HistoricDataViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The same collection instance is kept for the view model's lifetime and only cleared and
        /// refilled, so bindings to HistoricDataCollection stay valid.
        /// </summary>
        private RadObservableCollection<HistoricalData> historicDataCollection = new RadObservableCollection<HistoricalData>();
        private double axisYMinimum;
        private double axisYMaximum;
        private int precision = 2;

        public HistoricDataViewModel()
        {

        }

        /// <summary>
        /// Empties the bars but leaves the axis range and precision at their last values.
        /// </summary>
        internal void ClearData()
        {
            this.historicDataCollection.SuspendNotifications();
            this.historicDataCollection.Clear();
            this.historicDataCollection.ResumeNotifications();
        }

        internal void AddData(HistoricalDataCollection DataCollection)
        {
            if (null == DataCollection)
                return;

            try
            {
                // Notifications stay off while old bars are removed and new ones added, so the
                // chart redraws once; the finally block turns them back on even when a later step
                // throws.
                this.historicDataCollection.SuspendNotifications();

                if (this.historicDataCollection.Count > 0)
                {
                    this.historicDataCollection.Clear();
                }

                foreach (HistoricalData historicDataObj in DataCollection)
                {
                    this.historicDataCollection.Add(historicDataObj);
                }

                // This runs before the reference-data lookup, so if that lookup throws, the
                // swallowed exception leaves the new bars and range in place and DisplayPrecision
                // unchanged.
                this.UpdateYAxisRange();

                FXIRefData refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
                FXRateBasis QuoteConvention = refData.GetQuoteConvention(DataCollection.CcyPair);
                this.DisplayPrecision = QuoteConvention.SpotPrecision;
            }
            catch (Exception)
            {
                /// Do nothing
            }
            finally
            {
                this.historicDataCollection.ResumeNotifications();
            }
        }

        /// <summary>
        /// Both indices must lie in 0..Count-1, or the bounds stay as they are. The window is
        /// chosen by time, not position: with indices 3 and 7 at times T3 and T7, every bar stamped
        /// from T3 to T7 feeds the Low minimum and High maximum.
        /// </summary>
        internal void UpdateYAxisRange(int FirstElementIndex, int LastElementIndex)
        {
            if ((FirstElementIndex < 0) ||
                (FirstElementIndex >= this.historicDataCollection.Count))
            {
                return;
            }

            if ((LastElementIndex < 0) ||
                (LastElementIndex >= this.historicDataCollection.Count))
            {
                return;
            }

            HistoricalData historicDataFirst = this.historicDataCollection[FirstElementIndex];
            HistoricalData historicDataLast = this.historicDataCollection[LastElementIndex];

            var yAxisMin =
                (from hData in this.historicDataCollection
                 where (hData.Time >= historicDataFirst.Time &&
                         hData.Time <= historicDataLast.Time)
                 select hData.Low)
                 .Min();

            var yAxisMax =
                (from hData in this.historicDataCollection
                 where (hData.Time >= historicDataFirst.Time &&
                         hData.Time <= historicDataLast.Time)
                 select hData.High)
                 .Max();

            this.axisYMinimum = (double)yAxisMin;
            this.axisYMaximum = (double)yAxisMax;

            this.RaisePropertyChanged("AxisYMinimum");
            this.RaisePropertyChanged("AxisYMaximum");
        }

        private void UpdateYAxisRange()
        {
            var yAxisMin = this.historicDataCollection.Min(hData => (hData.Low));
            var yAxisMax = this.historicDataCollection.Max(hData => (hData.High));

            this.axisYMinimum = (double)yAxisMin;
            this.axisYMaximum = (double)yAxisMax;

            this.RaisePropertyChanged("AxisYMinimum");
            this.RaisePropertyChanged("AxisYMaximum");
        }

        private void RaisePropertyChanged(string pName)
        {
            // Copying the handler first keeps a subscriber removed after the null check from
            // leaving a null delegate to call.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (null != temp)
            {
                temp(this, new PropertyChangedEventArgs(pName));
            }
        }

        public RadObservableCollection<HistoricalData> HistoricDataCollection
        {
            get { return this.historicDataCollection; }
        }

        public double AxisYMinimum
        {
            get { return this.axisYMinimum; }
        }

        public double AxisYMaximum
        {
            get { return this.axisYMaximum; }
        }

        public int DisplayPrecision
        {
            get
            {
                return this.precision;
            }
            set
            {
                if (value != this.precision)
                {
                    this.precision = value;
                    this.RaisePropertyChanged("DisplayPrecision");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
