namespace CanSnifferWPF
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// A node of the parameter tree: a group (Composite) or a parameter (Leaf). Its own data
    /// (Name, Description and what subclasses add) is written with XmlSerializer; the parent link
    /// is not saved, ComponentSaver rebuilds it from the nesting.
    /// </summary>
    public abstract class Component : INotifyPropertyChanged
    {
        private string name;
        private string description;

        protected Component()
        {
        }

        /// <summary>Sets Parent only; adding to the parent's list is the caller's job.</summary>
        protected Component(Composite parent)
        {
            Parent = parent;
        }

        [XmlIgnore]
        public Composite Parent { get; internal set; }

        public virtual string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    string oldName = name;
                    name = value;
                    NotifyPropertyChangedWithOldValue("Name", oldName);
                }
            }
        }

        public virtual string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyPropertyChange("Description");
                }
            }
        }

        /// <summary>A deep copy with no parent.</summary>
        public abstract Component Clone();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChangedWithOldValue(string propertyName, object oldValue)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgsWithOldValue(propertyName, oldValue));
        }
    }
}
