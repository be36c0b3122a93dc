/*
 * Wires three toolbar buttons to public events, and for the full book and ladder buttons swaps
 * their images so one of the two shows as selected. Subscribers are notified first and the images
 * change afterwards; the prices button only raises its event.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FullBookToolbar.xaml
    /// </summary>
    public partial class FullBookToolbar : UserControl
    {
        #region Constructor & Event Handlers

        public FullBookToolbar()
        {
            this.InitializeComponent();
            this.buttonFullBook.Click += OnFullBookButtonClick;
            this.buttonLadder.Click += OnLadderButtonClick;
            this.buttonPrices.Click += OnPricesButtonClick;
        }

        #endregion

        #region Click Events

        private void OnFullBookButtonClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers nothing is raised, but the images below still switch.
            if (FullBookButtonClicked != null)
                FullBookButtonClicked(this, new EventArgs());

            // The as cast yields null if the resource is missing or is not a BitmapImage, which
            // leaves the button without content.
            this.buttonFullBook.Content = Application.Current.Resources["imageFullBookSelected"] as BitmapImage;
            this.buttonLadder.Content = Application.Current.Resources["imageLadderNotSelected"] as BitmapImage;
        }

        private void OnLadderButtonClick(object sender, RoutedEventArgs e)
        {
            if (LadderButtonClicked != null)
                LadderButtonClicked(this, new EventArgs());

            // Mirrors the full book handler: the ladder image becomes selected and the full book
            // image unselected.
            this.buttonLadder.Content = Application.Current.Resources["imageLadderSelected"] as BitmapImage;
            this.buttonFullBook.Content = Application.Current.Resources["imageFullBookNotSelected"] as BitmapImage;
        }

        private void OnPricesButtonClick(object sender, RoutedEventArgs e)
        {
            if (PricesButtonClicked != null)
                PricesButtonClicked(this, new EventArgs());


        }

        #endregion

        #region Events

        public event EventHandler FullBookButtonClicked;
        public event EventHandler LadderButtonClicked;
        public event EventHandler PricesButtonClicked;

        #endregion
    }
}
