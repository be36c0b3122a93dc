using System.Windows.Input;

namespace PrineLia.UI
{
    /// <summary>
    /// Container class to hold delete commands. Use this as the BindingContext for GridViewDeleteColumn when &amp; 
    /// Telerik state machine is not allowing to bind delete commands to parent VMs.
    /// </summary>
    public class DeleteCommandContainer
    {
        /// <summary>
        /// Gets or sets the delete command.
        /// </summary>
        /// <value>
        /// The delete command.
        /// </value>
        public RoutedUICommand DeleteCommand { get; set; }
    }
}
