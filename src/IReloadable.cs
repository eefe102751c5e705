/*
 * Asks an object to be emptied with Clear or refilled with Reload.
 */
namespace CanSnifferWPF
{
    public interface IReloadable
    {
        void Clear();
        void Reload();
    }
}
