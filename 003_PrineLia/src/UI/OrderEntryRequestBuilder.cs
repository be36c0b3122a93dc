/*
 * Supplies order-entry values to the OrderRequestBuilder overrides. The currency pair, notes and
 * view id are read from orderEntryView. The customer identity comes from global user info and the
 * account from userOptions. Most other fields return fixed empty, zero, null or default values.
 * Two helpers format start and expiry times as UTC strings.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;

namespace PrineLia.UI
{
    public abstract class OrderEntryRequestBuilder : OrderRequestBuilder
	{
		/// <summary>
		/// Nothing here assigns userOptions or orderEntryView. Derived builders must set both
		/// before building, because several overrides dereference them.
		/// </summary>
		protected Options userOptions;
        protected OrderEntryView orderEntryView;

		protected OrderTypes selectedOrderType;


		protected override String GetCcyPair()
		{
			// Uses the combo box's displayed text rather than its selected item.
			return orderEntryView.comboCcyPair.Text;
		}

		protected override string GetCustomerId()
		{
		    return BrameVan.Portable.GlobalData.UserInfo.UserName;
		}
		protected override string GetCustomerOrg()
		{
			return BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName;
		}
		protected override String GetECNName()
		{
			return "OCX";
		}
		protected override String GetCustomerAccount()
		{
			return userOptions.ICCOptionsObj.SelectedLegalEntity;
		}
        protected override List<OrderExecutionStrategies> GetExecutionStrategies()
		{
			// Every order is sent with a single Standard execution strategy.
			return new List<OrderExecutionStrategies> { OrderExecutionStrategies.Standard };
		}
		protected override String GetTradeChannel()
		{
            return "OCX/DT/OE";
		}
		protected override String GetOrderNotes()
		{
			String Notes = String.Empty;
            // IsChecked is nullable, so an indeterminate checkbox counts as unchecked. Trimming
            // turns whitespace-only notes into an empty string.
            if (orderEntryView.checkBoxOrderNotes.IsChecked == true)
			{
				Notes = orderEntryView.textBoxOrderNotes.Text.Trim();
			}
			return Notes;
		}
		protected override String GetFixingName()
		{
			return string.Empty;
		}
        protected override List<string> GetPreferredProviders()
        {
            // A preferred provider is sent only when test mode is enabled and a non-empty test
            // provider is configured. In every other case no provider list (null) is supplied.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableTestMode == true && string.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider) == false)
            {
                return new List<string> { userOptions.FXIOptionsObj.TestModePreferredProvider };
            }
            return null;
        }
        protected override decimal GetMinQuantity()
        {
            return 0;
        }

		protected override List<ContingencyParams> GetContingencyParams()
		{
			return null;
		}

		protected override String GetTenor()
		{
			return BrameVan.Portable.GlobalData.AppData.DefaultTenor;
		}

        protected override string GetEndTime()
        {
            return string.Empty;
        }

		protected override string GetSpotSpread()
		{
			return string.Empty;
		}

        protected override string GetFixingDate()
        {
            return string.Empty;
        }

        protected override string GetFixingTenor()
        {
            return string.Empty;
        }

        protected override string GetMetaData()
        {
            return string.Empty;
        }

        protected override string GetValueDate()
        {
            return string.Empty;
        }
        
        protected override TradingAlgo GetExecutionStrategyParams()
        {
            return null;
        }
        protected override int GetTimeInRiskeNet()
        {
            return 0;
        }

        /// <summary>
        /// Orders built here are neither directed nor manual; both flags are fixed false.
        /// </summary>
        protected override bool IsDirectedOrder
        {
            get { return false; }
        }

    protected override bool IsManualOrder
    {
        get { return false; }
    }

    protected override string GetExecutionStrategyName()
    {
        return String.Empty;
    }

    protected override string GetViewId()
    {
        return orderEntryView.ViewId;
    }

    protected override AlgoStrategyTypes GetAlgoStrategyType()
    {
        return AlgoStrategyTypes.None;
    }

    protected string GetEndAtTime(OrderExpiryTimeParams OrderExpiryTimeParamsObj)
    {
        // EndAt must have a value. The time is passed through GetAdjustedTimeZone and then
        // converted to UTC unless it is already UTC. ToUniversalTime treats an Unspecified kind as
        // local. The result uses a 24-hour "yyyyMMdd-HH:mm:ss" format.
        DateTime tempTime = TimeUtils.GetAdjustedTimeZone(OrderExpiryTimeParamsObj.EndAt.Value);
        if (tempTime.Kind != DateTimeKind.Utc)
        {
            tempTime = tempTime.ToUniversalTime();
        }
        return tempTime.ToString("yyyyMMdd-HH:mm:ss");
    }
    protected string GetStartTime(OrderStartTimeParams OrderStartTimeParamsObj)
    {
        String StartTime = String.Empty;
        // StartIn offsets the current UTC time, so a StartTimeSpan of five minutes gives now plus
        // five minutes. StartAt converts like the end time, and any other start type returns an
        // empty string.
        if (OrderStartTimeParamsObj.OrderStartType == OrderStartTypes.StartIn)
        {
            DateTime currentDateTimeInUtc = BrameVan.Portable.Utils.CommonUtils.GetCurrentDateTimeInUtc();
            StartTime = currentDateTimeInUtc.Add(OrderStartTimeParamsObj.StartTimeSpan).ToString("yyyyMMdd-HH:mm:ss");
        }
        else if (OrderStartTimeParamsObj.OrderStartType == OrderStartTypes.StartAt)
        {
            DateTime tempTime = TimeUtils.GetAdjustedTimeZone(OrderStartTimeParamsObj.StartAt.Value);
            if (tempTime.Kind != DateTimeKind.Utc)
            {
                tempTime = tempTime.ToUniversalTime();
            }
            StartTime = tempTime.ToString("yyyyMMdd-HH:mm:ss");
        }
        return StartTime;
    }
    }
}
