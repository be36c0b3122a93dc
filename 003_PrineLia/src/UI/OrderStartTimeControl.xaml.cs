/*
 * A WPF user control lets the user choose when an order starts: now, after a delay, or at a set
 * date and time. A combo box holds the start-type display names. Changing the selection shows or
 * hides a time picker and a date-time picker, gives them default values, then rebuilds the
 * StartTimeParams object and raises StartTimeParamsChanged. The raiseParamChangedEvent flag mutes
 * the pickers' own change handlers while defaults are being set, so each selection change produces
 * one params update. The event args hold a reference to that same params object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using BrameVan.Common.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public partial class OrderStartTimeControl : UserControl
    {
        /// <summary>
        /// Quoted parts are literal text, so a five-second span formats as "00hrs:00min:05sec".
        /// </summary>
        private const string CUSTOM_TIME_FORMAT_WITH_DESC = "HH'hrs':mm'min':ss'sec'";

        public OrderStartTimeParams StartTimeParams { get; private set; }
        /// <summary>
        /// Cleared only inside UpdateUIForOrderStartType, so that programmatic picker changes do
        /// not rebuild the params half-way through a reset.
        /// </summary>
        private bool raiseParamChangedEvent = true;

        public event StartTimeParamsChangedEventHandler StartTimeParamsChanged;

        public OrderStartTimeControl()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// The combo items must be display names that OrderStartTypesDisplayNameMap can resolve.
        /// Selecting index 0 raises SelectionChanged, which updates the pickers and the params for
        /// the first entry. With an empty list nothing is selected.
        /// </summary>
        public void LoadStartTimeValues(List<string> StartTimes)
        {
            comboStartTime.Items.Clear();

            foreach (string i_StrTime in StartTimes)
            {
                comboStartTime.Items.Add(i_StrTime);
            }

            if (comboStartTime.Items.Count > 0)
            {
                comboStartTime.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads the last built params rather than the live controls. Start At with no StartAt
        /// value, or a start type not handled below, yields an empty string.
        /// </summary>
        public string GetStartTimeDescription(string DateFormat)
        {
            string strStartTimeDesc = string.Empty;

            if (this.StartTimeParams.OrderStartType == OrderStartTypes.OrderStartNow)
            {
                strStartTimeDesc = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_START_NOW");
            }
            else if (this.StartTimeParams.OrderStartType == OrderStartTypes.OrderStartIn)
            {
                // A DateTime built from the span's ticks lets the span go through a custom format
                // string. For example, 90 seconds becomes 0001-01-01 00:01:30, which formats as
                // "00hrs:01min:30sec".
                DateTime time = new DateTime(this.StartTimeParams.StartTimeSpan.Ticks);
                string strTime = time.ToString(CUSTOM_TIME_FORMAT_WITH_DESC);

                strStartTimeDesc = MessageDisplayUtils.Instance
                    .GetDisplayText("ID_SUMMARY_START_IN", strTime);
            }
            else if (this.StartTimeParams.OrderStartType == OrderStartTypes.OrderStartAt)
            {
                if (this.StartTimeParams.StartAt != null)
                {
                    // Uses the formatter's current date format followed by a 24-hour time.
                    string strDateTime = this.StartTimeParams.StartAt.Value.ToString(FormatterBase.Instance.GetDateFormat() + " HH:mm:ss");
                    strStartTimeDesc = MessageDisplayUtils.Instance
                        .GetDisplayText("ID_SUMMARY_START_AT", strDateTime);
                }
            }

            return strStartTimeDesc;
        }

        /// <summary>
        /// Refreshes the picker's date format, then reruns the selection logic. This also resets
        /// the pickers to their defaults and raises StartTimeParamsChanged.
        /// </summary>
        public void ApplySettings()
        {
            this.dateTimePickerStartTime.UpdateDateFormat(FormatterBase.Instance.GetDateFormat());
            this.HandleStartTimeSelectionChange();
        }

        public void ApplyTheme()
        {
            textBlockStartTimeLabel.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            textBlockStartTimeLabel.Foreground = (System.Windows.Media.Brush)(Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush);
            comboStartTime.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboStartTime.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            timePickerStartTime.ApplyTheme();
            timePickerStartTime.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            dateTimePickerStartTime.ApplyTheme();
        }

        /// <summary>
        /// Negative widths are ignored, so the label column keeps its current width.
        /// </summary>
        public void SetStartTimeLabelWidth(double StartTimeLabelWidth)
        {
            if (StartTimeLabelWidth >= 0)
            {
                ColStartTimeLabel.Width = new GridLength(StartTimeLabelWidth);
            }
        }

        void OnStartTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.HandleStartTimeSelectionChange();
        }

        /// <summary>
        /// User edits to the date-time picker rebuild the params; edits made while the UI is being
        /// reset are skipped.
        /// </summary>
        void OnStartAtDateTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.raiseParamChangedEvent)
            {
                this.UpdateStartTimeParams();
            }
        }

        /// <summary>
        /// Recomputed each time the drop-down opens, so the earliest selectable date keeps up with
        /// the app time-zone clock.
        /// </summary>
        void OnStartAtTimeDropDownOpened(object sender, RoutedEventArgs e)
        {
            this.dateTimePickerStartTime.SelectableDateStart = BrameVan.Common.Utils.TimeUtils.GetCurrentAppTimeZoneDateTime();
        }

        /// <summary>
        /// Same gating as the date-time handler, applied to the delay picker.
        /// </summary>
        void OnStartTimeSelectedTimeChanged(object sender, EventArgs e)
        {
            if (this.raiseParamChangedEvent)
            {
                this.UpdateStartTimeParams();
            }
        }

        /// <summary>
        /// Event handlers are attached before StartTimeParams is created. UpdateStartTimeParams
        /// creates the params object itself if a handler fires while it is still null.
        /// </summary>
        private void Initialize()
        {
            UIHelpers.SetValidationBinding(this.timePickerStartTime, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.dateTimePickerStartTime, FrameworkElement.TagProperty);

            this.SubscribeToControlEvents();
            this.timePickerStartTime.DefaultFocus = TimePickerParts.Minutes;

            this.StartTimeParams = new OrderStartTimeParams();
        }

        private void SubscribeToControlEvents()
        {
            this.comboStartTime.SelectionChanged += OnStartTimeSelectionChanged;
            this.timePickerStartTime.SelectedTimeChanged += OnStartTimeSelectedTimeChanged;
            this.dateTimePickerStartTime.SelectionChanged += OnStartAtDateTimeSelectionChanged;
            this.dateTimePickerStartTime.DropDownOpened += OnStartAtTimeDropDownOpened;
        }

        /// <summary>
        /// Setting SelectedValue or SelectedTime below raises the pickers' change events. With the
        /// flag off, those handlers return without touching the params. Start At defaults to the
        /// current app time plus 30 seconds; Start In defaults to 5 seconds. Any other type hides
        /// both pickers.
        /// </summary>
        private void UpdateUIForOrderStartType(OrderStartTypes OrderStartType)
        {
            this.raiseParamChangedEvent = false;

            if (OrderStartTypes.OrderStartAt == OrderStartType)
            {
                this.timePickerStartTime.Visibility = Visibility.Collapsed;
                DateTime SelectedDateTime = BrameVan.Common.Utils.TimeUtils.GetCurrentAppTimeZoneDateTime().AddSeconds(30);
                this.dateTimePickerStartTime.Visibility = Visibility.Visible;
                this.dateTimePickerStartTime.SelectedValue = SelectedDateTime;
            }
            else if (OrderStartTypes.OrderStartIn == OrderStartType)
            {
                this.timePickerStartTime.Visibility = Visibility.Visible;
                this.timePickerStartTime.SelectedTime = new TimeSpan(0, 0, 5);
                this.dateTimePickerStartTime.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.timePickerStartTime.Visibility = Visibility.Collapsed;
                this.dateTimePickerStartTime.Visibility = Visibility.Collapsed;
            }

            this.raiseParamChangedEvent = true;
        }

        private OrderStartTypes GetSelectedStartType()
        {
            // The cast holds because LoadStartTimeValues adds only strings to the combo.
            string StrSelectedStartType = (string)this.comboStartTime.SelectedItem;
            OrderStartTypes SelectedStartType = OrderStartTypesDisplayNameMap.GetValueForDisplayName(StrSelectedStartType);

            return SelectedStartType;
        }

        /// <summary>
        /// Copies the current control values into the params according to the selected type. Fields
        /// that do not apply to that type are reset: Now clears both the span and the date, In
        /// clears StartAt, and At zeroes the span. The chosen date goes through GetAdjustedTimeZone
        /// before being stored. A type not listed in the switch keeps the previous span and date.
        /// </summary>
        private void UpdateStartTimeParams()
        {
            if (this.StartTimeParams == null)
            {
                this.StartTimeParams = new OrderStartTimeParams();
            }

            this.StartTimeParams.OrderStartType = this.GetSelectedStartType();

            switch (this.StartTimeParams.OrderStartType)
            {
                case OrderStartTypes.OrderStartNow:
                    this.StartTimeParams.StartTimeSpan = TimeSpan.Zero;
                    this.StartTimeParams.StartAt = null;
                    break;
                case OrderStartTypes.OrderStartIn:
                    this.StartTimeParams.StartTimeSpan = this.timePickerStartTime.SelectedTime;
                    this.StartTimeParams.StartAt = null;
                    break;
                case OrderStartTypes.OrderStartAt:
                    this.StartTimeParams.StartTimeSpan = TimeSpan.Zero;
                    if (this.dateTimePickerStartTime.SelectedValue != null)
                    {
                        this.StartTimeParams.StartAt = BrameVan.Common.Utils.TimeUtils
                            .GetAdjustedTimeZone(this.dateTimePickerStartTime.SelectedValue.Value);
                    }
                    else
                    {
                        this.StartTimeParams.StartAt = null;
                    }
                    break;
            }

            // Subscribers receive args that wrap this same instance, so later updates are visible
            // through args they keep.
            if (StartTimeParamsChanged != null)
            {
                OrderStartTimeChangedEventArgs OrderStartTimeChangedEventArgs =
                    new OrderStartTimeChangedEventArgs(this.StartTimeParams);

                StartTimeParamsChanged(OrderStartTimeChangedEventArgs);
            }
        }

        /// <summary>
        /// Runs on combo changes and from ApplySettings. UpdateUIForOrderStartType sets the flag
        /// back to true before returning, so the params are rebuilt after each UI reset.
        /// </summary>
        private void HandleStartTimeSelectionChange()
        {
            OrderStartTypes SelectedStartType = this.GetSelectedStartType();
            this.UpdateUIForOrderStartType(SelectedStartType);

            if (this.raiseParamChangedEvent)
            {
                this.UpdateStartTimeParams();
            }
        }
    }

    /// <summary>
    /// Mutable holder shared between the control and event subscribers. Which of StartTimeSpan or
    /// StartAt is meaningful depends on OrderStartType.
    /// </summary>
    public class OrderStartTimeParams
    {
        public OrderStartTypes OrderStartType { get; set; }
        public TimeSpan StartTimeSpan { get; set; }
        public DateTime? StartAt { get; set; }
    }

    /// <summary>
    /// Read-only view over an OrderStartTimeParams reference. Each property reads the current value
    /// from that object instead of a snapshot.
    /// </summary>
    public class OrderStartTimeChangedEventArgs : EventArgs
    {
        private OrderStartTimeParams startTimeParams;

        public OrderStartTimeChangedEventArgs(OrderStartTimeParams StartTimeParams)
        {
            this.startTimeParams = StartTimeParams;
        }

        public OrderStartTypes OrderStartType
        {
            get { return this.startTimeParams.OrderStartType; }
        }

        public TimeSpan StartTimeSpan
        {
            get { return this.startTimeParams.StartTimeSpan; }
        }

        public DateTime? StartAt
        {
            get { return this.startTimeParams.StartAt; }
        }
    }
}
