using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BrameVan.Common.Utils;
using BrameVan.Common.RefData;
using BrameVan.Common.Data;

using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;


namespace PrineLia.UI
{
    public class FXPriceGridFullBook : FXPriceGrid
    {
        private const double GRID_HEIGHT = 269.0;
        private const double BOOK_DEPTH_GRID_HEIGHT = 134.5;
        private const double ROW_HEIGHT = 31.875;
        private const int STANDARD_ROW_COUNT = 4;   // this sets the minimum number of rows that needs to be present

        private bool isAttached = true;     // this flag determines whether the dealing view window is in attached / tear off mode

        public event EventHandler<ViewsChangedEventArgs> ViewsChanged;

        /// <summary>
        /// Create an instance of the control
        /// </summary>
        /// <param name="ProviderList">The providers of the prices</param>
        public FXPriceGridFullBook(List<String> ProviderList)
            : base(FXIViews.FullBook, 1, ProviderList)
        {
            this.bookDepthPriceControlContainer.Children.Clear();
            this.priceControlScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);

            // add 2 control for top of the book 
            int rowIndex = 0;
            String viewUId = GetUID(rowIndex);
            FXPriceControlBase bidControlTOB = CreatePriceControl(true, viewUId, true, rowIndex);
            FXPriceControlBase offerControlTOB = CreatePriceControl(true, viewUId, false, rowIndex);
            this.AddPriceControls(bidControlTOB, offerControlTOB, true, rowIndex);

            // add spread control
            this.CreateSpreadControl(rowIndex, bidControlTOB);
        }

        /// <summary>
        /// Called in respond to tear off state change
        /// </summary>
        public void ApplyTearOffStateChange(bool IsAttached)
        {
            this.isAttached = IsAttached;
            ApplyLayoutChange();
        }

        /// <summary>
        /// Set the number of rows displayed in the book
        /// </summary>
        /// <param name="BookDepth">The number of rows to be displayed</param>
        protected override void SetBookDepth(int BookDepth)
        {
            // The BookDepth argument is ignored; depth always comes from the selected pair's
            // options via GetBookRows, so callers passing 1 still get the configured depth.
            BookDepth = GetBookRows();
            this.BookDepth = BookDepth;
            
            // one row is displayed as the top of the book so every row over 1 is a book row.
            int wantedBookRowSize = BookDepth - 1;

            if (wantedBookRowSize > bookDepthPriceControlContainer.RowDefinitions.Count)    // adding rows
            {
                List<String> newViewIds = new List<String>();
                // New rows are appended from the current count, so existing rows and their view
                // ids are kept and only the missing indices get controls.
                for (int e = bookDepthPriceControlContainer.RowDefinitions.Count; e < wantedBookRowSize; e++)
                {
                    this.bookDepthPriceControlContainer.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(1.0, GridUnitType.Star),
                        MinHeight = ROW_HEIGHT
                    });
                    
                    // represents the row e.g. book index
                    int bookRowIndex = e + 1;
                    bool topOfTheBookControl = false;
                    String viewUId = GetUID(bookRowIndex);
                    FXPriceControlBase bidControlBook = CreatePriceControl(topOfTheBookControl, viewUId, true, bookRowIndex);
                    FXPriceControlBase offerControlBook = CreatePriceControl(topOfTheBookControl, viewUId, false, bookRowIndex);

                    AddPriceControls(bidControlBook, offerControlBook, topOfTheBookControl, bookRowIndex);
                    newViewIds.Add(viewUId);
                }

                if (ViewsChanged != null)
                {
                    ViewsChanged(this, new ViewsChangedEventArgs()
                    {
                        EventType = ViewsChangedEventType.Added,
                        NewViewIds = newViewIds
                    });
                }
            }
            else if (wantedBookRowSize < bookDepthPriceControlContainer.RowDefinitions.Count)  // removing rows
            {
                List<String> oldViewIds = new List<String>();
                int initialRowSize = bookDepthPriceControlContainer.RowDefinitions.Count;
                // The children are snapshotted first because removing from the Children collection
                // while enumerating it would throw.
                UIElement[] objs = bookDepthPriceControlContainer.Children.OfType<UIElement>().ToArray();
                // Rows are removed from the last one down so RemoveAt never shifts the index of a
                // row still to be removed.
                for (int e = initialRowSize - 1; e >= wantedBookRowSize; e--)
                {
                    // remove the price control
                    foreach (UIElement obj in objs)
                    {
                        if (Grid.GetRow(obj) == e)
                        {
                            this.bookDepthPriceControlContainer.Children.Remove(obj);
                        }
                    }

                    // GetUID is called with the book index e + 1 used when the row was added,
                    // so the id reported here is the one stored for this row.
                    oldViewIds.Add(GetUID(e + 1));

                    // remove the row
                    this.bookDepthPriceControlContainer.RowDefinitions.RemoveAt(e);
                }

                if (ViewsChanged != null)
                {
                    ViewsChanged(this, new ViewsChangedEventArgs()
                    {
                        EventType = ViewsChangedEventType.Deleted,
                        OldViewIds = oldViewIds
                    });
                }
            }


            // Layout is reapplied even when the row count is unchanged, so a depth change always
            // resizes the sections.
            ApplyLayoutChange();
        }

        /// <summary>
        /// Add the price control to the row specified
        /// </summary>
        /// <param name="BidControl">Bid Control</param>
        /// <param name="OfferControl">Offer Control</param>
        /// <param name="BookIndex">Index at which this price controls will be added</param>
        protected override void AddPriceControls(FXPriceControlBase BidControl, FXPriceControlBase OfferControl, bool TOBControl, int BookIndex)
        {
            int rowIndex = 0;
            if(TOBControl)
            {
                Grid.SetRow(BidControl, rowIndex);
                // Top of book controls span two rows of the top of book container.
                Grid.SetRowSpan(BidControl, 2);
                Grid.SetColumn(BidControl, 0);
                InitializePriceControl(BidControl);
                this.tobPriceControlContainer.Children.Add(BidControl);

                Grid.SetRow(OfferControl, rowIndex);
                Grid.SetRowSpan(OfferControl, 2);
                Grid.SetColumn(OfferControl, 1);
                InitializePriceControl(OfferControl);
                this.tobPriceControlContainer.Children.Add(OfferControl);
            }
            else
            {
                // rows are zero based however the book index begins at 1 as the top of the book is 0
                rowIndex = BookIndex - 1;
                Grid.SetRow(BidControl, rowIndex);
                Grid.SetColumn(BidControl, 4);
                InitializePriceControl(BidControl);
                this.bookDepthPriceControlContainer.Children.Add(BidControl);

                Grid.SetRow(OfferControl, rowIndex);
                Grid.SetColumn(OfferControl, 5);
                InitializePriceControl(OfferControl);
                this.bookDepthPriceControlContainer.Children.Add(OfferControl);
            }
        }

        /// <summary>
        /// Handle ccy pair change
        /// </summary>
        protected override void HandleCcyPairChange()
        {
            base.HandleCcyPairChange();
            SetBookDepth(1);
        }

        /// <summary>
        /// Handle settings change
        /// </summary>
        public override void ApplySettings()
        {
            base.ApplySettings();
            SetBookDepth(1);
        }

        /// <summary>
        /// Called when the control size has been changed
        /// </summary>
        /// <param name="sender">Send of the call</param>
        /// <param name="e">SizeChangedEventArgs</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ApplyLayoutChange();
        }

        /// <summary>
        /// Initialize the price control object
        /// </summary>
        private void InitializePriceControl(FXPriceControlBase PriceControl)
        {
            // Initialize runs before the controls are added to the container.
            PriceControl.Initialize();
            
            try
            {
                // Unsubscribing first means a control initialized more than once still raises
                // OnOrderRequested only once.
                PriceControl.OrderRequested -= new System.EventHandler(OnOrderRequested);
            }
            catch (Exception)
            {
                // prevent multiple subscription
            }
            finally
            {
                PriceControl.OrderRequested += new System.EventHandler(OnOrderRequested);
            }
        }


        /// <summary>
        /// Get the number of book rows for the selected ccy
        /// </summary>
        /// <returns></returns>
        private int GetBookRows()
        {
            // Stays 1, meaning top of book only, when no pair is selected or the pair has no
            // options.
            int bookRows = 1;
            if (!String.IsNullOrWhiteSpace(selectedCcyPair))
            {
                FXICcyPairOptions ccyOption = this.userOptions.FXIOptionsObj.GetFXICcyPairOptions(selectedCcyPair);
                if (ccyOption != null)
                {
                    bookRows = ccyOption.PricePanelOptionsObj.NoEntriesInBook;
                }
            }

            return bookRows;
        }

        /// <summary>
        /// Applies layout changes depending on the number of book rows
        /// depending on the whether the dealing view is attached
        /// </summary>
        private void ApplyLayoutChange()
        {
            // Skipped until the scroll viewer has been measured, since a zero height would give
            // zero section heights; UpdateLayout still runs.
            if (this.priceControlScrollViewer.ActualHeight > 0)
            {
                int numRows = this.bookDepthPriceControlContainer.RowDefinitions.Count;
                Double displayHeight = Math.Abs(this.priceControlScrollViewer.ActualHeight);

                // The height is split evenly between top of book and book depth unless the rule
                // below applies.
                Double tobSplitSize = displayHeight / 2;
                Double bookSplitSize = tobSplitSize;

                Double height = numRows * ROW_HEIGHT;
                
                // require the use of scroll bar to show the book depth
                if (!isAttached && numRows >= 8 && bookSplitSize > height)
                {
                    tobSplitSize = displayHeight * 0.3;
                    bookSplitSize = displayHeight * 0.7;
                }

                // split height between the top of book and book depth
                this.rowHeaderTOBSection.Height = new GridLength(tobSplitSize);
                Double rowHeight = ROW_HEIGHT;
                
                // ensure minimum rows
                if(numRows <= STANDARD_ROW_COUNT)
                {
                    numRows = STANDARD_ROW_COUNT;
                }
                // For a 269 high viewer, half is 134.5, and with four rows each row is 33.625.
                rowHeight = bookSplitSize / numRows;

                // Rows never shrink below ROW_HEIGHT; the book section then grows past its share
                // and the scroll viewer scrolls.
                if (rowHeight < ROW_HEIGHT)
                {
                    rowHeight = ROW_HEIGHT;
                }

                // Recomputed so the section height matches the rows actually laid out, including
                // the four row minimum and the ROW_HEIGHT floor.
                bookSplitSize = rowHeight * numRows;
                this.rowBookDepthSection.Height = new GridLength(bookSplitSize);

                foreach (RowDefinition rowDefinitionObj in this.bookDepthPriceControlContainer.RowDefinitions)
                {
                    rowDefinitionObj.Height = new GridLength(rowHeight);
                }

                // The container height is the sum of both sections, which can exceed the viewer
                // height and bring up the vertical scroll bar.
                this.priceControlContainer.Height = tobSplitSize + bookSplitSize;
            }

            // update the layout
            this.UpdateLayout();
        }
    }
}
