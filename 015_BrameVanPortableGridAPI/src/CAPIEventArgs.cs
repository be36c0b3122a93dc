using System;

namespace BrameVan.Portable.GridAPI
{
    public class CAPIEventArgs
    {        
        /// <summary>
        /// Public fields, so every member may be null unless the sender set it.
        /// </summary>
        public RequestState RequestStateObj;
        
        public String XMLMessageText;
        public Object AdditionalInfo1;
        public Object AdditionalInfo2;
        
        /// <summary>
        /// Used to send an error code to the GridAPI layer 
        /// </summary>
        public String ExceptionCode;

        /// <summary>
        /// Marks the message as coming through the MQ path rather than the XML text path.
        /// </summary>
        public bool IsMQMessage;
    }
}
