/*
 * Describes one unit of measure through its name, symbol, integer conversion factor and
 * description, all set through properties.
 */
using System;

namespace BrameVan.Portable.GlobalData
{
    public class UOM
    {
        protected String name;
        protected String symbol;
        /// <summary>
        /// Being an int, a factor above int.MaxValue cannot be held.
        /// </summary>
        protected int conversionFactor;
        protected String description;

        public UOM() { }

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public String Symbol
        {
            get { return this.symbol; }
            set { this.symbol = value; }
        }

        public int ConversionFactor
        {
            get { return this.conversionFactor; }
            set { this.conversionFactor = value; }
        }

        public String Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

    }
}
