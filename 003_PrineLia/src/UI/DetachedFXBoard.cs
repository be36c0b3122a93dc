/*
 * Groups the price grids of a detached board and forwards board-wide changes to them.
 * DetachedFXBoard keeps visible and hidden grids in two lists, and each broadcast method walks
 * both lists through GetPriceGrids. Hidden grids therefore receive the same settings, theme,
 * number formatting, provider and trading-state changes as visible ones. The two small state types
 * carry a grid position and a row/column count, and DetachedFXPriceGrid pairs a Border with a set
 * of view ids.
 */
using System.Collections.Generic;
using PrineLia.UI;
using BrameVan.Portable.Utils;
using GlobalData = BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    #region SuperSizePriceGridState
    //A2022 A class to hold state of price grid for which width and height has to be changed

    public class SuperSizePriceGridState
    {
        /// <summary>
        /// Set only in the constructor and exposed through read-only properties, so a stored
        /// position cannot change after creation.
        /// </summary>
        private int gridRowIndex;
        private int gridColumnIndex;

        public SuperSizePriceGridState(int RowIndex,int ColumnIndex)
        {
            gridRowIndex = RowIndex;
            gridColumnIndex = ColumnIndex;
        }

        public int GridRowIndex
        {
            get { return gridRowIndex; }
        }

        public int GridColumnIndex
        {
            get { return gridColumnIndex; }
        }
    }

    #endregion

    #region PriceGridMatrix
    //A2022 A struct to hold Rows and Columns required for Auto-Arrange.
    public struct PriceGridMatrix
    {
        public int Rows { get; set; }
        public int Columns { get; set; }
    }

    #endregion

    public class DetachedFXBoard
    {
        public List<FXPriceGrid> FXPriceGrids { get; set; }
        public List<FXPriceGrid> HiddenFXPriceGrids { get; set; }
        public BrameVan.Portable.GlobalData.ViewSize Size { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public bool IsAutoArrangeOn { get; set; }

        /// <summary>
        /// Both lists start empty so that GetPriceGrids can read their Count before anything has
        /// been added.
        /// </summary>
        public DetachedFXBoard()
        {
            FXPriceGrids = new List<FXPriceGrid>();
            HiddenFXPriceGrids = new List<FXPriceGrid>();
        }

        public void ApplySettings()
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.ApplySettings();
            }
        }

        public void HandleNumberFormattingChange()
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.HandleNumberFormattingChange();
            }
        }

        public void ApplyTheme()
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.ApplyTheme();
            }
        }
        
        public void HandlePreferredProviderChange()
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.HandlePreferredProviderChange();
            }
        }

        /// <summary>
        /// Sets EnableAdditionalPriceDisplay to the same flag before calling EnableMidOrderEntry on
        /// each grid, hidden grids included.
        /// </summary>
        public void EnableMidOrderEntry(bool Enable)
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.EnableAdditionalPriceDisplay = Enable;
                fxPriceGrid.EnableMidOrderEntry(Enable);
            }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            foreach (FXPriceGrid fxPriceGrid in GetPriceGrids())
            {
                fxPriceGrid.UpdateTradingState(DisabledCcyPairs);
            }
        }

        /// <summary>
        /// Builds a new list with the visible grids first and then the hidden ones; for example,
        /// two visible grids and one hidden grid give three entries in that order. When both lists
        /// are empty, the callers loop over nothing.
        /// </summary>
        private IEnumerable<FXPriceGrid> GetPriceGrids()
        {
            List<FXPriceGrid> priceGrids = new List<FXPriceGrid>();
            if (FXPriceGrids.Count > 0)
            {
                priceGrids.AddRange(FXPriceGrids);
            }
            if (HiddenFXPriceGrids.Count > 0)
            {
                priceGrids.AddRange(HiddenFXPriceGrids);
            }
            return priceGrids;
        }
    }

    public class DetachedFXPriceGrid
    {       
        /// <summary>
        /// Both properties start null because the constructor sets nothing.
        /// </summary>
        public System.Windows.Controls.Border FXPriceGrid { get; set; }
        public IEnumerable<string> FXPriceGridViewsId { get; set; }
        public DetachedFXPriceGrid()
        {
                
        }


    }
}
