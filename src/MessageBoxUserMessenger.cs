/*
 * Shows a modal WPF message box for the application's messaging interface. The message type picks
 * the icon and the choice set picks the buttons. The button the user presses is then translated
 * back into the application's UserChoices value, so callers never deal with WPF types.
 */
namespace CanSnifferWPF
{
    using System.Windows;

    public class MessageBoxUserMessenger : IUserMessagable
    {
        public UserChoices CreateMessage(string content, string title, UserMessageChoices choice, UserMessageTypes type)
        {
            MessageBoxImage messageBoxImage;

            switch (type)
            {
                case UserMessageTypes.Error:
                    // Hand is the stop-sign icon used for errors.
                    messageBoxImage = MessageBoxImage.Hand;
                    break;

                case UserMessageTypes.Question:
                    messageBoxImage = MessageBoxImage.Question;
                    break;

                case UserMessageTypes.Warning:
                    // Exclamation shows the warning triangle.
                    messageBoxImage = MessageBoxImage.Exclamation;
                    break;

                case UserMessageTypes.Information:
                // Information and any unlisted type both get the information icon.
                default:
                    messageBoxImage = MessageBoxImage.Asterisk;
                    break;
            }

            MessageBoxButton messageBoxButton;

            switch (choice)
            {
                case UserMessageChoices.OK:
                    messageBoxButton = MessageBoxButton.OK;
                    break;

                case UserMessageChoices.OKCancel:
                    messageBoxButton = MessageBoxButton.OKCancel;
                    break;

                case UserMessageChoices.YesNo:
                    messageBoxButton = MessageBoxButton.YesNo;
                    break;

                case UserMessageChoices.YesNoCancel:
                    messageBoxButton = MessageBoxButton.YesNoCancel;
                    break;

                // An unlisted choice set falls back to a single OK button.
                default:
                    messageBoxButton = MessageBoxButton.OK;
                    break;
            }

            // Blocks until the user closes the box, then maps the WPF result one to one onto
            // UserChoices.
            switch (MessageBox.Show(content, title, messageBoxButton, messageBoxImage))
            {
                case MessageBoxResult.Cancel:
                    return UserChoices.Cancel;

                case MessageBoxResult.No:
                    return UserChoices.No;

                case MessageBoxResult.None:
                    return UserChoices.None;

                case MessageBoxResult.OK:
                    return UserChoices.OK;

                case MessageBoxResult.Yes:
                    return UserChoices.Yes;

                // Results with no counterpart are reported as None.
                default:
                    return UserChoices.None;
            }
        }
    }
}
