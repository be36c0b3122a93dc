/*
 * Holds support contact details as static state and fills them from the login response. Update
 * reads CONTACTEMAIL and CONTACTNUMBER, which holds up to two regions as
 * "name,number|name,number". It copies each non-empty piece into SupportEmailID, Region1 or
 * Region2. Missing or empty pieces leave the earlier values in place, and any exception, including
 * one from a null dictionary, is logged and not rethrown. Update never touches SupportURL.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class SupportInfo
    {
        private static string supportEmailID;
        private static SupportRegionDetails region1;
        private static SupportRegionDetails region2;
        private static string supportURL;

        static SupportInfo()
        {
            // Both regions exist before Update runs, because Update writes their Name and
            // ContactNumber in place instead of creating new objects.
            region1 = new SupportRegionDetails();
            region2 = new SupportRegionDetails();
        }

        public static void Update(Dictionary<string, string> LoginResponseParams)
        {
            try
            {
                string combinedContactNumber = string.Empty;
                // Both keys are optional; a missing key leaves the local value empty, which later
                // means no change.
                if (LoginResponseParams.ContainsKey("CONTACTNUMBER"))
                {
                    combinedContactNumber = LoginResponseParams["CONTACTNUMBER"];
                }

                string email = string.Empty;
                if (LoginResponseParams.ContainsKey("CONTACTEMAIL"))
                {
                    email = LoginResponseParams["CONTACTEMAIL"];
                }

                string separatorRegion = "|";
                string separatorRegionInfo = ",";
                string[] separatedregionDetails = null;
                string[] separatedRegionOneDetails = null;
                string[] separatedRegionTwoDetails = null;
                string regionOneName = string.Empty;
                string regionOneContactNumber = string.Empty;
                string regionTwoName = string.Empty;
                string regionTwoContactNumber = string.Empty;

                if (combinedContactNumber != null && combinedContactNumber != string.Empty)
                {
                    // For example, "EU,111|US,222|AP,333" yields Region1 EU/111 and Region2
                    // US/222. The third segment is ignored, as is any field past the second within
                    // a segment. Parts are not trimmed, so "EU, 111" stores " 111".
                    separatedregionDetails = combinedContactNumber.Split(separatorRegion.ToCharArray());
                }

                if (separatedregionDetails is not null and { Length: > 0 })
                {
                    separatedRegionOneDetails = separatedregionDetails[0].Split(separatorRegionInfo.ToCharArray());

                    if (separatedregionDetails.Length > 1)
                        separatedRegionTwoDetails = separatedregionDetails[1].Split(separatorRegionInfo.ToCharArray());
                }

                if (separatedRegionOneDetails is not null and { Length: > 0 })
                {
                    regionOneName = separatedRegionOneDetails[0];

                    if (separatedRegionOneDetails.Length > 1)
                        regionOneContactNumber = separatedRegionOneDetails[1];
                }

                if (separatedRegionTwoDetails is not null and { Length: > 0 })
                {
                    regionTwoName = separatedRegionTwoDetails[0];

                    if (separatedRegionTwoDetails.Length > 1)
                        regionTwoContactNumber = separatedRegionTwoDetails[1];
                }

                // Only non-empty pieces are assigned. A segment of just "EU" updates Region1.Name
                // and keeps its old number, and ",111" updates only the number.
                if (regionOneName != null && regionOneName != string.Empty)
                {
                    Region1.Name = regionOneName;
                }
                if (regionOneContactNumber != null && regionOneContactNumber != string.Empty)
                {
                    Region1.ContactNumber = regionOneContactNumber;
                }
                if (regionTwoName != null && regionTwoName != string.Empty)
                {
                    Region2.Name = regionTwoName;
                }
                if (regionTwoContactNumber != null && regionTwoContactNumber != string.Empty)
                {
                    Region2.ContactNumber = regionTwoContactNumber;
                }
                if (email != null && email != string.Empty)
                {
                    SupportInfo.SupportEmailID = email;
                }
            }
            catch (Exception ex)
            {
                // Logged under the general log type, and the method returns normally.
                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL, "Exception at SupportInfo.Update: ", ex);
            }
        }

        public static string SupportEmailID
        {
            get => supportEmailID;
            set => supportEmailID = value;
        }

        public static string SupportURL
        {
            get => supportURL;
            set => supportURL = value;
        }

        public static SupportRegionDetails Region1
        {
            get => region1;
            set => region1 = value;
        }

        public static SupportRegionDetails Region2
        {
            get => region2;
            set => region2 = value;
        }
    }

    /// <summary>
    /// Plain holder for a name and a number; Update changes the instances held by SupportInfo in
    /// place.
    /// </summary>
    public class SupportRegionDetails
    {
        private string name;
        private string contactNumber;

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string ContactNumber
        {
            get => contactNumber;
            set => contactNumber = value;
        }
    }
}
