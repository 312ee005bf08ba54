/*
 * Shows the importer's message boxes through ShowMessage, which logs the caption and message and
 * then returns the button the user chose; the error and warning variants only pick the icon and
 * default to a single OK button.
 */
using System.Windows;

namespace Autodesk.Electrical.Eclass.Common
{
    /// <summary>
    /// Shows the importer's message boxes and gives back the user's answer.
    /// </summary>
    public static class DialogProvider
    {
        public static MessageBoxResult ShowErrorMessage(string message, string caption, MessageBoxButton button = MessageBoxButton.OK)
        {
            return ShowMessage(message, caption, button, MessageBoxImage.Error);
        }

        public static MessageBoxResult ShowWarningMessage(string message, string caption, MessageBoxButton button = MessageBoxButton.OK)
        {
            return ShowMessage(message, caption, button, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // Logged before the box opens; with no log open the line is dropped.
            Logger.Info($"Message shown: {caption}: {message}");
            return MessageBox.Show(message, caption, button, image);
        }
    }
}
