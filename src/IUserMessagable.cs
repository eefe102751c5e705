/*
 * Shows a message with a button set and a kind, and returns the user's choice.
 */
namespace CanSnifferWPF
{
    public interface IUserMessagable
    {
         UserChoices CreateMessage(string content, string title, UserMessageChoices choice, UserMessageTypes type);
    }
}
