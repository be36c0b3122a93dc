/*
 * Turns one account-details JSON object into decimal amounts and formatted display strings. The
 * constructor reads the two text fields, reads each amount through ReadAmount, then calls
 * ApplyFormatting once. ApplyFormatting is public, so callers can run it again later to rebuild
 * the strings with the current formatter.
 */
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Credit account figures of the org or of one legal entity (one entry of an ADE push's
    /// "events": "currency", "legalEntity", "accountBalance", "currentBalance",
    /// "marginAvailable", "marginUsed", "unrealizedPnL"). An entry without "legalEntity" is the
    /// org-level record.
    /// </summary>
    public class AccountDetailsData
    {
        public AccountDetailsData(JObject AccountDetails)
        {
            Currency = (string)AccountDetails["currency"];
            // A missing key casts to a null string here rather than throwing, which is how the
            // org-level record ends up with no LegalEntity.
            LegalEntity = (string)AccountDetails["legalEntity"];
            AccountBalance = ReadAmount(AccountDetails, "accountBalance");
            CurrentBalance = ReadAmount(AccountDetails, "currentBalance");
            MarginAvailable = ReadAmount(AccountDetails, "marginAvailable");
            MarginUsed = ReadAmount(AccountDetails, "marginUsed");
            UnrealizedPnL = ReadAmount(AccountDetails, "unrealizedPnL");
            ApplyFormatting();
        }

        private static decimal ReadAmount(JObject AccountDetails, string Key)
        {
            JToken value = AccountDetails[Key];
            // The indexer returns null for an absent key, while an explicit JSON null arrives as a
            // token of type Null, so both cases are checked and give 0.
            if (value == null || value.Type == JTokenType.Null)
                return 0;
            // Numeric and string tokens both become text in Converter's default culture and go
            // through the same parse; an object or array token fails the JValue cast instead.
            return Converter.ConvertToDecimal(((JValue)value).ToString(Converter.GetDefaultCultureInfo()));
        }

        /// <summary>
        /// Rebuilds the display strings with the current formatter (amounts in Currency).
        /// </summary>
        public void ApplyFormatting()
        {
            FormatterBase formatter = FormatterBase.Instance;
            // With no formatter the Display properties keep their earlier values, which are null
            // right after construction.
            if (formatter == null)
                return;
            DisplayAccountBalance = formatter.GetFormattedAmount(AccountBalance, Currency);
            DisplayCurrentBalance = formatter.GetFormattedAmount(CurrentBalance, Currency);
            DisplayMarginAvailable = formatter.GetFormattedAmount(MarginAvailable, Currency);
            DisplayMarginUsed = formatter.GetFormattedAmount(MarginUsed, Currency);
            DisplayUnrealizedPnL = formatter.GetFormattedAmount(UnrealizedPnL, Currency);
        }

        public string Currency { get; private set; }
        public string LegalEntity { get; private set; }
        public decimal AccountBalance { get; private set; }
        public decimal CurrentBalance { get; private set; }
        public decimal MarginAvailable { get; private set; }
        public decimal MarginUsed { get; private set; }
        public decimal UnrealizedPnL { get; private set; }
        public string DisplayAccountBalance { get; private set; }
        public string DisplayCurrentBalance { get; private set; }
        public string DisplayMarginAvailable { get; private set; }
        public string DisplayMarginUsed { get; private set; }
        public string DisplayUnrealizedPnL { get; private set; }
    }
}
