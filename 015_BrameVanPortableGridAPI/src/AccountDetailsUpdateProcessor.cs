using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;


namespace BrameVan.Portable.GridAPI
{
    //This class processes messages on the account details notification channel for RFS.
    //Account details notification messages contain NAV and margin info events for an account. multiple events are packmed
    //into a single message if same channel is subscribed by multiple RFS grid instance for the accounts associated with its user.
    class AccountDetailsUpdateProcessor
    {
        //Parses the JSON encoded text and returns an entry for each incoming event message.
        //Each event message contains detailed info about NAV and margins for an account and related currency.
        public static List<AccountDetailsData> Parse(string AccountDetailsUpdateResponseText)
        {
            // Each event's failure stops the loop, so events before a bad one are returned and
            // later ones are lost. Missing "events" returns an empty list.
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.ADVANCED, "Account details update notification received|" + AccountDetailsUpdateResponseText);
            List<AccountDetailsData> AccountDetailsEventList = new List<AccountDetailsData>();
            try
            {
                JObject JAResponse = JObject.Parse(AccountDetailsUpdateResponseText);
                
                JArray EventArray = (JArray)JAResponse["events"];
                for (int i = 0; i < EventArray.Count; i++)
                {
                    // The cast throws if an element is not an object, which ends parsing for the
                    // rest of the message.
                    AccountDetailsData AccountDetailsEvent = new AccountDetailsData((JObject)EventArray[i]);
                    AccountDetailsEventList.Add(AccountDetailsEvent);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at AccountDetailsUpdateProcessor.Parse.", ex);
            }

            return AccountDetailsEventList;
        }
    }
}
