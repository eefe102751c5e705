/*
 * One variable of a formula input item: where it sits in the frame data (bits StartBit..EndBit,
 * bit 0 being the most significant bit of the first data byte, -1 when not placed), how its bytes
 * are ordered, its type and its role. SystemInput variables are read from received data,
 * UserInput variables take their Value from the user, and Output variables are computed from
 * AdditionalInfo (their transmit formula) and written into their bits.
 */
namespace Calmelia.CanSnifferFormula
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    public enum EndianEnum
    {
        LittleEndian,
        BigEndian
    }

    public class UserVariableConfig : INotifyPropertyChanged
    {
        public enum VariableModes
        {
            SystemInput,
            UserInput,
            Output
        }

        public enum TypesEnum
        {
            Byte,
            SByte,
            UInt16,
            Int16,
            UInt32,
            Int32,
            UInt64,
            Int64,
            Float,
            Double
        }

        private string name;
        private VariableModes mode;
        private TypesEnum type;
        private int startBit = -1;
        private int endBit = -1;
        private EndianEnum endian;
        private object value;
        private string additionalInfo = "n";

        public UserVariableConfig()
        {
        }

        public UserVariableConfig(UserVariableConfig source)
        {
            name = source.name;
            mode = source.mode;
            type = source.type;
            startBit = source.startBit;
            endBit = source.endBit;
            endian = source.endian;
            value = source.value;
            additionalInfo = source.additionalInfo;
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value, nameof(Name)); }
        }

        public VariableModes Mode
        {
            get { return mode; }
            set { Set(ref mode, value, nameof(Mode)); }
        }

        public TypesEnum Type
        {
            get { return type; }
            set { Set(ref type, value, nameof(Type)); }
        }

        public int StartBit
        {
            get { return startBit; }
            set { Set(ref startBit, value, nameof(StartBit)); }
        }

        public int EndBit
        {
            get { return endBit; }
            set { Set(ref endBit, value, nameof(EndBit)); }
        }

        public EndianEnum Endian
        {
            get { return endian; }
            set { Set(ref endian, value, nameof(Endian)); }
        }

        /// <summary>
        /// The current value (user input or last computed); not saved.
        /// </summary>
        [XmlIgnore]
        public object Value
        {
            get { return value; }
            set { Set(ref this.value, value, nameof(Value)); }
        }

        /// <summary>
        /// For an Output variable, the formula that computes it from the UserInput variables.
        /// </summary>
        public string AdditionalInfo
        {
            get { return additionalInfo; }
            set { Set(ref additionalInfo, value, nameof(AdditionalInfo)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets field and tells of it when the value changes (counters take each notice as a flip).
        /// </summary>
        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            NotifyPropertyChange(propertyName);
        }

        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
