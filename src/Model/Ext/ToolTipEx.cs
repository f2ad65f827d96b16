/*
 * Extends the WPF ToolTip with a style selector and a corner radius, which a theme style keyed by
 * this type reads in its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriTia.Model.Ext
{
    /// <summary>
    /// The class adds no behaviour, only two dependency properties with defaults (style Normol,
    /// zero corner radius) and a default style key.
    /// </summary>
    public class ToolTipEx : ToolTip
    {
        // ①自定义DependencyProperty注册依赖属性(Dependency Property)：ToolTipType
        public static readonly DependencyProperty ToolTipTypeProperty =
            DependencyProperty.Register("ToolTipType", typeof(ToolTipStyles), typeof(ToolTipEx),
            //为DependencyProterty ToolTipType提供一个默认属性
            new PropertyMetadata(ToolTipStyles.Normol));

        // CornerRadius 带圆角
        public static readonly DependencyProperty ToolTipCornerRadiusProperty =
            DependencyProperty.Register("ToolTipCornerRadius", typeof(CornerRadius), typeof(ToolTipEx),
            new PropertyMetadata(new CornerRadius(0, 0, 0, 0)));

        // ②CLR属性: 查询依赖属性当前值，实现数据存储的读写方法.
        public ToolTipStyles ToolTipType
        {
            get
            {
                return (ToolTipStyles)GetValue(ToolTipTypeProperty);
            }
            set
            {
                this.SetValue(ToolTipTypeProperty, value);
            }
        }


        // CornerRadius 圆角属性
        public CornerRadius ToolTipCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(ToolTipCornerRadiusProperty);
            }
            set
            {
                this.SetValue(ToolTipCornerRadiusProperty, value);
            }
        }

        static ToolTipEx()
        {
            // 这一步覆盖从基类继承而来的StyleKeyPropert属性
            // 因此，这里设置的Key用于在后面的样式定义中进行匹配
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTipEx),
                                                    new FrameworkPropertyMetadata(typeof(ToolTipEx)));
        }

        /// <summary>
        /// The numeric values 0 to 3 are fixed, so code or XAML that stores the style as an integer
        /// keeps its meaning.
        /// </summary>
        public enum ToolTipStyles
        {
            Normol = 0,
            Gif = 1,
            Link = 2,
            Image = 3
        }
    }
}
