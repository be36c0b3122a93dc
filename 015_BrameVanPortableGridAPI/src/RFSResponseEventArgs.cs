/*
 * An event payload that carries one RFS response, fixed at construction; it does not derive from
 * EventArgs.
 */
namespace BrameVan.Portable.GridAPI
{
    public class RFSResponseEventArgs
    {
        private RFSResponse response;
        public RFSResponseEventArgs(RFSResponse ResponseObj)
        {
            response = ResponseObj;
        }

        public RFSResponse Response
        {
            get { return response; }
        }

    }
}
