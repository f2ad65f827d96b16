/*
 * Extends the WPF Button with dependency properties for four looks: an image icon, a rounded
 * background, a path geometry, and curved text. Each look has its own brushes or images for the
 * normal, hover, pressed and enabled states. The default style key is set to this type, so a theme
 * style keyed by the type supplies the template that reads these properties. The only property
 * with behaviour is ToolTipCustom: its change callback sets ToolTipVisibility based on whether
 * there is tooltip text. When TrimmingToolTipFlag is set, it also checks whether that text,
 * measured in the button's font, is wider than the button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace NorriTia.Model.Ext
{
    /// <summary>
    /// 自定义一个按钮控件 PublicButtonsControl 
    /// </summary>
    public class PublicButtonsControl : Button
    {

        #region 变量

        #region 图形边框按钮
        /// <summary>
        /// Selects which look the template uses; defaults to ButtonType.Normal when not set.
        /// </summary>
        public static readonly DependencyProperty ButtonTypeProperty =
            DependencyProperty.Register(
                "ButtonType",
                typeof(ButtonType),
                typeof(PublicButtonsControl),
                new PropertyMetadata(ButtonType.Normal));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(ImageSource),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        /// <summary>
        /// Registered under the name "IconHover", not the field's name, so XAML, bindings and
        /// template triggers refer to it as IconHover, matching the CLR wrapper below.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundImageProperty =
            DependencyProperty.Register(
                "IconHover",
                typeof(ImageSource),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        /// <summary>
        /// Registered as "IconPress", which is the name bindings use, even though the field says
        /// MousePressedBackgroundImage.
        /// </summary>
        public static readonly DependencyProperty MousePressedBackgroundImageProperty =
            DependencyProperty.Register(
                "IconPress",
                typeof(ImageSource),
                typeof(PublicButtonsControl),
                new PropertyMetadata());
        #endregion

        #region  背景按钮
        /// <summary>
        /// Defaults to a zero radius on all four corners, so the button is square-cornered unless a
        /// radius is set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius",
            typeof(CornerRadius),
            typeof(PublicButtonsControl),
            new PropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty IsEnabledForegroundProperty = DependencyProperty.Register(
            "IsEnabledForeground",
            typeof(Brush),
            typeof(PublicButtonsControl),
            new PropertyMetadata());

        public static readonly DependencyProperty IsEnabledBackgroundProperty =
            DependencyProperty.Register(
                "IsEnabledBackground",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty MouseOverBorderBrushProperty =
            DependencyProperty.Register(
                "MouseOverBorderBrush",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty MouseOverForegroundProperty =
            DependencyProperty.Register(
                "MouseOverForeground",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register(
                "MouseOverBackground",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty MousePressedForegroundProperty =
            DependencyProperty.Register(
                "MousePressedForeground",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty MousePressedBackgroundProperty =
            DependencyProperty.Register(
                "MousePressedBackground",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());
        #endregion

        #region  路径元素按钮

        /// <summary>
        /// The path look defaults to a 2.5 stroke width rather than the framework's usual default
        /// of 0 for a double.
        /// </summary>
        public static readonly DependencyProperty PathStrokeThicknessProperty =
            DependencyProperty.Register(
                "PathStrokeThickness",
                typeof(double),
                typeof(PublicButtonsControl),
                new PropertyMetadata(2.5));

        public static readonly DependencyProperty PathMarginProperty =
            DependencyProperty.Register(
                "PathMargin",
                typeof(Thickness),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        /// <summary>
        /// Both path alignments default to Stretch, so the geometry fills the button unless a style
        /// or caller narrows it.
        /// </summary>
        public static readonly DependencyProperty PathVerticalAlignmentProperty =
            DependencyProperty.Register(
                "PathVerticalAlignment",
                typeof(VerticalAlignment),
                typeof(PublicButtonsControl),
                new PropertyMetadata(VerticalAlignment.Stretch));

        public static readonly DependencyProperty PathHorizontalAlignmentProperty =
           DependencyProperty.Register(
               "PathHorizontalAlignment",
               typeof(HorizontalAlignment),
               typeof(PublicButtonsControl),
               new PropertyMetadata(HorizontalAlignment.Stretch));

        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.Register(
                "PathData",
                typeof(Geometry),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty PathDataFillColorProperty =
            DependencyProperty.Register(
                "PathDataFillColor",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty PathDataFillHoverColorProperty =
            DependencyProperty.Register(
                "PathDataFillHoverColor",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty PathDataFillPressColorProperty =
            DependencyProperty.Register(
                "PathDataFillPressColor",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());

        public static readonly DependencyProperty PathDataFillEnableColorProperty =
            DependencyProperty.Register(
                "PathDataFillEnableColor",
                typeof(Brush),
                typeof(PublicButtonsControl),
                new PropertyMetadata());
        #endregion

        #region 按钮tooltip
        //1.自定义DependencyProperty
        //注册依赖属性ToolTipCustom
        public static readonly DependencyProperty ToolTipCustomProperty = DependencyProperty.Register(
            "ToolTipCustom",
            typeof(object),
            typeof(PublicButtonsControl),
            //在对象的这个需要有默认属性，不绑定的话，默认属性绑定至null
            new FrameworkPropertyMetadata("null", FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnValueChanged)));

        /// ⑤注册TrimmingToolTipFlag依赖属性控制是否截取动画.
        public static readonly DependencyProperty TrimmingToolTipFlagProperty =
            DependencyProperty.Register(
            "TrimmingToolTipFlag",
            typeof(bool),
            typeof(PublicButtonsControl),
            new PropertyMetadata(false));

        /// ⑥注册ToolTipVisibilityProperty依赖属性控制是否显示tooltip.
        public static readonly DependencyProperty ToolTipVisibilityProperty =
            DependencyProperty.Register(
            "ToolTipVisibility",
            typeof(Visibility),
            typeof(PublicButtonsControl),
            new PropertyMetadata(Visibility.Collapsed));
        #endregion

        #region 弧形字体

        /// ⑦注册TextPathOrientation依赖属性字体是否弯曲.
        public static readonly DependencyProperty TextPathOrientationProperty =
            DependencyProperty.Register(
            "TextPathOrientation",
            typeof(bool),
            typeof(PublicButtonsControl),
            new PropertyMetadata(false));
        #endregion

        #endregion

        #region 属性

        #region 图标按钮

        /// <summary>
        /// Each CLR wrapper only forwards to GetValue or SetValue on its dependency property.
        /// Styles, bindings and animations write the stored value directly and do not pass through
        /// these setters.
        /// </summary>
        [Description("按钮类型"), Category("按钮属性")]
        public ButtonType ButtonType
        {
            get
            {
                return (ButtonType)GetValue(ButtonTypeProperty);
            }
            set
            {
                this.SetValue(ButtonTypeProperty, value);
            }
        }

        [Description("普通状态图标"), Category("按钮属性")]
        public ImageSource Icon
        {
            get
            {
                return (ImageSource)GetValue(IconProperty);
            }
            set
            {
                this.SetValue(IconProperty, value);
            }
        }

        [Description("鼠标悬停时图标"), Category("按钮属性")]
        public ImageSource IconHover
        {
            get
            {
                // The getter reads the property registered as "IconHover" through the
                // MouseOverBackgroundImage field, so both names refer to the same stored value.
                return (ImageSource)GetValue(MouseOverBackgroundImageProperty);
            }
            set
            {
                this.SetValue(MouseOverBackgroundImageProperty, value);
            }
        }

        [Description("按钮按下时图标"), Category("按钮属性")]
        public ImageSource IconPress
        {
            get
            {
                return (ImageSource)GetValue(MousePressedBackgroundImageProperty);
            }
            set
            {
                SetValue(MousePressedBackgroundImageProperty, value);
            }
        }
        #endregion

        #region 文本背景按钮

        [Description("按钮四个边角圆度"), Category("按钮属性")]
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        [Description("按钮启用时文字前景色"), Category("按钮属性")]
        public Brush IsEnabledForeground
        {
            get
            {
                return (Brush)GetValue(IsEnabledForegroundProperty);
            }

            set
            {
                SetValue(IsEnabledForegroundProperty, value);
            }
        }

        [Description("按钮启用时背景色"), Category("按钮属性")]
        public Brush IsEnabledBackground
        {
            get
            {
                return (Brush)GetValue(IsEnabledBackgroundProperty);
            }
            set
            {
                SetValue(IsEnabledBackgroundProperty, value);
            }
        }

        [Description("鼠标悬停时边框颜色"), Category("按钮属性")]
        public Brush MouseOverBorderBrush
        {
            get
            {
                return (Brush)GetValue(MouseOverBorderBrushProperty);
            }
            set
            {
                SetValue(MouseOverBorderBrushProperty, value);
            }
        }

        [Description("鼠标悬停时文字前景色"), Category("按钮属性")]
        public Brush MouseOverForeground
        {
            get
            {
                return (Brush)GetValue(MouseOverForegroundProperty);
            }

            set
            {
                SetValue(MouseOverForegroundProperty, value);
            }
        }

        [Description("鼠标悬停时背景色"), Category("按钮属性")]
        public Brush MouseOverBackground
        {
            get
            {
                return (Brush)GetValue(MouseOverBackgroundProperty);
            }
            set
            {
                SetValue(MouseOverBackgroundProperty, value);
            }
        }

        [Description("鼠标按下时文字前景色"), Category("按钮属性")]
        public Brush MousePressedForeground
        {
            get
            {
                return (Brush)GetValue(MousePressedForegroundProperty);
            }

            set
            {
                SetValue(MousePressedForegroundProperty, value);
            }
        }

        [Description("鼠标按下时背景色"), Category("按钮属性")]
        public Brush MousePressedBackground
        {
            get
            {
                return (Brush)GetValue(MousePressedBackgroundProperty);
            }
            set
            {
                SetValue(MousePressedBackgroundProperty, value);
            }
        }
        #endregion

        #region 路径元素按钮
        /// <summary>
        /// This property has no Description or Category attribute, so the designer's property grid
        /// lists it outside the "按钮属性" group.
        /// </summary>
        public double PathStrokeThickness
        {
            get
            {
                return (double)GetValue(PathStrokeThicknessProperty);
            }
            set
            {
                this.SetValue(PathStrokeThicknessProperty, value);
            }
        }

        public Thickness PathMargin
        {
            get
            {
                return (Thickness)GetValue(PathMarginProperty);
            }
            set
            {
                SetValue(PathMarginProperty, value);
            }
        }

        public VerticalAlignment PathVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(PathVerticalAlignmentProperty);
            }
            set
            {
                SetValue(PathVerticalAlignmentProperty, value);
            }
        }

        public HorizontalAlignment PathHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(PathHorizontalAlignmentProperty);
            }
            set
            {
                SetValue(PathHorizontalAlignmentProperty, value);
            }
        }

        public Geometry PathData
        {
            get
            {
                return (Geometry)GetValue(PathDataProperty);
            }
            set
            {
                SetValue(PathDataProperty, value);
            }
        }

        public Brush PathDataFillColor
        {
            get
            {
                return (Brush)GetValue(PathDataFillColorProperty);
            }
            set
            {
                this.SetValue(PathDataFillColorProperty, value);
            }
        }

        public Brush PathDataFillHoverColor
        {
            get
            {
                return (Brush)GetValue(PathDataFillHoverColorProperty);
            }
            set
            {
                SetValue(PathDataFillHoverColorProperty, value);
            }
        }

        public Brush PathDataFillPressColor
        {
            get
            {
                return (Brush)GetValue(PathDataFillPressColorProperty);
            }
            set
            {
                SetValue(PathDataFillPressColorProperty, value);
            }
        }

        public Brush PathDataFillEnableColor
        {
            get
            {
                return (Brush)GetValue(PathDataFillEnableColorProperty);
            }
            set
            {
                SetValue(PathDataFillEnableColorProperty, value);
            }
        }
        #endregion

        #region 按钮tooltip

        // ③对自定义DependencyProterty ToolTipCustom注册CLR属性Value

        [Description("按钮提示"), Category("按钮属性")]
        public object ToolTipCustom
        {
            get
            {
                return GetValue(ToolTipCustomProperty);
            }
            set
            {
                this.SetValue(ToolTipCustomProperty, value);
            }
        }

        // ④实现依赖属性的改变事件.
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is shared by every instance, so the type test picks out the button
            // whose ToolTipCustom changed before it is cast.
            if (d != null && d is PublicButtonsControl)
            {
                // Because of the type test above, this cast always gives a non-null button.
                PublicButtonsControl btn = (d as PublicButtonsControl);
                // Three cases count as "no tooltip": a null value, a value whose text is empty,
                // and a value whose text is exactly "null". The last matches the registered
                // default of the string "null". For example, setting ToolTipCustom to "" or to
                // "null" collapses the tooltip, while "Save" goes on to the trimming check.
                if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()) || e.NewValue.ToString().Equals("null") || e.NewValue.ToString() == null)
                {
                    //没有提示文本，不显示tooltip
                    btn.ToolTipVisibility = Visibility.Collapsed;
                }
                else
                {
                    //判断是否截取，此时的属性可能还没有初始化完成
                    if (btn.TrimmingToolTipFlag)
                    {
                        // The trimming check is made only when ToolTipCustom changes. Later
                        // changes to TrimmingToolTipFlag, Width or the font do not run it again,
                        // so visibility stays as computed at that moment.
                        if (btn.IsTextTrimmed(btn))
                        {
                            //有提示文本，且超出tooltip时显示tooltip,不超出时不显示tooltip
                            btn.ToolTipVisibility = Visibility.Visible;
                        }
                        else
                        {
                            // Text that fits inside the button is already fully visible, so the
                            // tooltip is hidden in trimming mode.
                            btn.ToolTipVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Without trimming mode, any non-empty tooltip text is shown, whatever its
                        // length.
                        btn.ToolTipVisibility = Visibility.Visible;
                    }

                }
            }
        }

        /// <summary>
        /// 判断文本是否被截取
        /// </summary>
        /// <param name="btn"></param>
        /// <returns>是否被截取</returns>
        public bool IsTextTrimmed(PublicButtonsControl btn)
        {
            // Builds the typeface from the button's own font settings, so the measured width
            // matches text drawn with the button's font. Padding and border are not taken into
            // account.
            Typeface typeface = new Typeface(
   btn.FontFamily,
   btn.FontStyle,
   btn.FontWeight,
   btn.FontStretch);
            // Measures ToolTipCustom's text, not the button's Content, in the current thread
            // culture and the button's flow direction and size.
            FormattedText formattedText =
             new FormattedText(
                 btn.ToolTipCustom.ToString(),
                 Thread.CurrentThread.CurrentCulture,
                 btn.FlowDirection,
                 typeface,
                 btn.FontSize,
                 btn.Foreground);

            //检查控件的宽度是不是被设置为了自然的
            bool trimmed = true;
            // An explicit Width takes precedence over the laid-out size. For example, text that
            // measures 80 against Width 60 gives true, and against Width 100 gives false.
            if (!double.IsNaN(btn.Width))
            {
                // With Width unset, the check falls to ActualWidth, which WPF reports as 0 before
                // the first layout pass. At that point any non-empty text counts as trimmed.
                trimmed = formattedText.Width > btn.Width;
            }
            else if (!double.IsNaN(btn.ActualWidth))
            {
                //check the desired size against the actual size
                trimmed = formattedText.Width > btn.ActualWidth;
            }
            // Stays true only if neither width branch ran, that is, Width and ActualWidth are both
            // NaN.
            return trimmed;

        }

        /// <summary>
        /// 是否截取文本，截取文本需要显示tooltip
        /// </summary>
        public bool TrimmingToolTipFlag
        {
            get
            {
                return (bool)GetValue(TrimmingToolTipFlagProperty);
            }
            set
            {
                this.SetValue(TrimmingToolTipFlagProperty, value);
            }
        }
        /// <summary>
        /// Defaults to Collapsed, which agrees with the default "null" tooltip text. The registered
        /// default does not run the change callback, so nothing else sets it at startup.
        /// </summary>
        public Visibility ToolTipVisibility
        {
            get
            {
                return (Visibility)GetValue(ToolTipVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolTipVisibilityProperty, value);
            }
        }
        #endregion

        #region 弧形文字

        // 文字弧形控制
        public bool TextPathOrientation
        {
            // A flag for the template to choose curved text; the class itself does not act on it.
            get
            {
                return (bool)GetValue(TextPathOrientationProperty);
            }
            set
            {
                this.SetValue(TextPathOrientationProperty, value);
            }
        }
        #endregion
        #endregion

        #region 方法

        /// <summary>
        /// Without this override, the control would keep Button's default style key and look like a
        /// plain Button. The added properties would then have nothing in a template to display
        /// them.
        /// </summary>
        static PublicButtonsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PublicButtonsControl),
                                                    new FrameworkPropertyMetadata(typeof(PublicButtonsControl)));
        }
        #endregion
    }

}
