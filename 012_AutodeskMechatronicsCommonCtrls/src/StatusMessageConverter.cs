/*
 * Turns a BrowserStatus, and for messages a timestamp string, into display values. The
 * ConverterParameter picks the output: "StatusIcon" yields a Visibility or an ImageSource
 * depending on the binding's target type, and "StatusMessage" yields text for a String target.
 * Only LinkFileReadError gets an icon; Online shows a timestamp message, and the loading, syncing
 * and error states show resource strings. Any unmatched parameter, target type or value shape
 * returns null, and conversion works in one direction only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.Mechatronics.CommonCtrls
{
    class StatusMessageConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type type,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // parameter is passed in via converterParameter
            string param = parameter as string;

            if (!String.IsNullOrEmpty(param))
            {
                // If we are converting values for visibility of status icon
                if ("StatusIcon" == param)
                {
                    // Target types are matched by simple Name only, so any type named Visibility
                    // or ImageSource takes these branches whatever its namespace.
                    if (type.Name == "Visibility")
                    {
                        // Icon bindings must supply exactly one value, and it must be a
                        // BrowserStatus; otherwise the method falls through to null.
                        if ((1 == values.Length) && (values[0] is BrowserStatus))
                        {
                            // values[0] is current browser status 
                            // and its is passed in via Binding.
                            return ConvertToIconVisibility((BrowserStatus)values[0]);
                        }
                    }
                    else if (type.Name == "ImageSource")
                    {
                        if ((1 == values.Length) && (values[0] is BrowserStatus))
                        {
                            // values[0] is current browser status 
                            // and its is passed in via Binding.
                            return ConvertToIconSource((BrowserStatus)values[0]);
                        }
                    }
                }
                // If we are converting values for status message
                else if (("StatusMessage" == param) &&
                         ("String" == type.Name))
                {
                    // Message bindings need exactly two values: the status first, then the
                    // timestamp. A timestamp that is null or not a string is treated as absent.
                    if ((2 == values.Length) && (values[0] is BrowserStatus))
                    {
                        // values[0] is current browser status.
                        // values[1] is timestamp string.
                        // They will be passed in via Binding.
                        return ConvertToMessageText((BrowserStatus)values[0],
                            values[1] as string);
                    }
                }
            }

            return null;
        }

        public object[] ConvertBack(
            object o,
            Type[] types,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Any binding that pushes a value back to its sources throws here.
            throw new NotSupportedException();
        }

        // Converts a BrowserStatus enum value to associated icon visibility value.
        private Visibility ConvertToIconVisibility(BrowserStatus curStatus)
        {
            // Collapsed is the default, so only LinkFileReadError makes the icon visible; the
            // listed states and any other status stay collapsed.
            Visibility iconVisibility = Visibility.Collapsed;

            switch (curStatus)
            {
                case BrowserStatus.LinkFileReadError:
                    {
                        iconVisibility = Visibility.Visible;
                        break;
                    }
                case BrowserStatus.Online:
                    // fall through
                case BrowserStatus.LoadingData:
                    // fall through
                case BrowserStatus.SyncingData:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return iconVisibility;
        }

        // Converts a BrowserStatus enum value to associated icon image source. 
        private ImageSource ConvertToIconSource(BrowserStatus curStatus)
        {
            // Stays null unless the status is LinkFileReadError, matching the visibility rule
            // above.
            ImageSource iconSource = null;
            switch (curStatus)
            {
                case BrowserStatus.LinkFileReadError:
                    {
                        iconSource = Util.LinkErrorImageSource;
                        break;
                    }
                case BrowserStatus.Online:
                    // fall through
                case BrowserStatus.LoadingData:
                    // fall through
                case BrowserStatus.SyncingData:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return iconSource;
        }

        // Converts a BrowserStatus enum value to associated message text.
        private string ConvertToMessageText(
            BrowserStatus curStatus,
            string dtStr)
        {
            // An unlisted status produces an empty string, not null, so the bound text is cleared.
            string message = String.Empty;

            switch (curStatus)
            {
                case BrowserStatus.Online:
                    {
                        message = GetTimeStamp(dtStr);
                        break;
                    }
                case BrowserStatus.LinkFileReadError:
                    {
                        message = Resources.StringResource.StatusMsgLinkFileError;
                        break;
                    }
                case BrowserStatus.LoadingData:
                    {
                        message = Resources.StringResource.StatusMsgLoadingData;
                        break;
                    }
                case BrowserStatus.SyncingData:
                    {
                        message = Resources.StringResource.StatusMsgSyncingData;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return message;
        }

        private string GetTimeStamp(string dtStr)
        {
            // The prefix stands alone when dtStr is null or empty; otherwise a single space and
            // the timestamp are appended. For example, prefix P and "10:30" give "P 10:30".
            string timeStamp =
                Resources.StringResource.StatusMsgTimeStampPrefix;
            if (!String.IsNullOrEmpty(dtStr))
            {
                timeStamp += " ";
                timeStamp += dtStr;
            }
            return timeStamp;
        }
    };
}
