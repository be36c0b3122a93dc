/*
 * A WPF content control that draws a title bar with close, dock, tear-off, always-on-top and
 * expand buttons, a header, a static status line and an animated status message that is queued.
 * OnApplyTemplate finds the template parts and builds the tear-off and top-most buttons in code.
 * Anything asked for before a template exists is kept in fields and replayed, either there or in
 * RestoreUIStates, which the dispatcher runs shortly afterwards. That covers header text, the
 * static message, title bar items and the tear-off and top-most states. ApplyTheme saves the
 * button states and swaps the style to force that replay, and applyingTheme keeps
 * TopMostStateChanged quiet while it happens. Button Tags hold the state: the tear-off Tag is true
 * when detached, the top-most Tag is true when on top, and the top-most button shows only while
 * detached.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionControl;

namespace PrineLia.UI
{
    public class FXIPanel : ContentControl
    {
        /// <summary>
        /// Length in milliseconds of both height animations. It is also how long the expand button
        /// stays disabled after a toggle and how long PanelCollapsed waits after a collapse starts.
        /// </summary>
        private const int ANIMATION_DURATION = 300;
        /// <summary>
        /// Height the panel animates down to when it collapses (collapsedHeight starts from it). It
        /// is also the height given to the message transition control while a message shows.
        /// </summary>
        public const double CAPTION_HEIGHT = 24d;

        /// <summary>
        /// Changing Title copies the new string into the panel's Tag. While the panel is detached
        /// it also raises TitleChanged, with the owning window as sender.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        "Title", typeof(string), typeof(FXIPanel),
        new UIPropertyMetadata(string.Empty, TitleChangeCallback));

        /// <summary>
        /// The default brush is read from Application.Current resources in a static initializer, so
        /// an application object must exist when this type is first used. A missing resource, or
        /// one that is not a SolidColorBrush, gives a null default.
        /// </summary>
        public static readonly DependencyProperty TitleBarBackgroundProperty =
        DependencyProperty.Register("TitleBarBackground", typeof(SolidColorBrush),
        typeof(FXIPanel), new PropertyMetadata(Application.Current.Resources["fxipTitleBarBackground"]
        as SolidColorBrush));

        /// <summary>
        /// The close button follows this value directly, both in OnApplyTemplate and through its
        /// callback.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty =
               DependencyProperty.Register("CloseBtnVisibility",
               typeof(Visibility), typeof(FXIPanel),
               new UIPropertyMetadata(Visibility.Visible,
                   new PropertyChangedCallback(HideCloseButtonCallBack)));

        /// <summary>
        /// The metadata default is Visible, but OnApplyTemplate uses this value only when it came
        /// from a non-default source. Otherwise the dockButtonVisibility field, which starts
        /// Collapsed, wins, so the dock button stays hidden until something sets the property.
        /// </summary>
        public static readonly DependencyProperty DockButtonVisibilityProperty =
           DependencyProperty.Register("DockBtnVisibility",
           typeof(Visibility), typeof(FXIPanel),
           new UIPropertyMetadata(Visibility.Visible,
               new PropertyChangedCallback(HideDockButtonCallBack)));

        /// <summary>
        /// Works like the dock property: it is used only when set from a non-default source. The
        /// value also lands in tearOffButtonVisibility, which decides whether the top-most button
        /// may appear.
        /// </summary>
        public static readonly DependencyProperty TearOffButtonVisibilityProperty =
           DependencyProperty.Register("TearOffBtnVisibility",
           typeof(Visibility), typeof(FXIPanel),
           new UIPropertyMetadata(Visibility.Visible,
               new PropertyChangedCallback(HideTearOffButtonCallBack)));

        /// <summary>
        /// The callback ignores the new value and recomputes from the topMostButtonVisibility
        /// field. Only the TopMostButtonVisibility setter changes that field.
        /// </summary>
        public static readonly DependencyProperty TopMostButtonVisibilityProperty =
           DependencyProperty.Register("TopMostBtnVisibility",
           typeof(Visibility), typeof(FXIPanel),
           new UIPropertyMetadata(Visibility.Visible,
               new PropertyChangedCallback(HideTopMostButtonCallBack)));

        /// <summary>
        /// The ExpandButtonVisibility CLR property does not read or write this dependency property;
        /// it keeps its own field.
        /// </summary>
        public static readonly DependencyProperty ExpandButtonVisibilityProperty =
           DependencyProperty.Register("ExpandBtnVisibility",
           typeof(Visibility), typeof(FXIPanel),
           new UIPropertyMetadata(Visibility.Visible,
               new PropertyChangedCallback(HideExpandButtonCallBack)));

        /// <summary>
        /// Raised as a bubbling event from the close button's PreviewMouseDown. It therefore fires
        /// when a mouse button is pressed, not when a click completes.
        /// </summary>
        public static readonly RoutedEvent CloseClickedEvent =
            EventManager.RegisterRoutedEvent("CloseClicked", RoutingStrategy.Bubble,
            typeof(CloseClickedEventHandler), typeof(FXIPanel));

        /// <summary>
        /// Raised from the dock button's PreviewMouseDown, so it fires on press in the same way as
        /// CloseClicked.
        /// </summary>
        public static readonly RoutedEvent DockClickedEvent =
            EventManager.RegisterRoutedEvent("DockClicked", RoutingStrategy.Bubble,
            typeof(DockClickedEventHandler), typeof(FXIPanel));

        /// <summary>
        /// Raised by HandleTearOffButtonClicked with PanelButtonClickedEventArgs, whose
        /// TearOffState holds the new detached state.
        /// </summary>
        public static readonly RoutedEvent TearOffClickedEvent =
            EventManager.RegisterRoutedEvent("TearOffButtonClicked", RoutingStrategy.Bubble,
                typeof(TearOffClickedEventHandler), typeof(FXIPanel));

        /// <summary>
        /// Backing delegates for the plain CLR events declared further down. Each one is invoked
        /// only when it is not null.
        /// </summary>
        private System.EventHandler TopMostStateChangedEvent;
        private System.EventHandler<TitleChangeEventArgs> TitleChangedEvent;
        private System.EventHandler PanelCollapsedEvent;
        private System.EventHandler PanelExpandedEvent;
        private Button closeButton;
        private Button dockButton;
        private Border tearOffButtonBorder;
        private Button tearOffButton;
        /// <summary>
        /// Fallback visibilities that OnApplyTemplate uses when the matching dependency property
        /// still has its default. Both start Collapsed, unlike the property defaults.
        /// </summary>
        private Visibility dockButtonVisibility = Visibility.Collapsed;
        private Visibility tearOffButtonVisibility = Visibility.Collapsed;
        private Border topMostButtonBorder;
        private Button topMostButton;
        private FXIToggleButton2 expandButton;
        /// <summary>
        /// True while the expand toggle is checked. IsExpanded returns its negation, and
        /// RestoreUIStates pushes it back into the toggle of a new template.
        /// </summary>
        private bool panelCollapsed = false;
        /// <summary>
        /// Title bar items added before the template existed. OnApplyTemplate moves them into the
        /// StackPanel and then empties the list.
        /// </summary>
        private List<UIElement> customTitlebarContents;
        /// <summary>
        /// Read by UpdateTopMostButtonVisibility. Unlike the other fallback fields it starts
        /// Visible.
        /// </summary>
        private Visibility topMostButtonVisibility = Visibility.Visible;
        /// <summary>
        /// Backs ExpandButtonVisibility and is applied to the template's expand toggle. It starts
        /// Collapsed.
        /// </summary>
        private Visibility expandButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// True from the moment DisplayMessage shows a message until its removal transition
        /// completes. While it is true, new messages wait in displayMessageQueue.
        /// </summary>
        private bool messageCurrentlyDisplayed = false;
        private Queue<MessageDisplayInfo> displayMessageQueue = new Queue<MessageDisplayInfo>();
        /// <summary>
        /// Kept so HideMessage can build the outgoing control with the same text and type.
        /// </summary>
        private MessageDisplayInfo currentMessageDisplayed;
        /// <summary>
        /// Target height of the collapse animation. expandedHeight is the ActualHeight captured
        /// when the last collapse began, and it is the target of the next expand.
        /// </summary>
        private double collapsedHeight = FXIPanel.CAPTION_HEIGHT;
        private double expandedHeight;
        /// <summary>
        /// Pending tear-off and top-most states. They are set while the buttons do not exist, or by
        /// ApplyTheme, then replayed and reset to null in OnApplyTemplate.
        /// </summary>
        private bool? attached = null;
        private bool? topMost = null;
        /// <summary>
        /// The tooltip texts are looked up once, when the type is initialised, through the shared
        /// display-text helper.
        /// </summary>
        private static readonly string TOOLTIP_ATTACH = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ATTACH_WINDOW");
        private static readonly string TOOLTIP_DETACH = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("DETACH_WINDOW");
        private static readonly string ALWAYS_ON_TOP = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ALWAYS_ON_TOP");
        /// <summary>
        /// Set by ApplyTheme and cleared near the end of OnApplyTemplate. While it is set,
        /// UpdateTopMostWindowState still changes the window but does not raise
        /// TopMostStateChanged.
        /// </summary>
        private bool applyingTheme = false;
        /// <summary>
        /// A static message requested before the template existed, shown later by RestoreUIStates.
        /// </summary>
        private DisplayMessageInfo staticMessageInfo;
        /// <summary>
        /// The last header passed to DisplayHeader, reapplied by RestoreUIStates after a template
        /// change.
        /// </summary>
        private string headerText;
        /// <summary>
        /// Left margin for the message transition control and the static message text. It is read
        /// only in OnApplyTemplate and DisplayStaticMessage, so a change takes effect the next time
        /// either runs.
        /// </summary>
        private Thickness transitionControlMargin = new Thickness(100, 0, 0, 0);

        public FXIPanel()
        {
            customTitlebarContents = new List<UIElement>();
        }

        /// <summary>
        /// Points the default style key at this type so the theme supplies its template.
        /// </summary>
        static FXIPanel()
        {
            FXIPanel.DefaultStyleKeyProperty.OverrideMetadata(typeof(FXIPanel),
                new FrameworkPropertyMetadata(typeof(FXIPanel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every template part is looked up with a null check, so a template that lacks one
            // just leaves that feature inactive.
            closeButton = GetTemplateChild("PART_CloseBtn") as Button;
            if (closeButton != null)
            {
                closeButton.PreviewMouseDown += OnCloseBtnPreviewMouseDown;
                closeButton.Visibility = (Visibility)GetValue(CloseButtonVisibilityProperty);
            }
            // Example: if DockButtonVisibility was never set, the source is Default and
            // dockButtonVisibility stays Collapsed. If XAML set it to Visible, the source is Local
            // and the button shows.
            if (DependencyPropertyHelper.GetValueSource(this, DockButtonVisibilityProperty).BaseValueSource != BaseValueSource.Default)
            {
                dockButtonVisibility = (Visibility)GetValue(DockButtonVisibilityProperty);
            }
            dockButton = GetTemplateChild("PART_DockBtn") as Button;
            if (dockButton != null)
            {
                dockButton.PreviewMouseDown += OnDockButtonClicked;
                dockButton.Visibility = dockButtonVisibility;
            }
            if (DependencyPropertyHelper.GetValueSource(this, TearOffButtonVisibilityProperty).BaseValueSource != BaseValueSource.Default)
            {
                tearOffButtonVisibility = (Visibility)GetValue(TearOffButtonVisibilityProperty);
            }
            tearOffButtonBorder = GetTemplateChild("TearOffButtonContainer") as Border;
            if (tearOffButtonBorder != null)
            {
                tearOffButtonBorder.Visibility = tearOffButtonVisibility;
                // The tear-off button is built in code and placed inside the template's border. It
                // starts attached, with the attached image and the detach tooltip.
                tearOffButton = new Button();
                tearOffButton.Style = Application.Current.Resources["FXIImageButton"] as Style;
                tearOffButton.Background = System.Windows.Media.Brushes.Transparent;
                tearOffButton.BorderBrush = System.Windows.Media.Brushes.Transparent;
                tearOffButton.Content = Application.Current.Resources["imageAttached"] as System.Windows.Media.Imaging.BitmapImage;
                ToolTipService.SetToolTip(tearOffButton, TOOLTIP_DETACH);

                // Tag is the tear-off state: false means attached and true means detached. Every
                // method that reads it casts it to bool.
                tearOffButton.Tag = false;

                tearOffButton.Click += OnTearOffButtonClicked;
                tearOffButtonBorder.Child = tearOffButton;
            }
            topMostButtonBorder = GetTemplateChild("TopMostButtonContainer") as Border;
            if (topMostButtonBorder != null)
            {
                topMostButtonBorder.Visibility = topMostButtonVisibility;
                // The top-most button follows the same pattern; Tag false means not on top.
                topMostButton = new Button();
                topMostButton.Style = Application.Current.Resources["FXIImageButton"] as Style;
                topMostButton.Background = System.Windows.Media.Brushes.Transparent;
                topMostButton.BorderBrush = System.Windows.Media.Brushes.Transparent;
                topMostButton.Content = Application.Current.Resources["imageTopMostOff"] as System.Windows.Media.Imaging.BitmapImage;
                ToolTipService.SetToolTip(topMostButton, ALWAYS_ON_TOP);

                topMostButton.Tag = false;

                topMostButton.Click += OnTopMostButtonClicked;
                topMostButtonBorder.Child = topMostButton;
            }
            expandButton = GetTemplateChild("PART_ExpandBtn") as FXIToggleButton2;
            if (expandButton != null)
            {
                expandButton.Visibility = expandButtonVisibility;
                // Checked and Unchecked both go to one handler, which reads IsChecked to decide
                // the direction.
                expandButton.Checked += OnPanelSizeToggled;
                expandButton.Unchecked += OnPanelSizeToggled;
            }
            if (customTitlebarContents != null)
            {
                StackPanel additionalTitlebarContent = this.GetTemplateChild("additionalTitlebarContent") as StackPanel;
                if (additionalTitlebarContent != null)
                {
                    foreach (UIElement item in customTitlebarContents)
                    {
                        // Only items without a parent are added, because a WPF element can have
                        // just one logical parent. An item hosted elsewhere is skipped, and once
                        // the list is cleared below it is no longer pending.
                        if ((item as FrameworkElement).Parent == null)
                        {
                            if (additionalTitlebarContent.Children.Contains(item))
                            {
                                additionalTitlebarContent.Children.Remove(item);
                            }
                            additionalTitlebarContent.Children.Add(item);
                        }
                    }
                    if (customTitlebarContents.Count > 0)
                    {
                        customTitlebarContents.Clear();
                    }
                }
            }
            // Replays states captured by ApplyTheme or set before the buttons existed. Resetting
            // them to null stops the next template application from replaying them again.
            if (attached.HasValue)
            {
                SetTearOffButtonState(attached.Value);
                attached = null;
            }
            if (topMost.HasValue)
            {
                SetTopMostButtonState(topMost.Value);
                topMost = null;
            }
            // Everything below needs the message transition control. Without it the method returns
            // here and skips the loading content, the top-most visibility update, the delayed
            // restore and the reset of applyingTheme.
            RadTransitionControl messageTransitionControl = this.GetTemplateChild("transistionStatusMessage") as RadTransitionControl;
            if (messageTransitionControl == null)
            {
                return;
            }
            messageTransitionControl.Margin = this.transitionControlMargin;
            // Until a message is shown, the transition control holds a loading status control.
            messageTransitionControl.Content = new StatusMessageDisplayControl(MesssageDisplayTypes.Information, "Loading...",
                true);
            // Recomputes now that both code-built buttons exist, so the top-most button shows only
            // while detached.
            UpdateTopMostButtonVisibility();
            // RestoreUIStates is posted to the dispatcher after a 10 ms sleep on a background
            // task. That lets the new template settle before the toggle state, header and static
            // message are reapplied.
            new System.Threading.Tasks.Task(() =>
            {
                System.Threading.Thread.Sleep(10);
                this.Dispatcher.BeginInvoke(new Action(RestoreUIStates));
            }).Start();

            applyingTheme = false;
        }

        /// <summary>
        /// Setting the Header of FXIPanel.
        /// </summary>
        public void DisplayHeader(string HeaderText)
        {
            // Stored first so RestoreUIStates can reapply it when the template part is missing now
            // or is replaced later.
            headerText = HeaderText;
            TextBlock txtBlockHeader = this.GetTemplateChild("textBlockHeader") as TextBlock;
            if (txtBlockHeader == null)
            {
                return;
            }
            txtBlockHeader.Text = HeaderText;
            SolidColorBrush backGroundBrush = Application.Current.Resources["fxipForeGround"] as SolidColorBrush;
            txtBlockHeader.Foreground = backGroundBrush;
        }

        public void DisplayStaticMessage(string MessageText, MesssageDisplayTypes MesssageDisplayType)
        {
            // Null or empty text is ignored; ClearStaticMessage hides the line.
            if (string.IsNullOrEmpty(MessageText))
            {
                return;
            }
            TextBlock textBlockStatusMessage = this.GetTemplateChild("textBlockStatusMessage") as TextBlock;
            // Before the template exists, the text and type are only stored, and RestoreUIStates
            // shows them later.
            if (textBlockStatusMessage == null)
            {
                staticMessageInfo.Message = MessageText;
                staticMessageInfo.MesssageDisplayType = MesssageDisplayType;
                return;
            }

            textBlockStatusMessage.Height = 20d;
            textBlockStatusMessage.Margin = transitionControlMargin;
            textBlockStatusMessage.Text = MessageText;
            SolidColorBrush backGroundBrush =
                Application.Current.Resources["informationMessageForeground"] as SolidColorBrush;
            // Only Error changes the colour. Information, Success and any other type use the
            // information foreground.
            if (MesssageDisplayType == MesssageDisplayTypes.Error)
            {
                backGroundBrush = Application.Current.Resources["errorMessageForeground"] as SolidColorBrush;
            }
            textBlockStatusMessage.Foreground = backGroundBrush;
            textBlockStatusMessage.Visibility = Visibility.Visible;
        }

        public void ClearStaticMessage()
        {
            TextBlock textBlockStatusMessage = this.GetTemplateChild("textBlockStatusMessage") as TextBlock;
            // Without the template part nothing changes, not even the stored message, so a message
            // stored earlier would still be restored later.
            if (textBlockStatusMessage == null)
            {
                return;
            }
            // Hidden rather than Collapsed, so the line keeps its space in the layout.
            textBlockStatusMessage.Visibility = Visibility.Hidden;
            staticMessageInfo.Message = string.Empty;
        }

        /// <summary>
        /// Each message runs one cycle: it is shown through a transition and held for 2000 ms after
        /// that transition completes. HideMessage then swaps in its hiding variant, and
        /// OnMessageRemoved shows the next queued message. Calls made mid-cycle wait in arrival
        /// order. Example: three quick calls A, B, C show A at once; B follows A's removal and C
        /// follows B's.
        /// </summary>
        public void DisplayMessage(string MessageText, MesssageDisplayTypes MesssageDisplayType)
        {
            if (messageCurrentlyDisplayed)
            {
                if (displayMessageQueue == null)
                {
                    displayMessageQueue = new Queue<MessageDisplayInfo>();
                }
                displayMessageQueue.Enqueue(new MessageDisplayInfo(MessageText, MesssageDisplayType));
                return;
            }
            // Without the template part the message is dropped, not queued.
            RadTransitionControl messageTransitionControl = this.GetTemplateChild("transistionStatusMessage") as RadTransitionControl;
            if (messageTransitionControl == null)
            {
                return;
            }
            messageTransitionControl.Height = CAPTION_HEIGHT;
            // OnMessageDisplayed unsubscribes itself once the transition completes, so
            // subscriptions do not pile up from one message to the next.
            messageTransitionControl.TransitionStatusChanged += OnMessageDisplayed;
            StatusMessageDisplayControl messageDisplayObj = null;

            // A type outside these three cases leaves messageDisplayObj null, and the transition
            // control then gets null content.
            switch (MesssageDisplayType)
            {
                case MesssageDisplayTypes.Information:
                    messageDisplayObj = new StatusMessageDisplayControl(MesssageDisplayTypes.Information,
                        MessageText);
                    break;
                case MesssageDisplayTypes.Success:
                    messageDisplayObj = new StatusMessageDisplayControl(MesssageDisplayTypes.Success, MessageText);
                    break;
                case MesssageDisplayTypes.Error:
                    messageDisplayObj = new StatusMessageDisplayControl(MesssageDisplayTypes.Error, MessageText);
                    break;
            }
            // The flag is set before the content changes, so calls made during the transition go
            // to the queue.
            messageCurrentlyDisplayed = true;
            currentMessageDisplayed = new MessageDisplayInfo(MessageText, MesssageDisplayType);
            messageTransitionControl.Content = messageDisplayObj;
        }

        /// <summary>
        /// Called on the dispatcher 2000 ms after a message finished appearing. It starts the
        /// removal transition, and OnMessageRemoved ends the cycle.
        /// </summary>
        private void HideMessage()
        {
            RadTransitionControl messageTransitionControl = this.GetTemplateChild("transistionStatusMessage") as RadTransitionControl;
            if (messageTransitionControl == null)
            {
                // Without the control the removal transition can never complete, so the flag is
                // cleared here; otherwise every later message would be queued.
                messageCurrentlyDisplayed = false;
                return;
            }
            messageTransitionControl.TransitionStatusChanged += OnMessageRemoved;
            // The replacement control carries the same text and type with a third argument of
            // true, the same form used for the loading content in OnApplyTemplate.
            messageTransitionControl.Content = new StatusMessageDisplayControl(currentMessageDisplayed.MesssageDisplayType,
                currentMessageDisplayed.MessageText, true);
        }

        /// <summary>
        /// Null is ignored. Before the template exists the item is kept once in
        /// customTitlebarContents. Afterwards it goes into the StackPanel, and an item already
        /// there is removed first, so it moves to the end.
        /// </summary>
        public void AddAdditionalTitlebarContent(UIElement TitlebarContent)
        {
            if (TitlebarContent == null)
            {
                return;
            }
            StackPanel additionalTitlebarContent = this.GetTemplateChild("additionalTitlebarContent") as StackPanel;
            if (additionalTitlebarContent == null)
            {
                if (!customTitlebarContents.Contains(TitlebarContent))
                {
                    customTitlebarContents.Add(TitlebarContent);
                }
                return;
            }
            if (additionalTitlebarContent.Children.Contains(TitlebarContent))
            {
                additionalTitlebarContent.Children.Remove(TitlebarContent);
            }
            additionalTitlebarContent.Children.Add(TitlebarContent);
        }

        /// <summary>
        /// Mirrors the add: before the template exists it removes from the pending list, otherwise
        /// from the StackPanel. An item that is not present is ignored.
        /// </summary>
        public void RemoveAdditionalTitlebarContent(UIElement TitlebarContent)
        {
            if (TitlebarContent == null)
            {
                return;
            }
            StackPanel additionalTitlebarContent = this.GetTemplateChild("additionalTitlebarContent") as StackPanel;
            if (additionalTitlebarContent == null)
            {
                if (customTitlebarContents.Contains(TitlebarContent))
                {
                    customTitlebarContents.Remove(TitlebarContent);
                }
                return;
            }
            if (additionalTitlebarContent.Children.Contains(TitlebarContent))
            {
                additionalTitlebarContent.Children.Remove(TitlebarContent);
            }
        }

        /// <summary>
        /// Tag is stored inverted: Attached true gives Tag false. Before the button exists the
        /// value waits in attached for OnApplyTemplate. Unlike HandleTearOffButtonClicked this
        /// raises no TearOffButtonClicked event, but it does recompute the top-most button's
        /// visibility.
        /// </summary>
        public void SetTearOffButtonState(bool Attached)
        {
            if (this.tearOffButton == null)
            {
                this.attached = Attached;
                return;
            }
            tearOffButton.Tag = !Attached;
            if (Attached)
            {
                tearOffButton.Content = Application.Current.Resources["imageAttached"] as System.Windows.Media.Imaging.BitmapImage;
                ToolTipService.SetToolTip(tearOffButton, TOOLTIP_DETACH);
            }
            else
            {
                tearOffButton.Content = Application.Current.Resources["imageDetached"] as System.Windows.Media.Imaging.BitmapImage;
                ToolTipService.SetToolTip(tearOffButton, TOOLTIP_ATTACH);
            }
            UpdateTopMostButtonVisibility();
        }

        /// <summary>
        /// Before the button exists the value waits in topMost. Otherwise the Tag and image follow
        /// IsTopMost, and UpdateTopMostWindowState applies the value to the window, but only while
        /// the panel is detached.
        /// </summary>
        public void SetTopMostButtonState(bool IsTopMost)
        {
            if (this.topMostButton == null)
            {
                this.topMost = IsTopMost;
                return;
            }
            topMostButton.Tag = IsTopMost;
            if (IsTopMost)
            {
                topMostButton.Content = Application.Current.Resources["imageTopMostOn"] as System.Windows.Media.Imaging.BitmapImage;
            }
            else
            {
                topMostButton.Content = Application.Current.Resources["imageTopMostOff"] as System.Windows.Media.Imaging.BitmapImage;
            }
            UpdateTopMostWindowState();
        }

        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)GetValue(CloseButtonVisibilityProperty); }
            set { SetValue(CloseButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// The setter writes the fallback field as well as the dependency property, so
        /// OnApplyTemplate sees the value in either form.
        /// </summary>
        public Visibility DockButtonVisibility
        {
            get { return (Visibility)GetValue(DockButtonVisibilityProperty); }
            set { dockButtonVisibility = value; SetValue(DockButtonVisibilityProperty, value); }
        }

        public Visibility TearOffButtonVisibility
        {
            get { return (Visibility)GetValue(TearOffButtonVisibilityProperty); }
            set { tearOffButtonVisibility = value; SetValue(TearOffButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// This setter is the only place that changes topMostButtonVisibility. Setting the
        /// dependency property another way, such as through a binding or style, runs the callback
        /// but leaves the field as it was.
        /// </summary>
        public Visibility TopMostButtonVisibility
        {
            get { return (Visibility)GetValue(TopMostButtonVisibilityProperty); }
            set { topMostButtonVisibility = value; SetValue(TopMostButtonVisibilityProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public SolidColorBrush TitleBarBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBarBackgroundProperty); }
            set { SetValue(TitleBarBackgroundProperty, value); }
        }

        /// <summary>
        /// Reading reflects panelCollapsed. Writing only flips the template's toggle; the toggle's
        /// Checked or Unchecked handler then runs the animation and updates panelCollapsed. Before
        /// the template exists, or when the toggle already has that value, writing changes nothing.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return !panelCollapsed;
            }
            set
            {
                if (value)
                {
                    Expand();
                }
                else
                {
                    Collapse();
                }
            }
        }

        /// <summary>
        /// Kept in its own field rather than in ExpandButtonVisibilityProperty. A change fetches
        /// the toggle from the template again and applies the value if the toggle exists, and
        /// OnApplyTemplate applies the field to any later template.
        /// </summary>
        public Visibility ExpandButtonVisibility
        {
            get
            {
                return expandButtonVisibility;
            }
            set
            {
                if (expandButtonVisibility != value)
                {
                    expandButtonVisibility = value;
                    this.expandButton = GetTemplateChild("PART_ExpandBtn") as FXIToggleButton2;
                    if (this.expandButton != null)
                    {
                        this.expandButton.Visibility = this.expandButtonVisibility;
                    }
                }
            }
        }

        public Thickness TransitionControlMargin
        {
            set
            {
                transitionControlMargin = value;
            }
            get
            {
                return transitionControlMargin;
            }
        }

        /// <summary>
        /// Overwrites the panel's own Tag with the new title. UpdateDetachWindowTitle then notifies
        /// listeners, but only while detached.
        /// </summary>
        private static void TitleChangeCallback(DependencyObject DependencyPropertyObj,
            DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            if (currentFXIPanel != null)
            {
                currentFXIPanel.Tag = (string)DependencyPropertyChangedEventArgsObj.NewValue;
                currentFXIPanel.UpdateDetachWindowTitle();
            }
        }

        /// <summary>
        /// Before the template is applied, closeButton is null and OnApplyTemplate reads the
        /// property instead.
        /// </summary>
        public static void HideCloseButtonCallBack(DependencyObject DependencyPropertyObj,
            DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            if (currentFXIPanel.closeButton != null)
            {
                currentFXIPanel.closeButton.Visibility =
                    (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            }
        }

        /// <summary>
        /// Also writes the fallback field, so the value carries over into a later template.
        /// </summary>
        public static void HideDockButtonCallBack(DependencyObject DependencyPropertyObj,
            DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            currentFXIPanel.dockButtonVisibility = (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            if (currentFXIPanel.dockButton != null)
            {
                currentFXIPanel.dockButton.Visibility = (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            }
        }

        /// <summary>
        /// Sets the inner button's visibility, whereas OnApplyTemplate applies the value to the
        /// surrounding border. It does not recompute the top-most button.
        /// </summary>
        public static void HideTearOffButtonCallBack(DependencyObject DependencyPropertyObj,
            DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            currentFXIPanel.tearOffButtonVisibility = (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            if (currentFXIPanel.tearOffButton != null)
            {
                currentFXIPanel.tearOffButton.Visibility = (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            }
        }

        public static void HideTopMostButtonCallBack(DependencyObject DependencyPropertyObj,
          DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            if (currentFXIPanel != null)
            {
                currentFXIPanel.UpdateTopMostButtonVisibility();
            }
        }

        
        /// <summary>
        /// Affects only an existing toggle; the value does not reach expandButtonVisibility.
        /// </summary>
        public static void HideExpandButtonCallBack(DependencyObject DependencyPropertyObj,
         DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgsObj)
        {
            FXIPanel currentFXIPanel = (FXIPanel)DependencyPropertyObj;
            if (currentFXIPanel.expandButton != null)
            {
                currentFXIPanel.expandButton.Visibility = (Visibility)DependencyPropertyChangedEventArgsObj.NewValue;
            }
        }

        /// <summary>
        /// Saves the current tear-off and top-most states into the pending fields, then assigns the
        /// theme style so that OnApplyTemplate replays them on the rebuilt template. attached takes
        /// the negated Tag because Tag means detached. applyingTheme keeps the replay from raising
        /// TopMostStateChanged.
        /// </summary>
        public void ApplyTheme()
        {
            applyingTheme = true;
            if (this.tearOffButton != null)
            {
                attached = !(bool)tearOffButton.Tag;
            }
            if (this.topMostButton != null)
            {
                topMost = (bool)topMostButton.Tag;
            }
            this.Style = Application.Current.Resources["FXIPanelStyle"] as Style;
        }

        /// <summary>
        /// Wrappers over the routed events, so handlers can also be attached on ancestors that the
        /// event bubbles through.
        /// </summary>
        public event RoutedEventHandler CloseClicked
        {
            add { AddHandler(CloseClickedEvent, value); }
            remove { RemoveHandler(CloseClickedEvent, value); }
        }

        public event RoutedEventHandler DockClicked
        {
            add { AddHandler(DockClickedEvent, value); }
            remove { RemoveHandler(DockClickedEvent, value); }
        }

        public event TearOffClickedEventHandler TearOffButtonClicked
        {
            add { AddHandler(TearOffClickedEvent, value); }
            remove { RemoveHandler(TearOffClickedEvent, value); }
        }

        /// <summary>
        /// Plain CLR events that do not route. TopMostStateChanged and TitleChanged use the window
        /// as sender; the size events use the panel.
        /// </summary>
        public event System.EventHandler TopMostStateChanged
        {
            add { TopMostStateChangedEvent += value; }
            remove { TopMostStateChangedEvent -= value; }
        }

        public event System.EventHandler<TitleChangeEventArgs> TitleChanged
        {
            add { TitleChangedEvent += value; }
            remove { TitleChangedEvent -= value; }
        }

        public event System.EventHandler PanelCollapsed
        {
            add { PanelCollapsedEvent += value; }
            remove { PanelCollapsedEvent -= value; }
        }

        public event System.EventHandler PanelExpanded
        {
            add { PanelExpandedEvent += value; }
            remove { PanelExpandedEvent -= value; }
        }

        /// <summary>
        /// Used to post NotifySizeChange(false) through Dispatcher.BeginInvoke with its bool
        /// argument.
        /// </summary>
        private delegate void SizeChangeEventHandler(bool Expanded);

        #region private methods
        /// <summary>
        /// A checked toggle means collapsed. IsChecked true stores panelCollapsed true and
        /// collapses; false stores false and expands.
        /// </summary>
        private void TogglePanelSize()
        {
            expandButton = GetTemplateChild("PART_ExpandBtn") as FXIToggleButton2;
            if (expandButton != null)
            {
                this.panelCollapsed = (bool)expandButton.IsChecked;
                if (!(bool)expandButton.IsChecked)
                {
                    ExpandPanelContent();
                }
                else
                {
                    CollapsePanelContent();
                }
            }
        }

        /// <summary>
        /// Unchecking the toggle fires Unchecked, which leads through OnPanelSizeToggled to
        /// ExpandPanelContent. If it is already unchecked, nothing happens.
        /// </summary>
        private void Expand()
        {
            expandButton = GetTemplateChild("PART_ExpandBtn") as FXIToggleButton2;
            if (expandButton != null)
            {
                expandButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Checking the toggle fires Checked and so runs CollapsePanelContent through
        /// OnPanelSizeToggled.
        /// </summary>
        private void Collapse()
        {
            expandButton = GetTemplateChild("PART_ExpandBtn") as FXIToggleButton2;
            if (expandButton != null)
            {
                expandButton.IsChecked = true;
            }
        }

        /// <summary>
        /// PanelExpanded is raised as the animation begins, while PanelCollapsed is delayed until
        /// its animation ends.
        /// </summary>
        private void ExpandPanelContent()
        {
            Border mainControlBorder = this.GetTemplateChild("mainControlBorder") as Border;
            if (mainControlBorder != null)
            {
                // Runs when Height is a fixed number. NaN fails both tests, so an auto-sized
                // border is not animated. Example: after a collapse Height is 24, so it animates
                // back to expandedHeight.
                if (mainControlBorder.Height <= collapsedHeight || !double.IsNaN(mainControlBorder.Height))
                {
                    NotifySizeChange(true);
                    System.Windows.Media.Animation.DoubleAnimation myDoubleAnimation = new System.Windows.Media.Animation.DoubleAnimation(expandedHeight,
                 TimeSpan.FromMilliseconds(FXIPanel.ANIMATION_DURATION));
                    // When the animation completes it is removed and Height goes back to auto.
                    myDoubleAnimation.Completed += OnPanelExpansionCompleted;
                    mainControlBorder.BeginAnimation(Border.HeightProperty, myDoubleAnimation);
                }
            }
        }

        private void CollapsePanelContent()
        {
            Border mainControlBorder = this.GetTemplateChild("mainControlBorder") as Border;
            if (mainControlBorder != null)
            {
                // Runs for an auto-sized border (NaN) or one taller than collapsedHeight; a border
                // already at 24 is left alone.
                if (mainControlBorder.Height > collapsedHeight || double.IsNaN(mainControlBorder.Height))
                {
                    // PanelCollapsed is raised ANIMATION_DURATION ms later through the dispatcher,
                    // about when the animation ends.
                    new System.Threading.Tasks.Task(() =>
                    {
                        System.Threading.Thread.Sleep(ANIMATION_DURATION);
                        this.Dispatcher.BeginInvoke(new SizeChangeEventHandler(this.NotifySizeChange), false);
                    }).Start();

                    // The rendered height is fixed as a local value so the animation has a numeric
                    // start, and it is saved as the next expand target. Example: a border
                    // auto-sized to 300 gets Height 300 and animates to 24; a later expand
                    // animates back to 300.
                    expandedHeight = mainControlBorder.Height = mainControlBorder.ActualHeight;
                    System.Windows.Media.Animation.DoubleAnimation myDoubleAnimation = new System.Windows.Media.Animation.DoubleAnimation(collapsedHeight,
                 TimeSpan.FromMilliseconds(FXIPanel.ANIMATION_DURATION));
                    mainControlBorder.BeginAnimation(Border.HeightProperty, myDoubleAnimation);
                }
            }
        }

        /// <summary>
        /// Raises PanelExpanded for true and PanelCollapsed for false, with the panel as sender.
        /// </summary>
        private void NotifySizeChange(bool Expanded)
        {
            if (Expanded)
            {
                if (PanelExpandedEvent != null)
                {
                    PanelExpandedEvent(this, new System.EventArgs());
                }
            }
            else if (PanelCollapsedEvent != null)
            {
                PanelCollapsedEvent(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Posted ANIMATION_DURATION ms after a toggle to re-enable the button that
        /// OnPanelSizeToggled disabled.
        /// </summary>
        private void EnableExpandButton()
        {
            if (expandButton != null)
            {
                expandButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs on the dispatcher after a template is applied. Setting IsChecked fires Checked or
        /// Unchecked only when it differs from the new toggle's state, and that in turn starts the
        /// size animation.
        /// </summary>
        private void RestoreUIStates()
        {
            if (this.expandButton != null)
            {
                this.expandButton.IsChecked = panelCollapsed;
            }
            if (!string.IsNullOrEmpty(headerText))
            {
                DisplayHeader(headerText);
            }
            // ClearStaticMessage empties this Message, so a message that was cleared is not shown
            // again.
            if (!string.IsNullOrEmpty(staticMessageInfo.Message))
            {
                DisplayStaticMessage(staticMessageInfo.Message, staticMessageInfo.MesssageDisplayType);
            }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Only raises CloseClicked; any closing is left to handlers of that event.
        /// </summary>
        private void OnCloseBtnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelButtonClickedEventArgs panelButtonClickedEventArgsObj =
                new PanelButtonClickedEventArgs(CloseClickedEvent);
            RaiseEvent(panelButtonClickedEventArgsObj);
        }

        private void OnDockButtonClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelButtonClickedEventArgs panelButtonClickedEventArgsObj =
                new PanelButtonClickedEventArgs(DockClickedEvent);
            RaiseEvent(panelButtonClickedEventArgsObj);
        }

        private void OnTearOffButtonClicked(object sender, RoutedEventArgs e)
        {
           HandleTearOffButtonClicked();
        }

        /// <summary>
        /// Flips the Tag and image, then applies the state. While the panel is attached,
        /// UpdateTopMostWindowState returns without touching the window.
        /// </summary>
        private void OnTopMostButtonClicked(object sender, RoutedEventArgs e)
        {
            bool buttonState = false;
            if (this.topMostButton != null)
            {
                buttonState = (bool)topMostButton.Tag;
                if (!buttonState)
                {
                    topMostButton.Content = Application.Current.Resources["imageTopMostOn"] as System.Windows.Media.Imaging.BitmapImage;
                    topMostButton.Tag = true;
                }
                else
                {
                    topMostButton.Content = Application.Current.Resources["imageTopMostOff"] as System.Windows.Media.Imaging.BitmapImage;
                    topMostButton.Tag = false;
                }
            }
            UpdateTopMostWindowState();
        }
        #endregion

        /// <summary>
        /// Public, so code can toggle tear-off as if the button were clicked. buttonState holds the
        /// old Tag, and TearOffState is its negation. When detaching (old false), top-most is reset
        /// to off and applied. When attaching (old true), the Tag and image switch to on, but the
        /// window is not changed. With no tear-off button, TearOffState is true.
        /// </summary>
        public void HandleTearOffButtonClicked()
        {
            bool buttonState = false;
            if (this.tearOffButton != null)
            {
                buttonState = (bool)tearOffButton.Tag;
                if (!buttonState)
                {
                    tearOffButton.Content = Application.Current.Resources["imageDetached"] as System.Windows.Media.Imaging.BitmapImage;
                    ToolTipService.SetToolTip(tearOffButton, TOOLTIP_ATTACH);
                    tearOffButton.Tag = true;
                }
                else
                {
                    tearOffButton.Content = Application.Current.Resources["imageAttached"] as System.Windows.Media.Imaging.BitmapImage;
                    ToolTipService.SetToolTip(tearOffButton, TOOLTIP_DETACH);
                    tearOffButton.Tag = false;
                }
            }
            PanelButtonClickedEventArgs panelButtonClickedEventArgsObj =
                new PanelButtonClickedEventArgs(TearOffClickedEvent);
            panelButtonClickedEventArgsObj.TearOffState = !buttonState;
            RaiseEvent(panelButtonClickedEventArgsObj);
            UpdateTopMostButtonVisibility();
            SetTopMostButtonState(buttonState);
        }

        /// <summary>
        /// The top-most button and its border show only when both buttons exist, both visibility
        /// fields are Visible and the tear-off Tag is true. Every other case collapses them.
        /// Example: tearOffButtonVisibility left Collapsed by default hides the top-most button
        /// even while detached.
        /// </summary>
        private void UpdateTopMostButtonVisibility()
        {
            if(this.topMostButton == null || this.tearOffButton == null)
            {
                // If only the top-most button exists it is collapsed, and its border is left as it
                // was.
                if (this.topMostButton != null)
                {
                    this.topMostButton.Visibility = System.Windows.Visibility.Collapsed;
                }
                return;
            }
            bool buttonState = (bool)this.tearOffButton.Tag;
            if (this.topMostButtonVisibility == System.Windows.Visibility.Visible && this.tearOffButtonVisibility == System.Windows.Visibility.Visible)
            {                
                if (buttonState)
                {
                    this.topMostButtonBorder.Visibility = System.Windows.Visibility.Visible;
                    this.topMostButton.Visibility = System.Windows.Visibility.Visible;                   
                    return;
                }                
            }
            this.topMostButtonBorder.Visibility = System.Windows.Visibility.Collapsed;
            this.topMostButton.Visibility = System.Windows.Visibility.Collapsed;     
        }
        #region TopmostChange method
        /// <summary>
        /// Acts only while detached. The top-most Tag goes to the Window that UIHelpers.FindParent
        /// returns for this panel. TopMostStateChanged is raised with that window as sender, which
        /// may be null, unless a theme is being applied.
        /// </summary>
        private void UpdateTopMostWindowState()
        {
            if (this.topMostButton == null || this.tearOffButton == null)
            {
                return;
            }
            bool tearoffState = (bool)this.tearOffButton.Tag;
            if (tearoffState == false)
            {
                return;
            }
            bool buttonState = (bool)this.topMostButton.Tag;
            Window current = UIHelpers.FindParent<Window>(this);
            if (current != null)
            {
                current.Topmost = buttonState;
            }
            if (TopMostStateChangedEvent != null && !applyingTheme)
            {
                TopMostStateChangedEvent(current, new System.EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// Acts only while detached and when UIHelpers.FindParent finds a window. TitleChanged is
        /// then raised with that window as sender and the current Title.
        /// </summary>
        private void UpdateDetachWindowTitle()
        {
            if (this.tearOffButton == null)
            {
                return;
            }
            bool tearoffState = (bool)this.tearOffButton.Tag;
            if (!tearoffState)
            {
                return;
            }
            Window owner = UIHelpers.FindParent<Window>(this);
            if (owner != null && TitleChangedEvent != null)
            {
                TitleChangedEvent(owner, new TitleChangeEventArgs() { NewTitle = this.Title });
            }
        }
        #region OnMessageDisplayed method
        /// <summary>
        /// Statuses other than Completed are ignored, so the subscription stays until the show
        /// transition ends.
        /// </summary>
        private void OnMessageDisplayed(object sender, TransitionStatusChangedEventArgs e)
        {            
            if (e.Status == TransitionStatus.Completed)
            {
                RadTransitionControl messageTransitionControl = this.GetTemplateChild("transistionStatusMessage") as RadTransitionControl;
                if (messageTransitionControl == null)
                {
                    messageCurrentlyDisplayed = false;
                    return;
                }
                messageTransitionControl.TransitionStatusChanged -= OnMessageDisplayed;
                // The 2000 ms hold sleeps on a background task and posts HideMessage back to the
                // dispatcher, so the UI thread is not blocked.
                Action hideMessage = () => { HideMessage(); };
                new System.Threading.Tasks.Task(() =>
                {
                    System.Threading.Thread.Sleep(2000);
                    this.Dispatcher.BeginInvoke(hideMessage);
                }).Start();
            }            
        }
        #endregion

        #region OnMessageRemoved method
        private void OnMessageRemoved(object sender, TransitionStatusChangedEventArgs e)
        {
            // The cycle ends only on Completed; the flag is cleared before the control lookup, so
            // a missing control still frees later messages.
            if (e.Status == TransitionStatus.Completed)
            {
                messageCurrentlyDisplayed = false;
                RadTransitionControl messageTransitionControl = this.GetTemplateChild("transistionStatusMessage") as RadTransitionControl;
                if (messageTransitionControl == null)
                {
                    return;
                }
                messageTransitionControl.TransitionStatusChanged -= OnMessageRemoved;
                // Height 1 shrinks the control between messages; DisplayMessage sets
                // CAPTION_HEIGHT again.
                messageTransitionControl.Height = 1;
            }
            // The next queued message, if any, starts right away; with the flag already false it
            // is shown rather than queued again.
            if (displayMessageQueue != null && displayMessageQueue.Count > 0)
            {
                MessageDisplayInfo displayMessageObject = displayMessageQueue.Dequeue();
                DisplayMessage(displayMessageObject.MessageText, displayMessageObject.MesssageDisplayType);
            }
        }
        #endregion

        #region OnPanelSizeToggled method
        /// <summary>
        /// The sender replaces the expandButton field. Disabling it for ANIMATION_DURATION ms stops
        /// a second click from starting the opposite animation while one is running.
        /// </summary>
        void OnPanelSizeToggled(object sender, RoutedEventArgs e)
        {
            expandButton = sender as FXIToggleButton2;
            if (expandButton != null)
            {
                expandButton.IsEnabled = false;
                new System.Threading.Tasks.Task(() =>
                {
                    System.Threading.Thread.Sleep(FXIPanel.ANIMATION_DURATION);
                    this.Dispatcher.BeginInvoke(new Action(EnableExpandButton));
                }).Start();
            }
            TogglePanelSize();
        }
        #endregion

        #region OnPanelExpansionCompleted method
        // Post processing of the panel
        private void OnPanelExpansionCompleted(object sender, EventArgs e)
        {
            // BeginAnimation with null removes the animation so a local Height takes effect again.
            // NaN with Stretch lets the border size to its container, which CollapsePanelContent
            // accepts and ExpandPanelContent skips.
            Border mainControlBorder = this.GetTemplateChild("mainControlBorder") as Border;
            if (mainControlBorder != null)
            {
                mainControlBorder.BeginAnimation(Border.HeightProperty, null);
                mainControlBorder.Height = double.NaN;
                mainControlBorder.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            }
        }
        #endregion
    }
}
