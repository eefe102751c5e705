namespace CanSnifferWPF
{
    using System;

    /// <summary>
    /// Names the component added to or removed from a Composite.
    /// </summary>
    public class ComponentEventArgs : EventArgs
    {
        public Component Component { get; private set; }

        public ComponentEventArgs(Component component)
        {
            Component = component;
        }
    }
}
