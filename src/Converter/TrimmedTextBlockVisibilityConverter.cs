using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
namespace NorriTia.Converter
{
    /// <summary>
    /// This is a data converter that measures a FrameworkElement
    /// and converts whether its text is cut off into a Visibility value.
    /// </summary>
    /// <remarks>
    /// The converter returns Visibility.Visible if the element's actual width
    /// is smaller than its desired width; otherwise it returns Visibility.Collapsed.
    /// </remarks>
    public class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // UnsetValue arrives while the binding source is not yet resolved; treating it like
            // null hides the hint instead of failing the cast.
            if (value == null || value == DependencyProperty.UnsetValue)
                return Visibility.Collapsed;

            var element = (FrameworkElement)value;
            // Measuring with infinite space makes DesiredSize the untrimmed width, for example 180
            // wanted against 120 actual shows the hint.
            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            return element.ActualWidth < element.DesiredSize.Width ? Visibility.Visible : Visibility.Collapsed;
        }


        /// <summary>
        /// One-way conversion only; a two-way binding on this converter throws.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
