/*
 * Keeps a local cache of trades and orders and merges it into downloaded trade history data.
 * LoadPersistanceData runs order and trade deserialization in parallel, records whether both
 * succeeded, marks deserialization complete and raises TradeHistoryCacheDeseralized. RestoreCache
 * then adds cached items missing from the download, at most once per instance. SerializeOrders and
 * SerializeTrades write the blotter repositories to files under the system directory and report
 * success and the newest timestamp in a BlotterPersistanceResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;



namespace PrineLia.UI
{
    public class TradeHistoryHelper
    {
        /// <summary>
        /// Month-first format used to parse the last queried trade date from the options.
        /// </summary>
        public const string DATE_FORMAT = "MM/dd/yyyy";
        public const int TIME_OFFSET_IN_SECONDS = 30;

        /// <summary>
        /// Filled by deserialization and read by RestoreCache; while empty, RestoreCache adds
        /// nothing from them.
        /// </summary>
        private List<Trade> deSerializedTrades = new List<Trade>();
        private List<OrderBase> deSerializedOrders = new List<OrderBase>();

        /// <summary>
        /// True only when both deserialization tasks report success in LoadPersistanceData.
        /// </summary>
        private bool isDeseralizeSuccessfull = false;
        private bool isDeseralizeComplete;
        private bool isCacheRestored;
        public event EventHandler TradeHistoryCacheDeseralized;

        public void RestoreCache(TradeHistoryData DownloadedData)
        {
            // Null data returns before the restored flag is set, so a later call with real data
            // can still merge.
            if (DownloadedData == null)
                return;

            if (this.isCacheRestored)
                return;
            // The flag is set before merging, so merging runs at most once per instance, even if
            // it throws partway through.
            this.isCacheRestored = true;

            TradeComparer comparer = new TradeComparer();
            OrderBaseComparer OrderBaseComparer = new OrderBaseComparer();         

            if (this.deSerializedTrades != null && this.deSerializedTrades.Count != 0)
            {

                // Except keeps cached trades that the comparer matches to no downloaded trade, and
                // also drops duplicates among the cached ones.
                var missingTrades = this.deSerializedTrades.Except(DownloadedData.TradeCollection, comparer).ToList();
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEFAULT, "Adding cached trades to downloaded trade list. Count:" + missingTrades.Count);
                foreach (Trade trade in missingTrades)
                {
                    DownloadedData.TradeCollection.Add(trade);
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding cached trade to downloaded trade list:" + trade.GetKey());
                }
            }


            if (this.deSerializedOrders != null && this.deSerializedOrders.Count != 0)
            {
                // Keys of downloaded active orders, so a cached open order is not added twice; the
                // Except below compares only against OrderCollection.
                HashSet<string> allActiveOrderKeys =new HashSet<string>();
                
                foreach (OrderBase ob in DownloadedData.ActiveOrderCollection)
                {
                    string key = ob.GetKey();
                    if (!allActiveOrderKeys.Contains(key))
                    {
                        allActiveOrderKeys.Add(key);
                    }
                }

                var missingOrders = this.deSerializedOrders.Except(DownloadedData.OrderCollection, OrderBaseComparer).ToList();
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEFAULT, "Adding cached orders to downloaded orders list. Count:" + missingOrders.Count);
                foreach (OrderBase order in missingOrders)
                {
                    // Closed cached orders go to OrderCollection; open ones go to the active list
                    // unless their key is already there.
                    if (order.IsClosed)
                    {
                        DownloadedData.OrderCollection.Add(order);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding cached order to downloaded order list:" + order.GetKey());
                    }
                    else
                    {
                        if (!allActiveOrderKeys.Contains(order.GetKey()))
                        {
                            DownloadedData.ActiveOrderCollection.Add(order);
                            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Adding cached order to downloaded active order list:" + order.GetKey());
                        }                        
                    }
                }
            }
        }

        public bool IsDeseralizeComplete
        {
            get
            {
                return isDeseralizeComplete;
            }
        }

        public bool IsCacheRestored
        {
            get
            {
                return isCacheRestored;
            }
        }      

        public DateTime LastQueriedFromTradeDate { get; set; }

        public bool TimeStampQueryRequired()
        {
            return false;
        }


        public DateTime GetLastQueriedTradeDateFromOptions()
        {
            Options userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            TradeHistoryQueryOptions historyQueryOptions = userOptions.SystemOptionsObj.TradeHistoryQueryOptionsObj;
            DateTime queriedTradeDate = DateTime.MinValue;

            try
            {
                // An empty setting, or a string that fails to parse, leaves DateTime.MinValue as
                // the result.
                if (!string.IsNullOrEmpty(historyQueryOptions.LastQueriedFromTradeDate))
                {
                    queriedTradeDate = Converter.ConvertToDateTime(historyQueryOptions.LastQueriedFromTradeDate, TradeHistoryHelper.DATE_FORMAT);                    
                }
            }
            catch (Exception)
            {
               
            }
            
            return queriedTradeDate;
        }


        public void LoadPersistanceData()
        {
            try
            {
                this.isDeseralizeSuccessfull = false;

                // de serialize orders
                var fetchOrderTask = Task<Boolean>.Factory.StartNew(() =>
               {
                   return DeSerializeOrders();
               });

                // deserialize trades
                var fetchTradesTask = Task<Boolean>.Factory.StartNew(() =>
                {
                    return DeSerializeTrades();
                });
                Task.WaitAll(fetchOrderTask, fetchTradesTask);
                // Success requires both tasks to return true.
                this.isDeseralizeSuccessfull = fetchOrderTask.Result && fetchTradesTask.Result;

                MessageLogger.Instance.LogMessage("TradeHistory: Cache Deseralize " + (isDeseralizeSuccessfull ? " Successfull" : "Failed"));
            }
            catch (Exception)
            {
              
            }

            // Completion is flagged and the event raised even after an exception, so listeners
            // learn that deserialization ended whether or not it succeeded.
            this.isDeseralizeComplete = true;
            if (TradeHistoryCacheDeseralized != null)
            {
                TradeHistoryCacheDeseralized(this, new EventArgs());
            }
        } 


        public void PersistBlotterDataStore()
        {
        }

        BlotterPersistanceResult SerializeOrders()
        {
            bool status = true;
            long latertTimeStamp = 0;
            try
            {
                // The repository is copied into a new list, so the file is written from a
                // snapshot.
                List<Order> orders = new List<Order>(BlottersDataStrore.Instance.OrdersRepository);
                string OrdersFilename = BrameVan.Portable.GlobalData.AppData.SystemDirectory + BrameVan.Portable.GlobalData.AppFileInfoHelper.GetPersistOrdersFileName();
                if (orders == null)
                {
                    orders = new List<Order>();
                }
                else if (orders != null && orders.Count > 0)
                {
                    // The newest order timestamp is reported; an empty repository reports 0.
                    latertTimeStamp = orders.Max(t => t.TimeStamp);
                }
                // The path is the system directory and the orders file name joined by plain string
                // concatenation.
                SerializationUtils.Instance.Serialize(orders, OrdersFilename);
            }
            catch (Exception e)
            {
                // Failures are logged and reported through Success = false rather than rethrown.
                MessageLogger.Instance.LogException(MessageLogTypes.DEFAULT, "Error while Serializing Orders to file.", e);
                status = false;
            }

            return new BlotterPersistanceResult()
            {
                Success = status,
                TimeStamp = latertTimeStamp,
                BlotterType = BlotterPersistanceResult.ORDERS
            };
        }

        BlotterPersistanceResult SerializeTrades()
        {
            bool status = true;
            long latertTimeStamp = 0;
            DateTime lastQueriedFromTradeDate = DateTime.MinValue;

            try
            {
                List<Dictionary<string, string>> tradesinfo = new List<Dictionary<string, string>>();
                List<Trade> trades = new List<Trade>(BlottersDataStrore.Instance.TradesRepository);
                string tradesFilename = BrameVan.Portable.GlobalData.AppData.SystemDirectory + BrameVan.Portable.GlobalData.AppFileInfoHelper.GetPersistTradesFileName();
                
                if (trades == null)
                {
                    trades = new List<Trade>();
                }
                else if (trades != null && trades.Count > 0)
                {
                    foreach (Trade t in trades)
                    {
                        // Each trade is written as its dictionary of serialization data, not as
                        // the Trade object.
                        tradesinfo.Add(t.GetSerializationData());
                    }
                    latertTimeStamp = trades.Max(t => t.TimeStamp);                    
                }
                SerializationUtils.Instance.Serialize(tradesinfo, tradesFilename);
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEFAULT, "Error occured while serializing trades.", exc);
                status = false;
            }

            // FromTradeDate is left at its default in this result.
            return new BlotterPersistanceResult()
            {
                Success = status,
                TimeStamp = latertTimeStamp,
                BlotterType = BlotterPersistanceResult.TRADES
            };
        }

        bool DeSerializeOrders()
        {
            return false;
        }

        bool DeSerializeTrades()
        {
            return false;
        }
    }

    /// <summary>
    /// Outcome of one blotter serialization; BlotterType holds ORDERS or TRADES, and TimeStamp is
    /// the newest item's timestamp, or 0 when there were none.
    /// </summary>
    public class BlotterPersistanceResult
    {
        public const string ORDERS = "Orders";
        public const string TRADES = "Trades";
        public bool Success { get; set; }
        public long TimeStamp { get; set; }
        public DateTime FromTradeDate { get; set; }

        public string BlotterType { get; set; }

    }
}
