/*
 * Parses slash-separated loop order metadata into a link id, order side, price, dealt amount and
 * optional client order id, and builds new metadata with a replacement price and amount. The
 * constructor strips the prefix and passes the rest to Update. GetUpdatedMetaData writes the
 * prefix, LinkId, the side's display name in upper case, then price and amount. It drops any
 * client order id that was parsed.
 */
using BrameVan.Portable.Utils;
using System;
using System.Linq;
using System.Text;

namespace BrameVan.Portable.GridAPI
{
    public class LoopOrderDetails
    {   
        private const String KEY = "COT/LOOP,NLO/";

        public LoopOrderDetails(string MetaData)
        {
            if (MetaData.Contains(KEY))
            {
                // Replace removes every occurrence of the prefix, not only a leading one.
                MetaData = MetaData.Replace(KEY, String.Empty);
            }            

            Update(MetaData);           
        }

        private void Update(string MetaData)
        {
            try
            {
                if (String.IsNullOrEmpty(MetaData))
                {
                    return;
                }
                var Items = MetaData.Split(new char[] { '/' });
                // Input with fewer than four fields, such as "A/B/C", is ignored and every
                // property keeps its default.
                if (Items.Length < 4)
                {
                    return;
                }
                this.LinkId = Items[0];
                OrderSides orderSide;
                // The side is matched case-insensitively; a value that does not parse leaves
                // OrderSide at its default.
                if (Enum.TryParse(Items[1], true, out orderSide))
                    this.OrderSide = orderSide;
                if (!String.IsNullOrEmpty(Items[2]))
                    this.Price = Converter.ConvertToDecimal(Items[2]);
                if (!String.IsNullOrEmpty(Items[3]))
                    this.DealtAmount = Converter.ConvertToDecimal(Items[3]);
                if (Items.Length > 4 && !String.IsNullOrEmpty(Items[4]))
                    this.ClientOrderId = Items[4];
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.STATUS, "Exception Occured while Parsing Loop order details. MetaData: " + MetaData, e);
                // Only the two numbers are reset on a conversion failure; LinkId and OrderSide,
                // assigned earlier, keep what they were given.
                this.DealtAmount = this.Price = 0;
            }
        }       

        public String GetUpdatedMetaData(Decimal UpdatedOrderAmount, Decimal UpdatedPrice)
        {
            // Both values must be positive; a zero or negative amount or price throws instead of
            // producing metadata.
            if (UpdatedOrderAmount <= 0 || UpdatedPrice <= 0)
            {
                throw new NotSupportedException("Please set loop order details");
            }

            // Fields come out in the order Update reads them, so the result can be fed back to the
            // constructor.
            StringBuilder sb = new StringBuilder(KEY);
            sb.Append(LinkId);
            sb.Append("/");
            sb.Append(OrderSidesDisplayNameMap.GetDisplayName(OrderSide).ToUpper());
            sb.Append("/");
            sb.Append(Converter.ConvertToString(UpdatedPrice));
            sb.Append("/");
            sb.Append(Converter.ConvertToString(UpdatedOrderAmount));

            return sb.ToString();
        }

        public Decimal DealtAmount { get; set; }

        public Decimal Price { get; set; }

        public string LinkId { get; set; }

        public OrderSides OrderSide { get; set; }

        public String ClientOrderId { get; set; }
    }
}
