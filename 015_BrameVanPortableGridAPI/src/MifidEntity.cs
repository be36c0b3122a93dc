/*
 * Reads a MiFID party record from JSON: id, name, short code and organization as strings, plus
 * three Boolean role flags. MifidEntityType is not read from the JSON and stays at its default
 * until a caller sets it.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrameVan.Portable.GridAPI
{
    public class MifidEntity
    {
        /// <summary>
        /// Absent or null flag keys leave the matching Boolean false. A present flag whose text is not
        /// "true" or "false" makes Boolean.Parse throw out of the constructor.
        /// </summary>
        public MifidEntity(JObject MifidEntityDetails)
        {
            // The explicit string cast on a token yields null for an absent key, so missing text
            // fields become null rather than throwing.
            this.Id = (string)MifidEntityDetails["id"];
            this.Name = (string)MifidEntityDetails["name"];
            this.ShortCode = (string)MifidEntityDetails["shortCode"];

            object executingUserObj = MifidEntityDetails["executingUser"];
            // The value is held as object, so it is cast back to JToken to tell an explicit JSON
            // null from a real value.
            if (executingUserObj != null && ((JToken)executingUserObj).Type != JTokenType.Null)
            {
                this.ExecutingUser = Boolean.Parse(executingUserObj.ToString());
            }

            object executingFirmObj = MifidEntityDetails["executingFirm"];

            if (executingFirmObj != null && ((JToken)executingFirmObj).Type != JTokenType.Null)
            {
                this.ExecutingFirm = Boolean.Parse(executingFirmObj.ToString());
            }

            object investmentDecisionMakerObj = MifidEntityDetails["investmentDecisionMaker"];
            if (investmentDecisionMakerObj != null && ((JToken)investmentDecisionMakerObj).Type != JTokenType.Null)
            {
                this.InvestmentDecisionMaker = Boolean.Parse(investmentDecisionMakerObj.ToString());
            }

            this.Organization = (string)MifidEntityDetails["organization"];
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string ShortCode { get; set; }

        public Boolean ExecutingUser { get; set; }

        public Boolean ExecutingFirm { get; set; }

        public Boolean InvestmentDecisionMaker { get; set; }

        public MifidEntityTypes MifidEntityType { get; set; }

        public string Organization { get; set; }
    }
}
