/*
 * Immutable pairing of a message text with its display type: both are fixed in the constructor and
 * exposed only through getters.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using PrineLia.GlobalData;

namespace PrineLia.UI
{
    internal class MessageDisplayInfo
    {
        private String messageText;
        private MesssageDisplayTypes messsageDisplayType;

        /// <summary>
        /// Stores both arguments as given, including null text.
        /// </summary>
        internal MessageDisplayInfo(String MsgText, MesssageDisplayTypes MsgDisplayType)
        {
            messageText = MsgText;
            messsageDisplayType = MsgDisplayType;
        }

        public String MessageText
        {
            get
            {
                return messageText;
            }
        }

        public MesssageDisplayTypes MesssageDisplayType
        {
            get
            {
                return messsageDisplayType;
            }
        }
    }    
}
