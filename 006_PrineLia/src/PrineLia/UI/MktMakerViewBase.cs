namespace PrineLia.UI
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Base of the market making settings view models: change notification for the bindings, and
    /// the input error of each property (IDataErrorInfo, shown by bindings that validate on data
    /// errors).
    /// </summary>
    public class MktMakerViewBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Error
        {
            get { return errors.Count > 0 ? string.Join("\n", errors.Values) : string.Empty; }
        }

        public string this[string PropertyName]
        {
            get
            {
                string message;
                return errors.TryGetValue(PropertyName, out message) ? message : string.Empty;
            }
        }

        protected void AddError(string PropertyName, string Message)
        {
            errors[PropertyName] = Message;
        }

        protected void RemoveError(string PropertyName)
        {
            errors.Remove(PropertyName);
        }

        protected void NotifyPropertyChanged(object Sender, string PropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(Sender, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }

    /// <summary>
    /// A liquidity provider in the market making settings: its short name and whether it is
    /// enabled for the pair.
    /// </summary>
    public class MktMakerViewProvider : MktMakerViewBase
    {
        private string name;
        private bool status;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged(this, "Name");
            }
        }

        public bool Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged(this, "Status");
            }
        }
    }
}
