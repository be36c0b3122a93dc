using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// One order card in the order status panel (OrdersStatusView). It shows the order and raises
    /// OFF, Fill @ MKT, suspend, resume and clear requests; the panel acts on them.
    /// </summary>
    public partial class OrderStatusControl : UserControl
    {
        public event EventHandler RemoveControlRequested;
        public event EventHandler CancelOrderRequested;
        public event EventHandler FillAtMarketRequested;
        public event EventHandler OrderSuspendRequested;
        public event EventHandler OrderResumeRequested;

        private Order orderObj;

        public OrderStatusControl()
        {
            InitializeComponent();

            buttonOff.Click += (s, e) => Raise(CancelOrderRequested);
            buttonFillAtMarket.Click += (s, e) => Raise(FillAtMarketRequested);
            buttonSuspend.Click += (s, e) => Raise(OrderSuspendRequested);
            buttonResume.Click += (s, e) => Raise(OrderResumeRequested);
            buttonClear.Click += (s, e) => Raise(RemoveControlRequested);
        }

        public string OrderId { get; private set; }

        /// <summary>True once the order shown has closed; the card may then be cleared.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>When the card first saw the order closed; Clear All removes old closed cards.</summary>
        public DateTime TimeClosed { get; private set; }

        /// <summary>Id of the panel's top-of-book subscription that prices this order.</summary>
        public string TOBSubscriptionViewId { get; set; }

        public void Update(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return;
            }

            orderObj = OrderObj;
            OrderId = OrderObj.OrderId;
            DataContext = null;
            DataContext = OrderObj;

            UpdateDynamicStates(OrderObj);
        }

        public void UpdateDynamicStates(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return;
            }

            orderObj = OrderObj;

            bool Suspended = OrderObj.OrderState == OrderStates.Suspended;

            buttonOff.IsEnabled = OrderObj.AllowCancel;
            buttonFillAtMarket.IsEnabled = OrderObj.AllowFillAtMarket;
            buttonSuspend.Visibility = OrderObj.AllowSuspendResume && !Suspended ? Visibility.Visible : Visibility.Collapsed;
            buttonResume.Visibility = OrderObj.AllowSuspendResume && Suspended ? Visibility.Visible : Visibility.Collapsed;

            if (OrderObj.IsClosed && !IsClosed)
            {
                IsClosed = true;
                TimeClosed = DateTime.Now;
            }

            buttonClear.Visibility = IsClosed ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ApplySettings()
        {
            if (orderObj != null)
            {
                UpdateDynamicStates(orderObj);
            }
        }

        /// <summary>The display strings are formatted by the order, so they are bound again.</summary>
        public void HandleNumberFormattingChange()
        {
            DataContext = null;
            DataContext = orderObj;
        }

        public void ApplyTheme()
        {
            try
            {
                borderOrderStatus.Background = Application.Current.Resources["orderStatusControlBackground"] as SolidColorBrush;
                borderOrderStatus.BorderBrush = Application.Current.Resources["orderStatusControlBorderBrush"] as SolidColorBrush;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderStatusControl.ApplyTheme", ex);
            }
        }

        private void Raise(EventHandler Handler)
        {
            if (Handler != null)
            {
                Handler(this, EventArgs.Empty);
            }
        }
    }
}
