/*
 * Keeps the in-memory list of customer organizations and their legal entities, builds it from
 * delimited strings and answers queries by trading mode. Update backs up the current display order
 * and clears the list. It then parses "{LE@ORG:...}" entries into a table keyed by org and then by
 * LE, builds CustomerOrganization and LegalEntity objects from that table, restores saved display
 * positions and renumbers them, and finally applies long names from the login response.
 * UpdateClearingHouseDetails only adds clearing houses to legal entities that already exist, so it
 * has to run after Update. The queries count a legal entity as SEF when its type is SEFMEMBER or
 * PERMISSIVESEFMEMBER and as FXI otherwise, reading the type through the shared
 * AppData.CustomerOrganizationsObj instance.
 */
namespace BrameVan.Portable.GlobalData
{
   
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using BrameVan.Portable.Utils;

    /// <summary>
    /// Serialized with XmlSerializer through the CustomerOrganizationsList property; the private
    /// backup list and comparers have no public accessors and are not written.
    /// </summary>
    public class CustomerOrganizations
    {
        /// <summary>
        /// Working list that every query reads. Update rebuilds it and the XML setter replaces it.
        /// GetOrganizationsList sorts it in place, so reading can change its order.
        /// </summary>
        List<CustomerOrganization> customerOrganizationsList = new List<CustomerOrganization>();

        /// <summary>
        /// This is used to backup current customer-orgs before loading from disk
        /// or updating with the values received from login
        /// </summary>
        List<CustomerOrganization> existingCustomerOrgList = new List<CustomerOrganization>();

        /// <summary>
        /// Comparer for CustomerOrganization.DisplayIndex
        /// </summary>
        DisplayIndexComparer displayIndexComparer = new DisplayIndexComparer();

        /// <summary>
        /// Comparer for LegalEntity.DisplayIndex
        /// </summary>
        LegalEntityComparer legalEntityComparer = new LegalEntityComparer();
        /// <summary>
        /// Rebuilds the list from an org-details string. When the list is empty no backup is taken,
        /// so SynchronizeDisplayOrder finds no saved order and falls back to alphabetical ordering.
        /// </summary>
        public void Update(String OrgsDetails)
        {
            if (this.customerOrganizationsList.Count != 0)
            {
                this.BackUpExistingCustomerOrgs();
            }
            // Clearing happens before the null check, so a null or empty argument leaves the list
            // empty.
            this.customerOrganizationsList.Clear();
            if ((OrgsDetails == null) || (OrgsDetails == string.Empty))
            {
                return;
            }
            // Parsing builds the whole table before any object is created, so a malformed entry
            // throws before the list is filled. The exception is logged here and not passed on to
            // the caller.
            try
            {
                this.UpdateRepository(OrgsDetails);
            }
            catch (Exception eX)
            {
                MessageLogger.Instance.LogMessage("Exception at CustomerOrganizations.Update. " + eX.Message + "\r\n" + eX.StackTrace);
            }
            // Long names come from the login response, not from the entries. An org missing from
            // those details keeps an empty long name, and the LongName getter then returns its
            // Name.
            Dictionary<string, string> dictionary = this.GetOrgLongNames();
            foreach (CustomerOrganization organization in this.customerOrganizationsList)
            {
                if (dictionary.ContainsKey(organization.Name))
                {
                    organization.LongName = dictionary[organization.Name];
                }
            }
        }

        /// <summary>
        /// Errors are logged and swallowed. Before Update has filled the list, GetLegalEntity finds
        /// no match and nothing is added.
        /// </summary>
        public void UpdateClearingHouseDetails(String CleaingHouseDetails)
        {
            if (String.IsNullOrEmpty(CleaingHouseDetails))
            {
                return;
            }
            try
            {
                this.UpdateClearingHouses(CleaingHouseDetails);
            }
            catch (Exception eX)
            {
                MessageLogger.Instance.LogMessage("Exception at CustomerOrganizations.UpdateClearingHouseDetails. " + eX.Message + "\r\n" + eX.StackTrace);
            }
        }

        /// <summary>
        /// Returns the names of Customer Organizations who have atleast one LE of specified TradingMode
        /// </summary>
        /// <param name="TradingMode">ClientTradingMode</param>
        /// <returns>Customer Organization names mapped to their long names</returns>
        public Dictionary<string,string> GetOrganizationsList(ClientTradingMode TradingMode)
        {
            // Only FXI and SEF add entries; any other mode returns an empty dictionary.
            Dictionary<string, string> orgNameDictionary = new Dictionary<string, string>();
            // Sorts the shared list in place by DisplayIndex, so orgs are visited in display order
            // and later readers see the list in that order too.
            this.customerOrganizationsList.Sort(this.displayIndexComparer);

            foreach (CustomerOrganization custOrg in customerOrganizationsList)
            {
                // FXI takes the org as soon as one named legal entity has a type other than
                // SEFMEMBER or PERMISSIVESEFMEMBER. The break stops the scan because the org is
                // already added.
                if (TradingMode == ClientTradingMode.FXI)
                {
                    foreach (LegalEntity le in custOrg.LegalEntities)
                    {
                        if ((le != null) && (le.Name != null) && (le.Name != string.Empty))
                        {
                            // The type is looked up by org and LE name through
                            // AppData.CustomerOrganizationsObj, not through this instance. If two
                            // LEs share a name, the first one's type is used.
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.SEFMEMBER) &&
                                (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                orgNameDictionary[custOrg.Name] = custOrg.LongName;
                                break;
                            }
                        }
                    }
                }
                // The SEF test is the complement of the FXI test. An org holding both kinds of
                // legal entity appears in both modes.
                if (TradingMode == ClientTradingMode.SEF)
                {
                    foreach (LegalEntity le in custOrg.LegalEntities)
                    {
                        if ((le != null) && (le.Name != null) && (le.Name != string.Empty))
                        {
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.SEFMEMBER) ||
                                (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                orgNameDictionary[custOrg.Name] = custOrg.LongName;
                                break;
                            }
                        }
                    }
                }
            }//foreach (CustomerOrganization custOrg in customerOrganizationsList)

            return orgNameDictionary;
        }

        /// <summary>
        /// Parses the login response's ORGANIZATIONDETAILS value, shaped like {CODE:Long
        /// name}{CODE:Long name}. Splitting on '}' leaves pieces such as "{CODE:Long name". The
        /// code is the text before the first colon, trimmed and with the leading brace removed. The
        /// long name is the trimmed rest, so colons inside it are kept. Example: "{X1: Some Name}"
        /// maps X1 to "Some Name".
        /// </summary>
        private Dictionary<string, string> GetOrgLongNames()
        {
            Dictionary<string, string> orgNameDictionary = new Dictionary<string, string>();
            try
            {
                if (AppData.LoginResponse != null)
                {
                    if (AppData.LoginResponse.ContainsKey("ORGANIZATIONDETAILS"))
                    {
                        string details = AppData.LoginResponse["ORGANIZATIONDETAILS"];
                        if(!string.IsNullOrEmpty(details))
                        {
                            string[] arr = details.Split('}');
                            foreach (string item in arr) 
                            {
                                if(!string.IsNullOrEmpty(item))
                                {
                                    int index = item.IndexOf(':',0);
                                    // Pieces without a colon are skipped. A code that appears
                                    // twice keeps the later long name.
                                    if (index != -1)
                                    {
                                        string orgCode = item.Substring(0, index);
                                        orgCode = orgCode.Trim().TrimStart('{');
                                        string longName = item.Substring(index + 1).Trim();
                                        orgNameDictionary[orgCode] = longName;
                                    }                                   
                                }
                            }

                        }                           
                    }//if (AppData.LoginResponse.ContainsKey("ORGANIZATIONDETAILS"))
                }//if (AppData.LoginResponse != null)
            }
            catch (Exception exp)
            {
                // A failure is logged, and whatever was parsed before it is still returned.
                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL,"Exception while parsing Sales Dealer OrgnizationDetails ", exp);
            }

            return orgNameDictionary;
        }

        /// <summary>
        /// Groups entries by org and then by the text before '@'. Trace of "{A@B:C-SEFMEMBER}": the
        /// split leaves "{A@B:C-SEFMEMBER", and removing braces gives "A@B:C-SEFMEMBER". So le is
        /// "A", org is "B" and the stored value is "C-SEFMEMBER".
        /// </summary>
        private void UpdateRepository(String OrgsDetails)
        {
            // {LE@ORG:LongName}{LE@ORG:LongName}

            string[] arr = OrgsDetails.Split('}');
            if ((arr == null) || (arr.Length == 0))
            {
                return;
            }
            Dictionary<string, Dictionary<string, string>> OrgAndLeTable = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0; i < arr.Length; i++)
            {
                string oneLine = arr[i];
                // The trailing '}' leaves an empty last piece, which is skipped here.
                if ((oneLine == null) || (oneLine == String.Empty))
                {
                    continue;
                }
                oneLine = oneLine.Replace("{", "");
                // Only pieces [0] and [1] of each split are read. If the '@' split or the ':'
                // split gives fewer than two pieces, indexing throws IndexOutOfRangeException.
                // That aborts the whole parse (caught in Update) before any object exists.
                string[] arrLeOrg = oneLine.Split('@');
                string le = arrLeOrg[0];
                string[] arrOrgLongName = arrLeOrg[1].Split(':');
                string org = arrOrgLongName[0];
                string orgLongName = arrOrgLongName[1];
                if (!OrgAndLeTable.ContainsKey(org))
                {
                    OrgAndLeTable[org] = new Dictionary<string, string>();
                }
                Dictionary<string, string> currentLeTable = OrgAndLeTable[org];
                // A repeated LE under the same org overwrites the earlier value.
                currentLeTable[le] = orgLongName;
            }//for (int i = 0; i < arr.Length; i++)
            this.UpdateOrgAndLes(OrgAndLeTable);
        }

        /// <summary>
        /// Creates one org per table key and one LegalEntity per LE key. DisplayIndex 999 is a
        /// placeholder that SynchronizeDisplayOrder replaces with a saved position, or that
        /// UpdateDisplayIndex renumbers.
        /// </summary>
        private void UpdateOrgAndLes(Dictionary<string, Dictionary<string, string>> OrgAndLeTable)
        {
            foreach (string org in OrgAndLeTable.Keys)
            {
                CustomerOrganization orgObj = new CustomerOrganization();
                orgObj.Name = org;
                orgObj.DisplayIndex = 999;
                Dictionary<string, string> leList = OrgAndLeTable[org];
                foreach (string le in leList.Keys)
                {
                    string leName = leList[le];
                    LegalEntityType leType = LegalEntityType.None;
                    try
                    {
                        // The stored value is split on '-'. With exactly two pieces, the first
                        // becomes the Id and the second is compared with the enum names. With any
                        // other count, the whole value is kept and the type stays None. So
                        // "C-SEFMEMBER" gives "C" and SEFMEMBER, "C-OTHER" gives "C" and None, and
                        // "C-D-SEFMEMBER" is kept whole with None.
                        string[] leNameAndType = leName.Split('-');
                        if (leNameAndType.Length == 2)
                        {
                            leName = leNameAndType[0];

                            if (leNameAndType[1] == LegalEntityType.SEFMEMBER.ToString())
                            {
                                leType = LegalEntityType.SEFMEMBER;
                            }
                            else if (leNameAndType[1] == LegalEntityType.PERMISSIVESEFMEMBER.ToString())
                            {
                                leType = LegalEntityType.PERMISSIVESEFMEMBER;
                            }
                            else if (leNameAndType[1] == LegalEntityType.CFTCEXEMPT.ToString())
                            {
                                leType = LegalEntityType.CFTCEXEMPT;
                            }
                            else
                            {
                                leType = LegalEntityType.None;
                            }
                        }
                    }
                    catch
                    {
                        // in-case something wrong in string we still should be able to proceed
                    }

                    // The constructor's parameters are (name, id, type). So the text before '@'
                    // becomes Name and the value worked out above becomes Id.
                    LegalEntity leObj = new LegalEntity(le, leName, leType);
                    leObj.DisplayIndex = 999;
                    orgObj.LegalEntities.Add(leObj);
                }
                this.customerOrganizationsList.Add(orgObj);
            }
            // Display order must be restored after all objects exist and before the backup is
            // cleared, because SynchronizeDisplayOrder and UpdateDisplayIndex both branch on the
            // backup's count.
            this.SynchronizeDisplayOrder();

            /// The backup is no longer needed; cleared to save memory.
            existingCustomerOrgList.Clear();
        }

        /// <summary>
        /// Expects the format {LE@ORG:CH1,CH2,CH3}. Unlike UpdateRepository, entries with the wrong
        /// number of '@' or ':' pieces are skipped instead of throwing, and unknown org/LE pairs
        /// are ignored. Example: "{A@B:X,Y,,X}" adds X and Y to LE A of org B; the empty piece and
        /// the repeated X are skipped.
        /// </summary>
        private void UpdateClearingHouses(String CleaingHouseDetails)
        {
            // {LE@ORG:CH1,CH2,CH3}
            if(string.IsNullOrEmpty(CleaingHouseDetails))
            {
                return;
            }
            string[] arr = CleaingHouseDetails.Split('}');
            if ((arr == null) || (arr.Length == 0))
            {
                return;
            }
            for (int i = 0; i < arr.Length;i++ )
            {
                string le_org_ChArrString = arr[i];
                if(!string.IsNullOrEmpty(le_org_ChArrString))
                {
                    le_org_ChArrString = le_org_ChArrString.Replace("{", "");
                    string[] arrLeOrgProdInfo = le_org_ChArrString.Split('@');
                    if ((arrLeOrgProdInfo != null) && (arrLeOrgProdInfo.Length != 0) && (arrLeOrgProdInfo.Length == 2))
                    {
                        string le = arrLeOrgProdInfo[0];
                        string[] orgNameChStrArr = arrLeOrgProdInfo[1].Split(':');
                        if ((orgNameChStrArr != null) && (orgNameChStrArr.Length != 0) && (orgNameChStrArr.Length == 2))
                        {
                            string org = orgNameChStrArr[0];
                            string chString = orgNameChStrArr[1];
                            string[] chArr = chString.Split(',');
                            if ((chArr != null) && (chArr.Length != 0))
                            {
                                LegalEntity le_Obj = this.GetLegalEntity(org, le);
                                if(le_Obj!= null)
                                {
                                    foreach (string ch in chArr)
                                    {
                                        // Clearing houses already on the entity are kept, so
                                        // repeated calls only ever add.
                                        if ((!string.IsNullOrEmpty(ch)) && (!le_Obj.ClearingHouses.Contains(ch)))
                                        {
                                            le_Obj.ClearingHouses.Add(ch);
                                        }
                                    }
                                }
                            }
                        }
                    }//if ((arrLeOrgProdInfo != null) && (arrLeOrgProdInfo.Length != 0) && (arrLeOrgProdInfo.Length == 2))
                }//if(!string.IsNullOrEmpty(le_org_ChArrString))
            }//for (int i = 0; i < arr.Length;i++ )
        }

        /// <summary>
        /// XmlSerializer writes each org as a CustomerOrganization element directly under the
        /// parent, with no wrapping list element. The setter swaps the reference, so a list loaded
        /// this way keeps its stored DisplayIndex values and goes through no backup step.
        /// </summary>
        [XmlElement("CustomerOrganization", typeof(CustomerOrganization))]
        public List<CustomerOrganization> CustomerOrganizationsList
        {
            get
            {
                return this.customerOrganizationsList;
            }
            set
            {
                this.customerOrganizationsList = value;
            }
        }

        /// <summary>
        /// Sorts the org's legal entities in place by DisplayIndex and returns their names in that
        /// order, filtered by mode (FXI by default). An unknown org, or a mode other than FXI or
        /// SEF, gives an empty list.
        /// </summary>
        public List<string> GetLeList(string OrgName, ClientTradingMode TradingMode = ClientTradingMode.FXI)
        {
            List<string> legalEntities = new List<string>();
            CustomerOrganization custOrg = this.GetOrganization(OrgName);
            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return legalEntities;
            }
            custOrg.LegalEntities.Sort(this.legalEntityComparer);
            foreach (LegalEntity LE in custOrg.LegalEntities)
            {
                if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                {
                    if ((TradingMode == ClientTradingMode.FXI) &&
                        (AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) != LegalEntityType.SEFMEMBER)
                                        && (AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                    {
                        legalEntities.Add(LE.Name);
                    }
                    if (TradingMode == ClientTradingMode.SEF)
                    {
                        if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) == LegalEntityType.SEFMEMBER) ||
                            (AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                        {
                            legalEntities.Add(LE.Name);
                        }
                    }
                }
            }
            return legalEntities;
        }

        /// <summary>
        /// True when at least one named LE of the org appears in LegalEntityList and has a SEF
        /// type. The list must be non-null whenever the org has a named LE, because Contains is
        /// called on it. Names match exactly and case-sensitively.
        /// </summary>
        public bool IsSEFEnabledOrg(string OrgName, List<string> LegalEntityList)
        {
            bool ret = false;

            CustomerOrganization custOrg = this.GetOrganization(OrgName);

            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return ret;
            }

            foreach (LegalEntity LE in custOrg.LegalEntities)
            {
                if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                {
                    if (LegalEntityList.Contains(LE.Name))
                    {
                        if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) == LegalEntityType.SEFMEMBER) ||
                            (AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same walk as IsSEFEnabledOrg with the opposite test. A listed LE counts as soon as its
        /// type is neither SEF type, and that includes None.
        /// </summary>
        public bool IsFXIEnabledOrg(string OrgName, List<string> LegalEntityList)
        {
            bool ret = false;

            CustomerOrganization custOrg = this.GetOrganization(OrgName);

            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return ret;
            }

            foreach (LegalEntity LE in custOrg.LegalEntities)
            {
                if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                {
                    if (LegalEntityList.Contains(LE.Name))
                    {
                        if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) != LegalEntityType.SEFMEMBER)
                            && (AppData.CustomerOrganizationsObj.GetLegalEntityType(OrgName, LE.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }//foreach (LegalEntity LE in custOrg.LegalEntities)

            return ret;
        }

        /// <summary>
        /// True if any named LE in any org has a SEF type. The break leaves only the inner loop, so
        /// the outer loop keeps going, but once the flag is true it stays true.
        /// </summary>
        public bool IsSEFEnabledSalesDealer()
        {
            bool isSEFEnabled = false;
            foreach (CustomerOrganization custOrg in this.customerOrganizationsList)
            {
                if ((custOrg != null) && (custOrg.LegalEntities != null) && (custOrg.LegalEntities.Count != 0))
                {
                    // dealing le
                    foreach (LegalEntity LE in custOrg.LegalEntities)
                    {
                        if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                        {
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, LE.Name) == LegalEntityType.SEFMEMBER) ||
                                (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, LE.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                isSEFEnabled = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isSEFEnabled;
        }// public bool IsSEFEnabledSalesDealer()

        /// <summary>
        /// Mirror of IsSEFEnabledSalesDealer: true if any named LE has a type other than the two
        /// SEF types.
        /// </summary>
        public bool IsFXIEnabledSalesDealer()
        {
            bool isFXIEnabled = false;
            foreach (CustomerOrganization custOrg in this.customerOrganizationsList)
            {
                if ((custOrg != null) && (custOrg.LegalEntities != null) && (custOrg.LegalEntities.Count != 0))
                {
                    //dealing le
                    foreach (LegalEntity LE in custOrg.LegalEntities)
                    {
                        if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                        {
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, LE.Name) != LegalEntityType.SEFMEMBER)
                                && (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, LE.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                isFXIEnabled = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isFXIEnabled;
        }//public bool IsFXIEnabledSalesDealer()

        /// <summary>
        /// Returns the Id of a LegalEntity for the given organization name and leName
        /// </summary>
        /// <param name="OrgName"></param>
        /// <param name="LeName"></param>
        /// <returns></returns>
        public string GetLegalEntityId(string OrgName, string LeName)
        {
            // Returns an empty string, not null, for an unknown org or LE. When names repeat, the
            // first LE's Id is returned.
            string Id = string.Empty;

            CustomerOrganization custOrg = this.GetOrganization(OrgName);

            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return Id;
            }

            foreach (LegalEntity le in custOrg.LegalEntities)
            {
                if (le.Name == LeName)
                {
                    Id = le.Id;
                    break;
                }
            }

            return Id;
        }

        /// <summary>
        /// Linear search by exact name; the first match wins and null means not found. Every
        /// by-name query in this class starts here.
        /// </summary>
        public CustomerOrganization GetOrganization(string OrgName)
        {
            CustomerOrganization retObj = null;
            foreach (CustomerOrganization org in this.customerOrganizationsList)
            {
                if ((org != null) && (org.Name == OrgName))
                {
                    retObj = org;
                    break;
                }
            }
            return retObj;
        }

        /// <summary>
        /// Unlike GetLegalEntityId and GetLegalEntityType, this skips null entries and blank names
        /// before comparing.
        /// </summary>
        public LegalEntity GetLegalEntity(string OrgName, string LeName)
        {
            LegalEntity retObj = null;
            CustomerOrganization custOrg = this.GetOrganization(OrgName);
            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return retObj;
            }
            foreach (LegalEntity LE in custOrg.LegalEntities)
            {
                if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty) && LE.Name == LeName)
                {
                    retObj = LE;
                    break;
                }
            }
            return retObj;
        }

        /// <summary>
        /// None is also the not-found result, so a missing LE looks the same as one whose entry had
        /// no recognised suffix. The queries in this class count both as FXI.
        /// </summary>
        public LegalEntityType GetLegalEntityType(string OrgName, string LeName)
        {
            LegalEntityType type = LegalEntityType.None;

            CustomerOrganization custOrg = this.GetOrganization(OrgName);

            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return type;
            }

            foreach (LegalEntity le in custOrg.LegalEntities)
            {
                if (le.Name == LeName)
                {
                    type = le.LEType;
                    break;
                }
            }

            return type;
        }

        /// <summary>
        /// Union of clearing houses over every org, for LEs that match the mode. Duplicates are
        /// removed and first-seen order is kept.
        /// </summary>
        public List<string> GetAllClearingHouses(ClientTradingMode TradingMode)
        {
            List<string> chList = new List<string>();
            foreach (CustomerOrganization custOrg in customerOrganizationsList)
            {
                if (TradingMode == ClientTradingMode.FXI)
                {
                    foreach (LegalEntity le in custOrg.LegalEntities)
                    {
                        if ((le != null) && (!string.IsNullOrEmpty(le.Name)))
                        {
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.SEFMEMBER) &&
                                (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                foreach (string ch in le.ClearingHouses)
                                {
                                    if ((!string.IsNullOrEmpty(ch)) && (!chList.Contains(ch)))
                                    {
                                        chList.Add(ch);
                                    }
                                }
                            }
                        }
                    }
                }
                if (TradingMode == ClientTradingMode.SEF)
                {
                    foreach (LegalEntity le in custOrg.LegalEntities)
                    {
                        if ((le != null) && (!string.IsNullOrEmpty(le.Name)))
                        {
                            if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.SEFMEMBER) ||
                                (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                            {
                                foreach (string ch in le.ClearingHouses)
                                {
                                    if ((!string.IsNullOrEmpty(ch)) && (!chList.Contains(ch)))
                                    {
                                        chList.Add(ch);
                                    }
                                }
                            }
                        }
                    }
                }
            }//foreach (CustomerOrganization custOrg in customerOrganizationsList)
            return chList;
        }

        /// <summary>
        /// Collects clearing houses from every LE of the named org that matches the mode, without
        /// duplicates and in first-seen order. Returns an empty list for an unknown org or for a
        /// mode other than FXI or SEF.
        /// </summary>
        public List<string> GetClearingHouses(string OrgName, string LeName, ClientTradingMode TradingMode)
        {
            List<string> chList = new List<string>();
            CustomerOrganization custOrg = this.GetOrganization(OrgName);

            if ((custOrg == null) || (custOrg.LegalEntities == null) || (custOrg.LegalEntities.Count == 0))
            {
                return chList;
            }
            if (TradingMode == ClientTradingMode.FXI)
            {
                foreach (LegalEntity le in custOrg.LegalEntities)
                {
                    if ((le != null) && (!string.IsNullOrEmpty(le.Name)))
                    {
                        if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.SEFMEMBER) &&
                            (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) != LegalEntityType.PERMISSIVESEFMEMBER))
                        {
                            foreach (string ch in le.ClearingHouses)
                            {
                                if ((!string.IsNullOrEmpty(ch)) && (!chList.Contains(ch)))
                                {
                                    chList.Add(ch);
                                }
                            }
                        }
                    }
                }
            }

            if (TradingMode == ClientTradingMode.SEF)
            {
                foreach (LegalEntity le in custOrg.LegalEntities)
                {
                    if ((le != null) && (!string.IsNullOrEmpty(le.Name)))
                    {
                        if ((AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.SEFMEMBER) ||
                            (AppData.CustomerOrganizationsObj.GetLegalEntityType(custOrg.Name, le.Name) == LegalEntityType.PERMISSIVESEFMEMBER))
                        {
                            foreach (string ch in le.ClearingHouses)
                            {
                                if ((!string.IsNullOrEmpty(ch)) && (!chList.Contains(ch)))
                                {
                                    chList.Add(ch);
                                }
                            }
                        }
                    }
                }
            }
            return chList;
        }

        /// <summary>
        /// This is used to backup current customer-orgs before loading from disk
        /// or updating with the values received from login
        /// </summary>
        private void BackUpExistingCustomerOrgs()
        {
            // Clearing first makes the backup hold only the list as it was just before this
            // update.
            existingCustomerOrgList.Clear();

            foreach (CustomerOrganization org in this.customerOrganizationsList)
            {
                if ((org != null) && (org.Name != null) && (org.Name != string.Empty))
                {
                    // New objects are built so later changes to the live list do not reach the
                    // backup. Only org Name and DisplayIndex, and LE Name, DisplayIndex and Id,
                    // are copied. Types, long names and clearing houses are not copied, because
                    // the backup is read only for DisplayIndex values.
                    CustomerOrganization orgObj = new CustomerOrganization();
                    orgObj.Name = org.Name;
                    orgObj.DisplayIndex = org.DisplayIndex;
                    foreach (LegalEntity le in org.LegalEntities)
                    {
                        if ((le != null) && (le.Name != null) && (le.Name != string.Empty))
                        {
                            LegalEntity leObj = new LegalEntity();
                            leObj.Name = le.Name;
                            leObj.DisplayIndex = le.DisplayIndex;
                            leObj.Id = le.Id;
                            orgObj.LegalEntities.Add(leObj);
                        }
                    }

                    existingCustomerOrgList.Add(orgObj);
                }//if ((org != null) && (org.Name != null) && (org.Name != string.Empty))
            }//foreach (CustomerOrganization org in this.customerOrganizationsList)
        }//private void BackUpExistingCustomerOrgs()


        /// <summary>
        /// Restores the display order of customer-orgs and legal entities
        /// from the backup taken before the update
        /// </summary>
        private void SynchronizeDisplayOrder()
        {
            CustomerOrganization orgObjFromBackup = null;
            LegalEntity leObj = null;
            foreach (CustomerOrganization org in this.customerOrganizationsList)
            {
                if ((org != null) && (org.Name != null) && (org.Name != string.Empty))
                {
                    orgObjFromBackup = this.GetOrganizationFromBackup(org.Name);
                    // A new org keeps its 999 placeholder, so the later sort by DisplayIndex puts
                    // it after every org that was in the backup.
                    if (orgObjFromBackup == null)
                    {
                        // New customer-org: sort its legal entities alphabetically
                        org.SortLegalEntitiesAlphabetically();
                        continue;
                    }

                    //Synchronize CustomerOrganization.DisplayIndex
                    org.DisplayIndex = orgObjFromBackup.DisplayIndex;
                    foreach (LegalEntity innerLE in org.LegalEntities)
                    {
                        if ((innerLE != null) && (innerLE.Name != null) && (innerLE.Name != string.Empty))
                        {
                            leObj = orgObjFromBackup.GetLegalEntity(innerLE.Name);
                            // An LE missing from the backup keeps 999 and sorts after its org's
                            // known LEs.
                            if (leObj == null)
                            {
                                continue;
                            }
                            //Synchronize LegalEntity.DisplayIndex
                            innerLE.DisplayIndex = leObj.DisplayIndex;
                        }//inner-loop
                    }//inner-loop
                }//if ((org != null) && (org.Name != null) && (org.Name != string.Empty))
            }//outer-loop

            // An empty backup means there was no earlier list. Orgs are then ordered
            // alphabetically with the user's own org first, and UpdateDisplayIndex keeps that
            // order instead of sorting.
            if (existingCustomerOrgList.Count == 0)
            {
                this.SortCustomerOrgsAlphabetically();
            }

            // Example: the backup holds X=0 and Y=1, and the new data has Y, Z, X. After the loop
            // Y=1, Z=999 and X=0. UpdateDisplayIndex sorts them to X, Y, Z and renumbers them 0,
            // 1, 2.
            this.UpdateDisplayIndex();
        }//private void SynchronizeDisplayOrder()

        /// <summary>
        /// Update CustomerOrg.DisplayIndex & LegalEntity.DisplayIndex from
        /// List index
        /// </summary>
        private void UpdateDisplayIndex()
        {
            // Sorts only when a backup exists. Without one, every index is still 999 and the
            // alphabetical order must be kept as it is.
            if (existingCustomerOrgList.Count != 0)
            {
                this.customerOrganizationsList.Sort(this.displayIndexComparer);
            }
            int indx = 0;
            foreach (CustomerOrganization org in this.customerOrganizationsList)
            {
                // Unnamed orgs are skipped and keep their old index, so named orgs are numbered 0,
                // 1, 2 with no gaps.
                if ((org != null) && (org.Name != null) && (org.Name != string.Empty))
                {
                    org.DisplayIndex = indx;
                    //Argument passed to UpdateDisplayIndex is to-check whether
                    //LE-list needs sorting also or not
                    org.UpdateDisplayIndex(existingCustomerOrgList.Count != 0);
                    indx++;
                }
            }
        }

        /// <summary>
        /// Gets a copy of CustomerOrganization from backup customer-org-collection
        /// </summary>
        /// <param name="OrgName">Organization Name to-search for</param>
        /// <returns>CustomerOrganization object if found; else retuns null</returns>
        private CustomerOrganization GetOrganizationFromBackup(string OrgName)
        {
            CustomerOrganization retObj = null;
            foreach (CustomerOrganization org in existingCustomerOrgList)
            {
                if ((org != null) && (org.Name == OrgName))
                {
                    retObj = org;
                    break;
                }
            }
            return retObj;
        }

        /// <summary>
        /// Orders orgs with OrderBy, which is stable and uses the default, culture-sensitive string
        /// comparer. Each org is added back in that order, except the one whose name equals
        /// UserInfo.UserOrganizationName, which is inserted at index 0. The orgs already placed
        /// shift down, so their relative order holds.
        /// </summary>
        private void SortCustomerOrgsAlphabetically()
        {
            // OrderBy is deferred, so the items are copied first. A query over
            // customerOrganizationsList enumerated after the Clear below would yield nothing.
            List<CustomerOrganization> custOrgList = new List<CustomerOrganization>();
            foreach (CustomerOrganization org in this.customerOrganizationsList)
            {
                custOrgList.Add(org);
            }

            var sortedList = custOrgList.OrderBy(custOrg => custOrg.Name);
            this.customerOrganizationsList.Clear();
            foreach (CustomerOrganization sortedOrg in sortedList)
            {
                if (sortedOrg.Name == UserInfo.UserOrganizationName)
                {
                    this.customerOrganizationsList.Insert(0, sortedOrg);
                }
                else
                {
                    this.customerOrganizationsList.Add(sortedOrg);
                }
            }
        }// private void SortCustomerOrgsAlphabetically()
    }

    /// <summary>
    /// This class defined all the properties for a Customer Organization
    /// </summary>
    public class CustomerOrganization
    {
        /// <summary>
        /// Customer organization name.
        /// </summary>
        string name = string.Empty;

        /// <summary>
        /// List of dealing legal entities for customer organization.
        /// </summary>
        List<LegalEntity> leList = new List<LegalEntity>();

        /// <summary>
        /// Property to set and get the display index for card.
        /// This property is used to arrange the cards as per the SalesDealer configuration.
        /// </summary>
        int displayIndex = 0;

        /// <summary>
        /// Comparer for CustomerOrganization.DisplayIndex
        /// </summary>
        DisplayIndexComparer displayIndexComparer = new DisplayIndexComparer();

        /// <summary>
        /// Comparer for LegalEntity.DisplayIndex
        /// </summary>
        LegalEntityComparer legalEntityComparer = new LegalEntityComparer();

        /// <summary>
        /// Empty until Update copies a name from the login details. The LongName getter substitutes
        /// Name while it is empty.
        /// </summary>
        string longName = string.Empty;

        /// <summary>
        /// This method would retrieve LegalEntity object from LEName
        /// </summary>
        /// <param name="LEName">LEName</param>
        /// <returns>LegalEntity object</returns>
        public LegalEntity GetLegalEntity(string LEName)
        {
            // Exact-name search over this org's LEs, skipping null entries. Returns the first
            // match, or null.
            LegalEntity retObj = null;
            foreach (LegalEntity LE in leList)
            {
                if ((LE != null) && (LE.Name == LEName))
                {
                    retObj = LE;
                    break;
                }
            }
            return retObj;
        }

        /// <summary>
        /// Renumbers named LEs 0, 1, 2 in list order. When Sort is true, they are first ordered by
        /// their current DisplayIndex, so a 999 placeholder moves to the end before renumbering.
        /// Unnamed entries keep their old index and do not use up a number.
        /// </summary>
        public void UpdateDisplayIndex(bool Sort)
        {
            if (Sort)
            {
                this.leList.Sort(this.legalEntityComparer);
            }
            int indx = 0;
            foreach (LegalEntity LE in leList)
            {
                if ((LE != null) && (LE.Name != null) && (LE.Name != string.Empty))
                {                    
                    LE.DisplayIndex = indx;
                    indx++;
                }
            }  
        } 

        public void SortLegalEntitiesAlphabetically()
        {
            // Copied first because OrderBy is deferred and leList is cleared before the result is
            // enumerated.
            List<LegalEntity> custLeList = new List<LegalEntity>();
            foreach (LegalEntity le in this.leList)
            {
                custLeList.Add(le);
            }

            // Stable ordering using the default, culture-sensitive string comparer.
            var sortedList = custLeList.OrderBy(legEnt => legEnt.Name);
            this.leList.Clear();
            foreach (LegalEntity sortedLE in sortedList)
            {
                this.leList.Add(sortedLE);
            }
        }
        
        /// <summary>
        /// Customer organization name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string LongName
        {
            get
            {
                // A named org without a long name shows its Name instead.
                if (string.IsNullOrEmpty(longName))
                {
                    return this.name;
                }
                return longName;
            }
            set
            {
                if (longName != value)
                {
                    longName = value;
                }
            }
        }

        /// <summary>        
        /// List of dealing legal entities for customer organization.
        /// </summary>
        [XmlElement("LegalEntityList", typeof(LegalEntity))]
        public List<LegalEntity> LegalEntities
        {
            get
            {
                return leList;
            }
            // Replaces the list reference; XmlSerializer fills the list through this property.
            set
            {
                leList = value;
            }
        }

        /// <summary>
        /// Property to set and get the display index for card.
        /// This property is used to arrange the cards as per the SalesDealer configuration.
        /// </summary>
        public int DisplayIndex
        {
            get { return displayIndex; }
            set { displayIndex = value; }
        }
    }

    /// <summary>
    /// Holds one legal entity's name, id, display position, type and clearing houses.
    /// </summary>
    public class LegalEntity
    {
        /// <summary>
        /// Legal entity name.
        /// </summary>
        string name = string.Empty;
        /// <summary>
        /// Legal entity id. To be used for ticket and order actions.
        /// </summary>
        string id = string.Empty;
        /// <summary>
        /// Property to set and get the display index for card.
        /// This property is used to arrange the cards as per the SalesDealer configuration.
        /// </summary>
        int displayIndex = 0;
        /// <summary>
        /// Set only by the three-argument constructor. It has no setter, so XmlSerializer neither
        /// writes nor reads it, and an entity loaded from XML keeps the enum's default value.
        /// </summary>
        LegalEntityType leType;
        /// <summary>
        /// Starts empty for every new entity; UpdateClearingHouses fills it.
        /// </summary>
        private List<string> clearingHouses = new List<string>();

        /// <summary>
        /// Used by XmlSerializer and by BackUpExistingCustomerOrgs; in both cases LEType is left at
        /// its default.
        /// </summary>
        public LegalEntity()
        {
            //for serialization
        }

        public LegalEntity(string LeName, string LeId, LegalEntityType Type)
        {
            this.name = LeName;
            this.id = LeId;
            this.leType = Type;
        }

        /// <summary>
        /// Legal entity name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Legal entity id. To be used for ticket and order actions.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Property to set and get the display index for card.
        /// This property is used to arrange the cards as per the SalesDealer configuration.
        /// </summary>
        public int DisplayIndex
        {
            get { return displayIndex; }
            set { displayIndex = value; }
        }

        public LegalEntityType LEType
        {
            get { return leType; }
        }

        public List<string> ClearingHouses
        {
            get { return clearingHouses; }
            set { clearingHouses = value; }
        }
    }

    /// <summary>
    /// Orders orgs by ascending DisplayIndex, so 2 against 999 returns -1. If either argument is
    /// null, the NullReferenceException is caught and the pair is reported as equal.
    /// </summary>
    public class DisplayIndexComparer : IComparer<CustomerOrganization>
    {
        public int Compare(CustomerOrganization x, CustomerOrganization y)
        {
            try
            {
                if (x.DisplayIndex > y.DisplayIndex)
                {
                    return 1;
                }
                else if (x.DisplayIndex < y.DisplayIndex)
                {
                    return -1;
                }
            }
            catch
            {
            }
            return 0;
        }
    }

    /// <summary>
    /// Same ascending DisplayIndex ordering and null handling as DisplayIndexComparer, applied to
    /// legal entities.
    /// </summary>
    public class LegalEntityComparer : IComparer<LegalEntity>
    {
        public int Compare(LegalEntity x, LegalEntity y)
        {
            try
            {
                if (x.DisplayIndex > y.DisplayIndex)
                {
                    return 1;
                }
                else if (x.DisplayIndex < y.DisplayIndex)
                {
                    return -1;
                }
            }
            catch
            {
            }
            return 0;
        }
    }
}
