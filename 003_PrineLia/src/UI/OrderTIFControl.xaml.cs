/*
 * A WPF user control lets the user choose an order time in force from a combo box. A duration
 * picker appears for good-till-time and a date-time picker for valid-until-time, and an
 * OrderExpiryTimeParams is kept in step with the choice. A selection change goes through
 * HandleTimeInForceSelectionChanged, which resets the pickers to defaults and then has
 * UpdateExpiryTimeParams copy the selection and picker values into ExpiryTimeParams and raise
 * ExpiryTimeParamsChanged. The raiseParamChangedEvent flag mutes the picker change handlers and
 * the event while the control sets picker values itself. LoadTIFValues refills the combo only when
 * its list differs, and ShowFixedTIF swaps the combo for read-only text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for OrderTIFControl.xaml
    /// </summary>
    public partial class OrderTIFControl : UserControl
    {
        /// <summary>
        /// InitializeComponent has to run first because Initialize uses the named XAML elements,
        /// which are null until then.
        /// </summary>
        public OrderTIFControl()
        {
            InitializeComponent();
            Initialize();
        }

        #region Public properties
        /// <summary>
        /// Created once in Initialize and then changed in place by UpdateExpiryTimeParams; event
        /// args hold this same instance, so they show later changes too.
        /// </summary>
        public OrderExpiryTimeParams ExpiryTimeParams { get; private set; }

        /// <summary>
        /// Put into the good-till-time picker each time that type is selected; changing it does not
        /// alter a picker that is already showing a value.
        /// </summary>
        public TimeSpan DefaultGTTTimeSpan
        {
            get
            {
                return defaultTimeSpan;
            }
            set
            {
                defaultTimeSpan = value;
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// Cleared while the control writes picker values itself, so the picker change handlers
        /// skip the update and UpdateExpiryTimeParams raises no event.
        /// </summary>
        private bool raiseParamChangedEvent = true;
        /// <summary>
        /// True only during HandleTimeInForceSelectionChanged; passed on as OrderExpiryTypeModified
        /// to tell a type change from a picker edit.
        /// </summary>
        private bool isOrderExpiryTypeChanged;
        private TimeSpan defaultTimeSpan = new TimeSpan(0, 0, 5);
        #endregion

        #region Public events
        public event ExpiryTimeParamsChangedEventHandler ExpiryTimeParamsChanged;
        #endregion

        #region Public methods
        public void LoadTIFValues(List<string> TimeInForces)
        {
            // A fixed TIF shown earlier by ShowFixedTIF hides the combo; switching back to a list
            // restores the combo, shows only the picker the current selection uses and clears the
            // fixed text. A later selection change runs UpdateUIForOrderExpiryType as usual.
            if (textBlockTIFValue.Visibility == Visibility.Visible)
            {
                comboTimeInForce.Visibility = Visibility.Visible;
                timePickerTIF.Visibility = GetSelectedTIFType() == OrderExpiryTypes.GoodTillTime ? Visibility.Visible : Visibility.Collapsed;
                dateTimePickerEndTime.Visibility = GetSelectedTIFType() == OrderExpiryTypes.ValidUntilTime ? Visibility.Visible : Visibility.Collapsed;
                textBlockTIFValue.Text = string.Empty;
                textBlockTIFValue.Visibility = Visibility.Hidden;
            }

            // The selection is saved first because clearing ItemsSource below drops it; an item
            // that is not a string leaves tifType null.
            string tifType = string.Empty;
            if (comboTimeInForce.SelectedItem != null)
            {
                tifType = comboTimeInForce.SelectedItem as string;
            }

            // A list with the same items in any order returns early, so the current selection and
            // picker values stay as they are.
            if (!ReloadRequired(TimeInForces))
                return;

            try
            {
                comboTimeInForce.ItemsSource = null;
                comboTimeInForce.ItemsSource = TimeInForces;

                if (tifType != null && comboTimeInForce.Items.Contains(tifType))
                {
                    comboTimeInForce.SelectedItem = tifType;
                }
                else
                {
                    // If the old selection is missing, the first item is chosen. For example, a
                    // previous "C" with a new list "A","B" selects "A", and that raises
                    // SelectionChanged and resets the pickers.
                    if (comboTimeInForce.Items.Count > 0)
                    {
                        comboTimeInForce.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and not rethrown, so the combo can be left with the new
                // items but no restored selection.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error", exp);
            }           
        }

        public void ShowFixedTIF(string TIFText)
        {
            // An empty or null text changes nothing, and the combo stays visible.
            if (string.IsNullOrEmpty(TIFText))
                return;

            // Reruns the selection handling so ExpiryTimeParams matches whatever is selected in
            // the combo, then hides the combo and both pickers.
            HandleTimeInForceSelectionChanged();
            comboTimeInForce.Visibility = timePickerTIF.Visibility = dateTimePickerEndTime.Visibility = Visibility.Collapsed;
            textBlockTIFValue.Text = TIFText;
            textBlockTIFValue.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The combo items are expected to be display names that OrderExpiryTypesDisplayNameMap can
        /// map back to a type.
        /// </summary>
        public OrderExpiryTypes GetSelectedTIFType()
        {
            string selectedItem = (string)comboTimeInForce.SelectedItem;
            OrderExpiryTypes TIFType = OrderExpiryTypesDisplayNameMap.GetValueFromDisplayName(selectedItem);
            return TIFType;
        }

        /// <summary>
        /// Choosing a different item raises SelectionChanged, which resets the pickers to their
        /// defaults; choosing the item that is already selected raises nothing.
        /// </summary>
        public void SetTIFType(OrderExpiryTypes TIFType)
        {
            string selectedItem = OrderExpiryTypesDisplayNameMap.GetDisplayValue(TIFType);            
            comboTimeInForce.SelectedItem = selectedItem;
        }

        /// <summary>
        /// The combo selection stays as it is, so the stored type is whatever the combo shows. With
        /// the flag off, the picker handler is skipped and ExpiryTimeParams is refreshed without
        /// raising ExpiryTimeParamsChanged.
        /// </summary>
        public void SetTimeInForceGTT(TimeSpan TimeInForce)
        {
            raiseParamChangedEvent = false;
            timePickerTIF.Visibility = Visibility.Visible;
            timePickerTIF.SelectedTime = TimeInForce;
            dateTimePickerEndTime.Visibility = Visibility.Collapsed;
            UpdateExpiryTimeParams();
            raiseParamChangedEvent = true;
        }

        public string GetTimeInForceDescription(string DateFormat)
        {
            string timeInforceText = string.Empty;
            const string TimeSpanTimeFormat = "HH'hrs':mm'min':ss'sec'";

            if (ExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.ValidUntilLastTrading)
            {
                timeInforceText = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_TIF_EOD");
            }
            else if (ExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillCancelled)
            {
                timeInforceText = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_TIF_GTC");
            }
            else if (ExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
            {
                // The span is turned into a DateTime by its ticks so it can use a time format. For
                // example, 1 h 2 min 5 s becomes "01hrs:02min:05sec"; a span of a day or more
                // loses its day part.
                DateTime time = new DateTime(ExpiryTimeParams.ExpiryTimeSpan.Ticks);
                string timeSpanText = time.ToString(TimeSpanTimeFormat);
                timeInforceText = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_TIF_GTT", timeSpanText);
            }
            else if (ExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.ValidUntilTime)
            {
                // With no EndAt, the result stays an empty string, as it does for any type that
                // matches no branch.
                if (ExpiryTimeParams.EndAt.HasValue)
                {
                    string expiryEndAtString = ExpiryTimeParams.EndAt.Value.ToString(FormatterBase.Instance.GetDateFormat() + " " + "HH:mm:ss");
                    timeInforceText = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_TIF_ENDAT", expiryEndAtString);
                }
            }
            else if (ExpiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillFilled)
            {
                timeInforceText = MessageDisplayUtils.Instance.GetDisplayText("ID_SUMMARY_TIF_GTF");
            }
            return timeInforceText;
        }

        /// <summary>
        /// Applies the latest user settings to the control - Used only with ticket.
        /// </summary>
        public void ApplySettings()
        {
            dateTimePickerEndTime.UpdateDateFormat(FormatterBase.Instance.GetDateFormat());
            // Rerunning selection handling also puts default picker values back, discarding any
            // entered time, and raises ExpiryTimeParamsChanged.
            HandleTimeInForceSelectionChanged(); //To apply desired content to text box within TIF area
        }

        /// <summary>
        /// Applies the current theme specific changes to the control.
        /// Applies relevant resource styles.
        /// </summary>
        public void ApplyTheme()
        {
            // Resources are looked up by key and cast with as, so a missing or wrongly typed
            // resource yields null.
            textBlockTIFLabel.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            textBlockTIFLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;

            comboTimeInForce.Style = Application.Current.Resources["FXIComboBoxStyle"] as System.Windows.Style;
            comboTimeInForce.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as System.Windows.Style;

            timePickerTIF.ApplyTheme();
            timePickerTIF.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            timePickerTIF.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

            dateTimePickerEndTime.ApplyTheme();
        }

        public void AdjustLayoutForFixing()
        {
            // Widens the combo column to 5.2 star and collapses the day column to zero width.
            columnComboTimeInForce.Width = new GridLength(5.2, GridUnitType.Star);
            columnComboDay.Width = new GridLength(0);
        }
        #endregion

        #region Event handlers
        private void OnTimeInForceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HandleTimeInForceSelectionChanged();
        }

        private void OnEndAtTimeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while the control sets the default end time itself, so a type change gives
            // one update instead of two.
            if (raiseParamChangedEvent)
                UpdateExpiryTimeParams();
        }

        private void OnEndAtTimeDropDownOpened(object sender, RoutedEventArgs e)
        {
            // The earliest selectable date is reset to the current application-time-zone time on
            // every open, not once.
            dateTimePickerEndTime.SelectableDateStart = TimeUtils.GetCurrentAppTimeZoneDateTime();
        }

        private void OnTIFSelectedTimeChanged(object sender, EventArgs e)
        {
            if (raiseParamChangedEvent)
                UpdateExpiryTimeParams();
        }
        #endregion

        #region Private methods
        private void Initialize()
        {
            //Set the error templates for the timepicker in code to avoid boarder glitch
            UIHelpers.SetValidationBinding(timePickerTIF, FrameworkElement.TagProperty);
            // Event subscription comes before ExpiryTimeParams exists; UpdateExpiryTimeParams
            // creates the instance if a handler fires that early.
            UIHelpers.SetValidationBinding(dateTimePickerEndTime, FrameworkElement.TagProperty);

            SubscribeToControlEvents();

            timePickerTIF.DefaultFocus = TimePickerParts.Second;

            ExpiryTimeParams = new OrderExpiryTimeParams();
        }

        private void SubscribeToControlEvents()
        {
            comboTimeInForce.SelectionChanged += new SelectionChangedEventHandler(OnTimeInForceSelectionChanged);
            timePickerTIF.SelectedTimeChanged += new EventHandler(OnTIFSelectedTimeChanged);
            dateTimePickerEndTime.SelectionChanged += new SelectionChangedEventHandler(OnEndAtTimeChanged);
            dateTimePickerEndTime.DropDownOpened += new RoutedEventHandler(OnEndAtTimeDropDownOpened);
        }

        private void UpdateUIForOrderExpiryType(OrderExpiryTypes OrderExpiryType)
        {
            // Every selection overwrites the pickers' earlier values. For example, choosing
            // valid-until-time at 10:00:00 app time sets the end picker to 10:01:00.
            raiseParamChangedEvent = false;
            if (OrderExpiryTypes.ValidUntilTime == OrderExpiryType)
            {
                timePickerTIF.Visibility = Visibility.Collapsed;
                DateTime defaultEndAt = TimeUtils.GetCurrentAppTimeZoneDateTime().AddMinutes(1);
                dateTimePickerEndTime.Visibility = Visibility.Visible;
                dateTimePickerEndTime.SelectedValue = defaultEndAt;
            }
            else if (OrderExpiryTypes.GoodTillTime == OrderExpiryType)
            {
                timePickerTIF.Visibility = Visibility.Visible;
                timePickerTIF.SelectedTime = defaultTimeSpan;
                dateTimePickerEndTime.Visibility = Visibility.Collapsed;
            }
            else
            {
                timePickerTIF.Visibility = Visibility.Collapsed;
                dateTimePickerEndTime.Visibility = Visibility.Collapsed;
            }
            raiseParamChangedEvent = true;
        }

        private void UpdateExpiryTimeParams()
        {
            if (ExpiryTimeParams == null)
            {
                ExpiryTimeParams = new OrderExpiryTimeParams();
            }

            // The type always comes from the combo, not from whichever picker is visible.
            ExpiryTimeParams.OrderExpiryType = GetSelectedTIFType();

            switch (ExpiryTimeParams.OrderExpiryType)
            {
                case OrderExpiryTypes.GoodTillCancelled:
                case OrderExpiryTypes.ValidUntilLastTrading:
                    ExpiryTimeParams.ExpiryTimeSpan = TimeSpan.Zero;
                    ExpiryTimeParams.EndAt = null;
                    break;
                case OrderExpiryTypes.GoodTillTime:
                    ExpiryTimeParams.ExpiryTimeSpan = timePickerTIF.SelectedTime;
                    ExpiryTimeParams.EndAt = null;
                    break;
                case OrderExpiryTypes.ValidUntilTime:
                    // The duration picker's value is copied here too, although that picker is
                    // hidden for this type.
                    ExpiryTimeParams.ExpiryTimeSpan = timePickerTIF.SelectedTime;
                    // EndAt is the picker value passed through TimeUtils.GetAdjustedTimeZone, or
                    // null when nothing is picked.
                    if (dateTimePickerEndTime.SelectedValue != null)
                        ExpiryTimeParams.EndAt = TimeUtils.GetAdjustedTimeZone((DateTime)dateTimePickerEndTime.SelectedValue);
                    else
                        ExpiryTimeParams.EndAt = null;
                    break;
                // Types with no case of their own, such as GoodTillFilled, get a zero span and no
                // end time.
                default:
                    ExpiryTimeParams.ExpiryTimeSpan = TimeSpan.Zero;
                    ExpiryTimeParams.EndAt = null;
                    break;
            }

            // The event fires only when the flag is set and there is a subscriber, and it carries
            // the shared ExpiryTimeParams instance.
            if (raiseParamChangedEvent && ExpiryTimeParamsChanged != null)
            {
                OrderExpiryTimeChangedEventArgs args = new OrderExpiryTimeChangedEventArgs(ExpiryTimeParams, isOrderExpiryTypeChanged);
                ExpiryTimeParamsChanged(args);
            }
        }

        private bool ReloadRequired(List<string> TimeInForces)
        {
            // A null or empty list always counts as changed, so the combo is cleared and left with
            // no selection.
            if (TimeInForces == null || TimeInForces.Count == 0)
                return true;

            if (TimeInForces.Count != comboTimeInForce.Items.Count)
                return true;

            // Only membership is checked, so duplicates can hide a difference. For example, a list
            // "A","A" against items "A","B" has equal counts and every entry present, so no reload
            // happens.
            foreach (string timeInForce in TimeInForces)
            {
                if (!comboTimeInForce.Items.Contains(timeInForce))
                    return true;
            }
            return false;
        }

        private void HandleTimeInForceSelectionChanged()
        {
            // The flag is raised before the update so that any event raised here reports a type
            // change; it is cleared afterwards.
            isOrderExpiryTypeChanged = true;
            OrderExpiryTypes tifType = GetSelectedTIFType();
            // The pickers are reset before the update so that the new params read the default
            // values, not the previous ones.
            UpdateUIForOrderExpiryType(tifType);
            if (raiseParamChangedEvent)
            {
                UpdateExpiryTimeParams();
            }
            isOrderExpiryTypeChanged = false;
        }
        #endregion
    }

    /// <summary>
    /// ExpiryTimeSpan is meaningful for good-till-time and EndAt for valid-until-time; the other
    /// types get zero and null.
    /// </summary>
    public class OrderExpiryTimeParams
    {
        public OrderExpiryTypes OrderExpiryType { get; set; }
        public TimeSpan ExpiryTimeSpan { get; set; }
        public DateTime? EndAt { get; set; }
    }

    public class OrderExpiryTimeChangedEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Only a reference to the params is kept, so the three properties read live values and
        /// change if the control updates the params later.
        /// </summary>
        public OrderExpiryTimeChangedEventArgs(OrderExpiryTimeParams ExpiryTimeParams, bool IsOrderExpiryTypeModified)
        {
            expiryTimeParams = ExpiryTimeParams;
            OrderExpiryTypeModified = IsOrderExpiryTypeModified;
        }
        #endregion

        #region Public properties
        public OrderExpiryTypes OrderExpiryType { get { return expiryTimeParams.OrderExpiryType; } }
        public TimeSpan ExpiryTimeSpan { get { return expiryTimeParams.ExpiryTimeSpan; } }
        public DateTime? EndAt { get { return expiryTimeParams.EndAt; } }
        public Boolean OrderExpiryTypeModified { get; private set; }
        #endregion

        #region Private members
        OrderExpiryTimeParams expiryTimeParams;
        #endregion
    }
}
