/*
 * Wraps a bid and an offer spread up-down control and a text block showing a middle spread string.
 * Shared settings are written to both children but read back from the bid child only.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;


namespace PrineLia.UI {
  public partial class TwoWaySpreadUpDownControl
  {
    public TwoWaySpreadUpDownControl() {
      // Builds the named children from XAML, which every member below uses.
      InitializeComponent();
      
    }

    /// <summary>
    /// Shows "--" in place of a middle value.
    /// </summary>
    public void Clear() {
      BidSpread = 0;
      OfferSpread = 0;
      Spread = "--";
    }
    public void ApplyTheme () {
      // A resource that is not a Brush gives null here, since the as cast does not throw.
      borderSpread.Background = Application.Current.Resources["sudcMidSpreadBackground"] as Brush;
      textBlockSpread.Foreground = Application.Current.Resources["sudcMidSpreadForeground"] as Brush;

      bidSpreadControl.ApplyTheme();
      offerSpreadControl.ApplyTheme();
    }
    public decimal Increment {
      get { return bidSpreadControl.Increment; }
      set { bidSpreadControl.Increment = value; offerSpreadControl.Increment = value; }
    }

    public decimal BidSpread {
      get { return bidSpreadControl.Spread; }
      set { bidSpreadControl.Spread = value; }
    }

    public decimal OfferSpread {
      get { return offerSpreadControl.Spread; }
      set { offerSpreadControl.Spread = value; }
    }

    public string Spread {
      get { return textBlockSpread.Text; }
      set { textBlockSpread.Text = value; }
    }

    public bool DoNotAllowNegativeSpread { 
      get { return bidSpreadControl.DoNotAllowNegativeSpread; } 
      set { bidSpreadControl.DoNotAllowNegativeSpread = value; offerSpreadControl.DoNotAllowNegativeSpread = value; }
    }
    /// <summary>
    /// Callers can set one side directly, outside the shared setters.
    /// </summary>
    public SpreadUpDownControl BidSpreadControl { 
      get { return bidSpreadControl; }
    }
    public SpreadUpDownControl OfferSpreadControl {
      get { return offerSpreadControl; }
    }
  }


}
