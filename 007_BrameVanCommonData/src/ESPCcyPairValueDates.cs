using System;
using System.Collections.Generic;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

using BrameVan.Common.GridAPI;

namespace BrameVan.Common.Data  {

  /// <summary>
  /// Class to maintain a collection of Ccy Pair Value dates (SP value date) for the Email Sales Pad application 
  /// </summary>
  public class ESPCcyPairValueDates   {
    /// <summary>
    /// Getting a single instance of the class (Singleton Pattern)
    /// </summary>
    /// <returns></returns>
    public static ESPCcyPairValueDates GetInstance()
    {
      if (instance == null)
          instance = new ESPCcyPairValueDates();
      return instance;
    }
    /// <summary>
    /// Clears the collection
    /// </summary>
    public void Clear()
    {
      lock (collectionLock)
      {
        // Clearing removes only the stored dates. The event subscriptions stay in place, so later
        // events refill the collection.
        if (ccyPairValueDates != null)
          ccyPairValueDates.Clear();
      }
    }

    #region Private
    
    [NonSerialized]
    private static object collectionLock = new Object();    

    /// <summary>Single instance of the class</summary>
    private static ESPCcyPairValueDates instance; 
    /// <summary>Dictionary where key is the MarketDataBookIdentifier and value is the Value Date </summary>
    private Dictionary<MarketDataBookIdentifier, DateTime> ccyPairValueDates;

    /// <summary>
    /// Ctor - This class is a singleton
    /// Private constructor which subscribes to the CcyPairSupportDataReceived and ValueDateUpdateReceived events
    /// of the GridAPIClient at initialisation
    /// The ccy pair support data contains the Value dates of all the Ccy Pairs at the start of the app 
    /// The value date update event is raised when the Value Date of a particular Ccy Pair changes
    /// </summary>
    private ESPCcyPairValueDates()
    {
      ccyPairValueDates = new Dictionary<MarketDataBookIdentifier, DateTime>();
      
      // The handlers are attached only here, when the single instance is first built. Support data
      // raised before the first GetInstance call is not recorded.
      GridAPIClient.Instance.CcyPairSupportDataReceived += OnCcyPairSupportDataReceived;
      GridAPIClient.Instance.ValueDateUpdateReceived += OnValueDateUpdateReceived;
    }
    /// <summary>
    /// Handles the ccy pair support data event from the GridAPIClient
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="CcyPairRefDataCollection"></param>
    private void OnCcyPairSupportDataReceived(object sender, Dictionary<string, CcyPairRefData> CcyPairRefDataCollection)
    {
      // A null collection is ignored, and existing dates are kept.
      if (CcyPairRefDataCollection == null)
        return;
      CcyPairRefData objCcyPairRefData;
      FXRateBasis objFXRateBasis;
      CurrencyPair objCurrencyPair;
      MarketDataBookIdentifier BookIdentifier;
      foreach (var strCcyPair in CcyPairRefDataCollection.Keys)
      {
        objCcyPairRefData = CcyPairRefDataCollection[strCcyPair];
        objFXRateBasis = new FXRateBasis();
        objCurrencyPair = new CurrencyPair(objCcyPairRefData.Instrument);

        objFXRateBasis.BaseCurrency = objCurrencyPair.BaseCurrency;
        objFXRateBasis.VariableCurrency = objCurrencyPair.VariableCurrency;

        objFXRateBasis.SpotPrecision = (int)objCcyPairRefData.SpotPrecision;
        objFXRateBasis.SpotPointsPrecision = (int)objCcyPairRefData.SpotPointsPrecision;
        objFXRateBasis.ForwardPointsPrecision = (int)objCcyPairRefData.ForwardPointsPrecision;
        objFXRateBasis.InverseForwardPointsPrecision = (int)objCcyPairRefData.InverseForwardPointsPrecision;
        objFXRateBasis.InverseSpotPrecision = (int)objCcyPairRefData.InverseSpotPrecision;
        objFXRateBasis.InverseSpotPointsPrecision = (int)objCcyPairRefData.InverseSpotPointsPrecision;
        objFXRateBasis.PipsFactor = (int)objCcyPairRefData.PipsFactor;
        objFXRateBasis.InversePipsFactor = (int)objCcyPairRefData.InversePipsFactor;
        objFXRateBasis.BaseCurrencyFactor = (double)objCcyPairRefData.BaseCurrencyFactor;
        objFXRateBasis.VariableCurrencyFactor = (double)objCcyPairRefData.VariableCurrencyFactor;
        objFXRateBasis.NonDeliverable = objCcyPairRefData.NonDeliverable;

        // Build the book identifier for this currency pair
        BookIdentifier = new MarketDataBookIdentifier(strCcyPair, AppData.DefaultTenor, string.Empty);

        // Update the collection with the value date for this currency pair 
        Update(BookIdentifier, objCcyPairRefData.SpotValueDate );
      }
    }
    /// <summary>
    /// Handles the Value Date change event from the GridAPIClient
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnValueDateUpdateReceived(object sender, ValueDateUpdateEventArgs e)
    {
      MarketDataBookIdentifier BookIdentifier;
      foreach (var strCcyPair in e.ValueDates.Keys)
      {
        BookIdentifier = new MarketDataBookIdentifier(strCcyPair, AppData.DefaultTenor, string.Empty);
        string strValueDate = e.ValueDates[strCcyPair];
        Update(BookIdentifier, strValueDate);
        MessageLogger.Instance.LogMessage("FXIMessageManager: Value Date changed to " + strValueDate + " for ccy pair " + strCcyPair);
      }
    }
    /// <summary>
    /// Updates the Value Date for the given book identifier
    /// </summary>
    /// <param name="BookIdentifier"></param>
    /// <param name="ValueDate"></param>
    public void Update(MarketDataBookIdentifier BookIdentifier, string ValueDate)
    {
      try
      {
        // A null or empty date leaves any date already stored for the pair unchanged.
        if (ValueDate == null || ValueDate == string.Empty)
          return;
        // Dates arrive as year-month-day text. Any exception from the conversion is logged by the
        // catch below, and the stored date stays unchanged.
        DateTime dtValueDate = Converter.ConvertToDateTime(ValueDate, "yyyy-MM-dd");

        // The lock is needed because the event handlers and outside callers may update the
        // dictionary at the same time. The indexer adds a new pair or overwrites an existing one,
        // so the latest date received for a pair replaces any earlier one.
        lock (collectionLock)
          ccyPairValueDates[BookIdentifier] = dtValueDate;
      }
      catch (Exception ex)
      {
        MessageLogger.Instance.LogMessage("Exception at ESPCcyPairValueDates.Update.\r\n" + ex.Message + "\r\n" + ex.StackTrace);
      }
    }

    #endregion Private

    #region Public
    /// <summary>
    /// Gets the Value date of the given Ccy Pair (WITHOUT Tenor)
    /// </summary>
    public DateTime GetValueDate(MarketDataBookIdentifier BookIdentifier)
    {
      // MinValue is returned when the pair has no stored date or the lookup throws, so callers
      // must treat MinValue as "no date".
      DateTime dtValueDate = DateTime.MinValue;
      try
      {
        object objVD = null;

        // MUST lock here - because the Value Dates may be updated concurrently
        // by the GridAPIClient event handlers
        // That is because the Value Dates are common and held in the single instance of the ESPCcyPairValueDates class
        lock (collectionLock)
          if (ccyPairValueDates.ContainsKey(BookIdentifier))
            objVD = ccyPairValueDates[BookIdentifier];

        // objVD is null only when the pair had no entry.
        if (objVD != null)
          dtValueDate = (DateTime)objVD;
      }
      catch (Exception ex)
      {
        MessageLogger.Instance.LogMessage("Exception at ESPCcyPairValueDates.GetValueDate.\r\n" + ex.Message + "\r\n" + ex.StackTrace);
      }

      return dtValueDate;
    }

    #endregion Public
  }
}
