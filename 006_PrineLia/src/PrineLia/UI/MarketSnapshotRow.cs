/*
 * Holds one row of bid and offer quotes for a WPF view, keeping raw decimal and DateTime values
 * beside string copies meant for display, and raises PropertyChanged so bound controls refresh.
 * Raw rate, size and timestamp setters raise no notification, while the display strings,
 * providers, font weight, highlight flags and tiers do. Callers set the display strings themselves
 * after updating raw values, since nothing here derives one from the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
namespace PrineLia.UI
{
	public class MarketSnapshotRow : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing delegate for the PropertyChanged event; both accessors swap it atomically and
		/// OnPropertyChanged invokes it.
		/// </summary>
		private PropertyChangedEventHandler propertyChangedHandler;
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Subscribes without a lock: snapshot the field, build a combined delegate, and
			// install it with CompareExchange only if the field still equals the snapshot. If
			// another thread changed it meanwhile, CompareExchange returns that newer value, the
			// loop condition fails, and the combine is retried on it.
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChangedHandler;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			// Same compare-and-swap retry loop as add, using Delegate.Remove; removing the only
			// subscriber leaves the field null, and removing one never added leaves the list
			// unchanged.
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChangedHandler;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}
		private string displayBidTimeStamp;
		private string bidProvider;
		private string offerProvider;
		private DateTime bidTimeStamp;
		private string displayBidSize;
		private decimal bidSize;
		private string displayBidRate;
		private decimal bidRate;
		private string displayOfferRate;
		private decimal offerRate;
		private string displayOfferSize;
		private decimal offerSize;
		private string displayOfferTimeStamp;
		private DateTime offerTimeStamp;
		/// <summary>
		/// Starts at Normal so a row shows no emphasis until a caller sets it.
		/// </summary>
		private FontWeight rowFontWeight = FontWeights.Normal;
		private bool highlightBid;
		private bool highlightOffer;
		private string bidTier;
		private string offerTier;
		public string DisplayBidTimeStamp
		{
			get
			{
				return this.displayBidTimeStamp;
			}
			set
			{
				this.displayBidTimeStamp = value;
				this.OnPropertyChanged("DisplayBidTimeStamp");
			}
		}
		public string BidProvider
		{
			get
			{
				return this.bidProvider;
			}
			set
			{
				this.bidProvider = value;
				this.OnPropertyChanged("BidProvider");
			}
		}
		/// <summary>
		/// Setter raises no change event, so a bound view sees new times only through
		/// DisplayBidTimeStamp.
		/// </summary>
		public DateTime BidTimeStamp
		{
			get
			{
				return this.bidTimeStamp;
			}
			set
			{
				this.bidTimeStamp = value;
			}
		}
		public string DisplayBidSize
		{
			get
			{
				return this.displayBidSize;
			}
			set
			{
				this.displayBidSize = value;
				this.OnPropertyChanged("DisplayBidSize");
			}
		}
		/// <summary>
		/// Like the other raw rate and size setters, this stores silently; DisplayBidSize carries
		/// the visible value.
		/// </summary>
		public decimal BidSize
		{
			get
			{
				return this.bidSize;
			}
			set
			{
				this.bidSize = value;
			}
		}
		public string DisplayBidRate
		{
			get
			{
				return this.displayBidRate;
			}
			set
			{
				this.displayBidRate = value;
				this.OnPropertyChanged("DisplayBidRate");
			}
		}
		public decimal BidRate
		{
			get
			{
				return this.bidRate;
			}
			set
			{
				this.bidRate = value;
			}
		}
		public string DisplayOfferRate
		{
			get
			{
				return this.displayOfferRate;
			}
			set
			{
				this.displayOfferRate = value;
				this.OnPropertyChanged("DisplayOfferRate");
			}
		}
		public decimal OfferRate
		{
			get
			{
				return this.offerRate;
			}
			set
			{
				this.offerRate = value;
			}
		}
		public string DisplayOfferSize
		{
			get
			{
				return this.displayOfferSize;
			}
			set
			{
				this.displayOfferSize = value;
				this.OnPropertyChanged("DisplayOfferSize");
			}
		}
		public decimal OfferSize
		{
			get
			{
				return this.offerSize;
			}
			set
			{
				this.offerSize = value;
			}
		}
		public string OfferProvider
		{
			get
			{
				return this.offerProvider;
			}
			set
			{
				this.offerProvider = value;
				this.OnPropertyChanged("OfferProvider");
			}
		}
		public string DisplayOfferTimeStamp
		{
			get
			{
				return this.displayOfferTimeStamp;
			}
			set
			{
				this.displayOfferTimeStamp = value;
				this.OnPropertyChanged("DisplayOfferTimeStamp");
			}
		}
		public DateTime OfferTimeStamp
		{
			get
			{
				return this.offerTimeStamp;
			}
			set
			{
				this.offerTimeStamp = value;
			}
		}
		public FontWeight RowFontWeight
		{
			get
			{
				return this.rowFontWeight;
			}
			set
			{
				this.rowFontWeight = value;
				this.OnPropertyChanged("RowFontWeight");
			}
		}
		public bool HighlightBid
		{
			get
			{
				return this.highlightBid;
			}
			set
			{
				// Raising only on a real change means reapplying the same flag on every quote
				// update causes no extra refresh.
				if (this.highlightBid != value)
				{
					this.highlightBid = value;
					this.OnPropertyChanged("HighlightBid");
				}
			}
		}
		public bool HighlightOffer
		{
			get
			{
				return this.highlightOffer;
			}
			set
			{
				if (this.highlightOffer != value)
				{
					this.highlightOffer = value;
					this.OnPropertyChanged("HighlightOffer");
				}
			}
		}
		public string BidTier
		{
			get
			{
				return this.bidTier;
			}
			set
			{
				// String inequality here compares content, so assigning an equal string, or null
				// over null, raises nothing.
				if (this.bidTier != value)
				{
					this.bidTier = value;
					this.OnPropertyChanged("BidTier");
				}
			}
		}
		public string OfferTier
		{
			get
			{
				return this.offerTier;
			}
			set
			{
				if (this.offerTier != value)
				{
					this.offerTier = value;
					this.OnPropertyChanged("OfferTier");
				}
			}
		}

		/// <summary>
		/// Sends this row as sender; the name must match a public property exactly or bindings
		/// ignore the notice.
		/// </summary>
		private void OnPropertyChanged(string PropertyName)
		{
			if (this.propertyChangedHandler != null)
			{
				this.propertyChangedHandler(this, new PropertyChangedEventArgs(PropertyName));
			}
		}
	}
}
