namespace CanSnifferWPF
{
    /// <summary>
    /// A component without children (a parameter).
    /// </summary>
    public abstract class Leaf : Component
    {
        protected Leaf()
        {
        }

        protected Leaf(Composite parent) : base(parent)
        {
        }
    }
}
