using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BrameVan.Common.UILib;

namespace BrameVan.App.UI
{
    public partial class CcyPairView : UserControl
    {
        /// <summary>
        /// Holds the currency pair selector, a swap button and a liquidity provider selector, laid
        /// out left to right.
        /// </summary>
        public CcyPairView()
        {
            InitializeComponent();
        }
    }
}
