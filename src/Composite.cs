namespace CanSnifferWPF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// A group of the parameter tree. Children are added and removed through Add and Remove, which
    /// keep their Parent and raise ComponentAdded/ComponentRemoved; the list itself is bound by the
    /// views, so Sort reorders it in place.
    /// </summary>
    public class Composite : Component
    {
        private readonly ObservableCollection<Component> componets = new ObservableCollection<Component>();

        public Composite()
        {
        }

        public Composite(Composite parent) : base(parent)
        {
        }

        /// <summary>Direct children; not written by XmlSerializer (ComponentSaver writes them itself).</summary>
        [XmlIgnore]
        public ObservableCollection<Component> ComponetsList
        {
            get { return componets; }
        }

        /// <summary>Raised by this composite after a direct child was added.</summary>
        public event EventHandler<ComponentEventArgs> ComponentAdded;
        /// <summary>Raised by this composite after a direct child was removed.</summary>
        public event EventHandler<ComponentEventArgs> ComponentRemoved;

        public void Add(Component component)
        {
            component.Parent = this;
            componets.Add(component);
            EventHandler<ComponentEventArgs> handler = ComponentAdded;
            if (handler != null)
                handler(this, new ComponentEventArgs(component));
        }

        public bool Remove(Component component)
        {
            if (!componets.Remove(component))
                return false;
            if (component.Parent == this)
                component.Parent = null;
            EventHandler<ComponentEventArgs> handler = ComponentRemoved;
            if (handler != null)
                handler(this, new ComponentEventArgs(component));
            return true;
        }

        /// <summary>
        /// Orders the children, and theirs, in place: groups first, then by name.
        /// </summary>
        public void Sort()
        {
            List<Component> sorted = componets
                .OrderBy(x => x is Composite ? 0 : 1)
                .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = componets.IndexOf(sorted[i]);
                if (oldIndex != i)
                    componets.Move(oldIndex, i);
            }
            foreach (Composite child in sorted.OfType<Composite>())
                child.Sort();
        }

        /// <summary>This composite and every composite below it.</summary>
        public IEnumerable<Composite> GetAllCompositeNodes()
        {
            yield return this;
            foreach (Composite child in componets.OfType<Composite>().ToList())
                foreach (Composite node in child.GetAllCompositeNodes())
                    yield return node;
        }

        /// <summary>Every leaf of type T below this composite, at any depth.</summary>
        public IEnumerable<T> GetAllLeafNodes<T>() where T : Leaf
        {
            foreach (Component child in componets.ToList())
            {
                if (child is T)
                    yield return (T)child;
                else if (child is Composite)
                    foreach (T leaf in ((Composite)child).GetAllLeafNodes<T>())
                        yield return leaf;
            }
        }

        public override Component Clone()
        {
            return CloneChildrenInto(new Composite());
        }

        /// <summary>Copies Name and Description and a clone of every child into copy.</summary>
        protected Composite CloneChildrenInto(Composite copy)
        {
            copy.Name = Name;
            copy.Description = Description;
            foreach (Component child in componets)
                copy.Add(child.Clone());
            return copy;
        }
    }
}
