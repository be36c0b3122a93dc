/*
 * Keeps customer prices for each currency pair, built on top of the core prices. Each pair's
 * CustomerPricesData holds one CustomerSpreadsData per configured customer stream, and each of
 * those holds one CustomerTierSpreadsData per tier. Once Intialize has run, the singleton store
 * receives core price updates from CorePricesDataStore and spread settings changes from the market
 * maker configuration. Both handlers look up or lazily create the pair's data in the repository,
 * change it under the pair's LockObj, and raise PricesUpdated with the affected pairs. Core bid
 * and offer rates flow down through setters, and each tier derives its customer bid (core minus
 * offset), its customer offer (core plus offset) and the spread between them.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;
using BrameVan.Portable.MathUtils;
using BrameVan.Common.RefData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameVan.Common.Data.MarketMaker
{
  public class CustomerPricesDataStore
  {
    #region variables

    /// <summary>
    /// Created lazily by GetInstance; instanceLock guards that creation.
    /// </summary>
    private static CustomerPricesDataStore instance;
    private static object instanceLock = new object();
    /// <summary>
    /// Maps a currency pair to its CustomerPricesData; entries are created on first lookup, not up
    /// front.
    /// </summary>
    private CustomerPricesDataRepository customerPriceRepository;
    /// <summary>
    /// Set by Intialize and used again by ReleaseResources to unsubscribe.
    /// </summary>
    private MarketMakerConfiguration mmConfiguration;

    /// <summary>
    /// Backing delegate for PricesUpdated, swapped atomically by the event accessors.
    /// </summary>
    private EventHandler<DataUpdateEventArgs> pricesUpdated;
    #endregion variables

    #region construction

    private CustomerPricesDataStore()
    {
      customerPriceRepository = new CustomerPricesDataRepository();
    }

    public static CustomerPricesDataStore GetInstance()
    {
      // Double-checked locking: the outer test skips the lock once the instance exists, and the
      // inner test stops two threads that both saw null from each creating one.
      if (instance == null)
      {
        lock (instanceLock)
        {
          if (instance == null)
          {
            instance = new CustomerPricesDataStore();
          }
        }
      }
      return instance;
    }

    #endregion construction

    #region events

    /// <summary>
    /// Notifies subscriber about ccy pairs which got updated.
    /// </summary>
    public event EventHandler<DataUpdateEventArgs> PricesUpdated
    {
      add
      {
        // Lock-free subscribe: combine the handler into a snapshot of the current delegate, then
        // publish it only if the field still holds that snapshot; if another thread changed it in
        // between, CompareExchange returns the newer value and the loop retries on it.
        EventHandler<DataUpdateEventArgs> handler = pricesUpdated;
        EventHandler<DataUpdateEventArgs> oldValue;
        do
        {
          oldValue = handler;
          EventHandler<DataUpdateEventArgs> newValue = (EventHandler<DataUpdateEventArgs>)Delegate.Combine(oldValue, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataUpdateEventArgs>>(ref pricesUpdated, newValue, oldValue);
        } while (handler != oldValue);
      }
      remove
      {
        EventHandler<DataUpdateEventArgs> handler = pricesUpdated;
        EventHandler<DataUpdateEventArgs> oldValue;
        do
        {
          oldValue = handler;
          // Same compare-and-swap loop as add, removing the handler instead; Delegate.Remove
          // returns the list unchanged when the handler was never added.
          EventHandler<DataUpdateEventArgs> newValue = (EventHandler<DataUpdateEventArgs>)Delegate.Remove(oldValue, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataUpdateEventArgs>>(ref pricesUpdated, newValue, oldValue);
        } while (handler != oldValue);
      }
    }

    #endregion events

    #region public Methods
    public void Intialize()
    {
      // Both subscriptions are made here rather than in the constructor, so the store receives no
      // updates until this runs, and calling it twice subscribes each handler twice.
      mmConfiguration = Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
      mmConfiguration.CustomerSpreadSettingsUpdated += OnCustomerSpreadSettingsUpdated;

      CorePricesDataStore.GetInstance().PricesUpdated += OnCorePricesUpdated;
    }

    /// <summary>
    /// The repository lookup creates the entry when the configuration knows the pair but it is not
    /// stored yet, so this call can add data; it returns null when the pair has no configuration
    /// details.
    /// </summary>
    public CustomerPricesData GetCustomerSpreads(string CcyPair)
    {
      if (string.IsNullOrEmpty(CcyPair))
        return null;

      return customerPriceRepository.GetCustomerPricesData(CcyPair);
    }

    public CustomerSpreadsData GetCustomerSpreads(string CcyPair, string CustomerName)
    {
      if (string.IsNullOrEmpty(CcyPair) || string.IsNullOrEmpty(CustomerName))
        return null;

      // Only the requested name is trimmed and the comparison is exact, so " Customer-A " matches
      // stream "Customer-A", but a name differing in case does not.
      CustomerName = CustomerName.Trim();

      CustomerPricesData CustPriceData = customerPriceRepository.GetCustomerPricesData(CcyPair);
      if (CustPriceData == null)
        return null;

      CustomerSpreadsData customSpread = CustPriceData.CustomerSpreadsDataList.FirstOrDefault(t => t.StreamName == CustomerName);

      return customSpread;
    }

    public void ReleaseResources()
    {
      // Undoes both subscriptions made by Intialize; mmConfiguration is assigned only there, so
      // Intialize must have run first.
      CorePricesDataStore.GetInstance().PricesUpdated -= OnCorePricesUpdated;
      mmConfiguration.CustomerSpreadSettingsUpdated -= OnCustomerSpreadSettingsUpdated;
    }

    public void Clear()
    {
      // Drops every pair entry; later lookups rebuild them from the current configuration, with
      // core rates of zero until the next core update.
      customerPriceRepository.Clear();
    }

    public void ApplySettings()
    {
      // Copies the keys first so the loop walks a snapshot rather than the live dictionary, which
      // lookups can add to.
      List<string> CcyPairs = new List<string>(customerPriceRepository.Keys);

      if (CcyPairs.Count == 0)
        return;

      foreach (string ccypair in CcyPairs)
      {
        // Each entry is reformatted under its own LockObj, the same lock the update handlers in
        // this class take, so formatting does not interleave with their rate or settings changes
        // on that pair.
        CustomerPricesData priceData = customerPriceRepository[ccypair];
        lock (priceData.LockObj)
        {
          priceData.ApplyFormatting();
        }
      }
      // Every stored pair is reported, because the formatting of each one was redone.
      NotifyPricesUpdated(CcyPairs);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Works in two passes: first it reads the tier 1 bid and offer for each updated pair from
    /// CorePricesDataStore, then it pushes them into the matching customer data and collects only
    /// the pairs that were actually applied.
    /// </summary>
    private void OnCorePricesUpdated(object sender, DataUpdateEventArgs e)
    {
      if (e == null || e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0)
        return;

      List<Tuple<string, decimal, decimal>> ccyPairCorePrices = new List<Tuple<string, decimal, decimal>>();
      foreach (string ccypair in e.UpdatedCcyPairs)
      {
        if (string.IsNullOrEmpty(ccypair))
          continue;

        // Tier 1 is the only core tier read; a pair with no tier data is skipped and not reported.
        CorePricesTierData corePricestierData = CorePricesDataStore.GetInstance().GetTieredData(ccypair, 1);
        if (corePricestierData == null || corePricestierData == null)
          continue;

        // A missing side becomes zero, which the tiers treat as no price: a zero core rate yields
        // an empty rate and a "--" spread.
        decimal bidRate = new decimal(0);
        decimal offerRate = new decimal(0);
        if (corePricestierData.BidRate != null)
          bidRate = corePricestierData.BidRate.Rate;
        if (corePricestierData.OfferRate != null)
          offerRate = corePricestierData.OfferRate.Rate;

        ccyPairCorePrices.Add(new Tuple<string, decimal, decimal>(ccypair, bidRate, offerRate));
      }

      List<string> ccyPairsUpdated = new List<string>();
      foreach (Tuple<string, decimal, decimal> corePriceRecord in ccyPairCorePrices)
      {
        string ccypair = corePriceRecord.Item1;
        decimal CorePricesOfferRate = corePriceRecord.Item3;
        decimal CorePricesBidRate = corePriceRecord.Item2;

        // May create the pair entry on first sight; if the configuration has no details for the
        // pair, this stays null and the pair is left out of the notification.
        CustomerPricesData CustPriceData = customerPriceRepository.GetCustomerPricesData(ccypair);

        if (CustPriceData != null)
        {
          lock (CustPriceData.LockObj)
          {
            // Pushes the rates down to every stream and tier; at each level the setter does
            // nothing when the value is unchanged.
            CustPriceData.UpdateCorePrices(CorePricesBidRate, CorePricesOfferRate);
          }
          ccyPairsUpdated.Add(ccypair);
        }
      }

      NotifyPricesUpdated(ccyPairsUpdated);
    }

    /// <summary>
    /// Applies configuration changes for the listed pairs, creating entries where needed, and
    /// passes ForceRefresh through so that a forced change rebuilds all streams of a pair.
    /// </summary>
    private void OnCustomerSpreadSettingsUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
    {
      if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
        return;

      foreach (string ccypair in e.CcyPairs)
      {
        CustomerPricesData CustPriceData = customerPriceRepository.GetCustomerPricesData(ccypair);
        if (CustPriceData != null)
        {
          lock (CustPriceData.LockObj)
          {
            CustPriceData.HandleSettingsChange(e.ForceRefresh);
          }
        }
      }

      // Reports every listed pair, including those for which no entry exists or could be created.
      NotifyPricesUpdated(e.CcyPairs);
    }

    /// <summary>
    /// Raises PricesUpdated synchronously on the calling thread; a null or empty list raises
    /// nothing.
    /// </summary>
    private void NotifyPricesUpdated(List<string> CcyPairs)
    {
      if (CcyPairs == null || CcyPairs.Count == 0)
        return;

      if (pricesUpdated != null)
      {
        pricesUpdated(this, new DataUpdateEventArgs() { UpdatedCcyPairs = CcyPairs });
      }
    }
    #endregion
  }


  /// <summary>
  /// Dictionary from currency pair to CustomerPricesData that creates entries on demand. Lookups
  /// take lock(this), and creation is a synchronized instance method, which also locks on this, so
  /// both use one lock.
  /// </summary>
  internal class CustomerPricesDataRepository : Dictionary<string, CustomerPricesData>
  {
    public CustomerPricesDataRepository()
    {

    }

    public CustomerPricesData GetCustomerPricesData(string CcyPair)
    {
      if (string.IsNullOrEmpty(CcyPair))
        return null;

      // The check and the read are locked together; the lock is released before creation, and
      // creation re-checks under the synchronized method.
      lock (this)
      {
        if (ContainsKey(CcyPair))
        {
          return this[CcyPair];
        }
      }

      // Reached on a miss; because AddCustomerPricesData re-checks, two threads that miss at the
      // same time end up with the same entry.
      return AddCustomerPricesData(CcyPair);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private CustomerPricesData AddCustomerPricesData(string CcyPair)
    {
      // Re-checks under the lock, since another thread may have created the entry after the
      // caller's miss.
      if (!ContainsKey(CcyPair))
      {
        MarketMakerConfiguration mmConfiguration = Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
        MarketMakerCcyPairConfigDetails ccyPainDetails = mmConfiguration.GetCcyPairConfigurationDetails(CcyPair);

        // Without configuration details nothing is stored, so the caller gets null and a later
        // lookup tries again.
        if (ccyPainDetails == null)
        {
          string msgLog = "MarketMaker: CcyPair Configuration Details not found for " + CcyPair +" while creating CustomerPricesData object";
          Portable.Utils.MessageLogger.Instance.LogMessage(msgLog);
          return null;
        }
        this[CcyPair] = new CustomerPricesData(ccyPainDetails);
      }
      return this[CcyPair];
    }
  }


  /// <summary>
  /// CustomerPricesData consisit of many spread group.
  /// ex:  
  /// StreamName: Customer-A
  /// TierSpreadData1: ---
  /// TierSpreadData2: ---
  /// StreamName: Customer-B
  /// TierSpreadData1: ---
  /// TierSpreadData2: ---
  /// </summary>
  public class CustomerPricesData
  {
    #region variables

    /// <summary>
    /// Callers take this lock around changes and formatting; the class never locks it itself.
    /// </summary>
    private object lockObj = new object();
    /// <summary>
    /// Quote convention for the pair, handed to every stream and tier for point and pip conversion
    /// and precision.
    /// </summary>
    private FXRateBasis fxRateBasis;
    private MarketMakerCcyPairConfigDetails ccypairConfigDetails;
    /// <summary>
    /// Last core bid and offer, kept so that streams rebuilt on a settings change can receive the
    /// current rates at once.
    /// </summary>
    private decimal bidRate;
    private decimal offerRate;
    #endregion variables

    #region Constructor

    public CustomerPricesData(MarketMakerCcyPairConfigDetails MarketMakerCcyPairConfigDetailsObj)
    {
      CcyPair = MarketMakerCcyPairConfigDetailsObj.CcyPair;
      ccypairConfigDetails = MarketMakerCcyPairConfigDetailsObj;

      FXIRefData fxiRefData = Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;
      fxRateBasis = fxiRefData.GetQuoteConvention(CcyPair);
      CustomerSpreadsDataList = new List<CustomerSpreadsData>();
      CreateCustomerSpreadsData();
    }
    #endregion constructor

    #region public methods

    /// <summary>
    /// Stores the rates before pushing them down, so a later rebuild can reuse them.
    /// </summary>
    public void UpdateCorePrices(decimal BidRate, decimal OfferRate)
    {
      bidRate = BidRate;
      offerRate = OfferRate;
      HandleCorePriceUpdate();
    }
    #endregion public methods

    #region Internal methods

    /// <summary>
    /// Decides between a full rebuild and an in-place update. Example: the configuration has
    /// streams A and B while the list holds A and C; the counts match, but A,B minus A,C leaves B,
    /// so everything is rebuilt. Exceptions are logged and not rethrown, leaving the list as it was
    /// when the error occurred.
    /// </summary>
    internal void HandleSettingsChange(bool ForeRefresh)
    {
      try
      {
        // A missing or empty stream collection returns early and keeps the existing streams
        // instead of clearing them.
        if (ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection == null || ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count == 0)
          return;

        if (CustomerSpreadsDataList.Count != ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count || ForeRefresh)
        {
          CreateCustomerSpreadsData();
          // New streams start with zero core rates, so the stored rates are pushed in right after
          // rebuilding.
          HandleCorePriceUpdate();
          return;
        }

        // Add or remove any customer spread ?
        List<string> newCustomerStreamList = ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Select(streamSpread => streamSpread.Name).ToList();
        IEnumerable<string> oldCustomerStreamList = CustomerSpreadsDataList.Select(customerSpreadData => customerSpreadData.StreamName);
        List<string> difference = newCustomerStreamList.Except(oldCustomerStreamList).ToList();

        if (difference.Count > 0)
        {
          CreateCustomerSpreadsData();
          HandleCorePriceUpdate();
          return;
        }

        foreach (CustomerSpreadsData customerSpreadsData in CustomerSpreadsDataList)
        {
          // With the same count and no new names, each existing stream is updated in place; this
          // lookup only confirms that its name is still configured.
          StreamSpreads streamSpread = ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(x => x.Name == customerSpreadsData.StreamName);
          if (streamSpread != null)
          {
            customerSpreadsData.HandleSettingsChange();
          }
        }
      }
      catch(Exception ex)
      {
        Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Expcetion at CustomerPricesData.HandleSettingsChange ", ex);
      }
    }

    /// <summary>
    /// Stops at the first null entry, but CreateCustomerSpreadsData never adds null entries.
    /// </summary>
    internal void ApplyFormatting()
    {
      foreach (CustomerSpreadsData customerSpreadsData in CustomerSpreadsDataList)
      {
        if (customerSpreadsData == null)
          return;
        customerSpreadsData.ApplyFormatting();
      }
    }
    #endregion internal methods

    #region private methods
    /// <summary>
    /// Replaces all streams with fresh objects built from the configuration and skips null entries;
    /// the list is left empty when the configuration has no streams.
    /// </summary>
    private void CreateCustomerSpreadsData()
    {
      CustomerSpreadsDataList.Clear();
      if (ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection != null && ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count > 0)
      {
        foreach (StreamSpreads streamSpread in ccypairConfigDetails.CustomerSpreads.StreamSpreadsCollection)
        {
          if (streamSpread != null)
          {
            CustomerSpreadsDataList.Add(new CustomerSpreadsData(streamSpread, fxRateBasis));
          }
        }
      }
    }

    /// <summary>
    /// Pushes the stored core rates into each stream; a stream's setters ignore values that have
    /// not changed.
    /// </summary>
    private void HandleCorePriceUpdate()
    {
      foreach (CustomerSpreadsData customerSpreadData in CustomerSpreadsDataList)
      {
        if (customerSpreadData == null)
          return;
        customerSpreadData.CorePricesBidRate = bidRate;
        customerSpreadData.CorePricesOfferRate = offerRate;
      }
    }

    #endregion private methods

    #region Public Properties
    
    public string CcyPair { get; set; }

    public List<CustomerSpreadsData> CustomerSpreadsDataList { get; set; }
    
    /// <summary>
    /// Exposes lockObj so that every caller locks on the same object for this pair.
    /// </summary>
    public object LockObj
    {
      get
      {
        return lockObj;
      }
    }
    #endregion Public Properties
  }



  /// <summary>
  /// CustomerSpreadsData consisit of many TierSpread bar.
  /// Ex: 
  /// StreamName: - Steam Name for both tiers
  /// TierSpreadData1: ---
  /// TierSpreadData2: ---
  /// </summary>
  public class CustomerSpreadsData
  {
    #region variables

    /// <summary>
    /// Core rates last received; they are pushed to each tier, including tiers created later by a
    /// rebuild.
    /// </summary>
    private decimal corePricesBidRate;
    private decimal corePricesOfferRate;
    private StreamSpreads streamSpreads;
    /// <summary>
    /// Tier whose Index equals that of the stream configuration's lowest tier, chosen in
    /// CreateTierSpreadDataList.
    /// </summary>
    private CustomerTierSpreadsData customerTopTierSpreadsData;
    private List<CustomerTierSpreadsData> customerTierSpreadsDataList = new List<CustomerTierSpreadsData>();
    private FXRateBasis fxRateBasisObj;
    #endregion variables

    #region Constructor
    public CustomerSpreadsData(StreamSpreads StreamSpreadDetailObj, FXRateBasis FXRateBasisObj)
    {
      streamSpreads = StreamSpreadDetailObj;
      fxRateBasisObj = FXRateBasisObj;
      CreateTierSpreadDataList();
    }
    #endregion constructor

    #region public methods

    public void ApplyFormatting()
    {
      foreach (CustomerTierSpreadsData tierSpreadsData in customerTierSpreadsDataList)
      {
        tierSpreadsData.ApplyFormatting();
      }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Rebuilds when the tier count changed or a configured tier Index has no match. Otherwise it
    /// copies each configured bid and offer spread into the matching tier, whose offset setters
    /// recompute only on a change. Example: tiers 1 and 2 are configured and the list holds 1 and
    /// 3; tier 1 is updated, tier 2 is not found, and all tiers are rebuilt.
    /// </summary>
    internal void HandleSettingsChange()
    {
      // Is number of tierspread got changed ?
      if (streamSpreads.TierSpreadsCollection.Count != customerTierSpreadsDataList.Count)
      {
        CreateTierSpreadDataList();
        return;
      }

      bool dataChanged = false;
      foreach (TierSpreads tierSpread in streamSpreads.TierSpreadsCollection)
      {
        CustomerTierSpreadsData tierspreadData = customerTierSpreadsDataList.FirstOrDefault(x => x.Tier == tierSpread.Index);
        if (tierspreadData != null)
        {
          tierspreadData.BidRateOffset = tierSpread.BidSpread;
          tierspreadData.OfferRateOffset = tierSpread.OfferSpread;
        }
        else
        {
          dataChanged = true;
          break;
        }
      }

      if (dataChanged)
        CreateTierSpreadDataList();
    }
    #endregion internal methods

    #region private methods

    private void CreateTierSpreadDataList()
    {
      // Read before the list is cleared; the new tier whose Index equals it becomes the top tier.
      int lowestTier = streamSpreads.GetLowestTier().Index;

      customerTierSpreadsDataList.Clear();
      foreach (TierSpreads tierSpread in streamSpreads.TierSpreadsCollection)
      {
        CustomerTierSpreadsData newTierSpreadData = new CustomerTierSpreadsData(tierSpread, fxRateBasisObj);
        customerTierSpreadsDataList.Add(newTierSpreadData);
        if (lowestTier == tierSpread.Index)
          customerTopTierSpreadsData = newTierSpreadData;
      }
      // New tiers start with zero core rates, so the stored rates are pushed in here.
      UpdateCorePricesBidRate();
      UpdateCorePricesOfferRate();
    }

    private void UpdateCorePricesBidRate()
    {
      foreach (CustomerTierSpreadsData tierSpreadsData in customerTierSpreadsDataList)
      {
        tierSpreadsData.CorePricesBidRate = corePricesBidRate;
      }
    }

    private void UpdateCorePricesOfferRate()
    {
      foreach (CustomerTierSpreadsData tierSpreadsData in customerTierSpreadsDataList)
      {
        tierSpreadsData.CorePricesOfferRate = corePricesOfferRate;
      }
    }
    #endregion private methods

    #region Public Properties
    public string StreamName
    {
      get
      {
        return streamSpreads.Name;
      }
    }

    public decimal CorePricesBidRate
    {
      get
      {
        return corePricesBidRate;
      }
      set
      {
        // An unchanged value skips the push to the tiers.
        if (corePricesBidRate != value)
        {
          corePricesBidRate = value;
          UpdateCorePricesBidRate();
        }
      }
    }

    public decimal CorePricesOfferRate
    {
      get
      {
        return corePricesOfferRate;
      }
      set
      {
        if (corePricesOfferRate != value)
        {
          corePricesOfferRate = value;
          UpdateCorePricesOfferRate();
        }
      }
    }

    public CustomerTierSpreadsData CustomerTopTierSpreadsData
    {
      get
      {
        return customerTopTierSpreadsData;
      }
    }
    public List<CustomerTierSpreadsData> TierSpreadsDataList
    {
      get
      {
        return customerTierSpreadsDataList;
      }
    }
    #endregion Public Properties

  }

  /// <summary>
  /// One tier of a customer stream: it holds the bid and offer offsets in points and the core
  /// rates, and recomputes the customer bid, offer and spread whenever one of them changes through
  /// its setter.
  /// </summary>
  public class CustomerTierSpreadsData
  {

    #region variables
    private decimal corePricesBidRate;
    private decimal corePricesOfferRate;
    private decimal bidRateOffset;
    private decimal offerRateOffset;
    private FXRateBasis fxRateBasis;
    private decimal spread;
    private string displaySpread;
    private MarketMakerDataSrcRate bidRate;
    private MarketMakerDataSrcRate offerRate;
    private int tier;
    #endregion variables

    public CustomerTierSpreadsData(TierSpreads TierSpreadObj, FXRateBasis FXRateBasisObj)
    {
      tier = TierSpreadObj.Index;

      OfferRateOffset = TierSpreadObj.OfferSpread;
      BidRateOffset = TierSpreadObj.BidSpread;
      fxRateBasis = FXRateBasisObj;
      // The tier starts with empty bid and offer rates and a "--" spread; real rates appear once a
      // nonzero core rate is set.
      bidRate = new MarketMakerDataSrcRate();
      offerRate = new MarketMakerDataSrcRate();
      displaySpread = "--";
    }

    #region private methods

    /// <summary>
    /// The customer bid is the core bid minus the offset converted from points to a price
    /// difference, rounded to the pair's spot precision. Example: a core bid of 1.2345 with an
    /// offset converting to 0.0002 gives 1.2343 before rounding. A zero core bid gives an empty
    /// rate instead.
    /// </summary>
    private void CalculateBidRate()
    {
      decimal bidRate_Offset = new decimal(0);
      if (bidRateOffset != 0)
      {
        bidRate_Offset = (decimal)Utils.GetSpreadFromPoints(fxRateBasis, (double)bidRateOffset);
      }

      if (corePricesBidRate != 0)
        bidRate = new MarketMakerDataSrcRate(fxRateBasis, MathUtil.round(corePricesBidRate - bidRate_Offset, fxRateBasis.SpotPrecision, 3));
      else
        bidRate = new MarketMakerDataSrcRate();

      CalculateSpread();
    }

    /// <summary>
    /// Mirrors CalculateBidRate, except that the converted offset is added to the core offer, so a
    /// positive offset puts the customer offer above the core offer.
    /// </summary>
    private void CalculateOfferRate()
    {
      decimal offerRate_Offset = new decimal(0);
      if (offerRateOffset != 0)
      {
        offerRate_Offset = (decimal)Utils.GetSpreadFromPoints(fxRateBasis, (double)offerRateOffset);
      }

      if (corePricesOfferRate != 0)
        offerRate = new MarketMakerDataSrcRate(fxRateBasis, MathUtil.round(corePricesOfferRate + offerRate_Offset, fxRateBasis.SpotPrecision, 2));
      else
        offerRate = new MarketMakerDataSrcRate();

      CalculateSpread();
    }

    /// <summary>
    /// A spread is shown only when both rates exist and are nonzero; otherwise it is zero and
    /// displayed as "--".
    /// </summary>
    private void CalculateSpread()
    {
      if (offerRate == null || bidRate == null || offerRate.Rate == 0 || bidRate.Rate == 0)
      {
        spread = new decimal(0);
        displaySpread = "--";
        return;
      }

      // The raw difference is converted to pips and formatted with SpotPointsPrecision minus 2
      // digits; for example, a SpotPointsPrecision of 3 gives one digit.
      decimal spreadRawRate = offerRate.Rate - bidRate.Rate;
      spread = (decimal)Utils.GetSpreadInPips(fxRateBasis, (double)spreadRawRate);

      if (spread != 0)
      {
        int formattingPrecision = fxRateBasis.SpotPointsPrecision - 2;
        displaySpread = Utils.GetFormattedRate((double)spread, formattingPrecision);
      }
      else
      {
        // An exact zero spread is shown as "0.0" with the decimal indicator replaced by Formatter,
        // rather than being formatted.
        displaySpread = Portable.Utils.Formatter.ReplaceDecimalIndicator("0.0");
      }
    }
    #endregion private methods

    #region public methods

    /// <summary>
    /// Reformats both rates, then recomputes the spread so that DisplaySpread follows the new
    /// formatting settings.
    /// </summary>
    public void ApplyFormatting()
    {
      bidRate.ApplyFormatting();
      offerRate.ApplyFormatting();
      CalculateSpread();
    }

    #endregion public methods
    #region Public Properties

    public MarketMakerDataSrcRate BidRate
    {
      get
      {
        return bidRate;
      }
    }

    public MarketMakerDataSrcRate OfferRate
    {
      get
      {
        return offerRate;
      }
    }

    /// <summary>
    /// A different offset recomputes the bid and the spread at once; setting the same value does
    /// nothing.
    /// </summary>
    public decimal BidRateOffset
    {
      get
      {
        return bidRateOffset;
      }
      set
      {
        if (bidRateOffset != value)
        {
          bidRateOffset = value;
          CalculateBidRate();
        }
      }
    }

    public decimal Spread
    {
      get
      {
        return spread;
      }
    }

    public string DisplaySpread
    {
      get
      {
        return displaySpread;
      }
    }

    public decimal OfferRateOffset
    {
      get
      {
        return offerRateOffset;
      }
      set
      {
        if (offerRateOffset != value)
        {
          offerRateOffset = value;
          CalculateOfferRate();
        }
      }
    }

    /// <summary>
    /// A changed core bid recomputes this tier's bid and spread; the offer side is untouched.
    /// </summary>
    public decimal CorePricesBidRate
    {
      get
      {
        return corePricesBidRate;
      }
      set
      {
        if (corePricesBidRate != value)
        {
          corePricesBidRate = value;
          CalculateBidRate();
        }
      }

    }
    public decimal CorePricesOfferRate
    {
      get
      {
        return corePricesOfferRate;
      }
      set
      {
        if (corePricesOfferRate != value)
        {
          corePricesOfferRate = value;
          CalculateOfferRate();
        }
      }

    }
    public int Tier
    {
      get
      {
        return tier;
      }
    }

    #endregion Public Properties

  }
}
