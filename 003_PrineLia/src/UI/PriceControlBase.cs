/*
 * Provides an abstract WPF button for showing a price split into big figure, pips and fractional
 * pips, and for raising OrderRequested when it is clicked. Initialize sets up graphics, applies
 * the theme, reads the user options and then wires events, in that order. Mouse enter and leave
 * toggle mouseIsOver and ask the subclass to redraw its background. Subclasses supply the text
 * parts, the background drawing and any extra event wiring, and call NotifyOrderRequest with a
 * click count.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.OrderManagement;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using BrameVan.Common.RefData;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PrineLia.UI
{
    public abstract class PriceControlBase : ButtonBase
    {
        public event EventHandler OrderRequested;

        public PriceControlBase()
        {
            Focusable = true;
            IsTabStop = true;

            normalBorderThickness = new Thickness(0.0);
            focussedBorderThickness = new Thickness(0.0);

            // If the resource is missing or is not a Style, the cast yields null and no focus
            // visual is set.
            FocusVisualStyle = Application.Current.Resources["FXIPriceControlFocusVisual"] as Style;
        }

        public virtual void Initialize()
        {
            InitializeGraphicsObjects();
            ApplyTheme();

            // UserOptions is set before SubscribeToEvents, so handlers wired in ConnectToEvents
            // can use it; the cast gives null if OptionsObj is of another type.
            UserOptions = (AppData.OptionsObj as BrameVan.Common.RefData.Options);
            SubscribeToEvents();
        }

        /// <summary>
        /// Resets the numeric price to zero and shows "--" in every displayed segment.
        /// </summary>
        public virtual void ClearPrice()
        {
            Price = 0;

            BigFigure = "--";
            Pips = "--";
            FractionalPips = "--";
        }

        public virtual void ApplyTheme()
        {

        }

        public bool TradingDisabled { get; set; }

        public abstract string BuySellText { get; set; }
        public abstract string BigFigure { get; set; }
        public abstract string Pips { get; set; }
        public abstract string FractionalPips { get; set; }

        public decimal Price { get; set; }

        protected virtual void InitializeGraphicsObjects()
        {

        }

        protected virtual void SubscribeToEvents()
        {
            // Removing each handler before adding it keeps it attached once even if Initialize
            // runs twice, and removing a handler that was never added does nothing.
            try
            {
                GotFocus -= OnGotFocus;
                LostFocus -= OnLostFocus;
                MouseEnter -= OnMouseEnter;
                MouseLeave -= OnMouseLeave;
            }
            finally
            {
                // Being in finally, the handlers are re-added even if a removal throws.
                GotFocus += OnGotFocus;
                LostFocus += OnLostFocus;
                MouseEnter += OnMouseEnter;
                MouseLeave += OnMouseLeave;
            }
            // Runs after the base handlers are attached, so subclass wiring is added on top of
            // them.
            ConnectToEvents();
        }

        protected abstract void ConnectToEvents();

        protected Thickness normalBorderThickness;
        protected Thickness focussedBorderThickness;
        protected Options UserOptions;

        protected Brush normalBackgroundColor;
        protected Brush highlightBackgroundColor;

        /// <summary>
        /// Changed by mouse enter and leave right before UpdateBackground is called.
        /// </summary>
        protected bool mouseIsOver;

        protected abstract void UpdateBackground();

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            mouseIsOver = true;
            UpdateBackground();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            mouseIsOver = false;
            UpdateBackground();
        }

        protected virtual void OnGotFocus(object sender, RoutedEventArgs e)
        {

        }

        protected virtual void OnLostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Raises OrderRequested only when the click count matches the dealing mode: a count of 2
        /// fires only with single-click dealing off, and a count of 1 fires only with it on.
        /// UserOptions must be set by Initialize first, or this throws.
        /// </summary>
        protected void NotifyOrderRequest(int ClickCount)
        {
            // Any other count, such as 3 on a triple click, raises nothing.
            if (ClickCount == 2)
            {
                if (!UserOptions.FXIOptionsObj.SingleClickDealing)
                    if (OrderRequested != null)
                        OrderRequested(this, new EventArgs());
            }
            else if (ClickCount == 1)
            {
                if (UserOptions.FXIOptionsObj.SingleClickDealing)
                    if (OrderRequested != null)
                        OrderRequested(this, new EventArgs());
            }
        }
    }
}
