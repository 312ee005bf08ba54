using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Returns true when the text in values[0], measured in its own font, is wider than the width
    /// in values[1]. A missing or empty input returns false.
    /// </summary>
    public class TextWidthsToIsTruncatedBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //lots of error checking
            if (values == null || 3 != values.Length)
            {
                return false;
            }

            var textBlock = (TextBlock)values[0];
            if ((null == textBlock) || (String.IsNullOrEmpty(textBlock.Text)))
                return false;

            //ActualWidth does not show any value here since the shoemaker's children themselves aren't shoeshod (the size has not been
            //calculated yet).  Need to dope out the calculated size in this way

            //alternate method for getting the text block's length
            Typeface typeface = new Typeface(textBlock.FontFamily,
                                    textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            // ActualWidth is not computed yet during binding, so the width is measured with
            // FormattedText at a pixels-per-dip of 1.
            double textWidthValue = new FormattedText(textBlock.Text, culture, textBlock.FlowDirection,
                typeface, textBlock.FontSize, textBlock.Foreground, 1d).Width;

            // values[1] must be a boxed double; any other type throws on unboxing.
            var otherWidth = (double)values[1];

            if (textWidthValue > otherWidth)
            {
                return true;
            }
            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
