using System;
using System.Windows;
using System.Windows.Data;

using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System.Collections.ObjectModel;



namespace PrineLia
{
    /// <summary>
    /// Shows the counterparty for an order's fills, or the localized "multiple" text when the fills
    /// name different counterparties.
    /// </summary>
    public class OrderCptyValueConverter : IValueConverter
    {      
   /// <summary>
   /// Null input, a value that is not an ObservableCollection&lt;Trade&gt;, or an empty collection
   /// all yield an empty string.
   /// </summary>
   public static  string GetConvrtedValue(object value)
   {
       if (value == null)
       {
                return string.Empty;
       }

            ObservableCollection<Trade> trades = value as ObservableCollection<Trade>;
            if (null == trades)
            {
                return string.Empty;
            }

            String cpty = "";
            if (trades.Count > 0)
            {
                // The first fill sets the reference name; if it is empty, any later non-empty name
                // makes the result "multiple".
                cpty = trades[0].CounterParty;
                for (int i = 0; i < trades.Count; i++)
                {
                    //WE CANT HAVE TWO TRADES WITH THE SAME ORDER ID WITH DIFFERENT CPTY NAMES.
                    //CKECK FOR THE CPTY NAMES IS ADDED AS A PRECAUSION TAKEN CZ THE ERROR RE RAISED FROM SERVER SIDE WE ARE PROVIDING HERE THE UI SUPPORT FOR THIS DEFECT
                    if (!string.IsNullOrEmpty( trades[i].CounterParty) && cpty != trades[i].CounterParty)
                    {
                        cpty = MessageDisplayUtils.Instance.GetDisplayText("MULTIPLE_TEXT_PROPER_CASE");
                        break;
                    }
                }
            }

   
       return cpty;
   }
        

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return GetConvrtedValue(value);   
        }

        /// <summary>
        /// One-way converter; writing back always gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
