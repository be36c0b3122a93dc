/*
 * Holds the latest per-liquidity-provider market prices for each currency pair, fed by core price
 * updates from GridAPIClient once Intialize has subscribed. Each update batch is split by pair:
 * the pair's provider rates are written into the repository, and PriceUpdateReceived is raised
 * once per pair with a one-item list. ApplySettings reformats every stored pair under that pair's
 * lock and reports all of them in a single event. ReleaseResources removes the subscription made
 * by Intialize.
 */
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;
using System;
using System.Collections.Generic;

namespace BrameVan.Common.Data.MarketMaker
{
  public class MarketPricesDataStore
  {
    #region variables

    private static MarketPricesDataStore instance;
    private static object instanceLock = new object();
    private LiquidityProviderMarketPriceRepository marketPriceRepository;

    /// <summary>
    /// Backing delegate for PriceUpdateReceived, replaced atomically by the event accessors.
    /// </summary>
    private EventHandler<DataUpdateEventArgs> priceUpdateReceived;
    #endregion variables

    #region construction

    private MarketPricesDataStore()
    {
      marketPriceRepository = new LiquidityProviderMarketPriceRepository();
    }

    public static MarketPricesDataStore GetInstance()
    {
      // Double-checked locking, so threads racing on first use still create only one instance.
      if (instance == null)
      {
        lock (instanceLock)
        {
          if (instance == null)
          {
            instance = new MarketPricesDataStore();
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
    public event EventHandler<DataUpdateEventArgs> PriceUpdateReceived
    {
      add
      {
        // Compare-and-swap retry loop: the combined delegate is published only if no other thread
        // changed the field since it was read.
        EventHandler<DataUpdateEventArgs> handler = priceUpdateReceived;
        EventHandler<DataUpdateEventArgs> oldValue;
        do
        {
          oldValue = handler;
          EventHandler<DataUpdateEventArgs> newValue = (EventHandler<DataUpdateEventArgs>)Delegate.Combine(oldValue, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataUpdateEventArgs>>(ref priceUpdateReceived, newValue, oldValue);
        } while (handler != oldValue);
      }
      remove
      {
        EventHandler<DataUpdateEventArgs> handler = priceUpdateReceived;
        EventHandler<DataUpdateEventArgs> oldValue;
        do
        {
          oldValue = handler;
          EventHandler<DataUpdateEventArgs> newValue = (EventHandler<DataUpdateEventArgs>)Delegate.Remove(oldValue, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler<DataUpdateEventArgs>>(ref priceUpdateReceived, newValue, oldValue);
        } while (handler != oldValue);
      }
    }

    #endregion events

    #region public Methods
    public void Intialize()
    {
      //Update for CorePrices
      GridAPIClient.Instance.MarketMakerCorePriceUpdatesReceived += OnCorePriceUpdatesReceived;
    }

    /// <summary>
    /// Returns a new empty list when the pair has no entry; otherwise it returns the MarketRates
    /// list of the pair's entry.
    /// </summary>
    public List<LiquidityProviderMarketPrice> GetMarketPrice(string CcyPair)
    {
      List<LiquidityProviderMarketPrice> providerMarketRates = new List<LiquidityProviderMarketPrice>();

      // The test holds the repository's lock, the one its synchronized add takes.
      lock (marketPriceRepository)
      {
        if (marketPriceRepository.ContainsKey(CcyPair))
        {
          providerMarketRates = marketPriceRepository.GetLiquidityProvidersDataSrc(CcyPair).MarketRates;
        }
      }

      return providerMarketRates;
    }

    public void Clear()
    {
      marketPriceRepository.Clear();
    }

    public void ReleaseResources()
    {
      GridAPIClient.Instance.MarketMakerCorePriceUpdatesReceived -= OnCorePriceUpdatesReceived;
    }

    public void ApplySettings()
    {
      // Keys are copied so the loop runs over a snapshot rather than the live dictionary.
      List<string> CcyPairs = new List<string>(marketPriceRepository.Keys);

      if (CcyPairs.Count == 0)
        return;

      foreach(string ccypair in CcyPairs)
      {
        LiquidityProvidersDataSrc marketPrice = marketPriceRepository[ccypair];
        // Each entry is formatted under its own LockObj.
        lock (marketPrice.LockObj)
        {
          marketPrice.ApplyFormatting();
        }
      }

      // A single event covers all stored pairs.
      if (priceUpdateReceived != null)
      {
        priceUpdateReceived(this, new DataUpdateEventArgs() { UpdatedCcyPairs = CcyPairs });
      }
    } 
    #endregion

    #region private methods

    /// <summary>
    /// Skips null entries and entries without provider prices; each remaining entry is handled and
    /// reported on its own.
    /// </summary>
    private void OnCorePriceUpdatesReceived(object sender, MarketMakerCorePriceUpdatesEventArgs e)
    {
      if (e == null)
        return;

      foreach (MarketMakerCorePrices eachMarketMakerCorePrice in e.CorePrices)
      {
        if (eachMarketMakerCorePrice != null && eachMarketMakerCorePrice.ProviderCorePrices != null)
        {
          HandleMaketDataUpdate(eachMarketMakerCorePrice.CcyPairName, eachMarketMakerCorePrice.ProviderCorePrices);
        }
      }
    }

    private void HandleMaketDataUpdate(string CcyPair, List<MarketMakerProviderCorePrice> LPRates)
    {
      if (string.IsNullOrEmpty(CcyPair) || LPRates == null)
        return;

      // Writes the provider rates for the pair, then raises one event naming only this pair.
      marketPriceRepository.UpdateData(CcyPair, LPRates);

      List<string> ccyPairsUpdated = new List<string> { CcyPair };

      if (priceUpdateReceived != null)
      {
        priceUpdateReceived(this, new DataUpdateEventArgs() { UpdatedCcyPairs = ccyPairsUpdated });
      }
    }
    #endregion
  }
}
