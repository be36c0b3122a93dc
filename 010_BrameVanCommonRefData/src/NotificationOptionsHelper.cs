/*
 * Gives a settings editor a working copy of three deal alerts (trade verification, order expiry
 * and order cancellation) and writes them back to the user's options. Initialize fills the working
 * alerts from the user options, and GetAlertOptionsForEvent hands one out by its display name.
 * PersistChanges copies the working alerts back, so edits stay out of the user options until it is
 * called.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public class NotificationOptionsHelper
    {
        Options userOptions;
        /// <summary>
        /// Working alerts edited by callers; the constructor creates them, and Initialize fills
        /// them in place.
        /// </summary>
        NotificationOptions notificationOptions;

        public NotificationOptionsHelper(Options OptionsObj)
        {
            userOptions = OptionsObj;
            notificationOptions = new NotificationOptions();
            Initialize();
        }

        public void Initialize()
        {
            if (notificationOptions == null)
            {
                notificationOptions = new NotificationOptions();
            }
            // With no user options, the working alerts stay as newly constructed.
            if (userOptions != null)
            {
                //Save the values to a deep copy clone of original
                DealAlert.CreateDeepCopy(userOptions.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert,
                                         notificationOptions.TradeVerificationAlert);
                DealAlert.CreateDeepCopy(userOptions.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert,
                                         notificationOptions.OrderExpiryAlert);
                DealAlert.CreateDeepCopy(userOptions.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert,
                                         notificationOptions.OrderCancellationAlert);
            }        
        }

        public List<string> GetDisplayNames()
        { 
            return TradeAlertEventsDisplayNameMap.GetDisplayNames();
        }

        /// <summary>
        /// Maps the display name to an event and returns the working alert object itself, so the
        /// caller's edits are what PersistChanges writes back; any other event gives null.
        /// </summary>
        public DealAlert GetAlertOptionsForEvent(string AlertEvent)
        {
            DealAlert dealAlert = null;
            TradeAlertEvents selectedEvent = TradeAlertEventsDisplayNameMap.GetValueFromDisplayName(AlertEvent);
            switch (selectedEvent)
            {
                case TradeAlertEvents.TradeVerification:
                    dealAlert = notificationOptions.TradeVerificationAlert;
                    break;
                case TradeAlertEvents.OrderExpiry:
                    dealAlert = notificationOptions.OrderExpiryAlert;
                    break;
                case TradeAlertEvents.OrderCancellation:
                    dealAlert = notificationOptions.OrderCancellationAlert;
                    break;            
            }
            return dealAlert;

        }
        public void PersistChanges()
        {
            try
            {
                // Copies in the reverse direction of Initialize; exceptions are logged and not
                // rethrown, so some alerts may be written and others not.
                if (userOptions != null)
                {
                    DealAlert.CreateDeepCopy(notificationOptions.TradeVerificationAlert,
                                           userOptions.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert);
                    DealAlert.CreateDeepCopy(notificationOptions.OrderExpiryAlert,
                                             userOptions.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert);
                    DealAlert.CreateDeepCopy(notificationOptions.OrderCancellationAlert,
                                             userOptions.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at NotificationOptionsHelper.PersistChanges: ", ex);
            }
        }       
    }
}
