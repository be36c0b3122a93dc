/*
 * Carries MiFID regulatory details for a trade: order submission and execution times, venue and
 * capacity strings, and tri-state flags. It is built from the server's JSON, or from a flat string
 * dictionary whose keys carry the prefix "MIFID.". GetSerializationData writes that same
 * dictionary form, so an instance can be stored and rebuilt with the dictionary constructor. Times
 * are kept as UTC DateTime values. Their display strings stay empty until ApplyFormatting runs.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class MifidRegulationInfo
    {
        /// <summary>
        /// DateTime.MinValue means the time was never supplied; serialization and formatting both
        /// skip it.
        /// </summary>
        private DateTime orderSubmissiontime;

        private DateTime tradeExecutiontime;

        /// <summary>
        /// Null means the flag was absent, kept apart from an explicit false; the other nullable
        /// flags follow the same rule.
        /// </summary>
        private Nullable<Boolean> mtf = null;

        /// <summary>
        /// String fields start empty so an absent JSON key gives an empty string rather than null.
        /// </summary>
        private String mtfVenue = String.Empty;

        private String investmentDecisionMaker = String.Empty;

        private String takerCapacity = String.Empty;

        private String executingUserShortCode = String.Empty;

        private String executingOrg = String.Empty;

        private String makerExecutingFirm = String.Empty;

        private Nullable<Boolean> siExecution = null;

        private String siVenue = String.Empty;

        private Nullable<Boolean> sft = null;

        private Nullable<Boolean> npft = null;

        private String preTradeWaiver = String.Empty;

        private String postTradeDeferral = String.Empty;

        private String displayOrderSubmissiontime = String.Empty;

        private String displayTradeExecutiontime = String.Empty;

        public MifidRegulationInfo()
        {
        }

        /// <summary>
        /// Each key is copied only when present and not JSON null, so absent keys keep the field
        /// defaults.
        /// </summary>
        public MifidRegulationInfo(JObject JsonObj)
        {
            try
            {
                if (JsonObj.GetValue("orderSubmissiontime") != null && JsonObj.GetValue("orderSubmissiontime").Type != JTokenType.Null)
                {
                    // The text must match the given pattern, where \M escapes the M so "GMT" is
                    // read as a literal suffix. Rebuilding with DateTimeKind.Utc relabels the
                    // parsed value as UTC without shifting it, which ApplyFormatting relies on.
                    this.orderSubmissiontime = new DateTime(Converter.ConvertToDateTime(JsonObj["orderSubmissiontime"].ToString(), "MM/dd/yyyy HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
                }

                if (JsonObj.GetValue("tradeExecutiontime") != null && JsonObj.GetValue("tradeExecutiontime").Type != JTokenType.Null)
                {
                    this.tradeExecutiontime = new DateTime(Converter.ConvertToDateTime(JsonObj["tradeExecutiontime"].ToString(), "MM/dd/yyyy HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
                }

                if (JsonObj.GetValue("mtf") != null && JsonObj.GetValue("mtf").Type != JTokenType.Null)
                {
                    // Boolean.Parse takes "true" or "false" in any letter case; any other text
                    // throws and ends parsing in the catch below.
                    this.mtf = Boolean.Parse(JsonObj["mtf"].ToString());
                }

                if (JsonObj.GetValue("mtfVenue") != null && JsonObj.GetValue("mtfVenue").Type != JTokenType.Null)
                {
                    this.mtfVenue = JsonObj["mtfVenue"].ToString();
                }

                if (JsonObj.GetValue("investmentDecisionMaker") != null && JsonObj.GetValue("investmentDecisionMaker").Type != JTokenType.Null)
                {
                    this.investmentDecisionMaker = JsonObj["investmentDecisionMaker"].ToString();
                }

                if (JsonObj.GetValue("takerCapacity") != null && JsonObj.GetValue("takerCapacity").Type != JTokenType.Null)
                {
                    this.takerCapacity = JsonObj["takerCapacity"].ToString();
                }

                if (JsonObj.GetValue("executingUser") != null && JsonObj.GetValue("executingUser").Type != JTokenType.Null)
                {
                    // The JSON key "executingUser" feeds the short-code field, stored under
                    // "MIFID.ExecutingUserShortCode" in the dictionary form.
                    this.executingUserShortCode = JsonObj["executingUser"].ToString();
                }

                if (JsonObj.GetValue("executingOrg") != null && JsonObj.GetValue("executingOrg").Type != JTokenType.Null)
                {
                    this.executingOrg = JsonObj["executingOrg"].ToString();
                }

                if (JsonObj.GetValue("makerExecutingFirm") != null && JsonObj.GetValue("makerExecutingFirm").Type != JTokenType.Null)
                {
                    this.makerExecutingFirm = JsonObj["makerExecutingFirm"].ToString();
                }

                if (JsonObj.GetValue("siExecution") != null && JsonObj.GetValue("siExecution").Type != JTokenType.Null)
                {
                    this.siExecution = Boolean.Parse(JsonObj["siExecution"].ToString());
                }

                if (JsonObj.GetValue("siVenue") != null && JsonObj.GetValue("siVenue").Type != JTokenType.Null)
                {
                    this.siVenue = JsonObj["siVenue"].ToString();
                }

                if (JsonObj.GetValue("sft") != null && JsonObj.GetValue("sft").Type != JTokenType.Null)
                {
                    this.sft = Boolean.Parse(JsonObj["sft"].ToString());
                }

                if (JsonObj.GetValue("npft") != null && JsonObj.GetValue("npft").Type != JTokenType.Null)
                {
                    this.npft = Boolean.Parse(JsonObj["npft"].ToString());
                }

                if (JsonObj.GetValue("preTradeWaiver") != null && JsonObj.GetValue("preTradeWaiver").Type != JTokenType.Null)
                {
                    this.preTradeWaiver = JsonObj["preTradeWaiver"].ToString();
                }

                if (JsonObj.GetValue("postTradeDeferral") != null && JsonObj.GetValue("postTradeDeferral").Type != JTokenType.Null)
                {
                    this.postTradeDeferral = JsonObj["postTradeDeferral"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Fields parsed before the failing key keep their values; every later field keeps
                // its default.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception while parsing Mifid Regulation Info " + JsonObj.ToString(), ex);
            }
        }

        /// <summary>
        /// Restores an instance from the dictionary GetSerializationData produces; a null
        /// dictionary leaves every field at its default.
        /// </summary>
        public MifidRegulationInfo(Dictionary<String, String> MifidData, Boolean RestoreFromDisk = false)
        {
            if (MifidData == null)
            {
                return;
            }

            // The two times and the four flags are optional keys, since GetSerializationData omits
            // them when unset.
            if (MifidData.ContainsKey("MIFID.OrderSubmissiontime"))
            {
                this.orderSubmissiontime = new DateTime(Converter.ConvertToDateTime(MifidData["MIFID.OrderSubmissiontime"], "MM/dd/yyyy HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
            }

            if (MifidData.ContainsKey("MIFID.TradeExecutiontime"))
            {
                this.tradeExecutiontime = new DateTime(Converter.ConvertToDateTime(MifidData["MIFID.TradeExecutiontime"], "MM/dd/yyyy HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
            }

            if (MifidData.ContainsKey("MIFID.MTF"))
            {
                this.mtf = Boolean.Parse(MifidData["MIFID.MTF"]);
            }

            // These string keys are read without a check, so a dictionary lacking any of them
            // throws KeyNotFoundException. GetSerializationData always writes them.
            this.mtfVenue = MifidData["MIFID.MTFVenue"];
            this.investmentDecisionMaker = MifidData["MIFID.InvestmentDecisionMaker"];
            this.takerCapacity = MifidData["MIFID.TakerCapacity"];
            this.executingUserShortCode = MifidData["MIFID.ExecutingUserShortCode"];
            this.executingOrg = MifidData["MIFID.ExecutingOrg"];
            this.makerExecutingFirm = MifidData["MIFID.MakerExecutingFirm"];

            if (MifidData.ContainsKey("MIFID.SIExecution"))
            {
                this.siExecution = Boolean.Parse(MifidData["MIFID.SIExecution"]);
            }

            this.siVenue = MifidData["MIFID.SIVenue"];

            if (MifidData.ContainsKey("MIFID.SFT"))
            {
                this.sft = Boolean.Parse(MifidData["MIFID.SFT"]);
            }

            if (MifidData.ContainsKey("MIFID.NPFT"))
            {
                this.npft = Boolean.Parse(MifidData["MIFID.NPFT"]);
            }

            this.preTradeWaiver = MifidData["MIFID.PreTradeWaiver"];
            this.postTradeDeferral = MifidData["MIFID.PostTradeDeferral"];
        }

        /// <summary>
        /// Writes each time in the same pattern the constructors parse. Flags are written only when
        /// they have a value, as "True" or "False", which Boolean.Parse accepts back. String fields
        /// are always written, so a round trip keeps absent flags null.
        /// </summary>
        public Dictionary<String, String> GetSerializationData()
        {
            Dictionary<String, String> serializationData = new Dictionary<String, String>();

            if (this.OrderSubmissiontime != DateTime.MinValue)
            {
                serializationData["MIFID.OrderSubmissiontime"] = Converter.ConvertToString(this.OrderSubmissiontime, "MM/dd/yyyy HH:mm:ss:fff G\\MT");
            }

            if (this.TradeExecutiontime != DateTime.MinValue)
            {
                serializationData["MIFID.TradeExecutiontime"] = Converter.ConvertToString(this.TradeExecutiontime, "MM/dd/yyyy HH:mm:ss:fff G\\MT");
            }

            if (this.mtf != null)
            {
                serializationData["MIFID.MTF"] = this.mtf.Value.ToString();
            }

            serializationData["MIFID.MTFVenue"] = this.MTFVenue;
            serializationData["MIFID.InvestmentDecisionMaker"] = this.InvestmentDecisionMaker;
            serializationData["MIFID.TakerCapacity"] = this.TakerCapacity;
            serializationData["MIFID.ExecutingUserShortCode"] = this.ExecutingUserShortCode;
            serializationData["MIFID.ExecutingOrg"] = this.ExecutingOrg;
            serializationData["MIFID.MakerExecutingFirm"] = this.MakerExecutingFirm;

            if (this.SIExecution != null)
            {
                serializationData["MIFID.SIExecution"] = this.SIExecution.Value.ToString();
            }

            serializationData["MIFID.SIVenue"] = this.siVenue;

            if (this.SFT != null)
            {
                serializationData["MIFID.SFT"] = this.SFT.Value.ToString();
            }

            if (this.NPFT != null)
            {
                serializationData["MIFID.NPFT"] = this.NPFT.Value.ToString();
            }

            serializationData["MIFID.PreTradeWaiver"] = this.PreTradeWaiver;
            serializationData["MIFID.PostTradeDeferral"] = this.PostTradeDeferral;

            return serializationData;
        }

        /// <summary>
        /// Only times that were set are converted through the formatter as UTC; unset ones keep an
        /// empty display string.
        /// </summary>
        public void ApplyFormatting()
        {
            if (this.orderSubmissiontime != DateTime.MinValue)
            {
                this.displayOrderSubmissiontime = FormatterBase.Instance.GetFormattedDateTimeFromUTC(this.orderSubmissiontime);
            }

            if (this.tradeExecutiontime != DateTime.MinValue)
            {
                this.displayTradeExecutiontime = FormatterBase.Instance.GetFormattedDateTimeFromUTC(this.tradeExecutiontime);
            }
        }

        /// <summary>
        /// Every field is a value type, a nullable or an immutable string, so this shallow copy
        /// shares nothing that can change.
        /// </summary>
        public MifidRegulationInfo Clone()
        {
            return this.MemberwiseClone() as MifidRegulationInfo;
        }

        public DateTime OrderSubmissiontime
        {
            get { return this.orderSubmissiontime; }
        }

        public DateTime TradeExecutiontime
        {
            get { return this.tradeExecutiontime; }
        }

        public Nullable<Boolean> MTF
        {
            get { return this.mtf; }
        }

        public String MTFVenue
        {
            get { return this.mtfVenue; }
        }

        public String InvestmentDecisionMaker
        {
            get { return this.investmentDecisionMaker; }
        }

        public String TakerCapacity
        {
            get { return this.takerCapacity; }
        }

        public String ExecutingUserShortCode
        {
            get { return this.executingUserShortCode; }
        }

        public String MakerExecutingFirm
        {
            get { return this.makerExecutingFirm; }
        }

        public Nullable<Boolean> SIExecution
        {
            get { return this.siExecution; }
        }

        public String SIVenue
        {
            get { return this.siVenue; }
        }

        public Nullable<Boolean> SFT
        {
            get { return this.sft; }
        }

        public Nullable<Boolean> NPFT
        {
            get { return this.npft; }
        }

        public String PreTradeWaiver
        {
            get { return this.preTradeWaiver; }
        }

        public String PostTradeDeferral
        {
            get { return this.postTradeDeferral; }
        }

        public String ExecutingOrg
        {
            get { return this.executingOrg; }
        }

        public String DisplayOrderSubmissiontime
        {
            get { return this.displayOrderSubmissiontime; }
        }

        public String DisplayTradeExecutiontime
        {
            get { return this.displayTradeExecutiontime; }
        }
    }
}
