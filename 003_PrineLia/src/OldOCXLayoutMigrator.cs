/*
 * Rebuilds an ApplicationLayout object from the XML text of an older layout file.
 * GetMigratedLayout loads the text and finds each known section by its first descendant with a
 * given name. It turns each section into a layout object through GetDeserializedObject, which uses
 * XmlSerializer. MigrateFXTradingWindowLayout converts the main trading window, and each window in
 * the tab collection, into a two-column container. It places each views container by its row and
 * column indexes and repositions RFS trade tickets. Absent sections keep the values of a new
 * ApplicationLayout, and any exception during the conversion makes the whole result null.
 */
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PrineLia
{
    public class OldOCXLayoutMigrator
    {
        /// <summary>
        /// Read with no namespace resolver, so the old file's element names are matched without a
        /// prefix.
        /// </summary>
        private const string XPATH_FX_TRADING_WINDOW_LAYOUT = "/DealingViews/FXTradingWindowLayout";

        /// <summary>
        /// Returns null rather than a partial layout when any step throws; a null input string also
        /// ends there, through the first Replace call.
        /// </summary>
        public static ApplicationLayout GetMigratedLayout(string OldOCXLayoutFileContent)
        {
            ApplicationLayout OCXLayout = new ApplicationLayout();

            try
            {
                // Both declarations are removed because the text is then encoded as UTF-16 bytes,
                // and a remaining utf-8 declaration could conflict with those bytes when the
                // stream is loaded. Only these exact lowercase, double-quoted forms are removed.
                OldOCXLayoutFileContent = OldOCXLayoutFileContent.Replace("encoding=\"utf-16\"", string.Empty);
                OldOCXLayoutFileContent = OldOCXLayoutFileContent.Replace("encoding=\"utf-8\"", string.Empty);

                byte[] byteArray = Encoding.Unicode.GetBytes(OldOCXLayoutFileContent);

                MemoryStream stream = new MemoryStream(byteArray);
                XElement ICCElem = XElement.Load(stream);

                // Unlike the sections below, OrderEntryLayout is assigned even when absent;
                // GetDeserializedObject then returns null, which replaces the default object.
                XNode OrderEntryViewElem = ICCElem.Descendants("OrderEntryLayout").FirstOrDefault();
                OCXLayout.DealingViews.OrderEntryLayoutObj = GetDeserializedObject<OrderEntryLayout>(OrderEntryViewElem);

                XNode OrderStatusViewElem = ICCElem.Descendants("OrderStatusView").FirstOrDefault();
                if (OrderStatusViewElem != null)
                {
                    OCXLayout.OrderStatusView = GetDeserializedObject<OrderStatusViewLayout>(OrderStatusViewElem);
                }

                XNode MonitoringViewsElem = ICCElem.Descendants("MonitoringViews").FirstOrDefault();
                if (MonitoringViewsElem != null)
                {
                    OCXLayout.MonitoringViews = GetDeserializedObject<MonitoringViewsLayout>(MonitoringViewsElem);
                }

                // Descendants searches the whole tree, so SelectedTab, and likewise Size, Location
                // and WindowState below, are the first such elements in document order, whichever
                // section holds them; empty values are skipped.
                XElement selTabElem = ICCElem.Descendants("SelectedTab").FirstOrDefault();
                if ((selTabElem != null) && (string.IsNullOrEmpty(selTabElem.Value) == false))
                {
                    OCXLayout.DealingViews.SelectedTab = selTabElem.Value;
                }

                XNode sizeElem = ICCElem.Descendants("Size").FirstOrDefault();
                if (sizeElem != null)
                {
                    OCXLayout.Size = GetDeserializedObject<ViewSize>(sizeElem);
                }

                XNode locElem = ICCElem.Descendants("Location").FirstOrDefault();
                if (locElem != null)
                {
                    OCXLayout.Location = GetDeserializedObject<ViewLocation>(locElem);
                }

                XElement windowStateElem = ICCElem.Descendants("WindowState").FirstOrDefault();
                if ((windowStateElem != null) && (string.IsNullOrEmpty(windowStateElem.Value) == false))
                {
                    OCXLayout.WindowState = windowStateElem.Value;
                }

                // <AdvancedTradingEnabled>true</AdvancedTradingEnabled>
                string AdvacedTradingEnabled = XmlUtility.GetElementValueByXPath(ICCElem, "/DealingViews/AdvancedTradingEnabled", null);
                // A non-empty value that bool.TryParse rejects stores false; a missing or empty
                // element leaves the default untouched.
                if (string.IsNullOrEmpty(AdvacedTradingEnabled) == false)
                {
                    bool isAdvancedTradingEnabled = false;
                    bool.TryParse(AdvacedTradingEnabled, out isAdvancedTradingEnabled);
                    OCXLayout.DealingViews.AdvancedTradingEnabled = isAdvancedTradingEnabled;
                }

                // The main window becomes FXTradingWindowContainerLayoutObj, while windows under
                // FXTradingWindowTabCollection are appended to the tab collection below.
                XElement FXTradingWindowLayoutElem = XmlUtility.GetElementByXPath(ICCElem, XPATH_FX_TRADING_WINDOW_LAYOUT, null);
                OCXLayout.DealingViews.FXTradingWindowContainerLayoutObj = MigrateFXTradingWindowLayout(FXTradingWindowLayoutElem);

                // Migrate Subsequent TradingWindows - Tab1, Tab2 ....
                XElement FXTradingWindowTabCollectionElem = ICCElem.Descendants("FXTradingWindowTabCollection").FirstOrDefault();

                if (FXTradingWindowTabCollectionElem != null)
                {
                    // Descendants, not Elements, so window layouts nested at any depth under the
                    // collection are each migrated.
                    var FXTradingWindowLayoutElems = FXTradingWindowTabCollectionElem.Descendants("FXTradingWindowLayout");

                    if (FXTradingWindowLayoutElems != null)
                    {
                        foreach (var FXTradingWindowLayoutElemObj in FXTradingWindowLayoutElems)
                        {
                            FXTradingWindowContainerLayout FXTradingWindowLayoutObj = MigrateFXTradingWindowLayout(FXTradingWindowLayoutElemObj);

                            if (FXTradingWindowLayoutObj != null)
                            {
                                OCXLayout.DealingViews.FXTradingWindowContainerTabCollection.Add(FXTradingWindowLayoutObj);
                            }
                        }
                    }
                }

                // PanelLink could be linked to only one of the Views - in any of TradingWindows
                XElement PanelLinksElem = ICCElem.Descendants("DealingPanelLinks").FirstOrDefault();

                if (PanelLinksElem != null)
                {
                    // Every PanelLinkDetails under DealingPanelLinks is deserialized and appended
                    // in document order.
                    var PanelLinkDetailsIEnumerable = PanelLinksElem.Descendants("PanelLinkDetails");

                    if (PanelLinkDetailsIEnumerable != null)
                    {
                        foreach (var PanelLinkDetailsElem in PanelLinkDetailsIEnumerable)
                        {
                            PanelLinkDetails PanelLinkDetailsObj = GetDeserializedObject<PanelLinkDetails>(PanelLinkDetailsElem);

                            if (PanelLinkDetailsObj != null)
                            {
                                OCXLayout.DealingViews.DealingPanelLinks.Add(PanelLinkDetailsObj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catching everything here also covers exceptions thrown inside
                // MigrateFXTradingWindowLayout and GetDeserializedObject.
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at OldLayoutFileMigrator.GetMigratedLayout", ex);
                OCXLayout = null;
            }

            return OCXLayout;
        }

        /// <summary>
        /// Converts one old trading window element into a container holding two
        /// FXTradingWindowLayout entries, for column 0 and column 1. Each
        /// FXTradingViewsContainerLayout found under the element becomes an ESP views container,
        /// including those nested in RFSTradingWindowLayout. Each one is placed into one of the two
        /// entries by its ColumnIndex. A null element makes the first Descendants call throw, which
        /// the caller's catch turns into a null layout.
        /// </summary>
        private static FXTradingWindowContainerLayout MigrateFXTradingWindowLayout(XElement FXTradingWindowElement)
        {
            /* FXTradingWindow Definition
             
            <FXTradingWindowLayout>
                <FXTradingViewsContainerLayout>
                    ... Common Props (Floating, Size, Location, PanelLink, WindowState, TopMost) Ignored
                    <FXBoardLayout>
                        ...
                    </FXBoardLayout>
                </FXTradingViewsContainerLayout>
                <RFSTradingWindowLayout>
                    <FXTradingViewsContainerLayout>
                        ... Common Props Ignored ...
                        <FXChartLayout/>
                        <FullBookLayout/>
                        <LadderLayout/>
                        <PricesViewLayout/>
                        <RFSSpotOutrightViewLayout/>
                        <RFSSwapViewLayout/>
                        <Row 1
                    </FXTradingViewsContainerLayout>
                    <OrderTicketLayout>
                        <SelectedTab>Tab01</SelectedTab>
                        ...
                    </OrderTicketLayout>
                </RFSTradingWindowLayout>
            </FXTradingWindowLayout>

            */
            FXTradingWindowContainerLayout objLayout = new FXTradingWindowContainerLayout();

            // Setup RowDefs
            FXTradingWindowLayout RowDef0 = new FXTradingWindowLayout();
            FXTradingWindowLayout RowDef1 = new FXTradingWindowLayout();

            RowDef0.ColumnIndex = 0;
            RowDef1.ColumnIndex = 1;

            // Both column entries are always added, even when the old window had views in only one
            // column.
            objLayout.FXTradingWindowLayoutList.Add(RowDef0);
            objLayout.FXTradingWindowLayoutList.Add(RowDef1);

            // Name/ ID
            XElement NameElemObj = FXTradingWindowElement.Descendants("Name").FirstOrDefault();
            // Name and Id are taken from the first matching descendant anywhere under the window,
            // not only from direct children.
            if ((NameElemObj != null) && (string.IsNullOrEmpty(NameElemObj.Value) == false))
            {
                objLayout.Name = NameElemObj.Value;
            }

            XElement IDElem = FXTradingWindowElement.Descendants("Id").FirstOrDefault();
            if ((IDElem != null) && (string.IsNullOrEmpty(IDElem.Value) == false))
            {
                objLayout.Id = IDElem.Value;
            }

            // ESPTradingViewsContainerLayout
            var ESPTradingViewsContainerLayoutElemIEnumerable = FXTradingWindowElement.Descendants("FXTradingViewsContainerLayout");

            foreach (var ESPTradingViewsContainerLayoutElem in ESPTradingViewsContainerLayoutElemIEnumerable)
            {
                // A fresh RFS layout is built for every views container, but it is attached to the
                // result only when the container sits in row 0.
                ESPTradingViewsContainerLayout ESPTradingViewContainerLayoutObj = new ESPTradingViewsContainerLayout();

                RFSTradingWindowLayout RFSTradingWindowLayoutObj = new RFSTradingWindowLayout();

                // FloatingStatusElem
                bool isFloating = false;
                XElement FloatingStatusElem = ESPTradingViewsContainerLayoutElem.Descendants("Floating").FirstOrDefault();
                if ((FloatingStatusElem != null) && (string.IsNullOrEmpty(FloatingStatusElem.Value) == false))
                {
                    bool.TryParse(FloatingStatusElem.Value, out isFloating);
                }

                // Size, Location, TopMost and WindowState are copied only for floating containers;
                // a Floating value other than a valid boolean counts as docked, and docked
                // containers keep the defaults of a new object.
                if (isFloating == true)
                {
                    ESPTradingViewContainerLayoutObj.Floating = isFloating;

                    // SizeElem
                    XNode SizeElem = ESPTradingViewsContainerLayoutElem.Descendants("Size").FirstOrDefault();
                    if (SizeElem != null)
                    {
                        ESPTradingViewContainerLayoutObj.Size = GetDeserializedObject<ViewSize>(SizeElem);
                    }

                    // LocationElem
                    XNode LocationElem = ESPTradingViewsContainerLayoutElem.Descendants("Location").FirstOrDefault();
                    if (LocationElem != null)
                    {
                        ESPTradingViewContainerLayoutObj.Location = GetDeserializedObject<ViewLocation>(LocationElem);
                    }

                    // TopMostElem
                    XElement TopMostElem = ESPTradingViewsContainerLayoutElem.Descendants("TopMost").FirstOrDefault();
                    if ((TopMostElem != null) && (string.IsNullOrEmpty(TopMostElem.Value) == false))
                    {
                        bool isTopMost = false;
                        bool.TryParse(TopMostElem.Value, out isTopMost);
                        ESPTradingViewContainerLayoutObj.TopMost = isTopMost;
                    }

                    // WindowStateElem
                    XElement WindowStateElem = ESPTradingViewsContainerLayoutElem.Descendants("WindowState").FirstOrDefault();
                    if ((WindowStateElem != null) && (string.IsNullOrEmpty(WindowStateElem.Value) == false))
                    {
                        ESPTradingViewContainerLayoutObj.WindowState = WindowStateElem.Value;
                    }
                }

                // PanelLinkElem
                XElement PanelLinkElem = ESPTradingViewsContainerLayoutElem.Descendants("PanelLink").FirstOrDefault();
                if ((PanelLinkElem != null) && (string.IsNullOrEmpty(PanelLinkElem.Value) == false))
                {
                    PanelLinks panelLink;
                    // An unrecognised PanelLink value is ignored and the default link kept.
                    if (Enum.TryParse(PanelLinkElem.Value, out panelLink))
                    {
                        ESPTradingViewContainerLayoutObj.PanelLink = panelLink;
                    }
                }

                // FXBoardLayout
                XNode FXBoardLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("FXBoardLayout").FirstOrDefault();

                // Do not update default if FXBoardLayout is not Present [some ICCs might not have Defaults Composed]
                if (FXBoardLayoutElem != null)
                {
                    ESPTradingViewContainerLayoutObj.FXBoardLayoutObj = GetDeserializedObject<FXBoardLayout>(FXBoardLayoutElem);
                }

                // FullBookLayout
                XNode FullBookLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("FullBookLayout").FirstOrDefault();
                if (FullBookLayoutElem != null)
                {
                    ESPTradingViewContainerLayoutObj.FullBookLayoutObj = GetDeserializedObject<FullBookLayout>(FullBookLayoutElem);
                }

                // LadderLayout
                XNode LadderLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("LadderLayout").FirstOrDefault();
                if (LadderLayoutElem != null)
                {
                    ESPTradingViewContainerLayoutObj.LadderLayoutObj = GetDeserializedObject<LadderLayout>(LadderLayoutElem);
                }

                // FXChartLayout
                XNode FXChartLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("FXChartLayout").FirstOrDefault();
                if (FXChartLayoutElem != null)
                {
                    ESPTradingViewContainerLayoutObj.FXChartLayoutObj = GetDeserializedObject<FXChartLayout>(FXChartLayoutElem);
                }

                // PricesViewLayout
                XNode PricesViewLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("PricesViewLayout").FirstOrDefault();
                if (PricesViewLayoutElem != null)
                {
                    ESPTradingViewContainerLayoutObj.PricesViewLayoutObj = GetDeserializedObject<PricesViewLayout>(PricesViewLayoutElem);
                }

                // RFSSwapViewLayout
                XNode RFSSwapViewLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("RFSSwapViewLayout").FirstOrDefault();
                // Swap and spot outright views are stored on the RFS layout, not on the ESP
                // container.
                if (RFSSwapViewLayoutElem != null)
                {
                    RFSTradingWindowLayoutObj.RFSSwapViewLayoutObj = GetDeserializedObject<RFSSwapViewLayout>(RFSSwapViewLayoutElem);
                }

                // RFSSpotOutrightViewLayout
                XNode RFSSpotOutrightViewLayoutElem = ESPTradingViewsContainerLayoutElem.Descendants("RFSSpotOutrightViewLayout").FirstOrDefault();
                if (RFSSpotOutrightViewLayoutElem != null)
                {
                    RFSTradingWindowLayoutObj.RFSSpotOutrightViewLayoutObj = GetDeserializedObject<RFSSpotOutrightViewLayout>(RFSSpotOutrightViewLayoutElem);
                }

                // Row Index and Col index
                XElement RowIndexElem = ESPTradingViewsContainerLayoutElem.Descendants("RowIndex").FirstOrDefault();
                XElement ColumnIndexElem = ESPTradingViewsContainerLayoutElem.Descendants("ColumnIndex").FirstOrDefault();

                // A missing, empty or non-numeric index gives 0, so such a container is treated as
                // row 0, column 0.
                int RowIndexObj = 0;
                int ColumnIndexObj = 0;

                // All Other views will have Row, Col Index
                // Since Locations are presently Manged via Multiple TradingWindows
                if ((RowIndexElem != null) && (string.IsNullOrEmpty(RowIndexElem.Value) == false))
                {
                    int.TryParse(RowIndexElem.Value, out RowIndexObj);
                }

                if ((ColumnIndexElem != null) && (string.IsNullOrEmpty(ColumnIndexElem.Value) == false))
                {
                    int.TryParse(ColumnIndexElem.Value, out ColumnIndexObj);
                }

                // Row Index Mapped to Active View
                XElement ActiveViewElem = ESPTradingViewsContainerLayoutElem.Descendants("ActiveView").FirstOrDefault();

                // FXBoard survives only when ActiveView is absent; a present but unparseable value
                // makes Enum.TryParse set the enum's zero member instead.
                FXIViews activeView = FXIViews.FXBoard;
                if (ActiveViewElem != null)
                {
                    Enum.TryParse<FXIViews>(ActiveViewElem.Value, out activeView);
                }

                // There could be only one RFSTradingWindow, one FXTradingWindow
                if (IsRFSView(activeView))
                {
                    // An RFS active view is recorded on the RFS layout, and the ESP container is
                    // forced to docked, overriding any Floating flag read above; other views
                    // become the ESP container's own ActiveView.
                    RFSTradingWindowLayoutObj.ActiveView = activeView;
                    ESPTradingViewContainerLayoutObj.Floating = false; // Docked with RFSTradingWindow
                }
                else
                {
                    ESPTradingViewContainerLayoutObj.ActiveView = activeView;
                }

                // Mapped all Cases, Some dangling from OCX Not Present in Views (Price.aspx etc.)
                if ((RowIndexObj == 0) && (ColumnIndexObj == 0))
                {
                    // Only a row-0 container sets its column's toolbar: the RFS toolbar when its
                    // view is an RFS view, the FX toolbar otherwise. Containers in other rows, or
                    // at row 0 in a column other than 0 or 1, leave the toolbars unchanged.
                    RowDef0.ActiveView = IsRFSView(activeView) ? FXIViews.RFSTradeToolbar : FXIViews.FXTradeToolbar;
                }
                else if ((RowIndexObj == 0) && (ColumnIndexObj == 1))
                {
                    RowDef1.ActiveView = IsRFSView(activeView) ? FXIViews.RFSTradeToolbar : FXIViews.FXTradeToolbar;
                }

                ESPTradingViewContainerLayoutObj.RowIndex = RowIndexObj;

                bool isLayoutSetAtFXTrade = false;

                // Any column other than 0, for example 2 or a negative value, goes into RowDef1.
                if (ColumnIndexObj == 0)
                {
                    RowDef0.ESPTradingWindowLayoutObj.ESPTradingViewsContainerLayoutList.Add(ESPTradingViewContainerLayoutObj);

                    if (RowIndexObj == 0)
                    {
                        // A later row-0 container in the same column replaces the RFS layout
                        // attached by an earlier one.
                        RowDef0.RFSTradingWindowLayoutObj = RFSTradingWindowLayoutObj;
                        isLayoutSetAtFXTrade = true;
                    }
                }
                else
                {
                    RowDef1.ESPTradingWindowLayoutObj.ESPTradingViewsContainerLayoutList.Add(ESPTradingViewContainerLayoutObj);

                    if (RowIndexObj == 0)
                    {
                        RowDef1.RFSTradingWindowLayoutObj = RFSTradingWindowLayoutObj;
                        isLayoutSetAtFXTrade = true;
                    }
                }

                // Runs only when this container's RFS layout was just attached at row 0.
                if (isLayoutSetAtFXTrade == true)
                {
                    // RFS Trade Tickets are Moved in r1.0.0.55
                    // RFS Trade Tickets reside one level above in OrderTicket View
                    // FX Trades Reside Above them ..
                    foreach (RFSSpotOutrightTradeViewLayout layout in RFSTradingWindowLayoutObj.RFSSpotOutrightViewLayoutObj.RFSSpotOutrightTradeViewList)
                    {
                        if (layout != null)
                        {
                            // Spot outright tickets in column 1 move into column 0 at row 1, so a
                            // ticket at row 0, column 1 ends at row 1, column 0; tickets already
                            // in column 0 keep their position.
                            if (layout.ColumnIndex == 1)
                            {
                                layout.ColumnIndex = 0;
                                layout.RowIndex = 1;
                            }
                        }
                    }

                    foreach (RFSSwapTradeViewLayout layout in RFSTradingWindowLayoutObj.RFSSwapViewLayoutObj.RFSSwapTradeViewList)
                    {
                        if (layout != null)
                        {
                            // Every swap ticket, wherever it was, is moved to row 0, column 0.
                            layout.RowIndex = 0;
                            layout.ColumnIndex = 0;
                        }
                    }
                }
            }

            return objLayout;
        }

        /// <summary>
        /// Adds xmlns:xsi and xmlns:xsd declarations to the element when they are missing, then
        /// deserializes it as T with XmlSerializer. A null node yields default(T), which is null
        /// for reference types. The declarations are added to the loaded tree itself, so each call
        /// changes that element in place.
        /// </summary>
        private static T GetDeserializedObject<T>(XNode XNodeObj)
        {
            XElement layoutElement = XNodeObj as XElement;
            if (layoutElement != null && layoutElement.Attribute(XNamespace.Xmlns + "xsi") == null)
            {
                layoutElement.Add(new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"));
            }
            if (layoutElement != null && layoutElement.Attribute(XNamespace.Xmlns + "xsd") == null)
            {
                layoutElement.Add(new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"));
            }

            T objLayout = default(T);
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            if (XNodeObj != null)
            {
                // XmlSerializer throws InvalidOperationException when the element's name or
                // content does not fit T; through GetMigratedLayout's catch, that nulls the whole
                // migrated layout.
                objLayout = (T)serializer.Deserialize(XNodeObj.CreateReader());
            }

            return objLayout;
        }

        /// <summary>
        /// True for exactly three views, the RFS capsule and the two RFS ticket views. The result
        /// decides which toolbar a column gets and whether the active view is stored on the RFS
        /// layout or the ESP container.
        /// </summary>
        private static bool IsRFSView(FXIViews FXIView)
        {
            if ((FXIView == FXIViews.RFSCapsuleView) || (FXIView == FXIViews.RFSTicketSpotOutrightView) || (FXIView == FXIViews.RFSTicketSwapView))
            {
                return true;
            }

            return false;
        }
    }
}
