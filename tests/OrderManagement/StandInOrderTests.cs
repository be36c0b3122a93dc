// Order jobs through OrderBookManagerController, the order book, LoopOrderManager and
// AlertNotificationController's mapping, with the GridAPI client against the stand-in trading
// server (stubs/TradingServer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia;
using Tests.TradingServer;
using Xunit;
using UserPermissions = BrameVan.Portable.GlobalData.UserPermissions;

namespace Tests.OrderManagement
{
    [Collection("standin")]
    public class StandInOrderTests : IDisposable
    {
        readonly object permissions = AppData.UserPermissionsObj, options = AppData.OptionsObj;
        readonly OrderBookManagerController controller;
        readonly List<string> restingOrderIds = new List<string>();

        static OrderBook Book { get { return OrderBook.ESPOrderBookInstance; } }

        // AlertNotificationController listening to the order book as after its post-login
        // initialisation. Its display and audio controllers hold WPF windows and a media element,
        // which Mono can't load, so it is made without its constructor and given the queues the
        // constructor makes; its worker threads, which would empty the queues, are not started.
        static readonly AlertNotificationController alerts = ListeningAlerts();

        static AlertNotificationController ListeningAlerts()
        {
            var instance = (AlertNotificationController)FormatterServices.GetUninitializedObject(typeof(AlertNotificationController));
            foreach (string queue in new[] { "displayNotificationQueue", "audioNotificationQueue" })
                Field(queue).SetValue(instance, new Queue<NotificationData>());
            foreach (string lockObj in new[] { "displayLockObj", "audioLockObj" })
                Field(lockObj).SetValue(instance, new object());
            typeof(AlertNotificationController).GetMethod("SubscribeToDataEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, null);
            return instance;
        }

        static FieldInfo Field(string name)
        {
            return typeof(AlertNotificationController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        // As after the program's login: permissions and options set, the order book managers
        // initialised once the persistent orders are restored, the alerts listening to the book.
        public StandInOrderTests(StandInFixture fixture)
        {
            AppData.UserPermissionsObj = new UserPermissions { ShowLoopOrders = true };
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
            UserInfo.UserName = StandInFixture.User;
            UserInfo.UserOrganizationName = StandInFixture.Org;
            Assert.True(StandInFixture.Login().IsSuccessful);

            controller = new OrderBookManagerController();
            var restored = new ManualResetEventSlim();
            controller.TraderOrderBookManager.ActiveOrderQueryCompleted += (s, e) => restored.Set();
            controller.InitializePostLogin();
            Assert.True(restored.Wait(15000), "persistent orders were not restored");
        }

        public void Dispose()
        {
            foreach (string orderId in restingOrderIds)
                GridAPIClient.Instance.CancelOrder(new OrderCancellationRequest { OrderId = orderId });
            controller.Clear();
            AppData.UserPermissionsObj = (UserPermissions)permissions;
            AppData.OptionsObj = options;
        }

        static OrderRequest NewRequest(OrderSides side, OrderTypes type, decimal price, OrderExpiryTypes tif)
        {
            return new OrderRequest
            {
                ClientOrderId = "C" + Guid.NewGuid().ToString("N"), CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = side, Price = price,
                OrderAmount = 1000000m, MinQuantity = 1000000m, MaxShowSize = 1000000m, OrderType = type, PureMarketOrder = true, TimeInForce = tif,
                CustomerOrg = StandInFixture.Org, CustomerId = StandInFixture.User, CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP", ViewId = "V1"
            };
        }

        // Submits through the controller and waits for the order in the book.
        Order Place(OrderRequest request)
        {
            controller.SubmitOrder(request);
            return StandInFixture.Wait(() => Book.GetOrderByClientOrderId(request.ClientOrderId));
        }

        // The notifications AlertNotificationController has queued for its display thread.
        static List<NotificationData> Alerts()
        {
            lock (Field("displayLockObj").GetValue(alerts))
                return ((Queue<NotificationData>)Field("displayNotificationQueue").GetValue(alerts)).ToList();
        }

        // A loop runs until the user cancels the org's loops (OrderBookManagerController
        // .CancelAllOrgOrders): the leg then open completes and no next leg is placed.
        [Fact]
        public void FilledLoopOrderIsResubmittedForTheOtherSideByLoopOrderManager()
        {
            // A buy far above the market fills at once; its metadata asks for a sell at 9.6 next.
            string linkId = "L" + Guid.NewGuid().ToString("N");
            var request = NewRequest(OrderSides.BUY, OrderTypes.Limit, 9.5m, OrderExpiryTypes.GTC);
            request.MetaData = "COT/LOOP,NLO/" + linkId + "/SELL/9.6/1000000";
            Order first = Place(request);
            Assert.Equal(OrderTypes.Loop, first.ExecutionStrategyType);
            StandInFixture.Wait(() => first.OrderState == OrderStates.Filled ? first : null);

            // The next leg is a stream order that rests at the loop price and points back to the
            // filled order's side and price.
            Order next = StandInFixture.Wait(() => Book.GetAllOpenOrders().FirstOrDefault(o => o.LoopOrderLinkId == linkId && o.OrderId != first.OrderId));
            restingOrderIds.Add(next.OrderId);
            Assert.Equal(OrderSides.SELL, next.BuySell);
            Assert.Equal(9.6m, next.Price);
            Assert.Equal(OrderTypes.Stream, next.OrderType);
            Assert.Equal(OrderTypes.Loop, next.ExecutionStrategyType);
            Assert.Equal("COT/LOOP,NLO/" + linkId + "/BUY/9.5/1000000", next.MetaData);

            // Amending the loop leg (as OrderAmendView does) gives the book the metadata that
            // LoopOrderManager reads when the leg fills.
            string amended = new LoopOrderDetails(next.MetaData).GetUpdatedMetaData(2000000m, 9.4m);
            GridAPIClient.Instance.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = next.OrderId, OrderMetaData = amended, FXIView = FXIViews.ORDERS_BLOTTER });
            StandInFixture.Wait(() => next.MetaData == amended ? next : null);

            // The loop is cancelled; the leg, moved far below the market, fills and ends it.
            controller.CancelAllOrgOrders();
            GridAPIClient.Instance.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = next.OrderId, UpdatedPrice = 0.5m, FXIView = FXIViews.ORDERS_BLOTTER });
            StandInFixture.Wait(() => next.OrderState == OrderStates.Filled ? next : null);
            Thread.Sleep(1000);
            var legs = Book.GetAllOrderIds().Select(Book.GetOrderByOrderId).Where(o => o != null && o.LoopOrderLinkId == linkId);
            Assert.Equal(new[] { first.OrderId, next.OrderId }.OrderBy(id => id), legs.Select(o => o.OrderId).OrderBy(id => id));
        }

        [Fact]
        public void RefusedAmendLeavesTheOrderAmendable()
        {
            Order order = Place(NewRequest(OrderSides.BUY, OrderTypes.Limit, 0.5m, OrderExpiryTypes.GTC));
            restingOrderIds.Add(order.OrderId);
            Assert.True(order.AllowAmend);

            // As OrderAmendView.AmendOrder: the order is marked, then the amendment goes out. A
            // trigger rate on a limit order is refused.
            order.AmendmentIsInProgress = true;
            Assert.False(order.AllowAmend);
            GridAPIClient.Instance.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = order.OrderId, UpdatedStopPrice = 0.4m, FXIView = FXIViews.ORDERS_BLOTTER });

            StandInFixture.Wait(() => order.AllowAmend ? order : null);
            Assert.False(order.AmendmentIsInProgress);
            Assert.Equal(0.5m, order.Price);
        }

        [Fact]
        public void ExpiredGtdOrderRaisesTheExpiryAlert()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.Limit, 0.5m, OrderExpiryTypes.GTD);
            request.ExpiryTime = 500;
            Order order = Place(request);

            var alert = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.OrderObj != null && a.OrderObj.OrderId == order.OrderId));
            Assert.Equal(OrderStates.Expired, order.OrderState);
            // The event DisplayAlertController and AudioAlertController test for an expiry.
            Assert.Equal(TradeAlertEvents.OrderExpired, alert.AlertEvent);
            Assert.Equal(TradeAlertEvents.OrderExpiry, alert.AlertEvent);
        }

        [Fact]
        public void FillAlertsAsAVerifiedTradeAndItsCancellationAsACancelledOrder()
        {
            Order order = Place(NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC));
            var fill = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.TradeObj != null && a.TradeObj.OrderId == order.OrderId));
            // The events DisplayAlertController and AudioAlertController show and sound a fill on.
            Assert.Equal(TradeAlertEvents.TradeVerification, fill.AlertEvent);
            Assert.Equal(TradeAlertEvents.Verification, fill.AlertEvent);

            // A cancelled trade, as the blotter store passes it on, closes the order cancelled.
            order.ProcessCancelledTrade(fill.TradeObj, true);
            Book.NotifyTradeCancellation(order.OrderId);
            var cancellation = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.OrderObj != null && a.OrderObj.OrderId == order.OrderId));
            Assert.Equal(OrderStates.Cancelled, order.OrderState);
            Assert.Equal(TradeAlertEvents.OrderCancelled, cancellation.AlertEvent);
            Assert.Equal(TradeAlertEvents.OrderCancellation, cancellation.AlertEvent);
        }
    }
}
