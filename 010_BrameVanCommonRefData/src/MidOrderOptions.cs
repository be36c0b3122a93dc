/*
 * Holds mid-order settings. The defaults are a SPOT_MID order with DAY expiry, a GTT expiry time
 * of 5 and no action at expiry. The OrderType and OrderExpiryType setters each accept three values
 * and keep the previous value for anything else.
 */
namespace BrameVan.Common.RefData
{
    using BrameVan.Portable.GridAPI;

    public class MidOrderOptions
    {
        private OrderTypes orderType;
        private OrderExpiryTypes orderExpiryType;

        public MidOrderOptions()
        {
            // The defaults go through the setters and are among the values those setters accept.
            this.OrderType = OrderTypes.SPOT_MID;
            this.OrderExpiryType = OrderExpiryTypes.DAY;
            this.GTTExpiryTime = 5;
            this.ActionAtOrderExpiry = ActionsAtOrderExpiry.NOTHING;
        }

        public ActionsAtOrderExpiry ActionAtOrderExpiry { get; set; }

        public int GTTExpiryTime { get; set; }

        public OrderExpiryTypes OrderExpiryType
        {
            get
            {
                return this.orderExpiryType;
            }
            set
            {
                // Example: on a new object, setting any expiry type other than these three leaves
                // DAY in place, with no error.
                if ((value == OrderExpiryTypes.GOOD_TIL_TIME) || (value == OrderExpiryTypes.DAY) || (value == OrderExpiryTypes.FOK))
                {
                    this.orderExpiryType = value;
                }
            }
        }

        public OrderTypes OrderType
        {
            get
            {
                return this.orderType;
            }
            set
            {
                // Any other order type is ignored, so the getter keeps returning the last accepted
                // value, SPOT_MID by default.
                if ((value == OrderTypes.NEW_ORDER) || (value == OrderTypes.SPOT_MID) || (value == OrderTypes.SPOT_OUTRIGHT_MID))
                {
                    this.orderType = value;
                }
            }
        }
    }
}
