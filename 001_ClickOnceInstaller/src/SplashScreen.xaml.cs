using System.Windows;

namespace ClickOnceInstaller
{
    /// <summary>
    /// The small borderless window of the basic UI mode (/b) showing one status line.
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        public void UpdateStatusText(string Text)
        {
            StatusText.Text = Text;
        }
    }
}
