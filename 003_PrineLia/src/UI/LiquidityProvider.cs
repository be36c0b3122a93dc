using System.ComponentModel;

namespace PrineLia.UI
{
    /// <summary>
    /// A liquidity provider in the LP configuration lists: its name and whether it is selected.
    /// Status is bound two-way to the provider's toggle and set by select-all/none.
    /// </summary>
    public class LiquidityProvider : INotifyPropertyChanged
    {
        private bool status;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public bool Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Status"));
                    }
                }
            }
        }
    }
}
