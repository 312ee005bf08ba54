using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Autodesk.Mechatronics.CommonCtrls
{
    // Convert image file name to theme aware image URI
    //
    // Parameter:
    // Bool flag to indicate the use of Dark theme
    class ImageNameToThemedImageConverter : IValueConverter
    {
        /// <summary>
        /// The bound value must be a boxed bool and the parameter the file name. Dark uses the base
        /// folder and light uses the LightTheme subfolder, so "a.ico" in light theme gives
        /// "./Resources/Images/LightTheme/a.ico". The result is a path string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool useDark = (bool)value;
            string imageName = (string)parameter;

            if (useDark)
            {
                imageName = @"./Resources/Images/" + imageName;
            }
            else
            {
                imageName = @"./Resources/Images/LightTheme/" + imageName;
            }

            return imageName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    // Convert tree node's image uri to theme aware image URI
    //
    // Parameter:
    // Bool flag to indicate the use of Dark theme
    // Current tree node's icon image
    class TreeThemedImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two values, or a null image, returns null.
            if (values.Length < 2)
            {
                return null;
            }

            bool useDark = (bool)values[0];
            if (null != values[1])
            {
                BitmapImage img = (BitmapImage)values[1];
                string name = System.IO.Path.GetFileName(img.UriSource.ToString());

                // For annotation root node and general icon, we don't need theme awareness
                // because it still looks good for both dark and light themes
                if (name.Contains(".png"))
                {
                    return img;
                }

                string imageName;
                if (useDark)
                {
                    imageName = @"./Resources/Images/" + name;
                }
                else
                {
                    imageName = @"./Resources/Images/LightTheme/" + name;
                }

                // All other names are rebuilt under the theme folder, keeping only the file name
                // from the original URI.
                img = new BitmapImage(new Uri(imageName, UriKind.RelativeOrAbsolute));
                return img;
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
