/*
 * XML-bound branding settings: product code, names and version, themes, support contacts and
 * per-feature options for RFS and order status.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class BrandingConfiguration
    {
        public const string DEFAULT_BRAND = "OCX";
        public const string PRODUCT_CODE_OCX = "OCX";
        public const string PRODUCT_CODE_MM = "IMM";

        /// <summary>
        /// Starts as the OCX code, which has the same value as DEFAULT_BRAND.
        /// </summary>
        private string productCode = PRODUCT_CODE_OCX;

        public string ProductCode
        {
            get => productCode;
            set
            {
                // The match is exact and case-sensitive. Any other value, such as "imm", empty or
                // null, is ignored and the previous code stays.
                if (value == PRODUCT_CODE_OCX || value == PRODUCT_CODE_MM)
                {
                    productCode = value;
                }
            }
        }

        public string ApplicationName { get; set; }
        public string BrandName { get; set; }
        public string BrandVersion { get; set; }
        public string BrandBuildTimeStamp { get; set; }

        /// <summary>
        /// Serialized as a "Themes" element that holds one "Theme" element per entry.
        /// </summary>
        [XmlArray("Themes")]
        [XmlArrayItem("Theme")]
        public List<Theme> Themes { get; set; }

        [XmlElement("SupportDetails")]
        public SupportDetails SupportContactDetails { get; set; }

        [XmlElement("RFS")]
        public RFSBrandingConfiguration RFS { get; set; }

        [XmlElement("OrderStatus")]
        public OrderStatusBrandingConfiguration OrderStatus { get; set; }
    }

    public class RFSBrandingConfiguration
    {
        public string Expiry { get; set; }
    }

    public class OrderStatusBrandingConfiguration
    {
        public string ShowAdditionalHeaderInfo { get; set; }
    }

    public class SupportDetails
    {
        public string SupportEmailID { get; set; }

        [XmlArray("Regions")]
        [XmlArrayItem("Region")]
        public List<Region> Regions { get; set; }
    }

    public class Region
    {
        public string Name { get; set; }

        public string ContactNumber { get; set; }
    }

    public class Theme
    {
        private string path;

        [XmlAttribute]
        public string Path
        {
            get => path;
            set
            {
                // TrimStart removes every leading backslash, not just one, so a value starting
                // with one or with two backslashes loses all of them. For example, \Themes\Dark
                // becomes Themes\Dark, and null or empty values are kept as given.
                if (!string.IsNullOrEmpty(value) && value.StartsWith("\\"))
                {
                    path = value.TrimStart('\\');
                }
                else
                {
                    path = value;
                }
            }
        }

        [XmlAttribute]
        public string DisplayName { get; set; }
    }
}
