/*
 * Turns request objects into JSON request bodies, returned as strings: each public method fills a
 * dictionary with wire keys and serializes it with JsonConvert.SerializeObject. Order submission
 * and order amendment each have one private builder that both the single and the batch method
 * call, so those paired forms always produce the same per-order JSON. The manual RFQ price message
 * is layered: the spot builder makes the base entries, and the outright and swap builders add
 * their own entries on top. Methods that wrap their work in try/catch log any exception and return
 * an empty string, while the others let exceptions reach the caller. The order builder also writes
 * strategy text back into the caller's request object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.Utils;
using Newtonsoft.Json;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    class RequestMessageBuilder
    {
        /// <summary>
        /// Wire key names used by more than one builder. Changing a value here renames that JSON
        /// field in every message that uses the constant.
        /// </summary>
        private const string REQUEST_ID_KEY = "clientReferenceId";
        private const string ORG_KEY = "customerOrg";
        private const string USER_KEY = "customerId";
        private const string GROUP_BY_KEY = "groupByColumns";
        private const string SUMMARY_AT_GROUP_BY_LEVELS_KEY = "aggregateView";
        private const string FROM_VALUE_DATE_KEY = "fromValueDate";
        private const string TO_VALUE_DATE_KEY = "toValueDate";
        private const string FROM_TRADE_DATE_KEY = "fromTradeDate";
        private const string TO_TRADE_DATE_KEY = "toTradeDate";
        private const string ACK_ID_KEY = "positionRequestId";
        /// <summary>
        /// Date format for position and RFS dates: two-digit month, then two-digit day, then
        /// four-digit year, separated by slashes. The month comes first.
        /// </summary>
        private const string DATE_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// Custom TimeSpan format. The backslashes escape the separators so they are written as
        /// literal text. Only the hours component (0–23), minutes, seconds and milliseconds are
        /// written, so any whole-day part of an interval does not appear. For example, 90.5 seconds
        /// is written as "00:01:30.500".
        /// </summary>
        private const string TIME_FORMAT = @"hh\:mm\:ss\.fff";
        private const string POSITION_LEVEL_KEY = "positionLevel";

        /// <summary>
        /// Returns an empty string, not "{}", when RequestData is null. Otherwise it serializes a
        /// flat string-to-string object. The user and org entries are left out when they are null
        /// or empty.
        /// </summary>
        public static string  CreateForgotPasswordRequest(ForgotPasswordRequest RequestData)
        {
            string ForgotPasswordRequestContent = string.Empty;

            if (null == RequestData)
            {
                return ForgotPasswordRequestContent;
            }

            Dictionary<string, string> ForgotPasswordRequestDict = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(RequestData.User))
            {
                ForgotPasswordRequestDict.Add("user", RequestData.User);
            }

            if (!string.IsNullOrEmpty(RequestData.Organization))
            {
                ForgotPasswordRequestDict.Add("org", RequestData.Organization);
            }

            // passwordAnswer is always sent. A missing answer is replaced by the literal "N/A", so
            // the key is never absent.
            if (!string.IsNullOrEmpty(RequestData.PasswordAnswer))
            {
                ForgotPasswordRequestDict.Add("passwordAnswer", RequestData.PasswordAnswer);
            }
            else
            {
                ForgotPasswordRequestDict.Add("passwordAnswer", "N/A");
            }

            ForgotPasswordRequestContent = JsonConvert.SerializeObject(ForgotPasswordRequestDict);

            return ForgotPasswordRequestContent;

        }

        /// <summary>
        /// Any exception from the shared builder is logged, and an empty string is returned. This
        /// includes the exception thrown for a null request, or for a directed order or fixing
        /// order whose ExecutionStrategies is null. Callers must treat "" as a failed build.
        /// </summary>
        public static string CreateOrderSubmissionRequest(OrderRequest OrderRequestObj)
        {
            string OrderRequestContent = string.Empty;

            try
            {
                Dictionary<string, object> OrderRequestData = CreateOrderSubmissionRequestData(OrderRequestObj);
                OrderRequestContent = JsonConvert.SerializeObject(OrderRequestData);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RequestMessageBuilder.CreateOrderSubmissionRequest", e);
            }

            return OrderRequestContent;
        }
        /// <summary>
        /// Produces {"orderList":[...]}, with one entry per order in list order, each built by the
        /// same private builder as a single submission. If any one order throws, the whole batch
        /// returns an empty string and no partial list is sent. An empty list gives an empty
        /// orderList array, and a null list is logged and gives "".
        /// </summary>
        public static string CreateOrderBatchSubmissionRequest(List<OrderRequest> OrderRequestCollection)
        {
            string BatchOrderRequestContent = string.Empty;

            try
            {
                List<Dictionary<string, object>> OrderRequestList = new List<Dictionary<string, object>>();

                for (int i = 0; i < OrderRequestCollection.Count; i++)
                {
                    OrderRequestList.Add(CreateOrderSubmissionRequestData(OrderRequestCollection[i]));
                }

                Dictionary<string, Dictionary<string, object>[]> BatchOrderRequestData = new Dictionary<string, Dictionary<string, object>[]>();
                BatchOrderRequestData["orderList"] = OrderRequestList.ToArray();

                BatchOrderRequestContent = JsonConvert.SerializeObject(BatchOrderRequestData);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RequestMessageBuilder.CreateOrderBatchSubmissionRequest", e);
            }

            return BatchOrderRequestContent;
        }

        /// <summary>
        /// Has no try/catch and no null check, so a null argument throws straight to the caller.
        /// Each of the three fields is left out when it is empty. If all three are empty, the
        /// result is "{}".
        /// </summary>
        public static string CreateOrderBatchCancellationRequest(OrderBatchCancellationRequest BatchCancellationRequest)
        {
            string BatchCancellationRequestContent = string.Empty;

            Dictionary<string, string> OrderRequest = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(BatchCancellationRequest.Customer))
            {
                OrderRequest["customer"] = BatchCancellationRequest.Customer;
            }

            if (!string.IsNullOrEmpty(BatchCancellationRequest.CustomerOrganization))
            {
                OrderRequest[ORG_KEY] = BatchCancellationRequest.CustomerOrganization;
            }

            if (!string.IsNullOrEmpty(BatchCancellationRequest.CustomerAccount))
            {
                OrderRequest["customerAccount"] = BatchCancellationRequest.CustomerAccount;
            }

            BatchCancellationRequestContent = JsonConvert.SerializeObject(OrderRequest);

            return BatchCancellationRequestContent;
        }

        /// <summary>
        /// Builds one order as a key/value map. The order of the steps matters because later steps
        /// change earlier keys. A Stop order loses limitPrice. A range-checked algo loses
        /// marketRange. A fixing TWAP replaces executionStrategyParams. Strategy parameters replace
        /// orderMetadata. It also changes OrderRequestObj.MetaData in place when strategy
        /// parameters are present.
        /// </summary>
        private static Dictionary<string, object> CreateOrderSubmissionRequestData(OrderRequest OrderRequestObj)
        {
            Dictionary<string, object> OrderRequest = new Dictionary<string, object>();
            OrderRequest["clientOrderId"] = OrderRequestObj.ClientOrderId;
            OrderRequest["instrument"] = OrderRequestObj.CcyPair;
            OrderRequest["dealtInstrument"] = OrderRequestObj.DealtCcy;
            // The order side is sent as the integer value of the enum, not its name. The same
            // applies to orderType below.
            OrderRequest["orderSide"] = (int)OrderRequestObj.BuySell;

            // limitPrice is only added for orders that are neither directed nor tied to a fixing.
            // Directed and fixing orders never carry a limit.
            if (!OrderRequestObj.DirectedOrder && string.IsNullOrEmpty(OrderRequestObj.FixingName))
            {
                OrderRequest["limitPrice"] = Converter.ConvertToString(OrderRequestObj.Price);
            }

            // A Stop order does not send the limit price set just above, while StopLimit keeps it.
            // Removing the key here keeps the rule in one place, whatever set limitPrice earlier.
            if ((OrderRequestObj.OrderType == OrderTypes.Stop) && OrderRequest.ContainsKey("limitPrice"))
            {
                OrderRequest.Remove("limitPrice");
            }

            // amount, minQty and maxShow are always present, converted to strings through
            // Converter, even when the underlying values are zero.
            OrderRequest["amount"] = Converter.ConvertToString(OrderRequestObj.OrderAmount);
            OrderRequest["minQty"] = Converter.ConvertToString(OrderRequestObj.MinQuantity);
            OrderRequest["maxShow"] = Converter.ConvertToString(OrderRequestObj.MaxShowSize);
            OrderRequest["orderType"] = (int)OrderRequestObj.OrderType;
            // Adds the fields that depend on the order type. A Market order gets marketRange
            // unless it is a pure market order. Stop and StopLimit both get stopPrice. Every other
            // type adds nothing here.
            switch (OrderRequestObj.OrderType)
            {
                case OrderTypes.Market:
                    if (!OrderRequestObj.PureMarketOrder)
                    {
                        OrderRequest["marketRange"] = Converter.ConvertToString(OrderRequestObj.MarketRange);
                    }
                    break;
                case OrderTypes.Stop:
                case OrderTypes.StopLimit:
                    OrderRequest["stopPrice"] = Converter.ConvertToString(OrderRequestObj.StopPrice);
                    break;
                default:
                    break;
            }


            // The start time is copied as the caller supplied it. It is not reformatted with the
            // DATE_FORMAT or TIME_FORMAT constants.
            if (!string.IsNullOrEmpty(OrderRequestObj.StartTime))
            {
                OrderRequest["executionStartTime"] = OrderRequestObj.StartTime;
            }

            OrderRequest["expiryType"] = Converter.ConvertToString(OrderRequestObj.TimeInForce);

            // Only GTD orders carry an end time. A non-empty EndTime is sent as executionEndTime.
            // Otherwise ExpiryTime is sent as expiryTime, and because this is an object map, a
            // null ExpiryTime is written as a JSON null under Newtonsoft's default settings.
            if (OrderRequestObj.TimeInForce == OrderExpiryTypes.GTD)
            {
                if (!string.IsNullOrEmpty(OrderRequestObj.EndTime))
                {
                    OrderRequest["executionEndTime"] = OrderRequestObj.EndTime;
                }
                else
                {
                    OrderRequest["expiryTime"] = OrderRequestObj.ExpiryTime;
                }

            }

            // Each selected strategy is sent as its integer enum value. An empty list gives an
            // empty execFlags array, while a null list leaves the key out.
            if (null != OrderRequestObj.ExecutionStrategies)
            {
                List<int> TempSelectedExecutionStrategies = new List<int>();

                for (int i = 0; i < OrderRequestObj.ExecutionStrategies.Count; i++)
                {
                    TempSelectedExecutionStrategies.Add((int)OrderRequestObj.ExecutionStrategies[i]);
                }

                OrderRequest["execFlags"] = TempSelectedExecutionStrategies.ToArray();
            }

            // preferredProviders is sent only when the list has at least one entry, so an empty
            // list and a null list are treated alike.
            if ((null != OrderRequestObj.PreferredProviders) && (OrderRequestObj.PreferredProviders.Count > 0))
            {
                OrderRequest["preferredProviders"] = OrderRequestObj.PreferredProviders.ToArray();
            }

            // These four entries are written unconditionally, even when their values are null.
            OrderRequest["tradeChannel"] = OrderRequestObj.TradeChannel;
            OrderRequest[ORG_KEY] = OrderRequestObj.CustomerOrg;
            OrderRequest[USER_KEY] = OrderRequestObj.CustomerId;
            OrderRequest["spotSpread"] = OrderRequestObj.SpotSpread;

            if (!string.IsNullOrEmpty(OrderRequestObj.CustomerAccount))
            {
                OrderRequest["customerAccount"] = OrderRequestObj.CustomerAccount;
            }

            if (!string.IsNullOrEmpty(OrderRequestObj.MetaData))
            {
                OrderRequest["orderMetadata"] = OrderRequestObj.MetaData;
            }

            // Each contingency becomes an object with an integer type and, when present, a
            // linkedOrderIds array. The objects keep the order of the source collection. An empty
            // collection still sends an empty contingencyParameters array.
            if (null != OrderRequestObj.ContingencyParamsCollection)
            {
                List<Dictionary<string, object>> ContingencyParamsList = new List<Dictionary<string, object>>();

                for (int i = 0; i < OrderRequestObj.ContingencyParamsCollection.Count; i++)
                {
                    ContingencyParams ContingencyParamsData = OrderRequestObj.ContingencyParamsCollection[i];
                    Dictionary<string, object> CPData = new Dictionary<string, object>();
                    int ContingencyType = (int)ContingencyParamsData.ContingencyType;
                    CPData["type"] = ContingencyType;

                    if (null != ContingencyParamsData.LinkedOrderIds)
                    {
                        CPData["linkedOrderIds"] = ContingencyParamsData.LinkedOrderIds.ToArray();
                    }

                    ContingencyParamsList.Add(CPData);
                }

                OrderRequest["contingencyParameters"] = ContingencyParamsList.ToArray();
            }

            // fixingDate, fixingTenor, valueDate and tenor are each passed through as given
            // strings, and each is left out when empty.
            if (!string.IsNullOrEmpty(OrderRequestObj.FixingDate))
            {
                OrderRequest["fixingDate"] = OrderRequestObj.FixingDate;
            }

            if (!string.IsNullOrEmpty(OrderRequestObj.FixingTenor))
            {
                OrderRequest["fixingTenor"] = OrderRequestObj.FixingTenor;
            }

            if (!string.IsNullOrEmpty(OrderRequestObj.ValueDate))
            {
                OrderRequest["valueDate"] = OrderRequestObj.ValueDate;
            }

            if (!string.IsNullOrEmpty(OrderRequestObj.Tenor))
            {
                OrderRequest["tenor"] = OrderRequestObj.Tenor;
            }

            // The strategy block runs only when ExecutionStrategyParams is set.
            // executionStrategyName is written even if it is null.
            if (null != OrderRequestObj.ExecutionStrategyParams)
            {
                OrderRequest["executionStrategyName"] = OrderRequestObj.ExecutionStrategyName;
                // Parameters build up as space-separated CODE~value tokens. Each token begins with
                // a space, so the finished string has a leading space, for example " SSR~N
                // SS~1000000".
                string executionStrategyParams = string.Empty;
                switch (OrderRequestObj.ExecutionStrategyParams.TradingAlgoName)
                {
                    // The three slicing algorithms share one set of rules: first the slice size
                    // (fixed or random), then the slice interval (fixed or random), then an
                    // optional price range.
                    case OrderTypes.TWAP:
                    case OrderTypes.LitSwitch:
                    case OrderTypes.DarkSwitch:
                        // Fixed size writes SSR~N, followed by SS~ with the fixed size only when
                        // it is non-zero. With a fixed size of 1000000 the result is " SSR~N
                        // SS~1000000".
                        if (!OrderRequestObj.ExecutionStrategyParams.UseRandomizeSize)
                        {
                            executionStrategyParams += " SSR~N";
                            if (OrderRequestObj.ExecutionStrategyParams.FixedSliceSize != 0)
                                executionStrategyParams += " SS~" + OrderRequestObj.ExecutionStrategyParams.FixedSliceSize.ToString();
                        }

                        else
                        {
                            // Random size writes SSR~Y, MSS~ for the minimum and SS~ for the
                            // maximum. The fixed-size branch uses the same SS code. Each value is
                            // skipped when it is zero. A minimum of 500000 and a maximum of
                            // 2000000 give " SSR~Y MSS~500000 SS~2000000".
                            executionStrategyParams += " SSR~Y";
                            if (OrderRequestObj.ExecutionStrategyParams.MinimumSliceSize != 0)
                                executionStrategyParams += " MSS~" + OrderRequestObj.ExecutionStrategyParams.MinimumSliceSize.ToString();
                            if (OrderRequestObj.ExecutionStrategyParams.MaximumSliceSize != 0)
                                executionStrategyParams += " SS~" + OrderRequestObj.ExecutionStrategyParams.MaximumSliceSize.ToString();
                        }

                        // A fixed interval writes SIR~N and, unless the interval is zero seconds
                        // long, SI~ formatted with TIME_FORMAT. A 30-second interval gives " SIR~N
                        // SI~00:00:30.000".
                        if (!OrderRequestObj.ExecutionStrategyParams.UseRandomizeInterval)
                        {
                            executionStrategyParams += " SIR~N";
                            if (OrderRequestObj.ExecutionStrategyParams.FixedSliceInterval.TotalSeconds != 0)
                                executionStrategyParams += " SI~" + OrderRequestObj.ExecutionStrategyParams.FixedSliceInterval.ToString(TIME_FORMAT);
                        }

                        else
                        {
                            // A random interval writes SIR~Y, then SMI~ for the minimum and SI~
                            // for the maximum. The long values go to the TimeSpan(long)
                            // constructor, which reads them as 100-nanosecond ticks, so 50000000
                            // is formatted as "00:00:05.000". A zero value is skipped.
                            executionStrategyParams += " SIR~Y";
                            if (OrderRequestObj.ExecutionStrategyParams.MinimumSliceInterval != 0)
                                executionStrategyParams += " SMI~" + new TimeSpan(OrderRequestObj.ExecutionStrategyParams.MinimumSliceInterval).ToString(TIME_FORMAT);
                            if (OrderRequestObj.ExecutionStrategyParams.MaximumSliceInterval != 0)
                                executionStrategyParams += " SI~" + new TimeSpan(OrderRequestObj.ExecutionStrategyParams.MaximumSliceInterval).ToString(TIME_FORMAT);
                        }

                        // When range checking is on, the range travels as the TOBR~ token and any
                        // marketRange set by the Market branch is taken off the order.
                        // Dictionary.Remove returns false when the key is absent, so orders
                        // without marketRange are unaffected.
                        if (OrderRequestObj.ExecutionStrategyParams.IsRangeChecked)
                        {
                            executionStrategyParams += " TOBR~" + Converter.ConvertToString(OrderRequestObj.ExecutionStrategyParams.ExecutionRange);
                            try
                            {
                                OrderRequest.Remove("marketRange");
                            }
                            catch
                            {

                            }
                        }
                        break;

                    // A PEG order sends its peg type as POT~, mapped to a remote name that depends
                    // on whether the order side is BUY. The offset is sent as PO~ using the
                    // value's default ToString text.
                    case OrderTypes.PEG:
                        executionStrategyParams += " POT~" + PegTypeDisplayNameMap.GetRemoteNameFromType(OrderRequestObj.ExecutionStrategyParams.PegType, (OrderRequestObj.BuySell == OrderSides.BUY) ? true : false);
                        executionStrategyParams += " PO~" + OrderRequestObj.ExecutionStrategyParams.PegOffset;
                        break;

                    // Any other algorithm adds no algorithm-specific tokens. It still receives the
                    // AE~ token for GTD orders and the metadata suffix below.
                    default:
                        break;
                }

                // GTD orders also tell the strategy what to do at expiry, as an AE~ token mapped
                // through ActionsAtOrderExpiryDisplayNameMap.
                if (OrderRequestObj.TimeInForce == OrderExpiryTypes.GTD)
                {
                    executionStrategyParams += " AE~" + ActionsAtOrderExpiryDisplayNameMap.GetRemoteNameFromType(OrderRequestObj.ExecutionStrategyParams.OrderExpiryAction);
                }

                OrderRequest["executionStrategyParams"] = executionStrategyParams;

                // Prepares the caller's MetaData so the strategy text can be appended. Non-empty
                // text gets a trailing comma if it lacks one, and null becomes an empty string.
                // This assignment changes the request object itself, not a copy.
                if (!string.IsNullOrEmpty(OrderRequestObj.MetaData))
                {
                    if (!OrderRequestObj.MetaData.EndsWith(","))
                    {
                        OrderRequestObj.MetaData += ",";
                    }
                }
                else
                {
                    OrderRequestObj.MetaData = string.Empty;
                }

                // For example, with Name "S1", algorithm TWAP and parameters " SSR~N", the
                // appended text is "STGY/StgyName~S1  StgyType~TWAP  SSR~N". The literal supplies
                // two spaces before StgyType, and the parameters' leading space adds a second
                // space before SSR.
                OrderRequestObj.MetaData += "STGY/StgyName~" + OrderRequestObj.ExecutionStrategyParams.Name + "  StgyType~" + OrderRequestObj.ExecutionStrategyParams.TradingAlgoName.ToString() + " " + executionStrategyParams;
                // Replaces any orderMetadata set earlier, so the value sent contains both the
                // original metadata and the strategy text.
                OrderRequest["orderMetadata"] = OrderRequestObj.MetaData;
            }

            if (!string.IsNullOrEmpty(OrderRequestObj.OrderNotes))
            {
                OrderRequest["orderNotes"] = OrderRequestObj.OrderNotes;
            }

            // A directed order marked OK_TO_CROSS sends its time-in-risk as "TIR~" plus the value.
            // Because && short-circuits, ExecutionStrategies is only read for directed orders. For
            // those it must be non-null, or the call throws and the public wrappers return "".
            if (OrderRequestObj.DirectedOrder && OrderRequestObj.ExecutionStrategies.Contains(OrderExecutionStrategies.OK_TO_CROSS))
            {
                OrderRequest["directedOrderParams"] = "TIR~" + OrderRequestObj.TimeInRiskNet;
            }

            // For a fixing order with FixingTWAP, executionStrategyParams is replaced by a
            // minimum-size token of 1000 and a maximum-size token equal to the converted order
            // amount. This replaces anything the strategy block wrote. ExecutionStrategies must be
            // non-null whenever FixingName is set.
            if (!string.IsNullOrEmpty(OrderRequestObj.FixingName))
            {
                OrderRequest["fixingName"] = OrderRequestObj.FixingName;
                if (OrderRequestObj.ExecutionStrategies.Contains(OrderExecutionStrategies.FixingTWAP))
                {
                    OrderRequest["executionStrategyParams"] = "FTMNCS~1000 FTMXCS~" + Converter.ConvertToString(OrderRequestObj.OrderAmount);
                }
            }

            // omsOrder is only sent as true. A non-manual order leaves the key out instead of
            // sending false.
            if (OrderRequestObj.IsManualOrder)
            {
                OrderRequest["omsOrder"] = OrderRequestObj.IsManualOrder;
            }

            // The None strategy type leaves the key out. Any other value is sent as converted
            // text.
            if (OrderRequestObj.AlgoStrategyType != AlgoStrategyTypes.None)
            {
                OrderRequest["strategyType"] = Converter.ConvertToString(OrderRequestObj.AlgoStrategyType);
            }

            return OrderRequest;
        }

        /// <summary>
        /// Works the same way as the single-order submission wrapper: exceptions are logged, and an
        /// empty string means the build failed.
        /// </summary>
        public static string CreateOrderAmendmentRequest(WorkingOrderAmendmentRequest AmendmentRequest)
        {
            string OrderAmendmentRequestContent = string.Empty;

            try
            {
                Dictionary<string, object> OrderAmendmentRequestData = CreateOrderAmendmentRequestData(AmendmentRequest);
                OrderAmendmentRequestContent = JsonConvert.SerializeObject(OrderAmendmentRequestData);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RequestMessageBuilder.CreateOrderAmendmentRequest", e);
            }

            return OrderAmendmentRequestContent;
        }
        /// <summary>
        /// Produces {"orderList":[...]} from the shared amendment builder. One failing amendment
        /// gives an empty string for the whole batch, and an empty list gives an empty array.
        /// </summary>
        public static string CreateOrderBatchAmendmentRequest(List<WorkingOrderAmendmentRequest> AmendmentRequests)
        {
            string BatchAmendmentOrderRequestContent = string.Empty;

            try
            {
                List<Dictionary<string, object>> OrderAmendmentRequestList = new List<Dictionary<string, object>>();

                for (int i = 0; i < AmendmentRequests.Count; i++)
                {
                    OrderAmendmentRequestList.Add(CreateOrderAmendmentRequestData(AmendmentRequests[i]));
                }

                Dictionary<string, Dictionary<string, object>[]> BatchAmendmentOrderRequestData = new Dictionary<string, Dictionary<string, object>[]>();
                BatchAmendmentOrderRequestData["orderList"] = OrderAmendmentRequestList.ToArray();

                BatchAmendmentOrderRequestContent = JsonConvert.SerializeObject(BatchAmendmentOrderRequestData);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RequestMessageBuilder.CreateOrderBatchAmendmentRequest", e);
            }

            return BatchAmendmentOrderRequestContent;
        }

        /// <summary>
        /// orderId is always sent. Each new value is sent only when it is above zero, so zero or a
        /// negative value leaves that field out. Metadata is sent only when it is non-empty. Values
        /// stay numeric rather than being converted to strings.
        /// </summary>
        private static Dictionary<string, object> CreateOrderAmendmentRequestData(WorkingOrderAmendmentRequest AmendmentRequest)
        {
            Dictionary<string, object> OrderAmendmentRequest = new Dictionary<string, object>();
            OrderAmendmentRequest["orderId"] = AmendmentRequest.OrderId;

            if (AmendmentRequest.UpdatedPrice > 0)
            {
                OrderAmendmentRequest["newOrderRate"] = AmendmentRequest.UpdatedPrice;
            }

            if (AmendmentRequest.UpdatedAmount > 0)
            {
                OrderAmendmentRequest["newOrderAmount"] = AmendmentRequest.UpdatedAmount;
            }

            if (AmendmentRequest.UpdatedStopPrice > 0)
            {
                OrderAmendmentRequest["newTriggerRate"] = AmendmentRequest.UpdatedStopPrice;
            }

            if (!string.IsNullOrEmpty(AmendmentRequest.OrderMetaData))
            {
                OrderAmendmentRequest["orderMetaData"] = AmendmentRequest.OrderMetaData;
            }

            return OrderAmendmentRequest;
        }

        /// <summary>
        /// WebSocket polling sends a requestList with exactly one entry, holding the request id and
        /// the currency pair. Every other polling type, including the default HttpPoller, fills a
        /// fixed template instead.
        /// </summary>
        public static string CreateCancelTradeTickSubscriptionRequest(TradeTickSubscriptionRequest Subscription, PollingTypes PollingType = PollingTypes.HttpPoller)
        {
            string TradeTickSubscriptionRequestContent = string.Empty;

            if (PollingType == PollingTypes.WebSocket)
            {
                List<Dictionary<string, string>> RequestIdList = new List<Dictionary<string, string>>();
                Dictionary<string, string> RequestDict = new Dictionary<string, string>();
                RequestDict[REQUEST_ID_KEY] = Subscription.RequestId;
                RequestDict["currencyPair"] = Subscription.CcyPair;
                RequestIdList.Add(RequestDict);

                Dictionary<string, object> TradeTickSubscriptionRequestDict = new Dictionary<string, object>();
                TradeTickSubscriptionRequestDict["requestList"] = RequestIdList.ToArray();
                TradeTickSubscriptionRequestContent = JsonConvert.SerializeObject(TradeTickSubscriptionRequestDict);
            }

            else
            {
                // SubscriptionId is inserted as raw text, without JSON quoting or escaping. An id
                // of 123 gives {"subscriptionRequestIdList": [123]}. A null id removes the
                // placeholder, because String.Replace drops the matched text when the new value is
                // null, leaving [].
                TradeTickSubscriptionRequestContent = "{\"subscriptionRequestIdList\": [$SUBSC_ID_LIST$]}";
                TradeTickSubscriptionRequestContent = TradeTickSubscriptionRequestContent.Replace("$SUBSC_ID_LIST$", Subscription.SubscriptionId);
            }

            return TradeTickSubscriptionRequestContent;
        }

        /// <summary>
        /// Each subscription becomes a requestList entry holding its request id and currency pair,
        /// in collection order. The collection's PriceSource is added once as "ps". There is no
        /// null check or try/catch, so a null collection throws to the caller.
        /// </summary>
        public static string CreateFXBenchmarkPriceSubscriptionRequest(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests)
        {
            string FXBenchMarkPriceSubscriptionRequestContent = string.Empty;
            List<Dictionary<string, string>> RequestIdList = new List<Dictionary<string, string>>();

            for (int i = 0; i < SubscriptionRequests.Count; i++)
            {
                FXBenchmarkPriceSubscriptionRequest FXBenchmarkPriceRequest = SubscriptionRequests[i];
                Dictionary<string, string> RequestDict = new Dictionary<string, string>();
                RequestDict[REQUEST_ID_KEY] = FXBenchmarkPriceRequest.RequestId;
                RequestDict["currencyPair"] = FXBenchmarkPriceRequest.CcyPair;
                RequestIdList.Add(RequestDict);
            }

            Dictionary<string, object> FXBenchMarkPriceSubscriptionRequestDict = new Dictionary<string, object>();
            FXBenchMarkPriceSubscriptionRequestDict["requestList"] = RequestIdList.ToArray();
            FXBenchMarkPriceSubscriptionRequestDict["ps"] = Converter.ConvertToString(SubscriptionRequests.PriceSource);

            FXBenchMarkPriceSubscriptionRequestContent = JsonConvert.SerializeObject(FXBenchMarkPriceSubscriptionRequestDict);
            return FXBenchMarkPriceSubscriptionRequestContent;
        }

        /// <summary>
        /// org and user come from the arguments, not from RequestData. aggregateView is always
        /// true. The position level starts as ORG or USER and can then be widened by GroupBy.
        /// </summary>
        public static string CreatePositionSubscriptionRequest(PositionSubscriptionRequest RequestData, string User, string UserOrg)
        {
            string PositionSubscriptionRequestContent = string.Empty;

            Dictionary<string, object> PositionSubscriptionRequestDict = new Dictionary<string, object>();
            PositionSubscriptionRequestDict[REQUEST_ID_KEY] = RequestData.RequestId;
            PositionSubscriptionRequestDict[SUMMARY_AT_GROUP_BY_LEVELS_KEY] = true;

            PositionSubscriptionRequestDict[ORG_KEY] = UserOrg;
            PositionSubscriptionRequestDict[USER_KEY] = User;
            // Org-wide requests use level ORG by default. Grouping by USER sets the user to "*"
            // with level USER. Grouping by LE sets the account to "*" with level LE. A request
            // that is not org-wide always uses level USER for the given user.
            if (RequestData.UpdatesRquiredForOrg == true)
            {
                PositionSubscriptionRequestDict[POSITION_LEVEL_KEY] = "ORG";
                if (RequestData.GroupBy == PositionGroupBy.USER)
                {
                    PositionSubscriptionRequestDict[USER_KEY] = "*";
                    PositionSubscriptionRequestDict[POSITION_LEVEL_KEY] = "USER";
                }
                if (RequestData.GroupBy == PositionGroupBy.LE)
                {
                    PositionSubscriptionRequestDict["customerAccount"] = "*";
                    PositionSubscriptionRequestDict[POSITION_LEVEL_KEY] = "LE";
                }
            }
            else
            {
                PositionSubscriptionRequestDict[POSITION_LEVEL_KEY] = "USER";
            }

            PositionSubscriptionRequestDict["inclCustomerPositions"] = RequestData.IncludeCustomerPositions;
            // P&L updates are requested every 5000 milliseconds, which is 5 seconds, and the
            // position type is fixed to "All".
            PositionSubscriptionRequestDict["pnlUpdateIntervalInMills"] = 5000;
            PositionSubscriptionRequestDict["positionType"] = "All";
            if (!string.IsNullOrEmpty(RequestData.PNLCurrency))
            {
                PositionSubscriptionRequestDict["pnlCurrency"] = RequestData.PNLCurrency;
            }

            string FromDate = string.Empty;
            string ToDate = string.Empty;

            try
            {
                // DateTime.MinValue means no bound was given, so that date stays empty and is not
                // sent. A conversion error is logged and also leaves the date out, without
                // stopping the request.
                if (RequestData.FromDate != DateTime.MinValue)
                {
                    FromDate = Converter.ConvertToString(RequestData.FromDate, DATE_FORMAT);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFO, "Exception while converting From Date in position subscription request. Input: " + RequestData.FromDate + "    " + ex.Message + "\r\n" + ex.StackTrace);
            }

            try
            {
                if (RequestData.ToDate != DateTime.MinValue)
                {
                    ToDate = Converter.ConvertToString(RequestData.ToDate, DATE_FORMAT);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFO, "Exception while converting To Date in position subscription request. Input: " + RequestData.ToDate + "    " + ex.Message + "\r\n" + ex.StackTrace);
            }

            // The same two dates are sent either as trade-date bounds or as value-date bounds,
            // never both. Each bound is added on its own, so a request can have only a start or
            // only an end.
            if (RequestData.UseTradeDate)
            {
                if (FromDate != string.Empty)
                {
                    PositionSubscriptionRequestDict[FROM_TRADE_DATE_KEY] = FromDate;
                }

                if (ToDate != string.Empty)
                {
                    PositionSubscriptionRequestDict[TO_TRADE_DATE_KEY] = ToDate;
                }
            }

            else
            {
                if (FromDate != string.Empty)
                {
                    PositionSubscriptionRequestDict[FROM_VALUE_DATE_KEY] = FromDate;
                }

                if (ToDate != string.Empty)
                {
                    PositionSubscriptionRequestDict[TO_VALUE_DATE_KEY] = ToDate;
                }
            }

            PositionSubscriptionRequestContent = JsonConvert.SerializeObject(PositionSubscriptionRequestDict);
            return PositionSubscriptionRequestContent;
        }

        /// <summary>
        /// The cancellation identifies the subscription only by the acknowledgement id the server
        /// returned earlier. A null AckId is serialized as JSON null.
        /// </summary>
        public static string CreatePositionSubscriptionCancellationRequest(PositionSubscriptionRequest RequestData)
        {
            string PositionSubscriptionCancellationRequestContent = string.Empty;

            Dictionary<string, string> PositionSubscriptionCancellationRequestDict = new Dictionary<string, string>();
            PositionSubscriptionCancellationRequestDict[ACK_ID_KEY] = RequestData.AckId;

            PositionSubscriptionCancellationRequestContent = JsonConvert.SerializeObject(PositionSubscriptionCancellationRequestDict);
            return PositionSubscriptionCancellationRequestContent;
        }

        /// <summary>
        /// Amount, instrument, dealt currency and expiry are sent in their source types without
        /// conversion. The value date is formatted with DATE_FORMAT when set. Otherwise the tenor's
        /// ToString text is sent under the same nearValueDate key.
        /// </summary>
        public static string CreateRFSPriceRequest(RFSPriceRequest PriceRequest)
        {
            string RFSPriceRequestContent = string.Empty;

            Dictionary<string, object> RFSPriceRequestDict = new Dictionary<string, object>();
            RFSPriceRequestDict["instrument"] = PriceRequest.CcyPair;
            RFSPriceRequestDict["amount"] = PriceRequest.DealtAmount;
            RFSPriceRequestDict["dealtInstrument"] = PriceRequest.DealtCcy;
            RFSPriceRequestDict["expiryInSecs"] = PriceRequest.Expiry;

            string NearValueDate = string.Empty;

            if (PriceRequest.ValueDate != DateTime.MinValue)
            {
                NearValueDate = Converter.ConvertToString(PriceRequest.ValueDate, DATE_FORMAT);
            }
            else
            {
                NearValueDate = PriceRequest.Tenor.ToString();
            }

            RFSPriceRequestDict["nearValueDate"] = NearValueDate;

            // Only Swap, FwdFwd and NDF requests get a far leg. The far date follows the same rule
            // as the near date: an explicit date first, otherwise the far tenor.
            if (PriceRequest.PriceType == TradeTypes.Swap || PriceRequest.PriceType == TradeTypes.FwdFwd || PriceRequest.PriceType == TradeTypes.NDF)
            {
                RFSPriceRequestDict["farDealtAmount"] = PriceRequest.FarDealtAmount;

                string FarValueDate = string.Empty;

                if (PriceRequest.FarValueDate != DateTime.MinValue)
                {
                    FarValueDate = Converter.ConvertToString(PriceRequest.FarValueDate, DATE_FORMAT);
                }
                else
                {
                    FarValueDate = PriceRequest.FarTenor.ToString();
                }

                RFSPriceRequestDict["farValueDate"] = FarValueDate;
            }

            RFSPriceRequestDict["sideType"] = PriceRequest.TradeSide;
            RFSPriceRequestDict["priceType"] = PriceRequest.PriceType;

            if (!string.IsNullOrEmpty(PriceRequest.Account))
            {
                RFSPriceRequestDict["customerAccount"] = PriceRequest.Account;
            }

            if (!string.IsNullOrEmpty(PriceRequest.Organization))
            {
                RFSPriceRequestDict[ORG_KEY] = PriceRequest.Organization;
            }

            // The view type is fixed to 1. depth is 1 unless a full book is requested, in which
            // case the caller's BookDepth is sent.
            RFSPriceRequestDict["rfsPriceViewType"] = 1;
            if (!PriceRequest.FullBookRequired)
            {
                RFSPriceRequestDict["depth"] = 1;
            }
            else
            {
                RFSPriceRequestDict["depth"] = PriceRequest.BookDepth;
            }

            RFSPriceRequestDict["channel"] = PriceRequest.Channel;

            if (null != PriceRequest.Providers && PriceRequest.Providers.Count > 0)
            {
                RFSPriceRequestDict["providers"] = PriceRequest.Providers.ToArray();
            }

            if (PriceRequest.IsCustomerSpreadsEnabled)
            {
                RFSPriceRequestDict["enableCustomerSpreads"] = true;
            }
            // MTF is optional. Its Value is sent only when it is set, and the key is absent
            // otherwise.
            if (PriceRequest.MTF != null)
            {
                RFSPriceRequestDict["mtf"] = PriceRequest.MTF.Value;
            }
            if (!string.IsNullOrEmpty(PriceRequest.InvestmentDecisionMaker))
            {
                RFSPriceRequestDict["investmentDecisionMaker"] = PriceRequest.InvestmentDecisionMaker;

            }
            if (!string.IsNullOrEmpty(PriceRequest.TradingCapacity))
            {
                RFSPriceRequestDict["tradingCapacity"] = PriceRequest.TradingCapacity;
            }
            if (!string.IsNullOrEmpty(PriceRequest.SettlementInstructions))
            {
                RFSPriceRequestDict["stmtInst"] = PriceRequest.SettlementInstructions;
            }
            // apiVersion is serialized as the number 1.2, not as a string.
            RFSPriceRequestDict["apiVersion"] = 1.2;

            RFSPriceRequestContent = JsonConvert.SerializeObject(RFSPriceRequestDict);
            return RFSPriceRequestContent;

        }

        /// <summary>
        /// Quote id, side, instruments and channel are always sent. Each spread and the npft and
        /// sft flags are added only when they are non-null, with npft and sft unwrapped to their
        /// values.
        /// </summary>
        public static string CreateRFSTradeRequest(RFSTradeRequest TradeRequest)
        {
            string RFSTradeRequestContent = string.Empty;

            Dictionary<string, object> RFSTradeRequestDict = new Dictionary<string, object>();
            RFSTradeRequestDict["quoteId"] = TradeRequest.RFSQuoteId;
            RFSTradeRequestDict["sideType"] = TradeRequest.TradeSide;
            RFSTradeRequestDict["instrument"] = TradeRequest.CcyPair;
            RFSTradeRequestDict["dealtInstrument"] = TradeRequest.DealtCcy;
            RFSTradeRequestDict["tradeChannel"] = TradeRequest.TradeChannel;

            if (!string.IsNullOrEmpty(TradeRequest.SettlementInstructions))
            {
                RFSTradeRequestDict["stmtInst"] = TradeRequest.SettlementInstructions;
            }

            if (null != TradeRequest.SpotSpread)
            {
                RFSTradeRequestDict["spotSpread"] = TradeRequest.SpotSpread;
            }

            if (null != TradeRequest.ForwardSpread)
            {
                RFSTradeRequestDict["forwardSpread"] = TradeRequest.ForwardSpread;
            }

            if (TradeRequest.FarLegForwardSpread != null)
            {
                RFSTradeRequestDict["farLegForwardSpread"] = TradeRequest.FarLegForwardSpread;
            }
            if (TradeRequest.NPFT != null)
            {
                RFSTradeRequestDict["npft"] = TradeRequest.NPFT.Value;
            }
            if (TradeRequest.SFT != null)
            {
                RFSTradeRequestDict["sft"] = TradeRequest.SFT.Value;
            }


            RFSTradeRequestContent = JsonConvert.SerializeObject(RFSTradeRequestDict);
            return RFSTradeRequestContent;
        }
        /// <summary>
        /// requestId comes from ReferenceId and is always sent. Each quote id and spread is added
        /// only when present. The far-leg properties are written under the shorter keys
        /// bidFarForwardSpread and offerFarForwardSpread.
        /// </summary>
        public static string CreateRFSNothingDoneRequest(RFSNothingDoneRequest NothingDoneRequest)
        {
            string RFSNothingDoneRequestContent = string.Empty;

            Dictionary<string, object> RFSNothingDoneDict = new Dictionary<string, object>();
            RFSNothingDoneDict["requestId"] = NothingDoneRequest.ReferenceId;
            if (!string.IsNullOrEmpty(NothingDoneRequest.BidQuoteId))
            {
                RFSNothingDoneDict["bidQuoteId"] = NothingDoneRequest.BidQuoteId;
            }

            if (!string.IsNullOrEmpty(NothingDoneRequest.OfferQuoteId))
            {
                RFSNothingDoneDict["offerQuoteId"] = NothingDoneRequest.OfferQuoteId;
            }

            if (null != NothingDoneRequest.BidSpotSpread)
            {
                RFSNothingDoneDict["bidSpotSpread"] = NothingDoneRequest.BidSpotSpread;
            }

            if (null != NothingDoneRequest.OfferSpotSpread)
            {
                RFSNothingDoneDict["offerSpotSpread"] = NothingDoneRequest.OfferSpotSpread;
            }

            if (null != NothingDoneRequest.BidForwardSpread)
            {
                RFSNothingDoneDict["bidForwardSpread"] = NothingDoneRequest.BidForwardSpread;
            }

            if (null != NothingDoneRequest.OfferForwardSpread)
            {
                RFSNothingDoneDict["offerForwardSpread"] = NothingDoneRequest.OfferForwardSpread;
            }

            if (null != NothingDoneRequest.BidFarLegForwardSpread)
            {
                RFSNothingDoneDict["bidFarForwardSpread"] = NothingDoneRequest.BidFarLegForwardSpread;
            }

            if (null != NothingDoneRequest.OfferFarLegForwardSpread)
            {
                RFSNothingDoneDict["offerFarForwardSpread"] = NothingDoneRequest.OfferFarLegForwardSpread;
            }

            RFSNothingDoneRequestContent = JsonConvert.SerializeObject(RFSNothingDoneDict);
            return RFSNothingDoneRequestContent;
        }

        /// <summary>
        /// A null request gives an empty string rather than "{}". The request id and the instrument
        /// are each left out when empty.
        /// </summary>
        public static string CreateSwapPointsSubscriptionRequest(SwapPointsSubscriptionRequest RequestData)
        {
            string SwapPointsSubscriptionRequestContent = string.Empty;

            if (null == RequestData)
            {
                return SwapPointsSubscriptionRequestContent;
            }

            Dictionary<string, object> SwapPointsSubscriptionRequestDict = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(RequestData.RequestId))
            {
                SwapPointsSubscriptionRequestDict["reqID"] = RequestData.RequestId;
            }

            if (!string.IsNullOrEmpty(RequestData.CcyPairName))
            {
                SwapPointsSubscriptionRequestDict["instrument"] = RequestData.CcyPairName;
            }

            // Joins the tenors with commas, so ["1W","1M"] gives "1W,1M". The separator is added
            // only once TenorSet is non-empty, so leading empty entries add no comma. An empty
            // list sends an empty tenor string.
            if (null != RequestData.TenorList)
            {
                string TenorSet = string.Empty;
                foreach (string Tenor in RequestData.TenorList)
                {
                    if (string.IsNullOrEmpty(TenorSet))
                    {
                        TenorSet += Tenor;
                    }
                    else
                    {
                        TenorSet += "," + Tenor;
                    }
                }

                SwapPointsSubscriptionRequestDict["tenor"] = TenorSet;
            }

            // type is fixed to 1, and apiVersion is the string "1.0", unlike the numeric
            // apiVersion in the RFS price request.
            SwapPointsSubscriptionRequestDict["type"] = 1;
            SwapPointsSubscriptionRequestDict["apiVersion"] = "1.0";

            SwapPointsSubscriptionRequestContent = JsonConvert.SerializeObject(SwapPointsSubscriptionRequestDict);
            return SwapPointsSubscriptionRequestContent;
        }

        /// <summary>
        /// Always returns an empty JSON object. The argument is never read.
        /// </summary>
        public static string CreateAccountDetailsSubscriptionRequest(AccountDetailsSubscriptionRequest RequestData)
        {
            string RequestContent = "{}";
            return RequestContent;
        }

        /// <summary>
        /// The currency pair list is serialized as a JSON array under "cps". A null list becomes
        /// JSON null. Exceptions are logged and give an empty string.
        /// </summary>
        public static string CreateMarketMakerCcyPairUpdateRequest(string OrgName, List<string> CcyPairList)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["org"] = OrgName;
                RequestDict["cps"] = CcyPairList;

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerCcyPairUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// "ps" maps each provider name to its status text. Assigning through the indexer means a
        /// repeated name keeps the last status. A null name or a null list throws, which is logged
        /// and gives "".
        /// </summary>
        public static string CreateMarketMakerProviderUpdateRequest(string OrgName, string CcyPairName, List<MarketMakerProviderData> ProviderDataList)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["org"] = OrgName;
                RequestDict["cp"] = CcyPairName;
                Dictionary<string, string> ProviderStatusDict = new Dictionary<string, string>();

                for (int i = 0; i < ProviderDataList.Count; i++)
                {
                    ProviderStatusDict[ProviderDataList[i].Name] = Converter.ConvertToString(ProviderDataList[i].Status);
                }
                RequestDict["ps"] = ProviderStatusDict;

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerProviderUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// Each tier becomes an object with four decimal values: size, spread, bid spread and offer
        /// spread. The "td" array keeps the order of the configuration list.
        /// </summary>
        public static string CreateMarketMakerTieredPricesConfigUpdateRequest(string OrgName, MarketMakerCoreTieredPricesSettings CoreTieredPricesConfig)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["org"] = OrgName;
                RequestDict["cp"] = CoreTieredPricesConfig.CcyPairName;

                List<Dictionary<string, decimal>> TierDefinitionList = new List<Dictionary<string, decimal>>();

                for (int i = 0; i < CoreTieredPricesConfig.TieredPricesConfigList.Count; i++)
                {
                    Dictionary<string, decimal> TierDict = new Dictionary<string, decimal>();
                    TierDict["ta"] = CoreTieredPricesConfig.TieredPricesConfigList[i].Size;
                    TierDict["bosp"] = CoreTieredPricesConfig.TieredPricesConfigList[i].Spread;
                    TierDict["bidsp"] = CoreTieredPricesConfig.TieredPricesConfigList[i].BidSpread;
                    TierDict["offersp"] = CoreTieredPricesConfig.TieredPricesConfigList[i].OfferSpread;
                    TierDefinitionList.Add(TierDict);
                }

                RequestDict["td"] = TierDefinitionList;
                RequestDict["minSpEn"] = CoreTieredPricesConfig.MinimumSpreadEnabled;

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerTieredPricesConfigUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// Pricing mode and skewing mode go through Converter, the aggregation strategy uses its
        /// own ToString, and the rate, spread and skew are sent in their source types.
        /// </summary>
        public static string CreateMarketMakerCorePriceSettingsUpdateRequest(string OrgName, string CcyPairName, MarketMakerCorePriceSettings CorePriceSettings)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["org"] = OrgName;
                RequestDict["cp"] = CcyPairName;
                RequestDict["pm"] = Converter.ConvertToString(CorePriceSettings.PricingMode);
                RequestDict["mr"] = CorePriceSettings.ManualPrice;
                RequestDict["sp"] = CorePriceSettings.Spread;
                RequestDict["sm"] = Converter.ConvertToString(CorePriceSettings.SkewingMode);
                RequestDict["sk"] = CorePriceSettings.Skew;
                RequestDict["aggregationStrategy"] = CorePriceSettings.AggregationStrategy.ToString();

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerCorePriceSettingsUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// Builds two levels of nesting. Each stream holds its name and a list of tier spreads.
        /// Each tier spread holds its index, bid spread, offer spread and a spread type that is
        /// always "PIPS".
        /// </summary>
        public static string CreateMarketMakerCustomerSpreadsUpdateRequest(string OrgName, string CcyPairName, MarketMakerCustomerSpreads CustomerSpreads)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["org"] = OrgName;
                RequestDict["cp"] = CcyPairName;

                List<Dictionary<string, object>> StreamSpreadsList = new List<Dictionary<string, object>>();

                for (int i = 0; i < CustomerSpreads.StreamSpreadsCollection.Count; i++)
                {
                    MarketMakerCustomerSpreads.StreamSpreads Stream = CustomerSpreads.StreamSpreadsCollection[i];
                    Dictionary<string, object> StreamDict = new Dictionary<string, object>();
                    StreamDict["sn"] = Stream.Name;

                    List<Dictionary<string, object>> TierSpreadsList = new List<Dictionary<string, object>>();
                    for (int j = 0; j < CustomerSpreads.StreamSpreadsCollection[i].TierSpreadsCollection.Count; j++)
                    {
                        MarketMakerCustomerSpreads.TierSpreads TierSpread = CustomerSpreads.StreamSpreadsCollection[i].TierSpreadsCollection[j];

                        Dictionary<string, object> TieSpreadDict = new Dictionary<string, object>();
                        TieSpreadDict["tid"] = TierSpread.Index;
                        TieSpreadDict["bsp"] = TierSpread.BidSpread;
                        TieSpreadDict["osp"] = TierSpread.OfferSpread;
                        TieSpreadDict["st"] = "PIPS";

                        TierSpreadsList.Add(TieSpreadDict);
                    }

                    StreamDict["ts"] = TierSpreadsList;
                    StreamSpreadsList.Add(StreamDict);
                }

                RequestDict["std"] = StreamSpreadsList;

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerCustomerSpreadsUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// Unlike the other market maker messages, this one carries no org. Each channel state is
        /// added as a top-level key named after the channel, so a channel called ESP, RFS or
        /// CurrencyPair would overwrite that fixed entry.
        /// </summary>
        public static string CreateMarketMakerChannelSettingsUpdateRequest(string CcyPairName, MarketMakerChannelSettings ChannelSettings)
        {
            string RequestContent = string.Empty;
            try
            {
                Dictionary<string, object> RequestDict = new Dictionary<string, object>();
                RequestDict["CurrencyPair"] = CcyPairName;
                RequestDict["ESP"] = Converter.ConvertToString(ChannelSettings.ESPWorkflowState);
                RequestDict["RFS"] = Converter.ConvertToString(ChannelSettings.RFSWorkflowState);
                if (null != ChannelSettings.ChannelStates)
                {
                    foreach (string channel in ChannelSettings.ChannelStates.Keys)
                    {
                        RequestDict[channel] = ChannelSettings.ChannelStates[channel].ToString();
                    }
                }

                RequestContent = JsonConvert.SerializeObject(RequestDict);
            }
            catch (Exception E)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX GridAPI Client API: Exception at CreateMarketMakerChannelSettingsUpdateRequest ", E);
            }

            return RequestContent;
        }

        /// <summary>
        /// Chooses the price entries by trade type: Spot, Outright, or Swap and FwdFwd. Any other
        /// trade type keeps the empty dictionary but still gets the common entries below. Every
        /// value is a string, so IsMTF is sent as its ToString text.
        /// </summary>
        public static string CreateManualRFQPricePublishRequest(ManualRFQRequest ManualRFQRequestObj)
        {
            string Request = string.Empty;

            Dictionary<string, string> RequestDict = new Dictionary<string, string>();
            if (ManualRFQRequestObj.TradeType == TradeTypes.Spot)
            {
                RequestDict = CreateManualRFQSPOTPricePublishRequest(ManualRFQRequestObj);
            }
            else if (ManualRFQRequestObj.TradeType == TradeTypes.Outright)
            {
                RequestDict = CreateManualRFQORPricePublishRequest(ManualRFQRequestObj);
            }
            else if (ManualRFQRequestObj.TradeType == TradeTypes.Swap || ManualRFQRequestObj.TradeType == TradeTypes.FwdFwd)
            {
                RequestDict = CreateManualRFQSwapPricePublishRequest(ManualRFQRequestObj);
            }
            RequestDict["settlementInst"] = string.IsNullOrEmpty(ManualRFQRequestObj.SettlementInst) ? string.Empty : ManualRFQRequestObj.SettlementInst;
            RequestDict["mifidExecutingUser"] = ManualRFQRequestObj.MifidExecutingUser;
            RequestDict["mifidInvDecisionMaker"] = ManualRFQRequestObj.MifidInvDecisionMaker;
            RequestDict["mifidTradingCapacity"] = ManualRFQRequestObj.MifidTradingCapcity;
            RequestDict["isMTF"] = ManualRFQRequestObj.IsMTF.ToString();
            RequestDict["quoteValidity"] = ManualRFQRequestObj.QuoteValidity;
            Request = JsonConvert.SerializeObject(RequestDict);
            return Request;
        }

        /// <summary>
        /// Starts from the spot entries and adds near and far forward rates, points and spreaded
        /// rates. Missing nullable values become 0 through GetValueOrDefault. The pm spreads are
        /// fixed to "0.0".
        /// </summary>
        private static Dictionary<string, string> CreateManualRFQSwapPricePublishRequest(ManualRFQRequest ManualRFQRequestObj)
        {
            Dictionary<string, string> RequestDict = CreateManualRFQSPOTPricePublishRequest(ManualRFQRequestObj);

            RequestDict["pmNearSpread.Buy"] = "0.0";
            RequestDict["pmNearSpread.Sell"] = "0.0";
            RequestDict["pmFarSpread.Buy"] = "0.0";
            RequestDict["pmFarSpread.Sell"] = "0.0";
            RequestDict["nearRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["nearRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["nearPts.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.FwdPoints.GetValueOrDefault());
            RequestDict["nearPts.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.FwdPoints.GetValueOrDefault());
            RequestDict["farRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.FarLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["farRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.FarLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["farPts.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.FarLegDetails.FwdPoints.GetValueOrDefault());
            RequestDict["farPts.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.FarLegDetails.FwdPoints.GetValueOrDefault());

            RequestDict["ppNearRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.SpreadedFwdRate.GetValueOrDefault());
            RequestDict["ppNearRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.SpreadedFwdRate.GetValueOrDefault());

            RequestDict["ppFarRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.FarLegDetails.SpreadedFwdRate.GetValueOrDefault());
            RequestDict["ppFarRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.FarLegDetails.SpreadedFwdRate.GetValueOrDefault());

            // Each side sends either its near-leg spread pair or its far-leg spread pair, never
            // both, depending on whether near-leg spread details were received. Buy and sell are
            // decided separately, so one side can send near values while the other sends far
            // values.
            if (ManualRFQRequestObj.BuyRate.NearLegSpreadDetailsReceived)
            {
                RequestDict["ppNearSpread.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
                RequestDict["ppNearSpreadP.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());
            }
            else
            {
                RequestDict["ppFarSpreadP.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.FarLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());
                RequestDict["ppFarSpread.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.FarLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
            }

            RequestDict["midRateNear"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.MidRateNear.GetValueOrDefault());
            RequestDict["midRateFar"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.MidRateFar.GetValueOrDefault());

            if (ManualRFQRequestObj.SellRate.NearLegSpreadDetailsReceived)
            {
                RequestDict["ppNearSpread.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
                RequestDict["ppNearSpreadP.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());
            }
            else
            {
                RequestDict["ppFarSpreadP.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.FarLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());
                RequestDict["ppFarSpread.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.FarLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
            }



            return RequestDict;
        }

        /// <summary>
        /// Adds outright entries on top of the spot entries. All otr values are read from the near
        /// leg, with missing values sent as 0. The pm outright spreads are fixed to "0.0".
        /// </summary>
        private static Dictionary<string, string> CreateManualRFQORPricePublishRequest(ManualRFQRequest ManualRFQRequestObj)
        {

            Dictionary<string, string> RequestDict = CreateManualRFQSPOTPricePublishRequest(ManualRFQRequestObj);

            RequestDict["pmOtrSpread.Buy"] = "0.0";
            RequestDict["pmOtrSpread.Sell"] = "0.0";
            RequestDict["otrPts.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.FwdPoints.GetValueOrDefault());
            RequestDict["otrPts.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.FwdPoints.GetValueOrDefault());
            RequestDict["ppOtrSpread.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
            RequestDict["ppOtrSpread.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.PriceProvisionFwdSpread.GetValueOrDefault());
            RequestDict["otrRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["otrRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.FwdRate.GetValueOrDefault());
            RequestDict["ppOtrRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.SpreadedFwdRate.GetValueOrDefault());
            RequestDict["ppOtrRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.SpreadedFwdRate.GetValueOrDefault());
            RequestDict["midRateNear"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.MidRateNear.GetValueOrDefault());
            RequestDict["ppOtrSpreadP.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.NearLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());
            RequestDict["ppOtrSpreadP.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.NearLegDetails.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault());

            return RequestDict;
        }

        /// <summary>
        /// The base for every manual RFQ price message: spot rates, spot spreads and spreaded spot
        /// rates for each side, with missing values sent as 0. The pm spot spreads are fixed to
        /// "0.0".
        /// </summary>
        private static Dictionary<string, string> CreateManualRFQSPOTPricePublishRequest(ManualRFQRequest ManualRFQRequestObj)
        {
            Dictionary<string, string> RequestDict = new Dictionary<string, string>();
            RequestDict["pmSpotSpread.Buy"] = "0.0";
            RequestDict["pmSpotSpread.Sell"] = "0.0";
            RequestDict["spotRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.SpotRate.GetValueOrDefault());
            RequestDict["spotRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.SpotRate.GetValueOrDefault());
            RequestDict["ppSpotSpread.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.PriceProvisionSpotSpread.GetValueOrDefault());
            RequestDict["ppSpotSpread.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.PriceProvisionSpotSpread.GetValueOrDefault());
            RequestDict["ppSpotRate.Buy"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.BuyRate.SpreadedSpotRate.GetValueOrDefault());
            RequestDict["ppSpotRate.Sell"] = Converter.ConvertToUnFormattedString(ManualRFQRequestObj.SellRate.SpreadedSpotRate.GetValueOrDefault());


            return RequestDict;
        }
    }
}
