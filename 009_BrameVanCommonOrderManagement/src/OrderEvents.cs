/*
 * Defines payload classes for order-management events and requests, each holding only settable
 * properties and no logic. Several carry an order, as an object or an id, along with a view id,
 * and others carry counts or lists of trades or trade ids. The cancel, fill-at-market and
 * suspend/resume payloads set IsLoggedInUserOrder to true in their constructors, so it stays true
 * unless the sender sets it to false.
 */
using System;
using System.Collections.Generic;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.OrderManagement
{
    public class OrderUpdatedEventArgs : EventArgs
    {
        public String ClientOrderId { get; set; }  
        public bool IsSucessfull { get; set; }
        public Order OrderObj { get; set; }
        public String ViewId { get; set; }
        public String OrderId { get; set; }
    }

    public class TradesProcessedEventArgs : EventArgs
    {
        /// <summary>
        /// No default list is created, so Trades is null until a sender assigns it.
        /// </summary>
        public List<Trade> Trades { get; set; }
    }

    public class OrderCancelEventArgs : EventArgs
    {
        /// <summary>
        /// Without this constructor, an object initializer that leaves out IsLoggedInUserOrder
        /// would give bool's default of false instead of true.
        /// </summary>
        public OrderCancelEventArgs()
        {
            IsLoggedInUserOrder = true;
        }
        public String OrderId { get; set; }
        public bool IsLoggedInUserOrder { get; set; }
    }

    public class OpenOrdersCountChangedEventArg : EventArgs
    {
        public int Count { get; set; }
    }
    public class ActiveMRFQCountChangedEventArg : EventArgs
    {
        public int Count { get; set; }
    }

    public class OrdersCountChangedEventArgs : EventArgs
    {
        /// <summary>
        /// These three counts are independent; nothing here makes them add up or agree.
        /// </summary>
        public int SuspenedOrdersCount { get; set; }
        public int NonSuspenedOrdersCount { get; set; }
        public int OpenOrdersCount { get; set; }
    }

    public class QueryPendingTradesEventArgs : EventArgs
    {
        public List<string> TradeIds { get; set; }
    }

    public class ActiveOrderQueryStatusEventArgs : EventArgs
    {
        public bool IsSucessfull { get; set; }
    }
    public class FillAtMarktEventArgs : EventArgs
    {
        public FillAtMarktEventArgs()
        {
            IsLoggedInUserOrder = true;
        }
        public String TradeChannel { get; set; }
        public Order OrderObj { get; set; }
        public string ViewId { get; set; }
        public bool IsLoggedInUserOrder { get; set; }
    }

    public class SupendResumeRequestEventArgs : EventArgs
    {
        public SupendResumeRequestEventArgs()
        {
            IsLoggedInUserOrder = true;
        }
        public String OrderId { get; set; }
        public SuspendResumeActions SuspendResumeAction { get; set; }
        public FXIViews FXIView { get; set; }
        public bool IsLoggedInUserOrder { get; set; }
    }
    
    /// <summary>
    /// Unlike the other classes here, this one does not derive from EventArgs.
    /// </summary>
    public class FillAtMarketRequest
    {
        public FillAtMarketRequest()
        {
            IsLoggedInUserOrder = true;
        }
        public String OrderId { get; set; }
        public OrderRequest OrderRequestObj { get; set; }
        public bool IsLoggedInUserOrder { get; set; }
    }
    
    /// <summary>
    /// Internal, so only code in this assembly can use it.
    /// </summary>
    internal class LoopOrderRequestEventArgs : EventArgs
    {
        public OrderRequest OrderRequestObj { get; set; }
        public String LoopOrderLinkId { get; set; }
    }
    public class MRFQEventArgs : EventArgs
    {
        public String Id { get; set; }
    }
}
