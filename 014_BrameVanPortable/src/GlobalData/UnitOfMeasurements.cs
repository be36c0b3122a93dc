using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    /*
     * This class holds the UOM. It holds one UOMS object, which holds the UOM object list.
     */
    public class UnitOfMeasurements
    {
        private static UOMS uoms;

        private static Dictionary<string, UOM> stringUOMMap = new Dictionary<string, UOM>();
        private static Dictionary<string, UOM> nameUOMMap = new Dictionary<string, UOM>();
        private static Dictionary<string, UOM> symbolUOMMap = new Dictionary<string, UOM>();
        private static Dictionary<string, UOM> symbolStringMap = new Dictionary<string, UOM>(); 

        /// <summary>
        /// The static constructor fills every map once, before the first lookup. symbolStringMap is
        /// keyed by the raw symbol, and the other two maps are keyed by enum names.
        /// </summary>
        static UnitOfMeasurements()
        {
            LoadUOMS();
            foreach (UOM uom in uoms.UOMSList)
            {
                // stringUOMMap is filled here but no method in this class reads it.
                stringUOMMap[uom.Name] = uom;
                symbolStringMap[uom.Symbol] = uom;

                // Only the symbols B, M and K reach the enum-keyed maps. Any other unit would be
                // found only through GetUOMFromSymbol.
                switch(uom.Symbol)
                {
                    case "B":
                        symbolUOMMap[AmountUOMSymbols.B.ToString()] = uom;
                        nameUOMMap[AmountUOMNames.Billions.ToString()] = uom;
                        break;
                    case "M":
                        symbolUOMMap[AmountUOMSymbols.M.ToString()] = uom;
                        nameUOMMap[AmountUOMNames.Millions.ToString()] = uom;
                        break;
                    case "K":
                        symbolUOMMap[AmountUOMSymbols.K.ToString()] = uom;
                        nameUOMMap[AmountUOMNames.Thousands.ToString()] = uom;
                        break;
                }

            }

        }

        private static void LoadUOMS()
        {
            List<UOM> uomList = new List<UOM>();
            UOM thousandUnit = new UOM();
            thousandUnit.Name = "Thousands";
            thousandUnit.Symbol = "K";
            thousandUnit.ConversionFactor = 1000;
            thousandUnit.Description = "Amount in thousands";
            uomList.Add(thousandUnit);

            UOM millionUnit = new UOM();
            millionUnit.Name = "Millions";
            millionUnit.Symbol = "M";
            millionUnit.ConversionFactor = 1000000;
            millionUnit.Description = "Amount in millions";
            uomList.Add(millionUnit);

            UOM billionUnit = new UOM();
            billionUnit.Name = "Billions";
            billionUnit.Symbol = "B";
            // A billion, 1000000000, still fits in the int ConversionFactor. A factor one step
            // larger, 1E12, would overflow int.
            billionUnit.ConversionFactor = 1000000000;
            billionUnit.Description = "Amount in billions";
            uomList.Add(billionUnit);

            uoms = new UOMS(uomList);
        }

        /// <summary>
        /// This method returns the UOM object with the specified UOM name
        /// </summary>
        /// <param name="UOMName"></param>
        /// <returns></returns>
        public static UOM GetUOM(AmountUOMNames UOMName)
        {
            string str = UOMName.ToString();
            // The dictionary indexer throws KeyNotFoundException for an enum value that has no
            // mapped unit.
            return nameUOMMap[str];
        }

        /// <summary>
        /// This method returns the UOM object with the specified UOM symbol
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <returns></returns>
        public static UOM GetUOM(AmountUOMSymbols UOMSymbol)
        {
            string str = UOMSymbol.ToString();
            return symbolUOMMap[str];
        }


        /// <summary>
        /// This method returns the UOM object with the specified UOM name
        /// </summary>
        /// <param name="UOMName">string value of UOM title</param>
        /// <returns></returns>
        public static UOM GetUOMFromName(string UOMName)
        {
            // This accepts only the enum names, such as Millions, and throws KeyNotFoundException
            // on unknown names or null.
            return nameUOMMap[UOMName];
        }

        /// <summary>
        /// This method returns the UOM object with the specified UOM symbol , else returns a null if the symbol is invalid
        /// </summary>
        /// <param name="SymbolString">string value of UOM symbol</param>
        /// <returns></returns>
        public static UOM GetUOMFromSymbol(String SymbolString)
        {
            // Unlike the other lookups, this one returns null instead of throwing for null, empty
            // or unknown symbols.
            if (String.IsNullOrEmpty(SymbolString) || !symbolStringMap.ContainsKey(SymbolString))
            {
                return null;
            }

            return symbolStringMap[SymbolString];
        }

    }
}
