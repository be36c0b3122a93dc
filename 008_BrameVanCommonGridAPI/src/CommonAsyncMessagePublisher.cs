/*
 * Sets up the queue and signal that the publisher uses, then starts a background thread at
 * above-normal priority running PublishMessage. Being a background thread, it does not keep the
 * process alive.
 */
using System.Collections.Generic;
using BrameVan.Portable.GridAPI;
using System.Threading;
namespace BrameVan.Common.GridAPI
{
    public class CommonAsyncMessagePublisher:AsyncMessagePublisher
    {
     
        public CommonAsyncMessagePublisher(GridAPIClientBase GridAPIClientObj)
            : base(GridAPIClientObj)
        {
            messageQueue = new Queue<object>();
            autoResetEvent = new AutoResetEvent(false);
            ThreadStart MessagePublisher = new ThreadStart(PublishMessage);
            Thread ThreadObj = new Thread(MessagePublisher);
            ThreadObj.IsBackground = true;
            ThreadObj.Priority = ThreadPriority.AboveNormal;
            ThreadObj.Start();

    }
    }
    
}
