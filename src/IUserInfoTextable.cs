/*
 * Returns a display string for a given label name.
 */
namespace CanSnifferWPF
{
    public interface IUserInfoTextable
    {
        string GetString(string labelName);
    }
}
