namespace CanSnifferWPF
{
    /// <summary>
    /// A group with a role: a user's group (Type None) whose Id CompositeIdManager hands out, or its
    /// RX/TX part (Receive/Transmit) that shares the group's Id. Parameter ids start with that Id.
    /// </summary>
    public class SpecializedComposite : Composite
    {
        private ParameterTypes type;
        private uint id;

        public SpecializedComposite()
        {
        }

        public SpecializedComposite(ParameterTypes type)
        {
            this.type = type;
        }

        public ParameterTypes Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    NotifyPropertyChange("Type");
                }
            }
        }

        public uint Id
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    NotifyPropertyChange("Id");
                }
            }
        }

        public override Component Clone()
        {
            return CloneChildrenInto(new SpecializedComposite(type) { Id = id });
        }
    }
}
