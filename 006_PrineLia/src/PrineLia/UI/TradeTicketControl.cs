/*
 * Builds the trade ticket panel for one trade and lets the user switch its content area between
 * the trade details, an optional MiFID view and a market snapshot view that is loaded on a
 * background worker. Initialize wires every button and creates the secondary views;
 * UpdateTradeTicketLayout sets which buttons show and how tall the content row is from the trade
 * type, the trade and the user permissions. The print paths build a second, black-on-white copy of
 * the control for the view currently shown and lay it out on a fixed page, or cut the snapshot
 * into several pages. An HTML path fills a per-trade-type template, and the snapshot can be saved
 * as CSV or copied to the clipboard as tab-separated text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Microsoft.Win32;

using PrineLia.UI;
using PrineLia.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionEffects;


namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for TradeTicketControl.xaml
    /// </summary>
    public partial class TradeTicketControl : UserControl
    {
        public const string RPT_GENERATED_TIME = "$RPT_GENERATED_TIME$";
        public const string COPY_RIGHT_TEXT = "$COPY_RIGHT_TEXT$";
        /// <summary>
        /// Footer timestamp pattern: short day name, day without padding, short month name,
        /// four-digit year and 24-hour time; Initialize appends " (UTC)" or " (Local)".
        /// </summary>
        public const string GENERATED_TIME_FORMAT = "ddd, d MMM yyyy HH:mm:ss";

        // Events
        public event EventHandler CloseButtonClicked;
        /// <summary>
        /// Both events are raised from the button handlers with this control as sender, so the
        /// hosting window decides how to print or close.
        /// </summary>
        public event EventHandler PrintButtonClicked;

        // Member variables
        private TradeTypes tradeType;
        /// <summary>
        /// The details view shown by default; its TradeId is what the HTML path checks to decide
        /// whether a trade has been loaded.
        /// </summary>
        private TradeTicketDetails tradeTicketDetails;
        /// <summary>
        /// Stays null unless the user has the MiFID permission when Initialize runs, so every use
        /// of it is guarded by a null check or by the view already being shown.
        /// </summary>
        private TradeTicketMiFIDDetails tradeTicketMiFIDDetails;

        /// <summary>
        /// Created in Initialize and shared by the snapshot query, the print paths, export and
        /// copy.
        /// </summary>
        private MarketSnapshotView marketSnapshotDetails;
        /// <summary>
        /// Null when the parameterless constructor is used; UpdateTradeTicketLayout checks for that
        /// before reading trade fields.
        /// </summary>
        private Trade tradeObj;
        /// <summary>
        /// Passed to the snapshot view when the on-screen snapshot is filled; the print copies pass
        /// false instead.
        /// </summary>
        private bool populateFarLegTradeDetails;

        /// <summary>
        /// Designer-friendly constructor with no trade: the type defaults to Spot and the details
        /// view is built without a trade type.
        /// </summary>
        public TradeTicketControl()
        {
            // This is required for VS WPF Designer to work!!!
            InitializeComponent();

            // Spot gives the 502 base height in GetHeight and a 286 content row in
            // UpdateTradeTicketLayout.
            tradeType = TradeTypes.Spot;
            tradeTicketDetails = new TradeTicketDetails();

            Initialize();
        }

        /// <summary>
        /// The trade and its type must be stored before Initialize, because the layout step inside
        /// it reads both to pick buttons and row height.
        /// </summary>
        public TradeTicketControl(Trade TradeObj, bool PopulateFarLegTradeDetails=false)
        {
            InitializeComponent();

            tradeType = TradeObj.TradeType;
            tradeObj = TradeObj;
            populateFarLegTradeDetails = PopulateFarLegTradeDetails;
            // TradeType returns the tradeType field set just above, so the details view is built
            // for this trade's type.
            tradeTicketDetails = new TradeTicketDetails(TradeType);

            Initialize();
        }

        /// <summary>
        /// Clone used for display without interaction: it does not call Initialize, so no click
        /// handlers are wired, no MiFID or snapshot view is created and the footer is copied
        /// instead of regenerated.
        /// </summary>
        public TradeTicketControl(TradeTicketControl Source)
        {
            InitializeComponent();

            this.tradeType = Source.TradeType;
            this.tradeObj = Source.tradeObj;
            this.tradeTicketDetails = new TradeTicketDetails(this.tradeType);
            // tradeType, tradeObj and the details view must be set before this call, because the
            // layout uses them to choose the MiFID button, the row height and the details rows.
            UpdateTradeTicketLayout();

            // Copying the footer keeps the source's original generation time rather than the time
            // the clone was made.
            this.textBlockTimeGenerated.Text = Source.textBlockTimeGenerated.Text;
            this.textBlockAppversion.Text = Source.textBlockAppversion.Text;
            this.textBlockCopyright.Text = Source.textBlockCopyright.Text;
                            
            // The new details view built above for the source's trade type is filled from the
            // source's details, so the two controls do not share a view.
            this.tradeTicketDetails.UpdateTradeTicketDetails(Source.tradeTicketDetails);
            this.tradeTicketDetails.UpdateTradeTicketLayout();
            this.radTransitionCtrl.Content = this.tradeTicketDetails;

            // Hide all buttons
            this.buttonCloseTop.Visibility = Visibility.Collapsed;
            this.buttonPrint.Visibility = Visibility.Collapsed;
            this.buttonClose.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Pulls brushes and styles from application resources by key; a missing key or wrong
        /// resource type yields null through the as casts instead of throwing. Any exception is
        /// logged, and steps after the failing one are not applied.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                this.Foreground = Application.Current.Resources["awForeColor"] as Brush;

                this.borderHeader.Background = Application.Current.Resources["ttHeaderBackground"] as Brush;

                this.textBlockTimeGeneratedHeader.Foreground = Application.Current.Resources["ttFooterForeground"] as Brush;
                this.textBlockTimeGenerated.Foreground = Application.Current.Resources["ttFooterForeground"] as Brush;
                this.textBlockCopyright.Foreground = Application.Current.Resources["ttFooterForeground"] as Brush;

                this.buttonClose.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
                this.buttonPrint.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
                this.buttonMktSnapshotDetails.Style = Application.Current.Resources["FXIImageButton"] as Style;
                this.buttonMiFIDDetails.Style = Application.Current.Resources["FXIImageButton"] as Style;
                this.buttonBackToTradeTicket.Style = Application.Current.Resources["FXIButtonStyle"] as Style;

                this.tradeTicketDetails.ApplyTheme();
                // Requires Initialize to have run, since marketSnapshotDetails is only created
                // there.
                this.marketSnapshotDetails.ApplyTheme();
            }
            catch ( Exception exc )
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Exception at TradeTicketControl.ApplyTheme. ", exc);
            }
        }

        /// <summary>
        /// Returns a fixed height by trade type: 502 by default, 502 + 26 = 528 for NDF, and 502 +
        /// 182 = 684 for Swap or NDS; every other type keeps 502.
        /// </summary>
        public double GetHeight()
        {
            double ht = 502;

            switch ( tradeType )
            {
              case BrameVan.Portable.GridAPI.TradeTypes.NDF:
                  ht += 26;
                break;

              case BrameVan.Portable.GridAPI.TradeTypes.Swap:
              case BrameVan.Portable.GridAPI.TradeTypes.NDS:
                  ht += 182;
                break;
            }

            return ht;
        }

        /// <summary>
        /// Builds a new control from the same trade, fills its content area with a print copy of
        /// whichever view is on screen, turns text black, hides every button and lays the result
        /// out on a white fixed page sized from this control's scroll extent.
        /// </summary>
        public FixedPage GetPrintDocument()
        {
            SolidColorBrush blackBrush = new SolidColorBrush(Colors.Black);
            // The new control runs Initialize, so it gets its own handlers, footer and secondary
            // views; its generated time is the moment of printing because that text is not copied
            // below.
            TradeTicketControl printTradeTicketCtrl = new TradeTicketControl(tradeObj);
            printTradeTicketCtrl.Foreground = blackBrush;

            // The branch follows the current content: details, MiFID or snapshot. If none matches,
            // the copy keeps the details view its constructor set up.
            if ( radTransitionCtrl.Content is TradeTicketDetails )
            {
                printTradeTicketCtrl.tradeTicketDetails.UpdateTradeTicketDetails(this.tradeTicketDetails);
                printTradeTicketCtrl.tradeTicketDetails.UpdatePrintTradeTicket();
                printTradeTicketCtrl.tradeTicketDetails.Foreground = blackBrush;
                printTradeTicketCtrl.radTransitionCtrl.Content = printTradeTicketCtrl.tradeTicketDetails;
            }
            else if ( radTransitionCtrl.Content is TradeTicketMiFIDDetails )
            {
                printTradeTicketCtrl.tradeTicketMiFIDDetails.Populate(tradeObj);
                printTradeTicketCtrl.tradeTicketMiFIDDetails.Foreground = blackBrush;
                printTradeTicketCtrl.radTransitionCtrl.Content = printTradeTicketCtrl.tradeTicketMiFIDDetails;
            }
            else if (radTransitionCtrl.Content is MarketSnapshotView)
            {
                // The rows are taken from the on-screen list box so the printout matches what was
                // queried; the as cast gives null if the source is not a List.
                List<MarketSnapshotRow> mktSnapshotRecords = marketSnapshotDetails.listBoxMktSnapshot.ItemsSource as List<MarketSnapshotRow>;
                // Far-leg details are never added on the printed snapshot, whatever this control
                // was created with.
                printTradeTicketCtrl.marketSnapshotDetails.PopulateData(mktSnapshotRecords, tradeObj, false);
                printTradeTicketCtrl.marketSnapshotDetails.Foreground = blackBrush;
                printTradeTicketCtrl.marketSnapshotDetails.UpdatePrintLayout();
                printTradeTicketCtrl.radTransitionCtrl.Content = printTradeTicketCtrl.marketSnapshotDetails;
            }

            printTradeTicketCtrl.textBlockAppversion.Text = this.textBlockAppversion.Text;
            printTradeTicketCtrl.textBlockCopyright.Text = this.textBlockCopyright.Text;

            printTradeTicketCtrl.textBlockTimeGeneratedHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeGenerated.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeZoneHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeZone.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockAppversionHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockAppversion.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockCopyright.Foreground = blackBrush;

            printTradeTicketCtrl.seperator12.Background = blackBrush;

            // A transparent header drops the themed header colour so the page prints on plain
            // white.
            printTradeTicketCtrl.borderHeader.Background = new SolidColorBrush(Colors.Transparent);

            // Hide all buttons
            printTradeTicketCtrl.buttonCloseTop.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonPrint.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonClose.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonBackToTradeTicket.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonExport.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonCopy.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.spBtnContainer.Visibility = Visibility.Collapsed;

            // The page is the scrolled content's full extent plus a 32-unit margin on each side,
            // so an extent of 600 by 400 gives a 664 by 464 page.
            double margin = 32;
            Size pageSize = new Size(scrollViewerTradeTicket.ExtentWidth + margin * 2, scrollViewerTradeTicket.ExtentHeight + margin * 2);
            // Both sides must be under 100 for the fallback, for example an extent of 0 by 0 that
            // gives 64 by 64; then a fixed 720 by 522 page is used.
            if ( pageSize.Width < 100 && pageSize.Height < 100 )
            {
                pageSize = new Size(720, 522);
            }

            FixedPage page = new FixedPage();
            page.Background = Brushes.White;
            page.Width = pageSize.Width;
            page.Height = pageSize.Height;
            page.Margin = new Thickness(margin);
            page.Children.Add(printTradeTicketCtrl);

            // The page is not in a visual tree, so measuring and arranging it here is what lets
            // the control render when the page is printed.
            page.Measure(pageSize);
            page.Arrange(new Rect(new Point(), pageSize));
            page.UpdateLayout();
      
            return page;
        }

        /// <summary>
        /// Wraps the page from GetPrintDocument for a FixedDocument, letting the page size itself
        /// to its content.
        /// </summary>
        public PageContent GetPrintPage()
        {
            PageContent PC = new PageContent();
            FixedPage page = GetPrintDocument();

            // NaN removes the explicit size set in GetPrintDocument so the page takes its size
            // from its content, with a fixed 100-unit margin instead of 32.
            page.Height = double.NaN;
            page.Width = double.NaN;
            page.Margin = new Thickness(100);

            PC.Child = page;
            return PC;
        }

        /// <summary>
        /// Prints the market snapshot across as many fixed pages as its height needs, by rendering
        /// the whole control once and showing a different vertical slice of it on each page.
        /// </summary>
        public FixedDocument GetMarketSnapshotPrintDocument()
        {
            FixedDocument fxDoc = new FixedDocument();

            SolidColorBrush blackBrush = new SolidColorBrush(Colors.Black);
            TradeTicketControl printTradeTicketCtrl = new TradeTicketControl(tradeObj);
            // An auto-height content row lets the snapshot list grow to its full length instead of
            // being clipped and scrolled.
            printTradeTicketCtrl.rowContent.Height = new GridLength(1, System.Windows.GridUnitType.Auto);

            printTradeTicketCtrl.Foreground = blackBrush;
            List<MarketSnapshotRow> mktSnapshotRecords = marketSnapshotDetails.listBoxMktSnapshot.ItemsSource as List<MarketSnapshotRow>;
            printTradeTicketCtrl.marketSnapshotDetails.PopulateData(mktSnapshotRecords, tradeObj, false);
            printTradeTicketCtrl.marketSnapshotDetails.Foreground = blackBrush;
            printTradeTicketCtrl.marketSnapshotDetails.UpdatePrintLayout();
            printTradeTicketCtrl.radTransitionCtrl.Content = printTradeTicketCtrl.marketSnapshotDetails;

            printTradeTicketCtrl.textBlockAppversion.Text = this.textBlockAppversion.Text;
            printTradeTicketCtrl.textBlockCopyright.Text = this.textBlockCopyright.Text;

            printTradeTicketCtrl.textBlockTimeGeneratedHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeGenerated.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeZoneHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockTimeZone.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockAppversionHeader.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockAppversion.Foreground = blackBrush;
            printTradeTicketCtrl.textBlockCopyright.Foreground = blackBrush;

            printTradeTicketCtrl.seperator12.Background = blackBrush;

            printTradeTicketCtrl.borderHeader.Background = new SolidColorBrush(Colors.Transparent);

            // Hide all buttons
            printTradeTicketCtrl.buttonCloseTop.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonPrint.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonClose.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonBackToTradeTicket.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonExport.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.buttonCopy.Visibility = Visibility.Collapsed;
            printTradeTicketCtrl.spBtnContainer.Visibility = Visibility.Collapsed;

            double marginH = 64;
            Size printableSize = new Size(1115, 756);
            Size pageSize = new Size(printableSize.Width, printableSize.Height);

            var d = printTradeTicketCtrl.gridRoot;
            // Measuring with infinite space yields the full unconstrained size of the content,
            // which is the height the paging loop must cover.
            d.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Perform actual layout (so that child elements are arranged) based on ActualSize
            d.Arrange(new Rect(new Point(0, 0), d.DesiredSize));
            Size sizeToRender = d.DesiredSize;

            // Each page is 1115 by 756 with a 64 margin, leaving a 987 by 628 canvas, so currentY
            // steps by 628: content 1500 high gives pages starting at 0, 628 and 1256, three in
            // all.
            double currentY = 0;
            while (currentY < sizeToRender.Height)
            {
                VisualBrush vrBrush = new VisualBrush(d);
                vrBrush.Stretch = Stretch.None;
                vrBrush.AlignmentX = System.Windows.Media.AlignmentX.Left;
                vrBrush.AlignmentY = System.Windows.Media.AlignmentY.Top;
                vrBrush.ViewboxUnits = System.Windows.Media.BrushMappingMode.Absolute;
                vrBrush.TileMode = System.Windows.Media.TileMode.None;
                // The viewbox starts at the current offset; with Stretch.None and top-left
                // alignment only the part that fits the 987 by 628 canvas shows, which is why the
                // step matches the canvas height and not the viewbox height.
                vrBrush.Viewbox = new Rect(0, currentY, pageSize.Width, pageSize.Height);

                PageContent PCcontent = new PageContent();
                FixedPage page = new FixedPage();

                ((System.Windows.Markup.IAddChild)PCcontent).AddChild(page); //Cast is needed as this method is implemented explicitly

                fxDoc.Pages.Add(PCcontent);

                page.Width = printableSize.Width;
                page.Height = printableSize.Height;

                Canvas newCanvas = new Canvas();
                // The canvas is the page size minus the margin on both sides: 1115 - 128 = 987
                // wide and 756 - 128 = 628 high.
                newCanvas.Margin = new Thickness(marginH);
                newCanvas.Width = pageSize.Width - marginH * 2;
                newCanvas.Height = pageSize.Height - marginH * 2;
                newCanvas.Background = vrBrush;

                page.Children.Add(newCanvas);

                // Advancing by the canvas height makes the next page begin exactly where this
                // page's visible slice ended.
                currentY += newCanvas.Height;
            }

            return fxDoc;
        }

        #region Html Print Export

        public string GetPrintDocument(string TradeTicketTemplate)
        {
            // Requires the details view to hold the trade; the returned string replaces the
            // template for the steps below.
            TradeTicketTemplate = tradeTicketDetails.GetPrintDocument(TradeTicketTemplate);
            
            TradeTicketTemplate = TradeTicketTemplate.Replace(RPT_GENERATED_TIME, textBlockTimeGenerated.Text);

            var copyRightText = textBlockCopyright.Text; 
            copyRightText = copyRightText.Substring(1);
            copyRightText = "&copy;" + copyRightText;

            TradeTicketTemplate = TradeTicketTemplate.Replace(COPY_RIGHT_TEXT, copyRightText);

            return TradeTicketTemplate;
        }

        /// <summary>
        /// Returns the finished HTML, or an empty string when no trade is loaded, the template for
        /// the trade type is empty, or any step throws; each of those cases is logged.
        /// </summary>
        public string GetHtmlPrintDocument()
        {
            string htmlContent = string.Empty;
            // A blank TradeId on the details view means no trade was loaded, so there is nothing
            // to print.
            if ( string.IsNullOrWhiteSpace(tradeTicketDetails.TradeId) )
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, LogLevels.Warning, "TradeTicketControl is not populated with Trade");
                return htmlContent;
            }

            try
            {
                // The template is chosen by this control's trade type, so each type has its own
                // HTML layout.
                string htmlTradeTicketTemplate = HtmlTradeTicketPrinter.Instance().GetTradeTicketPrintTemplate(TradeType);
                if ( !string.IsNullOrEmpty(htmlTradeTicketTemplate) )
                {
                    htmlContent = GetPrintDocument(htmlTradeTicketTemplate);

                    // Replace Application logo
                    htmlContent = htmlContent.Replace("$APP_LOGO$", ApplicationInfo.ApplicatiionTitle);
                }
                else
                {
                    MessageLogger.Instance.LogMessage("TradeTicket template is empty for Trade " + tradeTicketDetails.TradeId);
                }
            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, leaving htmlContent as it was before the
                // failing step.
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, LogLevels.Error, "Failed to generate Print Document");
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, LogLevels.Warning, e.ToString());
            }

            return htmlContent;
        }

        #endregion

        // Member functions
        public static TradeTicketControl CreateTradeTicketControl(Trade TradeObj, bool PopulateFarLegTradeDetails = false)
        {
            // The constructor builds an empty details view and sets it as content; both are
            // replaced here by a details view created from the trade.
            TradeTicketControl control = new TradeTicketControl(TradeObj, PopulateFarLegTradeDetails);

            // Populate trade details
            control.tradeTicketDetails = TradeTicketDetails.CreateTradeTicketDetails(TradeObj);
            // Only filled when the user had the MiFID permission at construction, as the view is
            // null otherwise.
            if ( control.tradeTicketMiFIDDetails != null )
            {
                control.tradeTicketMiFIDDetails.Populate(TradeObj);
            }

            // The layout must run on the new details view, because the layout step in Initialize
            // ran on the one that was just replaced.
            control.tradeTicketDetails.UpdateTradeTicketLayout();
            control.radTransitionCtrl.Content = control.tradeTicketDetails;

            return control;
        }

        /// <summary>
        /// Shared setup for the parameterless and trade constructors: layout, footer text, click
        /// handlers, default content and the secondary views, in that order.
        /// </summary>
        private void Initialize()
        {
            // Runs before the secondary views exist; the layout step does not touch them, so this
            // order works.
            UpdateTradeTicketLayout();

            var optionsObj = AppData.OptionsObj as Options;
            string generatedDateStr = string.Empty;
            // The footer time follows the application time-zone option: UTC time tagged " (UTC)",
            // otherwise local time tagged " (Local)".
            if (optionsObj.FXIOptionsObj.ApplicationTimeZone == BrameVan.Portable.GlobalData.ApplicationTimeZones.UTC)
            {
                var currentTimeInUtc = CommonUtils.GetCurrentDateTimeInUtc();
                generatedDateStr = currentTimeInUtc.ToString(GENERATED_TIME_FORMAT) + " (UTC)";
            }
            else
            {
                var currentTime = CommonUtils.GetCurrentDateTime();
                generatedDateStr = currentTime.ToString(GENERATED_TIME_FORMAT) + " (Local)";
            }

            this.textBlockTimeGenerated.Text = generatedDateStr;
            this.textBlockAppversion.Text = ApplicationInfo.ApplicatiionVersion;
            this.textBlockCopyright.Text = ApplicationInfo.CopyrightText;

            // All click handlers are wired here, which is why the cloning constructor, which skips
            // Initialize, produces a control whose buttons do nothing.
            this.buttonPrint.Click += new RoutedEventHandler(OnPrintClick);
            this.buttonClose.Click += new RoutedEventHandler(OnCloseClick);
            this.buttonCloseTop.Click += new RoutedEventHandler(OnCloseClick);
            this.buttonMiFIDDetails.Click += new RoutedEventHandler(OnMiFIDDetailsClick);
            this.buttonMktSnapshotDetails.Click += new RoutedEventHandler(OnMktSnapshotDetailsClick);
            this.buttonBackToTradeTicket.Click += new RoutedEventHandler(OnBackToTradeTicketClick);
            this.buttonExport.Click += new RoutedEventHandler(OnExportClick);
            this.buttonCopy.Click += new RoutedEventHandler(OnCopyClick);

            // The details view is the starting content; the MiFID and snapshot views are only
            // shown by their buttons.
            this.radTransitionCtrl.Content = this.tradeTicketDetails;

            // The MiFID view exists only with the permission; OnMiFIDDetailsClick returns early
            // when it is null.
            if (AppData.UserPermissionsObj.ShowMifid)
            {
                tradeTicketMiFIDDetails = new TradeTicketMiFIDDetails();
            }

            // Created unconditionally, so ApplyTheme, the snapshot query and the print, export and
            // copy paths can use it on a control built this way.
            marketSnapshotDetails = new MarketSnapshotView();
            marketSnapshotDetails.UpdateTradeTicketLayout();
        }

        /// <summary>
        /// Main-view button state: the main button row shows, and the back, export and copy buttons
        /// hide.
        /// </summary>
        private void ShowTradeTicket()
        {
            spBtnContainer.Visibility = Visibility.Visible;
            buttonBackToTradeTicket.Visibility = Visibility.Collapsed;
            buttonExport.Visibility = Visibility.Collapsed;
            buttonCopy.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// MiFID-view button state: only the back button shows.
        /// </summary>
        private void ShowMiFID()
        {
            buttonBackToTradeTicket.Visibility = Visibility.Visible;
            spBtnContainer.Visibility = Visibility.Collapsed;
            buttonExport.Visibility = Visibility.Collapsed;
            buttonCopy.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Snapshot-view button state: back, export and copy show, the main button row hides.
        /// </summary>
        private void ShowMarketSnapshot()
        {
            buttonCopy.Visibility = Visibility.Visible;
            buttonExport.Visibility = Visibility.Visible;
            buttonBackToTradeTicket.Visibility = Visibility.Visible;
            spBtnContainer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets button visibility and content-row height from the current trade, type and
        /// permissions, and refreshes the details view's layout. Exceptions are logged and stop the
        /// remaining steps.
        /// </summary>
        private void UpdateTradeTicketLayout()
        {
            try
            {
                // All four conditions must hold: permission, a type other than Spot, a trade, and
                // regulation info on it. This step only ever shows the button; it never hides it.
                if (AppData.UserPermissionsObj.ShowMifid
                    && tradeType != TradeTypes.Spot
                    && tradeObj != null
                    && tradeObj.MifidRegulationInfoObj != null)
                {
                    buttonMiFIDDetails.Visibility = Visibility.Visible;
                }

                // The snapshot button is shown by default and only hidden in the case tested next.
                buttonMktSnapshotDetails.Visibility = Visibility.Visible;

                // Hidden when the trade id differs from the order id and the user lacks the
                // snapshot permission; with no trade the button stays visible.
                if (tradeObj != null && tradeObj.TradeId != tradeObj.OrderId
                    && !AppData.UserPermissionsObj.ShowMarketSnapshot)
                {
                    buttonMktSnapshotDetails.Visibility = Visibility.Collapsed;
                }
                
                tradeTicketDetails.UpdateTradeTicketLayout();

                // Spot gets a 286 row and Swap or NDS a 468 row; other types such as NDF keep the
                // row height they already had.
                switch (tradeType)
                {
                    case TradeTypes.Spot:
                        rowContent.Height = new GridLength(286);
                        break;

                    case TradeTypes.Swap:
                    case TradeTypes.NDS:
                        rowContent.Height = new GridLength(468);
                        break;
                }
            }
            catch ( Exception exc )
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Exception at UpdateTradeTicketLayout", exc);
            }
        }

        private void OnViewMktSnapshotClicked(object sender, RoutedEventArgs e)
        {
            buttonMktSnapshotDetails.IsEnabled = false;
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += marketSnapshotDetails.QueryMarketSnapShotAsync;
            bgWorker.RunWorkerCompleted += OnMarketSnapShotQueryCompleted;
            bgWorker.RunWorkerAsync(tradeObj);

        }

        // Properties
        public TradeTypes TradeType
        {
            get
            {
                return tradeType;
            }
        }

        /// <summary>
        /// True only while the snapshot view is the current content, so callers can tell which view
        /// a print will copy.
        /// </summary>
        public bool IsMarketSnapshotView
        {
            get
            {
                return radTransitionCtrl.Content is MarketSnapshotView;
            }
        }

        // UI event handling
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            // raise event
            if ( PrintButtonClicked != null )
            {
                PrintButtonClicked(this, e);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // raise event
            if ( CloseButtonClicked != null )
            {
                CloseButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Returns to the details view; sliding right-to-left mirrors the left-to-right slide used
        /// when leaving it.
        /// </summary>
        private void OnBackToTradeTicketClick(object sender, RoutedEventArgs e)
        {
            ShowTradeTicket();
            slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.RightToLeft;
            radTransitionCtrl.Content = this.tradeTicketDetails;
        }

        /// <summary>
        /// Starts the snapshot query for this trade off the UI thread; the view is only switched in
        /// OnMarketSnapShotQueryCompleted once rows come back.
        /// </summary>
        private void OnMktSnapshotDetailsClick(object sender, RoutedEventArgs e)
        {
            buttonMktSnapshotDetails.IsEnabled = false;
            // The button stays disabled until the completion handler's finally block, so a second
            // query cannot start while one is running.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += marketSnapshotDetails.QueryMarketSnapShotAsync;
            bgWorker.RunWorkerCompleted += OnMarketSnapShotQueryCompleted;
            bgWorker.RunWorkerAsync(tradeObj);
        }

        /// <summary>
        /// Writes the loaded snapshot to a user-chosen CSV file: four quoted header lines for trade
        /// id, currency pair and value date, a blank line, a column header, then one quoted row per
        /// snapshot record.
        /// </summary>
        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            List<MarketSnapshotRow> mktSnapshotRecords = marketSnapshotDetails.GetMarketSnapshot();
            if (mktSnapshotRecords == null || mktSnapshotRecords.Count <= 0)
            {
                throw new InvalidOperationException("Market snapshot is not availble");
            }

            try
            {
                SaveFileDialog fileDlg = new SaveFileDialog();
                fileDlg.FilterIndex = 1;
                fileDlg.DefaultExt = ".csv";
                fileDlg.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                fileDlg.AddExtension = true;
                fileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                fileDlg.ValidateNames = true;
                fileDlg.RestoreDirectory = true;
                fileDlg.Title = "Save File";
                string fileName = "MarketSnapshot";
                // The default name is "MarketSnapshot-" followed by the current UTC date as
                // dd-MMM-yy, an underscore and the UTC time as HH:mm:ss with the colons removed,
                // giving six digits.
                string dateStr = Formatter.FormatDateTime(CommonUtils.GetCurrentDateTimeInUtc().ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"), "yyyy-MM-dd HH:mm:ss:fff G\\MT", "dd-MMM-yy");
                dateStr +="_" + Formatter.FormatDateTime(CommonUtils.GetCurrentDateTimeInUtc().ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"), "yyyy-MM-dd HH:mm:ss:fff G\\MT", "HH:mm:ss").Replace(":", String.Empty);
              
                fileName += "-" + dateStr;
                fileDlg.FileName = fileName;

                // Nothing is written unless the dialog returns true; a cancelled or null result
                // falls back to false.
                if (fileDlg.ShowDialog().GetValueOrDefault(false) == true)
                {
                    using (Stream stream = fileDlg.OpenFile())
                    {
                        StreamWriter strmWtr = new StreamWriter(stream);
                        strmWtr.WriteLine("\"Market Snapshot\"");
                        strmWtr.WriteLine("\"Trade ID: {0}\"", tradeObj.TradeId);
                        strmWtr.WriteLine("\"CCY Pair: {0}\"", tradeObj.CcyPair);
                        strmWtr.WriteLine("\"Value Date: {0}\"", tradeObj.DisplayValueDate);
                        strmWtr.WriteLine(string.Empty);
                        // Ten columns, mirrored bid and offer sides: time stamp, provider, size,
                        // tier and rate for the bid, then rate, tier, size, provider and time
                        // stamp for the offer.
                        strmWtr.WriteLine("\"Time Stamp\",\"Provider\",\"Bid Size\",\"Tier\",\"Bid Rate\",\"Offer Rate\",\"Tier\",\"Offer Size\",\"Provider\",\"Time Stamp\"");

                        // Add Data
                        foreach (MarketSnapshotRow row in mktSnapshotRecords)
                        {
                            strmWtr.WriteLine("\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\",\"{9}\"",row.DisplayBidTimeStamp, row.BidProvider, row.DisplayBidSize, row.BidTier, row.DisplayBidRate, row.DisplayOfferRate, row.OfferTier, row.DisplayOfferSize, row.OfferProvider, row.DisplayOfferTimeStamp);
                        }

                        // The writer is closed before the stream so its buffered text is flushed
                        // to the file.
                        strmWtr.Close();
                        stream.Close();
                    }

                    // After saving, a yes/no alert asks whether to open the file, with Yes as the
                    // default button.
                    var msg = MessageDisplayUtils.Instance.GetDisplayText("ID_OPEN_DOWNLOADEDFILE");
                    var caption = MessageDisplayUtils.Instance.GetDisplayText("ID_PRODUCT_TITLE");
                    FXIAlertWindow alertWnd = new FXIAlertWindow(caption, msg, AlertImages.Information);
                    alertWnd.Height = 120;
                    alertWnd.Owner = System.Windows.Application.Current.MainWindow;
                    alertWnd.IsTopmost = true;
                    alertWnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The file is opened only when the alert closes with a true dialog result,
                    // using the name chosen in the save dialog.
                    alertWnd.Closed += (obj, args) =>
                        {
                            if (args.DialogResult == true)
                            {
                                ProcessLauncher.OpenExcel(fileDlg.FileName);
                            }
                        };

                    alertWnd.ShowValidationError(null, ValidationErrorWindowButtons.YesNo, ValidationErrorWindowButtons.Yes);
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Failed to export market snapshot", exc);
            }
        }

        /// <summary>
        /// Builds the same content as the CSV export with tabs between quoted fields and puts it on
        /// the clipboard; with no rows it returns without doing anything.
        /// </summary>
        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            List<MarketSnapshotRow> mktSnapshotRecords = marketSnapshotDetails.GetMarketSnapshot();
            if (mktSnapshotRecords == null || mktSnapshotRecords.Count <= 0)
            {
                return;
            }

            try
            {
                using (StringWriter strmWtr = new StringWriter())
                {
                    strmWtr.WriteLine("\"Market Snapshot\"");
                    strmWtr.WriteLine("\"Trade ID: {0}\"", tradeObj.TradeId);
                    strmWtr.WriteLine("\"CCY Pair: {0}\"", tradeObj.CcyPair);
                    strmWtr.WriteLine("\"Value Date: {0}\"", tradeObj.DisplayValueDate);
                    strmWtr.WriteLine(string.Empty);
                    // Tab separators let the copied text paste into spreadsheet columns.
                    strmWtr.WriteLine("\"Time Stamp\"\t\"Provider\"\t\"Bid Size\"\t\"Tier\"\t\"Bid Rate\"\t\"Offer Rate\"\t\"Tier\"\t\"Offer Size\"\t\"Provider\"\t\"Time Stamp\"");

                    // Add Data
                    foreach (MarketSnapshotRow row in mktSnapshotRecords)
                    {
                        strmWtr.WriteLine("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"", row.DisplayBidTimeStamp, row.BidProvider, row.DisplayBidSize, row.BidTier, row.DisplayBidRate, row.DisplayOfferRate, row.OfferTier, row.DisplayOfferSize, row.OfferProvider, row.DisplayOfferTimeStamp);
                    }

                    // The clipboard gets the complete text here; the flush and close that follow
                    // do not change what was copied.
                    Clipboard.SetText(strmWtr.ToString());

                    strmWtr.Flush();
                    strmWtr.Close();
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Failed to copy market snapshot", exc);
            }
        }

        /// <summary>
        /// Switches to the MiFID view, which only exists when the user had the MiFID permission at
        /// construction.
        /// </summary>
        private void OnMiFIDDetailsClick(object sender, RoutedEventArgs e)
        {
            if ( tradeTicketMiFIDDetails == null )
            {
                return;
            }

            ShowMiFID();
            slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.LeftToRight;
            radTransitionCtrl.Content = this.tradeTicketMiFIDDetails;
        }

        /// <summary>
        /// Runs when the background query finishes: shows the snapshot view if rows came back, or
        /// reports on the enclosing report window when none did.
        /// </summary>
        private void OnMarketSnapShotQueryCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // If the worker failed, reading Result rethrows its error, which lands in the
                // catch below and is logged.
                var snapshots = e.Result as List<MarketSnapshotRow>;
                if (snapshots == null || snapshots.Count <= 0)
                {
                    // Null or empty results leave the current view in place and show an error
                    // message on the report window that contains this control.
                    var reportWindow = UIHelpers.FindParent<FXIReportWindow>(this);
                    reportWindow.DisplayStaticMessage("Market snapshot is unavailble", MesssageDisplayTypes.Error);
                    return;
                }

                // The far-leg flag from construction decides whether far-leg details are shown on
                // screen.
                marketSnapshotDetails.PopulateData(snapshots, tradeObj, populateFarLegTradeDetails);
                ShowMarketSnapshot();
                slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.LeftToRight;
                radTransitionCtrl.Content = this.marketSnapshotDetails;
            }
            catch ( Exception exc )
            {
                MessageLogger.Instance.LogException(MessageLogTypes.General, "Trade Ticket Control - Market Snapshot Query", exc);
            }
            finally
            {
                // Re-enables the snapshot button in every case, including empty results and
                // exceptions, so the user can query again.
                buttonMktSnapshotDetails.IsEnabled = true;
            }
        }
    }
}
