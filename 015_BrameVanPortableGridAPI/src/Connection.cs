/*
 * Holds one saved login profile: an org name and a user name tied to a host option. The option is
 * stored once and exposed both as an enum and as text, and the text form is the only one XML
 * serialization writes.
 */
using BrameVan.Portable.GlobalData;
using System;
using System.Xml.Serialization;

namespace BrameVan.Portable.GridAPI
{
    public class Connection
    {
        HostOptions hostOptionEx;
        public string HostOption
        {
            get { return Utils.Converter.ConvertToString(this.hostOptionEx); }
            // Text that fails a case-sensitive parse against the enum names, including null, falls
            // back to LIVE instead of failing.
            set
            {
                HostOptions hostOption;
                if (Enum.TryParse<HostOptions>(value, out hostOption))
                {
                    this.hostOptionEx = hostOption;
                }
                else
                {
                    this.hostOptionEx = HostOptions.LIVE;
                }
            }
        }

        [XmlIgnore]
        public HostOptions HostOptionEx
        {
            get { return this.hostOptionEx; }
            set { this.hostOptionEx = value; }
        }

        public string OrgName { get; set; }

        public string UserName { get; set; }
    }
}
