/*
 * Turns the user's own orders into quote legs per currency pair and pushes that pair's book into
 * ESPMarketDataBookCollection. PublishQuotesFromOrder filters orders and picks the side,
 * PublishQuotes replaces the order's leg in fxiQuotes, and PublishRate publishes the pair's book.
 */
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;

namespace BrameVan.Common.OrderManagement
{
    public class QuotePublisher
    {
        #region private members

        FXIQuotes fxiQuotes;

        #endregion private members

        #region constructor

        public QuotePublisher()
        {
            fxiQuotes = new FXIQuotes();
        }

        #endregion constructor


        /// <summary>
        /// Synchronized locks on this instance, so concurrent calls run one at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void PublishQuotesFromOrder(Order OrderObj)
        {
            if (OrderObj == null)
            {
                return;
            }

            // Orders in account execution, and MA activation limit orders with a zero price, are
            // not published at all.
            if (OrderObj.OrderExecutionState == OrderExecutionStates.AccountExecution)
            {
                return;
            }

            if ((OrderObj.ExecutionStrategyType == OrderTypes.MAActivationLimitOrder) && (OrderObj.Price == 0))
            {
                return;
            }

            //Puts the order in Ask on BuyOrder and vice versa.
            Boolean IsBid = (OrderObj.BuySell == OrderSides.Buy) ? true : false;

            // Buy maps to bid and sell to ask; take-profit and stop-loss orders are placed on the
            // opposite side.
            if ((OrderObj.ExecutionStrategyType == OrderTypes.MATakeProfit) || (OrderObj.ExecutionStrategyType == OrderTypes.MAStopLoss) )
            {
                IsBid = !IsBid;
            }

            PublishQuotes(OrderObj, IsBid);
        }

        public void Clear()
        {
            fxiQuotes.Clear();
        }

        #region private methods

        private void PublishQuotes(Order OrderObj, bool IsBid)
        {
            try
            {
                // The order's earlier leg is removed first, so an update replaces it and a closed
                // or preview-displayed order simply drops out of the book.
                fxiQuotes.RemoveLegPrice(OrderObj.CcyPair, OrderObj.OrderId);

                if ((!OrderObj.IsClosed) && (OrderObj.OrderState != OrderStates.PreviewDisplayed))
                {
                    fxiQuotes.AddLegPrice(OrderObj, IsBid);
                }

                // The pair's whole book is republished even when the order was only removed.
                PublishRate(OrderObj.CcyPair);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at QuotePublisher.PublishQuotes. ", ex);
            }
        }

        private void PublishRate(string CcyPair)
        {
            BrameVan.Portable.GridAPI.ESPQuoteBook RateBook = fxiQuotes.GetOrderBook(CcyPair);

            ESPMarketDataBookCollection.AddQuotesFromUserOrderBook(RateBook);
        }

        #endregion private methods
    }
}
