using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using System.Runtime.CompilerServices;
using System.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Holds one client's price panel settings: provider lists for streaming (SSP) and quote
    /// requests (RFS), sizes, tenors and market tolerances. The Organization lists are not
    /// serialized; each has a comma separated "Ex" string of short names that is persisted in its
    /// place.
    /// </summary>
    public class PricePanelOptions
    {

        /// <summary>
        /// Each provider list is paired with an "...Ex" string below. Every mutator in this class
        /// rebuilds the matching string, so any new code that edits a list must do the same or the
        /// saved copy goes stale.
        /// </summary>
        private List<Organization> availableProviderList= new List<Organization>();
        private List<Organization> selectedProviderList = new List<Organization>();
        private List<Organization> rfsAvailableProviderList = new List<Organization>();
        private List<Organization> rfsSelectedProviderList = new List<Organization>();
        private List<Tenor> availableTenorList;
        private List<Tenor> selectedTenorList; 
        private int noEntriesInBook = 5;
       
        public static Amount MetalsDefaultMinSize = new Amount(1m);

        /// <summary>
        /// Display Min size is the minimum amount (of dealt currency) that the client is allowed to show for a deal. If the user enters a amount smaller than this then the below Msg is displayed.
        /// "Dealt amount is below minimum size and will not configure"
        /// The amount is a finance Amount so could be "1M" or maybe "10K"
        /// </summary>
        private Amount displayMinSize;        
        
        /// <summary>
        /// Display Max size is the maximum amount (of dealt currency) that the client is allowed to show for a deal. If the user enters a amount larger than this then the below Msg is displayed.
        /// "Dealt amount is above maximum size and will not configure"
        /// The amount is a finance Amount so could be "1M" or maybe "10K"
        /// </summary>
        private Amount displayMaxSize;
        
        /// <summary>
        /// Used for display in the LHS. String array of sizes that appear below 1M and 5M.
        /// </summary>
        private string buySellSizes;
        
        /// <summary>
        /// Used when first starting , or after clicking on Clear button. (Also the size unless otherwise changed).
        /// </summary>
        private string defaultSize;        
        
        /// <summary>
        /// Used as the new buttom sizes when any of the Buy/Sell rate buttons is pressed. 
        /// </summary>
        private string lastDealtBidSize;
        
        /// <summary>
        /// Used as the new buttom sizes when any of the Buy/Sell rate buttons is pressed. 
        /// </summary>
        private string lastDealtOfferSize;
        
        /// <summary>
        /// Outright tenors correspond to the rows that apear in the Rate Panel UI. 
        /// </summary>
        private string outrightTenors;
       
        /// <summary>
        /// Swap tenors correspond to the swap tenors that appear in the rate panel and Execution Panels. 
        /// </summary>
        private string swapTenors;
        
        /// <summary>
        /// MarketRange is used to set the tolerance between the price shown on screen and the market, 
        /// so if the screen price is far away from the market then the rates will not be dealt. 
        /// </summary>
        private double marketRange;
        
        /// <summary>
        /// Fill at Market Range is the multiplication of Normal Market Range 
        /// when Fill at Market is clicked 
        /// </summary>
        private double fillAtMarketRange;
        
        /// <summary>
        /// Position roll tenor, what tenor to roll to when doing position roll. 
        /// </summary>
        private string positionRollTenor = "";
        /// <summary>
        /// Used to show the Price Tier sizes for BidTier Ask Tier. 
        /// </summary>
        private string priceTiersSizes;


        private double quickOrderPipTick;
        
        /// <summary>
        /// Read through FXIExecutionRangeList, which sorts this list in place by dealt size on
        /// every get.
        /// </summary>
        private List<FXIExecutionRangeOptions> fxiExecutionRangeList = new List<FXIExecutionRangeOptions>();
        private FXIExecutionRangeOptionComparer fxiExecutionRangeOptionComparer = new FXIExecutionRangeOptionComparer();

        private double salesDealerSpreadTick = 1;
        private int noEntriesInBulletinBoard = 12;
        private bool adjustMktRangeForTermCcyTrading = false;

        private string availableProviderListEx = string.Empty;
        private string selectedProviderListEx = string.Empty;
        private string rfsAvailableProviderListEx = string.Empty;
        private string rfsSelectedProviderListEx = string.Empty;

        /// <summary>
        /// The provider lists are created again here even though the field initializers already do
        /// so. Both leave them empty.
        /// </summary>
        public PricePanelOptions()
        {
            availableProviderList = new List<Organization>();
            selectedProviderList = new List<Organization>();
            rfsAvailableProviderList = new List<Organization>();
            rfsSelectedProviderList = new List<Organization>();

            // Amount strings use K and M suffixes, so "1K" is 1,000 and "999999M" is
            // 999,999,000,000 of the dealt currency.
            displayMaxSize = new Amount("999999M");
            displayMinSize = new Amount("1K");
            defaultSize = "1M";
            // Size lists are semicolon separated, in the format
            // GetFormattedValueOnNumberFormatChange splits on.
            buySellSizes = "1M;2M;5M;10M;20M";
            lastDealtBidSize = "";
            lastDealtOfferSize = "";
            noEntriesInBook = 5; 

            outrightTenors = "";
            swapTenors = "";
            marketRange = 0.8;
            // Twice the default marketRange of 0.8, matching the note that this is a multiple of
            // the normal range.
            fillAtMarketRange = 1.6 ;
            positionRollTenor = "";
            priceTiersSizes = "1M;2M;5M;10M;20M";

            quickOrderPipTick = 0.5;
            
            noEntriesInBulletinBoard = 12;
            
        }
        
        /// <summary>
        /// Adds the provider to the available provider list 
        /// of the given subscription type if it is not already there. 
        /// </summary>
        public void AddProvider(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)        
        {
            // A null organization is ignored. Because this return comes before the try, the
            // finally block does not run and the Ex string is left as it was.
            if (OrganizationObj == null)
                return;
            // Despite its name, this flag is true while the provider is absent and is set to false
            // once a match is found. Only a true value leads to an add.
            bool isProviderExists = true;

            try
            {
                // Adding Level I Provider.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    // Duplicates are matched by ShortName, not by reference, so a different
                    // instance with the same short name is not added. Null entries are skipped.
                    for (int iCount = 0; iCount < availableProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = availableProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isProviderExists = false;
                            break;
                        }
                    }
                    if (isProviderExists)
                        availableProviderList.Add(OrganizationObj);
                }
                    // Adding RFS provider
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    for (int iCount = 0; iCount < rfsAvailableProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = rfsAvailableProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isProviderExists = false;
                            break;
                        }
                    }
                    if (isProviderExists)
                        rfsAvailableProviderList.Add(OrganizationObj);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller cannot tell from the call
                // whether the add happened.
                MessageLogger.Instance.LogMessage("Exception at PricePanelOptions.AddProvider: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            finally
            {
                // Updating serialized Level I Provider list.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    availableProviderListEx = GetListForSerilization(availableProviderList);
                }
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    rfsAvailableProviderListEx = GetListForSerilization(rfsAvailableProviderList);
                }
            }
        }

        /// <summary>
        /// Remove provider from available list after it has been 
        /// added to the selected provider list.
        /// </summary>
        public void RemoveProvider(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)
        {
            if (OrganizationObj == null)
                return;

            try
            {
                // Removing Level I Provider.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    // Only the first entry with a matching ShortName is removed. If duplicates
                    // were added some other way, for example through a list setter, later ones
                    // stay.
                    for (int iCount = 0; iCount < availableProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = availableProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            availableProviderList.RemoveAt(iCount);
                            break;
                        }
                    }
                }
                    // Removing RFS provider
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    for (int iCount = 0; iCount < rfsAvailableProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = rfsAvailableProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            rfsAvailableProviderList.RemoveAt(iCount);
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at PricePanelOptions.RemoveProvider: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            finally
            {
                // Updating serialized Level I Provider list.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    availableProviderListEx = GetListForSerilization(availableProviderList);
                }
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    rfsAvailableProviderListEx = GetListForSerilization(rfsAvailableProviderList);
                }

            }
        }


        /// <summary>
        /// Adds the provider to the selected provider list 
        /// if it is not already there.
        /// </summary>
        public void AddSelectedProvider(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)
        {
            if (OrganizationObj == null)
                return;
            bool isProviderExists = true;

            try
            {
                    // Adding Level I Provider.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    // Same ShortName duplicate check as AddProvider, applied here to the selected
                    // lists.
                    for (int iCount = 0; iCount < selectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = selectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isProviderExists = false;
                            break;
                        }
                    }
                    if (isProviderExists)
                        selectedProviderList.Add(OrganizationObj);
                }
                    //Adding RFS Provider
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    for (int iCount = 0; iCount < rfsSelectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = rfsSelectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isProviderExists = false;
                            break;
                        }
                    }
                    if (isProviderExists)
                        rfsSelectedProviderList.Add(OrganizationObj);
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at PricePanelOptions.AddSelectedProvider: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            finally
            {
                // Updating serialized Level I Provider list.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    selectedProviderListEx = GetListForSerilization(selectedProviderList);
                }
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    rfsSelectedProviderListEx = GetListForSerilization(rfsSelectedProviderList);
                }
            }
        }

        /// <summary>
        /// Removes the provider from the selected provider list.
        /// </summary>
        public void RemoveSelectedProvider(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)
        {
            if (OrganizationObj == null)
                return;

            try
            {
                // Removing Level I Provider from SelectedList/
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    // Removes only the first ShortName match, as RemoveProvider does.
                    for (int iCount = 0; iCount < selectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = selectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            selectedProviderList.RemoveAt(iCount);
                            break;
                        }
                    }
                }
                    // Removing RFS Provider from Selected list
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    for (int iCount = 0; iCount < rfsSelectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = rfsSelectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            rfsSelectedProviderList.RemoveAt(iCount);
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at PricePanelOptions.RemoveSelectedProvider: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            finally
            {
                // Updating serialized Level I Provider list.
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    selectedProviderListEx = GetListForSerilization(selectedProviderList);
                }
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    rfsSelectedProviderListEx = GetListForSerilization(rfsSelectedProviderList);
                }

            }
        }

        /// <summary>
        /// Is Provider Available in the Current Selected Provider List.
        /// </summary>
        public bool IsSelectedProviderAvailable(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)
        {
            // Returns false for a null organization, an empty list, or a subscription type other
            // than SSP or RFS.
            bool isAvailable = false;

            if (OrganizationObj == null)
                return isAvailable;

            try
            {
                // Checking Level I Provider in SelectedList
                if (SubscriptionRequestType == SubscriptionRequestTypes.SSP)
                {
                    for (int iCount = 0; iCount < selectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = selectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isAvailable = true;
                            break;
                        }
                    }
                }
                    // Checking RFS Provider in Selected list
                else if (SubscriptionRequestType == SubscriptionRequestTypes.RFS)
                {
                    for (int iCount = 0; iCount < rfsSelectedProviderList.Count; iCount++)
                    {
                        Organization Organization_Tmp = rfsSelectedProviderList[iCount];
                        if (Organization_Tmp != null && Organization_Tmp.ShortName == OrganizationObj.ShortName)
                        {
                            isAvailable = true;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at PricePanelOptions.IsSelectedProviderAvailable: " + ex.Message + "\r\n" + ex.StackTrace);
            }

            return isAvailable;
        }

        /// <summary>
        /// Gets the defualt Size for Ccy on particular button (LastTrade Deal Size)
        /// </summary>
        /// <param name="bDefault"></param>
        /// <param name="Side"></param>
        /// <returns></returns>
        public string GetDealSize(bool bDefault, TradeSide Side)
        {
            // With bDefault set, the side is ignored. Otherwise Buy reads the bid size and any
            // other side reads the offer size. Both of those fall back to DefaultSize when they
            // are blank.
            if (bDefault == true)
            {
                return DefaultSize;
            }
            else
            {
                if (Side == TradeSide.Buy)
                {
                    return LastDealtBidSize;
                }
                else
                {
                    return LastDealtOfferSize;
                }
            }

        }

        /// <summary>
        /// Dumps List of subscription providers into a comma seperated string for now. 
        /// </summary>
        /// <param name="ListForSerilization"></param>
        /// <returns></returns>
        private string GetListForSerilization(List<Organization> ListForSerilization)
        {
            StringBuilder sbrListForSerilization = new StringBuilder();
            foreach (Organization Organization in ListForSerilization)
            {
                if (Organization != null && Organization.ShortName != null && Organization.ShortName != string.Empty)
                {
                    sbrListForSerilization.Append(Organization.ShortName + ",");
                }
            }
            return sbrListForSerilization.ToString();
        }

        /// <summary>
        /// Compares Price Panel Options
        /// </summary>
        /// <param name="PricePanelOptionsObj"></param>
        /// <returns></returns>
        public bool IsEqual(PricePanelOptions PricePanelOptionsObj)
        {
            if (PricePanelOptionsObj == null)
                return false;

            // The comparison ignores case and surrounding spaces, so "1m;2M " equals "1M;2M". A
            // null size string on either side throws here.
            if (Converter.ConvertToUpper(this.buySellSizes.Trim()) != Converter.ConvertToUpper(PricePanelOptionsObj.buySellSizes.Trim()))
                return false;

            if (Converter.ConvertToUpper(this.priceTiersSizes.Trim()) != Converter.ConvertToUpper(PricePanelOptionsObj.priceTiersSizes.Trim()))
                return false;

            if (this.adjustMktRangeForTermCcyTrading != PricePanelOptionsObj.adjustMktRangeForTermCcyTrading)
                return false;

            // quickOrderPipTick is compared as an exact double.
            if (this.quickOrderPipTick != PricePanelOptionsObj.quickOrderPipTick)
                return false;
            if (this.noEntriesInBook != PricePanelOptionsObj.noEntriesInBook)
                return false;
           
            return true;
        }

        /// <summary>
        /// Changes the digit grouping symbol at runtime based on the new number format
        /// </summary>
        public void HandleNumberFormatChange()
        {
            // Only these three strings are reformatted. The last dealt sizes and the Amount fields
            // are left as they are.
            this.priceTiersSizes = GetFormattedValueOnNumberFormatChange(this.priceTiersSizes);
            this.buySellSizes = GetFormattedValueOnNumberFormatChange(this.buySellSizes);
            this.defaultSize = GetFormattedValueOnNumberFormatChange(this.defaultSize);
        }

        /// <summary>
        /// Changes the digit grouping symbol at runtime based on the new number format
        /// </summary>
        /// <param name="Amounts"></param>
        private string GetFormattedValueOnNumberFormatChange(string Amounts)
        {
            if (string.IsNullOrEmpty(Amounts))
                return string.Empty;

            StringBuilder buffer = new StringBuilder();
            List<string> buySellList = Amounts.Split(new char[] { ';' }).ToList<string>();
            for (int i = 0; i < buySellList.Count; i++)
            {
                if (!string.IsNullOrEmpty(buySellList[i]))
                {
                    string tmpAmount = buySellList[i];
                    bool success = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref tmpAmount);
                    if (success)
                    {
                        buffer.Append(tmpAmount);
                        buffer.Append(";");
                    }
                }
            }
            // Removes the separator left after the last kept item.
            string tmpAmounts = buffer.ToString().TrimEnd(new char[] { ';' });
            return tmpAmounts;
        }

        /// <summary>
        /// Validates whether the given option is already created
        /// </summary>
        /// <param name="FXIExecutionRangeOptionsObj"></param>
        /// <returns></returns>
        private bool IsExecutionRangeExists(FXIExecutionRangeOptions FXIExecutionRangeOptionsObj)
        {
            // Duplicate test on dealt size, market range, the use market range flag and the fill
            // at market range together. A range that differs in any one of them is not a
            // duplicate.
            if (FXIExecutionRangeOptionsObj == null || fxiExecutionRangeList == null)
                return false;
            bool retval = false;
            for (int i = 0; i < fxiExecutionRangeList.Count; i++)
            {
                FXIExecutionRangeOptions tmpFXIExecutionRangeOptionsObj = fxiExecutionRangeList[i];
                if (fxiExecutionRangeList == null)
                    return false;

                if (tmpFXIExecutionRangeOptionsObj.DealtSize.AbsoluteAmount == FXIExecutionRangeOptionsObj.DealtSize.AbsoluteAmount &&
                    tmpFXIExecutionRangeOptionsObj.MarketRange == FXIExecutionRangeOptionsObj.MarketRange &&
                    tmpFXIExecutionRangeOptionsObj.UseMarketRange == FXIExecutionRangeOptionsObj.UseMarketRange &&
                    tmpFXIExecutionRangeOptionsObj.FillAtMarketRange == FXIExecutionRangeOptionsObj.FillAtMarketRange)
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        

        #region public Properties

        /// <summary>
        /// Only the Ex string is serialized. After deserialization this list stays empty until it
        /// is set again.
        /// </summary>
        [XmlIgnore]
        public List<Organization> AvailableProviderList
        {
            get { return availableProviderList; }
            // The old list is cleared in place before being replaced. Any caller still holding the
            // previous list reference sees it emptied.
            set
            {
                availableProviderList.Clear();
                // A null value keeps the existing, now cleared, list, so the property getter never
                // returns null.
                if (value != null)
                    availableProviderList = value;
                availableProviderListEx = GetListForSerilization(availableProviderList);
            }
        }
        
        [XmlIgnore]
        public List<Organization> SelectedProviderList
        {
            get { return selectedProviderList; }
            set
            {
                selectedProviderList.Clear();
                if (value != null)
                    selectedProviderList = value;
                selectedProviderListEx = GetListForSerilization(selectedProviderList);
            }
        }

        /// <summary>
        /// Setting this string does not rebuild AvailableProviderList, so the two can disagree
        /// until the list is set again.
        /// </summary>
        public string AvailableProviderListEx
        {
            get { return availableProviderListEx; }
            set { availableProviderListEx = value; }
        }
        

        public string SelectedProviderListEx
        {
            get { return selectedProviderListEx; }
            set { selectedProviderListEx = value; }
        }

        [XmlIgnore]
        public List<Organization> RFSAvailableProviderList
        {
            get { return rfsAvailableProviderList; }
            set
            {
                // Same clear then replace rule as AvailableProviderList. Null leaves an empty
                // list.
                rfsAvailableProviderList.Clear();
                if (value != null)
                    rfsAvailableProviderList = value;
                rfsAvailableProviderListEx = GetListForSerilization(rfsAvailableProviderList);
            }
        }

        [XmlIgnore]
        public List<Organization> RFSSelectedProviderList
        {
            get { return rfsSelectedProviderList; }
            set
            {
                rfsSelectedProviderList.Clear();
                if (value != null)
                    rfsSelectedProviderList = value;
                rfsSelectedProviderListEx = GetListForSerilization(rfsSelectedProviderList);
            }
        }

        public string RFSAvailableProviderListEx
        {
            get { return rfsAvailableProviderListEx; }
            set { rfsAvailableProviderListEx = value; }
        }

        public string RFSSelectedProviderListEx
        {
            get { return rfsSelectedProviderListEx; }
            set { rfsSelectedProviderListEx = value; }
        }

        public List<Tenor> AvailableTenorList
        {
            get { return availableTenorList; }
            set { availableTenorList = value; }
        }

        public List<Tenor> SelectedTenorList
        {
            get { return selectedTenorList; }
            set { selectedTenorList = value; }
        }
        
        /// <summary>
        /// No Entries in book
        /// </summary>
        public int NoEntriesInBook
        {
            get
            {
                return noEntriesInBook;
            }
            set
            {
                noEntriesInBook = value;
            }
        }

        /// <summary>
        /// No Entries in bulletin board
        /// </summary>
        public int NoEntriesInBulletinBoard
        {
            get
            {
                return noEntriesInBulletinBoard;
            }
            set
            {
                noEntriesInBulletinBoard = value;
            }
        }

        /// <summary>
        /// Display Min size is the minimum amount (of dealt currency) that the client is allowed to show for a deal. If the user enters a amount smaller than this then the below Msg is displayed.
        /// "Dealt amount is below minimum size and will not configure"
        /// The amount is a finance Amount so could be "1M" or maybe "10K"
        /// </summary>
        [XmlIgnore]
        public Amount DisplayMinSize
        {
            // The synchronized accessors lock on this instance, but not every property uses them,
            // so the object as a whole is not guarded by one lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return displayMinSize;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                displayMinSize = value;
            }
        }

        /// <summary>
        /// Display Max size is the maximum amount (of dealt currency) that the client is allowed to show for a deal. If the user enters a amount larger than this then the below Msg is displayed.
        /// "Dealt amount is above maximum size and will not configure"
        /// The amount is a finance Amount so could be "1M" or maybe "10K"
        /// </summary>
        [XmlIgnore]
        public Amount DisplayMaxSize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return displayMaxSize;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                displayMaxSize = value;
            }
        }

        /// <summary>
        /// Used for display in the LHS. String array of sizes that appear below 1M and 5M.
        /// </summary>
        public string BuySellSizes
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return buySellSizes;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                buySellSizes = value;
            }
        }

        /// <summary>
        /// Used when first starting , or after clicking on Clear button. (Also the size unless otherwise changed).
        /// </summary>
        public string DefaultSize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return defaultSize;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                defaultSize = value;
            }
        }

        /// <summary>
        /// Used as the new buttom sizes when any of the Buy/Sell rate buttons is pressed. 
        /// </summary>
        public string LastDealtBidSize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                // A blank bid size is replaced by the current defaultSize and stored. Later
                // changes to DefaultSize then no longer affect it.
                if (lastDealtBidSize == null || lastDealtBidSize == "")
                    lastDealtBidSize = defaultSize;
                return lastDealtBidSize;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                lastDealtBidSize = value;
            }
        }

        /// <summary>
        /// Used as the new buttom sizes when any of the Buy/Sell rate buttons is pressed. 
        /// </summary>
        public string LastDealtOfferSize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                // A blank offer size is filled from defaultSize and stored, the same way as the
                // bid size.
                if (lastDealtOfferSize == null || lastDealtOfferSize == "")
                    lastDealtOfferSize = defaultSize;
                return lastDealtOfferSize;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                lastDealtOfferSize = value;
            }
        }

        /// <summary>
        /// Outright tenors correspond to the rows that apear in the Rate Panel UI. 
        /// </summary>
        public string OutrightTenors
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return outrightTenors;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                outrightTenors = value;
            }
        }

        /// <summary>
        /// Swap tenors correspond to the swap tenors that appear in the rate panel and Execution Panels. 
        /// </summary>
        public string SwapTenors
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return swapTenors;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                swapTenors = value;
            }
        }

        /// <summary>
        /// MarketRange is used to set the tolerance between the price shown on screen and the market, 
        /// so if the screen price is far away from the market then the rates will not be dealt. 
        /// </summary>
        public double MarketRange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return marketRange;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                marketRange = value;
            }
        }

        /// <summary>
        /// Fill at Market Range is the multiplication of Normal Market Range 
        /// when Fill at Market is clicked 
        /// </summary>
        public double FillAtMarketRange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return fillAtMarketRange;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                fillAtMarketRange = value;
            }
        }

        /// <summary>
        /// Position roll tenor, what tenor to roll to when doing position roll. 
        /// </summary>
        public string PositionRollTenor
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return positionRollTenor;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                positionRollTenor = value;
            }
        }

        /// <summary>
        /// Used to show the Price Tier sizes for BidTier Ask Tier. 
        /// </summary>
        public string PriceTiersSizes
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return priceTiersSizes;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                priceTiersSizes = value;
            }
        }
        

        /// <summary>
        /// No of Pip Tick that agent can edit in the spread tool
        /// </summary>
        public double QuickOrderPipTick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return quickOrderPipTick; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                quickOrderPipTick = value;
            }
        }
        
        /// <summary>
        /// Serialized as repeated FXIExecutionRangeList elements, one per option, rather than as a
        /// wrapping list element.
        /// </summary>
        [XmlElement("FXIExecutionRangeList", typeof(FXIExecutionRangeOptions))]
        public List<FXIExecutionRangeOptions> FXIExecutionRangeList
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                // The getter sorts in place by dealt size. A list set to null makes this throw,
                // and since reading the property reorders the stored list, callers should not rely
                // on insertion order.
                fxiExecutionRangeList.Sort(fxiExecutionRangeOptionComparer);
                return fxiExecutionRangeList;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                fxiExecutionRangeList = value;
            }
        }

        public double SalesDealerSpreadTick
        {
           
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return salesDealerSpreadTick; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                salesDealerSpreadTick = value;
            }
        }

        public bool AdjustMktRangeForTermCcyTrading
        {
            get
            {
                return adjustMktRangeForTermCcyTrading;
            }
            set
            {
                adjustMktRangeForTermCcyTrading = value;
            }
        }

        #endregion

    }

    /// <summary>
    /// Sorts the FXIExecutionRange based on DealtSize
    /// </summary>
    public class FXIExecutionRangeOptionComparer : Comparer<FXIExecutionRangeOptions>
    {
        public override int Compare(FXIExecutionRangeOptions x, FXIExecutionRangeOptions y)
        {
            if (x.DealtSize.AbsoluteAmount > y.DealtSize.AbsoluteAmount)
            {
                return 1;
            }
            else if (x.DealtSize.AbsoluteAmount < y.DealtSize.AbsoluteAmount)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }        
    }
}
