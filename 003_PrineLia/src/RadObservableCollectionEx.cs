#region Namespaces.

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

#endregion

namespace PrineLia
{
	/// <summary>
	/// Telerik observable collection of staggered objects with add range.
	/// </summary>
	internal class RadObservableCollectionEx< T > : Telerik.Windows.Data.RadObservableCollection< T >
	{

		/// <summary>
		/// Add enumberable of items.
		/// </summary>
		/// 
		/// <param name="items">
		/// Items to add.
		/// </param>
		public override void AddRange( IEnumerable< T > items )
		{
			//First add items into the collection.
			base.AddRange( items );

			// Each item gets a handler here, so one added twice, by either method, raises the
			// event twice per change. This loop enumerates items a second time after the base
			// call, so a sequence that yields different objects on each pass would have handlers
			// attached to items other than those added.
			foreach ( T Item in items )
			{
				//If the item has the interface of INotifyPropertyChanged
				//Attach to the property changed event.
				if ( Item is INotifyPropertyChanged )
				{
					//Attach
					( ( INotifyPropertyChanged )Item ).PropertyChanged +=
						OnItemPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Add item to the collection.
		/// </summary>
		/// 
		/// <param name="Item">
		/// Item to add.
		/// </param>
		public new void Add( T Item )
		{
			//Add the item into the collection.
			base.Add( Item );

			//If the item has the interface of INotifyPropertyChanged
			//Attach to the property changed event.
			if ( Item is INotifyPropertyChanged )
			{
				//Attach
				( ( INotifyPropertyChanged )Item ).PropertyChanged +=
					OnItemPropertyChanged;
			}
		}


		/// <summary>
		/// On item property changed.
		/// </summary>
		/// 
		/// <param name="sender">
		/// Object that is the source of the event.
		/// </param>
		/// 
		/// <param name="e">
		/// Event data.
		/// </param>
		void OnItemPropertyChanged( object sender , PropertyChangedEventArgs e )
		{
			//Called when the property being changed is AllowCancel.
			if ( e.PropertyName == "AllowCancel" && ItemPropertyChanged != null )
			{
				//Raise the item property changed
				ItemPropertyChanged( this , new EventArgs() );
			}
		}

		#region Events.

		/// <summary>
		/// Event raised when a property of the item in the collection is changed.
		/// </summary>
		public event EventHandler ItemPropertyChanged;

		#endregion
	}
}
