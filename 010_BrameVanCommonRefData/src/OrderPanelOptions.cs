/*
 * Keeps order panel sizes as strings such as "5M", with the show size also held as a parsed
 * Amount. The constructor sets defaults, HandleNumberFormatChange rewrites the strings in place
 * for a new number format, and IsEqual compares them. Only the DefaultShowSize setter keeps the
 * parsed Amount in step.
 */
using System;
using System.Xml.Serialization;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public class OrderPanelOptions
    {
        private string defaultSize;
        

        /// <summary>
        /// maximumOrderSize
        /// </summary>
        private string maximumOrderSize;
        
        private string defaultShowSize;
        /// <summary>
        /// Not serialized; when XML sets DefaultShowSize, the setter rebuilds this value.
        /// </summary>
        private Amount defaultShowSizeAmount;

        public OrderPanelOptions()
        {
            this.defaultSize = "5M";
            this.defaultShowSize = "2M";
            this.maximumOrderSize = "20M";
            defaultShowSizeAmount = new Amount(defaultShowSize);
        }

        /// <summary>
        /// Compares Order Panel Options
        /// </summary>
        /// <param name="OrderPanelOptionsObj"></param>
        /// <returns></returns>
        public bool IsEqual(OrderPanelOptions OrderPanelOptionsObj)
        {
            if (OrderPanelOptionsObj == null)
                return false;

            // The strings are compared exactly, so "5M" and "5m" differ, and the parsed Amount is
            // not compared.
            if (this.defaultSize != OrderPanelOptionsObj.defaultSize)
                return false;
            if (this.defaultShowSize != OrderPanelOptionsObj.defaultShowSize)
                return false;
            if (this.maximumOrderSize != OrderPanelOptionsObj.maximumOrderSize)
                return false;
           

            return true;
        }

        public void HandleNumberFormatChange()
        {
            // Null or empty sizes are skipped. defaultShowSizeAmount is not rebuilt here, so it
            // can lag the reformatted string.
            if (!string.IsNullOrEmpty(this.maximumOrderSize))
                BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref this.maximumOrderSize);
            if (!string.IsNullOrEmpty(this.defaultSize))
                BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref this.defaultSize);
            if (!string.IsNullOrEmpty(this.defaultShowSize))
                BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref this.defaultShowSize);
        }

        public string DefaultSize
        {
            get { return defaultSize; }
            set { this.defaultSize = value; }
        }

        public string MaximumOrderSize
        {
            get { return maximumOrderSize; }
            set { this.maximumOrderSize = value; }
        }
        public string DefaultShowSize
        {
            get { return defaultShowSize; }
            set
            {
                this.defaultShowSize = value;
                try
                {
                    // Null, empty or "0" gives a zero Amount without parsing. If parsing throws,
                    // the error is logged and the old Amount stays, while the string already holds
                    // the new value.
                    if (!string.IsNullOrEmpty(defaultShowSize) && defaultShowSize != "0")
                        defaultShowSizeAmount = new Amount(defaultShowSize);
                    else
                        defaultShowSizeAmount = new Amount(0m);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderPanelOptions.DefaultShowSize: ", ex);
                }
            }
        }

        [XmlIgnore]
        public Amount DefaultShowSizeAmount
        {
            get { return defaultShowSizeAmount; }
        }
    }
}
