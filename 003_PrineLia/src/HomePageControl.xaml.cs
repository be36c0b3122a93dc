/*
 * Maps a tile picked in the home page's tile list to a page and raises PageSelectionChanged with
 * it. Unselect clears the selection, and the selection handler returns without raising anything
 * while no tile is selected.
 */
namespace PrineLia
{
	using System;
    using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for HomePageControl.xaml
	/// </summary>
	
	public partial class HomePageControl : System.Windows.Controls.UserControl
	{
		public event EventHandler<PageSelectionEventArgs> PageSelectionChanged;
        public HomePageControl()
        {
            this.InitializeComponent();
        }

        public void Unselect()
        {
            homePageTileList.SelectedIndex = -1;
        }

		private void OnTileSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Telerik.Windows.Controls.Tile tile = this.homePageTileList.SelectedItem as Telerik.Windows.Controls.Tile;

			if(tile == null)
				return;

			// A tile whose name matches no case below keeps this ESP default and still raises the
			// event.
			PageNames pageName = PageNames.ESP;

			switch(tile.Name)
			{
				case "espTradingPage":
					pageName = PageNames.ESP;
					break;
				case "rfsTradingPage":
					pageName = PageNames.RFS;
					break;
				case "sefTradingPage":
					pageName = PageNames.SEF;
					break;
			    case "settingsPage":
			        pageName = PageNames.Settings;
			        break;
				case "appStorePage":
			        pageName = PageNames.AppStore;
			        break;
			}

			// With no subscribers the selection is ignored.
			if(this.PageSelectionChanged != null)
			{
				var eventArgs = new PageSelectionEventArgs(pageName);
				this.PageSelectionChanged.Invoke(this, eventArgs);
			}
		}

	}
	
}
