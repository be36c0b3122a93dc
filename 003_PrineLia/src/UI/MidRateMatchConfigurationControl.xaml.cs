/*
 * A WPF user control for setting whether a residual is executed and a time-in-risk value, shown
 * either as a time picker or as a combo box of string choices. The public setters switch which of
 * the two is visible. They then write into the checkbox and the visible input with
 * raiseParamChangedEvent cleared, so the change handlers refresh the state but raise no outward
 * events. Every path ends in UpdateMidRateConfigParams, which rebuilds the shared
 * MidRateMatchConfigurationParams object from the current checkbox state, picker time and picker
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    /// <summary>
    /// Holds the values read back from the control. It is replaced or overwritten in place only by
    /// the control itself.
    /// </summary>
    public class MidRateMatchConfigParams
    {
        public TimeSpan TimeInRiskNet { get; set; }
        public bool ExecuteResidual { get; set; }
    }

    /// <summary>
    /// Interaction logic for MidRateMatchConfigurationControl.xaml
    /// </summary>
    public partial class MidRateMatchConfigurationControl : UserControl
    {
        #region Variables

        /// <summary>
        /// Gate checked by the checkbox and time-picker handlers before they raise
        /// ExecuteResidualChanged or TimeInRiskNetChanged. Each setter that clears it sets it back
        /// to true when it finishes.
        /// </summary>
        private bool raiseParamChangedEvent = true;
        #endregion

        #region Properties
        public MidRateMatchConfigParams MidRateMatchConfigurationParams { get; private set; }
        #endregion

        #region Constructor
        public MidRateMatchConfigurationControl()
        {
            InitializeComponent();
            Initialize();
        }
        #endregion

        #region Events
        /// <summary>
        /// In the shown code UpdateMidRateConfigParams is always called with false, so this event
        /// is not raised from here.
        /// </summary>
        public event MidRateConfigParamsChangedEventHandler MidRateConfigParamsChanged;
        public event EventHandler ExecuteResidualChanged;
        public event EventHandler TimeInRiskNetChanged;
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills the combo box from the list and selects the first entry. An empty list leaves the
        /// combo box empty with no selection, and the visibility of either input is left unchanged.
        /// </summary>
        public void LoadTimeInVenueValues(List<string> TimeInVenues)
        {
            comboTimeInVenue.Items.Clear();
            foreach (string v in TimeInVenues)
            {
                comboTimeInVenue.Items.Add(v);
            }

            if (comboTimeInVenue.Items.Count > 0)
            {
                comboTimeInVenue.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sets IsChecked while events are suppressed. The Checked/Unchecked handler still runs if
        /// the value changes, and it refreshes the params and the picker's enabled state.
        /// </summary>
        public void SetDefaults(TimeSpan TimeInRiskNet, bool ExecuteResidual)
        {
            raiseParamChangedEvent = false;

            timePickerTimeInVenue.Visibility = System.Windows.Visibility.Visible;
            comboTimeInVenue.Visibility = System.Windows.Visibility.Collapsed;
            checkBoxResidualAction.IsChecked = ExecuteResidual;
            timePickerTimeInVenue.IsEnabled = ExecuteResidual;

            timePickerTimeInVenue.SelectedTime = TimeInRiskNet;

            UpdateMidRateConfigParams(false);

            raiseParamChangedEvent = true;
        }

        /// <summary>
        /// If the string is not one of the loaded combo items, the previous selection stays. The
        /// combo choice does not feed into TimeInRiskNet.
        /// </summary>
        public void SetDefaults(string TimeInRiskNet, bool ExecuteResidual)
        {
            raiseParamChangedEvent = false;

            timePickerTimeInVenue.Visibility = System.Windows.Visibility.Collapsed;
            comboTimeInVenue.Visibility = System.Windows.Visibility.Visible;
            checkBoxResidualAction.IsChecked = ExecuteResidual;
            timePickerTimeInVenue.IsEnabled = ExecuteResidual;

            if (comboTimeInVenue.Items.Contains(TimeInRiskNet))
            {
                comboTimeInVenue.SelectedItem = TimeInRiskNet;
            }

            UpdateMidRateConfigParams(false);

            raiseParamChangedEvent = true;
        }

        public void SetTimeInRiskNet(TimeSpan TimeSpanTIR, bool NotifyChange)
        {
            // When NotifyChange is true, the SelectedTimeChanged handler fired by the assignment
            // below both refreshes the params and raises TimeInRiskNetChanged.
            raiseParamChangedEvent = NotifyChange;

            if (timePickerTimeInVenue.Visibility != System.Windows.Visibility.Visible)
            {
                timePickerTimeInVenue.Visibility = System.Windows.Visibility.Visible;
                comboTimeInVenue.Visibility = System.Windows.Visibility.Collapsed;
            }

            timePickerTimeInVenue.SelectedTime = TimeSpanTIR;

            UpdateMidRateConfigParams(false);

            raiseParamChangedEvent = true;
        }

        public void SetTimeInRiskNet(string TimeInRiskNet)
        {
            // An empty string leaves the control untouched. Unlike the other setters, this one
            // does not clear the event gate.
            if (TimeInRiskNet != string.Empty)
            {
                timePickerTimeInVenue.Visibility = System.Windows.Visibility.Collapsed;
                comboTimeInVenue.Visibility = System.Windows.Visibility.Visible;

                if (comboTimeInVenue.Items.Contains(TimeInRiskNet))
                {
                    comboTimeInVenue.SelectedItem = TimeInRiskNet;
                }

                UpdateMidRateConfigParams(false);
            }
        }

        /// <summary>
        /// Picks one of two display-text keys from the checkbox state.
        /// </summary>
        public string GetResidualActionDescription()
        {
            string sResidualAction = string.Empty;

            if (checkBoxResidualAction.IsChecked.Value)
            {
                sResidualAction = MessageDisplayUtils.Instance.GetDisplayText("ID_RESIDUAL_FILLED");
            }
            else
            {
                sResidualAction = MessageDisplayUtils.Instance.GetDisplayText("ID_RESIDUAL_CANCELLED");
            }
            return sResidualAction;
        }

        #endregion

        #region UserTheme

        public void ApplyTheme()
        {
            // Each "as" cast yields null if the resource is missing or has another type.
            checkBoxResidualAction.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            checkBoxResidualAction.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            checkBoxResidualAction.Style = Application.Current.Resources["FXICheckBoxStyle"] as System.Windows.Style;
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// The picker is disabled while the residual is not executed, matching the enabled state
        /// that SetDefaults gives it.
        /// </summary>
        private void OnExecuteResidualUnChecked(object sender, RoutedEventArgs e)
        {
            timePickerTimeInVenue.IsEnabled = false;

            UpdateMidRateConfigParams(false);

            if ((raiseParamChangedEvent) && (ExecuteResidualChanged != null))
            {
                ExecuteResidualChanged(sender, e);
            }
        }

        private void OnExecuteResidualChecked(object sender, RoutedEventArgs e)
        {
            timePickerTimeInVenue.IsEnabled = true;

            UpdateMidRateConfigParams(false);

            if ((raiseParamChangedEvent) && (ExecuteResidualChanged != null))
            {
                ExecuteResidualChanged(sender, e);
            }
        }

        private void OnTimeInVenueSelectedTimeChanged(object sender, EventArgs e)
        {
            // With the gate cleared, a programmatic time change does not even refresh the params
            // here, so every setter calls UpdateMidRateConfigParams itself afterwards.
            if (raiseParamChangedEvent)
            {
                UpdateMidRateConfigParams(false);

                if (TimeInRiskNetChanged != null)
                {
                    TimeInRiskNetChanged(this, new EventArgs());
                }
            }
        }


        #endregion

        #region Private Methods

        private void Initialize()
        {
            UIHelpers.SetValidationBinding(timePickerTimeInVenue, FrameworkElement.TagProperty);

            // The params object is created before the handlers are attached, so it exists whenever
            // a handler calls UpdateMidRateConfigParams.
            MidRateMatchConfigurationParams = new MidRateMatchConfigParams();



            checkBoxResidualAction.IsChecked = false;

            // Defaults to two minutes, with the cursor starting on the minute part.
            timePickerTimeInVenue.SelectedTime = new TimeSpan(0, 2, 0);
            timePickerTimeInVenue.DefaultFocus = TimePickerParts.Minute;

            comboTimeInVenue.IsEnabled = false;
            comboTimeInVenue.SelectedIndex = 0;
            comboTimeInVenue.Visibility = System.Windows.Visibility.Collapsed;

            // The handlers are subscribed last, so the initial assignments above raise none of the
            // control's events.
            SubscribeToControlEvents();
        }

        private void SubscribeToControlEvents()
        {
            checkBoxResidualAction.Checked += new RoutedEventHandler(OnExecuteResidualChecked);
            checkBoxResidualAction.Unchecked += new RoutedEventHandler(OnExecuteResidualUnChecked);
            timePickerTimeInVenue.SelectedTimeChanged += new EventHandler(OnTimeInVenueSelectedTimeChanged);
        }

        /// <summary>
        /// Recreates the params object if it is null, then mutates that same instance.
        /// </summary>
        private void UpdateMidRateConfigParams(bool raiseEvent = true)
        {
            if (MidRateMatchConfigurationParams == null)
            {
                MidRateMatchConfigurationParams = new MidRateMatchConfigParams();
            }

            MidRateMatchConfigurationParams.ExecuteResidual = checkBoxResidualAction.IsChecked.Value;

            // Worked cases: with the residual checked, the picker time is used even if the combo
            // box is showing. With it unchecked and the picker visible, say at 00:02:00,
            // TimeInRiskNet is 00:02:00. With it unchecked and the combo box showing,
            // TimeInRiskNet is zero.
            if (MidRateMatchConfigurationParams.ExecuteResidual)
            {
                MidRateMatchConfigurationParams.TimeInRiskNet = timePickerTimeInVenue.SelectedTime;
            }
            else if (timePickerTimeInVenue.Visibility == System.Windows.Visibility.Visible)
            {
                MidRateMatchConfigurationParams.TimeInRiskNet = timePickerTimeInVenue.SelectedTime;
            }
            else
            {
                MidRateMatchConfigurationParams.TimeInRiskNet = new TimeSpan(0, 0, 0);
            }

            if (raiseEvent && (MidRateConfigParamsChanged != null))
            {
                MidRateConfigParamsChanged();
            }

        }
        #endregion
    }
}
