/*
 * Parses spread configuration JSON for one organisation. TenorSpreadDefinition takes its OrgName
 * from the property name, reads an optional "spot" object and a required "forwards" array, and
 * builds a SpreadDefinition from each. SpreadDefinition reads bid, offer, tenor, an optional value
 * date and a type name into typed properties.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class TenorSpreadDefinition
    {
        private SpreadDefinition spotSpread;
        private List<SpreadDefinition> forwardSpreads = new List<SpreadDefinition>();

        public TenorSpreadDefinition(JProperty JPropertyObj)
        {
            OrgName = JPropertyObj.Name;
            JObject objVal = JPropertyObj.Value as JObject;
            JToken token = objVal["spot"];
            // Without a "spot" key, SpotSpread stays null.
            if (token != null)
            {
                spotSpread = new SpreadDefinition(token as JObject);
            }

            // "forwards" must be present: if it is missing, the cast yields null and Count throws.
            JArray tokenFwds = (JArray)objVal["forwards"];
            for (int index = 0; index < tokenFwds.Count; index++)
            {
                SpreadDefinition spreadDef = new SpreadDefinition(tokenFwds[index] as JObject);
                forwardSpreads.Add(spreadDef);
            }
        }

        public string OrgName { get; set; }
        public SpreadDefinition SpotSpread 
        {
            get { return spotSpread; }
        }
        public List<SpreadDefinition> ForwardSpreads 
        {
            get { return forwardSpreads; }
        }
    }

    public class SpreadDefinition
    {
        public SpreadDefinition(JObject JSONObject)
        {
            // Bid is set only when the key holds a non-null JSON value; otherwise it stays 0. The
            // value is turned to text with the default culture before conversion.
            if (JSONObject.GetValue("bid") as JValue != null && ((JValue)JSONObject.GetValue("bid")).Value != null) 
            {
                Bid = Converter.ConvertToDecimal(((JValue)JSONObject["bid"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            if (JSONObject.GetValue("offer") as JValue != null && ((JValue)JSONObject.GetValue("offer")).Value != null)
            {
                Offer = Converter.ConvertToDecimal(((JValue)JSONObject["offer"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            // "tenor" is required; a missing key throws here.
            Tenor = ((JValue)JSONObject["tenor"]).ToString(Converter.GetDefaultCultureInfo());

            // Without a valueDate the property stays DateTime.MinValue, so this definition matches
            // no real date in the forward lookup.
            if (JSONObject.GetValue("valueDate") as JValue != null && ((JValue)JSONObject.GetValue("valueDate")).Value != null)
            {
                ValueDate = Converter.ConvertToDateTime((((JValue)JSONObject.GetValue("valueDate"))).ToString(), "yyyy-MM-dd");                
            }

            // Matches the name case-insensitively, so "bps" gives SpreadTypes.BPS; an unknown name
            // makes Enum.Parse throw ArgumentException.
            SpreadType = (SpreadTypes)Enum.Parse(typeof(SpreadTypes), ((JValue)JSONObject["type"]).ToString(), true);
        }

        public decimal Bid { get; set; }
        public decimal Offer { get; set; }
        public string Tenor { get; set; }
        public DateTime ValueDate { get; set; }
        public SpreadTypes SpreadType { get; set; }
    }
}
