/*
 * Builds a borderless popup window whose body is a message, a text input or a language picker, and
 * whose bottom bar shows OK, Cancel, both or neither. The constructor fills the body from a list
 * of LinkMsg pieces, which CreateTextBlock renders as plain text, clickable text or hyperlinks.
 * User actions come back to callers through three events: OK with the input text or the chosen
 * key, Cancel with the click arguments, and Link with the clicked piece's Info. When no handler is
 * attached, OK and Cancel simply close the window, and Close clears all handlers before closing.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NorriTia.Model;
using NorriTia.Model.Ext;
using NorriTia.Utils;

namespace NorriTia.View
{
    /// <summary>
    /// PopupWindowBase.xaml 的交互逻辑
    /// </summary>
    public partial class PopupWindowBase : Window, IDisposable
    {
        /// <summary>
        /// Callback shape shared by all three events; the object argument differs per event (a
        /// string or combo key for OK, the RoutedEventArgs for Cancel, the piece's Info text for
        /// Link).
        /// </summary>
        public delegate void CusEventHandler(object obj);

        public event CusEventHandler OkEventHandler;

        public event CusEventHandler CancelEventHandler;

        public event CusEventHandler LinkEventHandler;

        /// <summary>
        /// Only the field matching the popup type gets a control; the other stays null, and
        /// PART_OkBtn_Click and FocusInput use that to tell the modes apart.
        /// </summary>
        private TextBox _inputBox;
        private ComboBox _comboBox;

        public PopupWindowBase(int width, Window parentWnd, string title, List<LinkMsg> showMsg,
            PopupType popupType = PopupType.Normal, PopupButtonShowType popupButtonShowType = PopupButtonShowType.ShowNone)
        {
            // Must run first: the PART_ elements used by Init only exist after the XAML is loaded.
            InitializeComponent();
            this.Width = width;
            this.Owner = parentWnd;
            Init(popupType, popupButtonShowType, title, showMsg);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="popupType"></param>
        private void Init(PopupType popupType, PopupButtonShowType popupButtonShowType,
            string title, List<LinkMsg> showMsg)
        {
            // The title is treated as a resource key, not as display text, so the header follows
            // resource changes such as a language switch.
            this.PART_TitleShow.SetResourceReference(TextBlock.TextProperty, title);
            switch (popupType)
            {
                case PopupType.Input:
                    InitInputType(showMsg);
                    break;
                case PopupType.ComboBox:
                    InitComboBoxType(showMsg);
                    break;

                case PopupType.Normal:
                default:
                    InitMsgType(showMsg);
                    break;
            }
            // Runs after the body is built regardless of popup type.
            InitBtnType(popupButtonShowType);
        }

        /// <summary>
        /// 初始化 Msg
        /// </summary>
        private void InitMsgType(List<LinkMsg> showMsg)
        {
            if (showMsg == null || showMsg.Count == 0)
            {
                return;
            }
            this.PART_Content.Children.Add(CreateTextBlock(showMsg));
        }

        /// <summary>
        /// 初始化 Input
        /// </summary>
        private void InitInputType(List<LinkMsg> showMsg)
        {
            // Two rows hold the message above the input box; with no message the grid is replaced
            // by a single-row one so the box is not pushed into the lower half.
            UniformGrid grid = new UniformGrid() { Rows = 2, Columns = 1 };

            if (showMsg == null || showMsg.Count == 0)
            {
                grid = new UniformGrid() { Rows = 1, Columns = 1 };
            }
            else
            {
                grid.Children.Add(CreateTextBlock(showMsg));
            }

            Style textBoxStyle = (Style)this.FindResource("UserNameTextBoxStyle");
            _inputBox = new TextBox()
            {
                FontSize = 14,
                Height = 30,
                Foreground = Brushes.Black,
                Style = textBoxStyle
            };
            // Enter reports the current text straight to OnOk, even when it is empty, without
            // passing through PART_OkBtn_Click, so with no OK handler Enter does nothing and does
            // not close the window.
            _inputBox.KeyUp += (sender, e) =>
            {
                if (e.Key == Key.Return)
                {
                    OnOk(_inputBox.Text);
                }
            };

            grid.Children.Add(_inputBox);
            this.PART_Content.Children.Add(grid);
        }

        /// <summary>
        /// 初始化 ComboBox
        /// </summary>
        private void InitComboBoxType(List<LinkMsg> showMsg)
        {
            // Same row layout rule as InitInputType: two rows with a message, one without.
            UniformGrid grid = new UniformGrid() { Rows = 2, Columns = 1 };

            if (showMsg == null || showMsg.Count == 0)
            {
                grid = new UniformGrid() { Rows = 1, Columns = 1 };
            }
            else
            {
                grid.Children.Add(CreateTextBlock(showMsg));
            }

            // DisplayMemberPath shows each item's localized Value while SelectedValuePath makes
            // SelectedValue the Key, which is what OK reports.
            _comboBox = new ComboBox()
            {
                Width = 258,
                Height = 36,
                SelectedIndex = 0,
                BorderBrush = (Brush)new BrushConverter().ConvertFrom("#d4d6d5"),
                FontSize = 14,
                VerticalContentAlignment = VerticalAlignment.Center,
                DisplayMemberPath = "Value",
                SelectedValuePath = "Key"
            };


            // The option list is fixed here: auto, zh and en, with labels looked up through
            // LanguageUtil.
            List<ComboBoxData> comboBoxItemList = new List<ComboBoxData>();
            comboBoxItemList.Add(new ComboBoxData() { Key = "auto", Value = LanguageUtil.GetLanguageStr("tcc.language.auto") });
            comboBoxItemList.Add(new ComboBoxData() { Key = "zh", Value = LanguageUtil.GetLanguageStr("tcc.language.zh") });
            comboBoxItemList.Add(new ComboBoxData() { Key = "en", Value = LanguageUtil.GetLanguageStr("tcc.language.en") });

            _comboBox.ItemsSource = comboBoxItemList;
            _comboBox.Items.Refresh();

            // Preselects the entry whose Key equals the current language; with no language set,
            // the first entry (auto) is selected.
            string language = LanguageUtil.USE_LANGUAGE;
            if (!string.IsNullOrEmpty(language))
            {
                _comboBox.SelectedValue = language;
            }
            else
            {
                _comboBox.SelectedIndex = 0;
            }

            grid.Children.Add(_comboBox);
            this.PART_Content.Children.Add(grid);
        }

        private void InitBtnType(PopupButtonShowType popupButtonShowType)
        {
            // Shown up front so the button cases only need to set the two buttons; the none case
            // hides the whole bar again.
            PART_BottomPanel.Visibility = Visibility.Visible;
            switch (popupButtonShowType)
            {
                case PopupButtonShowType.ShowOk:
                    PART_OkBtn.Visibility = Visibility.Visible;
                    PART_CancelBtn.Visibility = Visibility.Collapsed;
                    break;

                case PopupButtonShowType.ShowCancel:
                    PART_OkBtn.Visibility = Visibility.Collapsed;
                    PART_CancelBtn.Visibility = Visibility.Visible;
                    break;

                case PopupButtonShowType.ShowAll:
                    PART_OkBtn.Visibility = Visibility.Visible;
                    PART_CancelBtn.Visibility = Visibility.Visible;
                    break;

                case PopupButtonShowType.ShowNone:
                default:
                    PART_OkBtn.Visibility = Visibility.Collapsed;
                    PART_CancelBtn.Visibility = Visibility.Collapsed;
                    PART_BottomPanel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Lays out every piece inline inside one wrapping TextBlock, so mixed text and links flow
        /// as a single paragraph. Each piece gets a UI element, and WrapCount line breaks are added
        /// after it; a WrapCount of 0 or less adds none.
        /// </summary>
        private TextBlock CreateTextBlock(List<LinkMsg> showMsg)
        {
            TextBlock contentTextBlock = new TextBlock()
            {
                FontSize = 14,
                Foreground = Brushes.Black,
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };

            foreach (LinkMsg msg in showMsg)
            {
                switch (msg.Type)
                {
                    case LinkMsgType.Url:
                        {
                            // The piece's Info rides in Tag so PART_LinkClick can report it
                            // without keeping its own mapping.
                            Hyperlink link = new Hyperlink()
                            {
                                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f92ff")),
                                FontSize = 14,
                                Cursor = Cursors.Hand,
                                Tag = msg.Info
                            };

                            // The link text is a TextBlock inside an InlineUIContainer so it can
                            // take a resource reference like the other pieces.
                            InlineUIContainer uiContainer = new InlineUIContainer();
                            TextBlock linkTextBlock = new TextBlock()
                            {
                                FontSize = 14,
                                TextAlignment = TextAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Center,
                            };
                            // For Url pieces Message is a resource key.
                            linkTextBlock.SetResourceReference(TextBlock.TextProperty, msg.Message);
                            uiContainer.Child = linkTextBlock;
                            link.Inlines.Add(uiContainer);

                            link.Click += PART_LinkClick;
                            contentTextBlock.Inlines.Add(link);

                            for (int i = 0; i < msg.WrapCount; i++)
                            {
                                contentTextBlock.Inlines.Add(Environment.NewLine);
                            }
                        }
                        break;
                    case LinkMsgType.StrAppend:
                        {
                            // Unlike the other two kinds, Message is used as literal text here,
                            // and the piece reacts to a plain mouse press instead of a Hyperlink
                            // click.
                            TextBlock directStr = new TextBlock()
                            {
                                FontSize = 14,
                                Foreground = Brushes.Black,
                                Text = msg.Message,
                                TextAlignment = TextAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Center,
                                Tag = msg.Info
                            };
                            directStr.MouseLeftButtonDown += TextBlock_MouseLeftButtonDown;
                            contentTextBlock.Inlines.Add(directStr);
                            for (int i = 0; i < msg.WrapCount; i++)
                            {
                                contentTextBlock.Inlines.Add(Environment.NewLine);
                            }
                        }
                        break;

                    case LinkMsgType.Str:
                    default:
                        {
                            // Default kind: resource-keyed text with no click handling, so any
                            // Info on it is never reported.
                            TextBlock directStr = new TextBlock()
                            {
                                FontSize = 14,
                                Foreground = Brushes.Black,
                                TextWrapping = TextWrapping.Wrap,
                                LineHeight = 20,
                                TextAlignment = TextAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Center,
                            };
                            directStr.SetResourceReference(TextBlock.TextProperty, msg.Message);
                            contentTextBlock.Inlines.Add(directStr);
                            for (int i = 0; i < msg.WrapCount; i++)
                            {
                                contentTextBlock.Inlines.Add(Environment.NewLine);
                            }
                        }
                        break;
                }
            }

            return contentTextBlock;
        }

        #region Event

        private void PART_CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWnd();
        }

        /// <summary>
        /// Lets the user drag the borderless window by pressing anywhere on it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void PART_LinkClick(object sender, RoutedEventArgs e)
        {
            // Nothing is done unless someone listens, which also keeps OnLink from being called
            // with a null event.
            if (LinkEventHandler == null) { return; }
            // A piece without Info has no Tag and nothing to report.
            if (sender is Hyperlink && ((Hyperlink)sender).Tag != null)
            {
                Hyperlink link = (Hyperlink)sender;
                OnLink(link.Tag.ToString());
            }
        }

        /// <summary>
        /// Same reporting rule as PART_LinkClick, for StrAppend pieces that are TextBlocks.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (LinkEventHandler == null) { return; }
            if (sender is TextBlock && ((TextBlock)sender).Tag != null)
            {
                TextBlock link = (TextBlock)sender;
                OnLink(link.Tag.ToString());
            }
        }

        /// <summary>
        /// Without an OK handler the button just closes the popup; with one, the window stays open
        /// and closing is left to the subscriber.
        /// </summary>
        private void PART_OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OkEventHandler == null)
            {
                CloseWnd();
                return;
            }
            // Input mode reports the typed text, picker mode reports the selected Key such as
            // "en", and a message popup or empty input reports an empty string.
            if (_inputBox != null && !string.IsNullOrEmpty(_inputBox.Text))
            {
                OnOk(_inputBox.Text);
            }
            else if (_comboBox != null && !string.IsNullOrEmpty(_comboBox.SelectedValue.ToString()))
            {
                OnOk(_comboBox.SelectedValue);
            }
            else
            {
                OnOk(string.Empty);
            }
            // Returns keyboard focus to the owner after the handler runs, if the owner is still
            // shown.
            if (Owner != null && Owner.IsVisible)
            {
                Owner.Focus();
            }
        }

        /// <summary>
        /// Mirrors PART_OkBtn_Click: close when no one listens, otherwise hand the click's
        /// RoutedEventArgs to the subscriber and stay open.
        /// </summary>
        private void PART_CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CancelEventHandler == null)
            {
                CloseWnd();
                return;
            }
            OnCancel(e);
        }

        #endregion

        protected virtual void OnOk(object obj)
        {
            OkEventHandler?.Invoke(obj);
        }

        /// <summary>
        /// Callers invoke this only after checking CancelEventHandler for null.
        /// </summary>
        protected virtual void OnCancel(object obj)
        {
            CancelEventHandler(obj);
        }

        /// <summary>
        /// Callers invoke this only after checking LinkEventHandler for null.
        /// </summary>
        protected virtual void OnLink(object obj)
        {
            LinkEventHandler(obj);
        }

        /// <summary>
        /// 在屏幕正中间显示
        /// </summary>
        public void ShowCenterOfScreen()
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // FocusInput relies on IsVisible, so it has to come after Show.
            Show();
            FocusInput();
        }

        /// <summary>
        /// 在元素正中间显示
        /// </summary>
        public void ShowCenterOfOwner()
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Show();
            FocusInput();
        }

        /// <summary>
        /// Show comes first so ActualWidth and ActualHeight are measured; e.g. a work area 1920
        /// wide and a window 400 wide give Left = 1920 - 400 - 5 = 1515, a 5 pixel gap from the
        /// right edge.
        /// </summary>
        public void ShowScreenLowerRightCorner()
        {
            Show();
            Rect workAreaSize = SystemParameters.WorkArea;

            Left = workAreaSize.Width - this.ActualWidth - 5;
            Top = workAreaSize.Height - this.ActualHeight - 5;
        }

        /// <summary>
        /// Focus goes to the first visible of: input box, OK button, Cancel button, then the window
        /// itself.
        /// </summary>
        public void FocusInput()
        {
            if (_inputBox != null && _inputBox.IsVisible)
            {
                _inputBox.Focus();
            }
            else if (PART_OkBtn != null && PART_OkBtn.IsVisible)
            {
                PART_OkBtn.Focus();
            }
            else if (PART_CancelBtn != null && PART_CancelBtn.IsVisible)
            {
                PART_CancelBtn.Focus();
            }
            else
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Drops every subscriber so the popup holds no references to its callers after closing.
        /// </summary>
        public void Dispose()
        {
            if (OkEventHandler != null)
            {
                OkEventHandler = null;
            }
            if (CancelEventHandler != null)
            {
                CancelEventHandler = null;
            }
            if (LinkEventHandler != null)
            {
                LinkEventHandler = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Hides Window.Close with new, so only calls made through a PopupWindowBase reference
        /// clear the handlers first; a call through a Window reference goes straight to base.Close.
        /// </summary>
        public new void Close()
        {
            Dispose();
            base.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Escape closes the popup from anywhere in the window once it has loaded.
            this.KeyDown += Esc_Exit_KeyDown;
        }

        private void Esc_Exit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWnd();
            }
        }

        /// <summary>
        /// Shared by the close button, Escape and the OK/Cancel paths with no handler; the owner is
        /// refocused after closing, if still visible.
        /// </summary>
        private void CloseWnd()
        {
            Close();
            if (Owner != null && Owner.IsVisible)
            {
                Owner.Focus();
            }
        }
    }


    /// <summary>
    /// One piece of popup text: Type picks how it is drawn, Message is a resource key or literal
    /// text depending on Type, Info is the value reported when the piece is clicked, and WrapCount
    /// is the number of line breaks after it.
    /// </summary>
    public class LinkMsg
    {
        public LinkMsgType Type { get; set; }
        public string Message { get; set; }
        public string Info { get; set; }

        public int WrapCount { get; set; }
    }
}
