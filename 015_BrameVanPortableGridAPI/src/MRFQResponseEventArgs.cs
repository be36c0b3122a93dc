/*
 * Three ResponseEventArgs subclasses, adding in turn a request id, one ManualRFQRequest, and a
 * list of active ManualRFQRequest entries to the base response data.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class MRFQResponseEventArgs : ResponseEventArgs
    {
        public String RequestId { get; set; }
    }

    public class MRFQResonse : ResponseEventArgs
    {
        public ManualRFQRequest RequestObj { get; set; }
    }

    public class MRFQActiveRequestsEventArgs: ResponseEventArgs
    {
        public List<ManualRFQRequest> ActiveRequests;
    }
}
