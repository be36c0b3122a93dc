namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using Telerik.Windows.Controls;

    /// <summary>
    /// The program's push button.
    /// </summary>
    public class FXIButton : RadButton
    {
    }

    /// <summary>
    /// "Off all orders of the organisation" button: its users listen to ClickEx, raised on each
    /// click with plain EventArgs.
    /// </summary>
    public class FXIOFFAllOrgButton : RadButton
    {
        public event EventHandler ClickEx;

        protected override void OnClick()
        {
            base.OnClick();
            EventHandler handler = ClickEx;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Button whose face shows the chosen entry of a drop-down list; clicking the face raises Click
    /// for that entry, choosing an entry from the list makes it the face and raises Click.
    /// </summary>
    public class FXISplitButton : RadButton
    {
        private readonly ContextMenu dropDown = new ContextMenu();
        private object defaultContent;
        private bool highlighted;

        public FXISplitButton()
        {
            dropDown.PlacementTarget = this;
            dropDown.Placement = PlacementMode.Bottom;
            this.MouseRightButtonUp += (s, e) => { OpenDropDown(); e.Handled = true; };
        }

        public void SetDropdownContent(IEnumerable<string> Items, string DefaultItem)
        {
            dropDown.Items.Clear();
            foreach (string item in Items)
            {
                MenuItem menuItem = new MenuItem { Header = item };
                menuItem.Click += (s, e) =>
                {
                    this.Content = menuItem.Header;
                    OnClick();
                };
                dropDown.Items.Add(menuItem);
            }
            defaultContent = DefaultItem;
            this.Content = DefaultItem;
        }

        public void SetDefaultContent()
        {
            this.Content = defaultContent;
        }

        public void OpenDropDown()
        {
            if (dropDown.Items.Count > 0)
            {
                dropDown.IsOpen = true;
            }
        }

        public void Highlight()
        {
            highlighted = true;
            ApplyTheme();
        }

        public void ClearHighlight()
        {
            highlighted = false;
            ApplyTheme();
        }

        public void ApplyTheme()
        {
            string foreKey = highlighted ? "oepOrderTypeSelectedButtonForeground" : "oepOrderTypeButtonForeground";
            string backKey = highlighted ? "oepOrderTypeSelectedButtonBackground" : "oepOrderTypeButtonBackground";
            if (Application.Current != null)
            {
                this.Foreground = Application.Current.Resources[foreKey] as Brush ?? this.Foreground;
                this.Background = Application.Current.Resources[backKey] as Brush ?? this.Background;
            }
        }
    }
}
