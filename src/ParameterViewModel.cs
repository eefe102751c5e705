/*
 * Edits one parameter's formula input through data binding: its payload as a list of data bytes
 * whose bits hold 0, 1 or other text such as a variable name, its frame header as hex digits or
 * bits, and its variables with the bit range each covers. The constructor reads
 * FormulaInputItem.Data into byte view models, lets the derived class load variables, then
 * attaches handlers and builds the header view model. After that, every bit, byte or variable
 * change funnels into ConvertFromByteDataToFormulaInputItem, which rewrites Data and each
 * variable's StartBit, EndBit and Type. Header edits write FormulaInputItem.Header separately,
 * through HeaderViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;

using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Base view model: it owns the data bytes, the header and deletion, while derived classes
    /// decide how variables are loaded and added.
    /// </summary>
    public abstract class ParameterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One payload byte shown two ways: Value as hex text and BitValues as eight bit strings,
        /// index 0 being the most significant bit. Each side writes the other through a field
        /// (mainValue or the bit's internal value), so the two conversions never call each other
        /// back.
        /// </summary>
        public class DataByteValue : INotifyPropertyChanged
        {
            private static readonly int BitsNumber = 8;

            private DataBitValue[] bitValues;
            private int byteNumber;

            /// <summary>
            /// "?" marks a bit free to take any value; "-" is shown when the bits cannot be summed
            /// up as one hex byte or as one shared placeholder.
            /// </summary>
            public static readonly string AnySign = "?";
            public static readonly string InvalidSign = "-";


            public string Value
            {
                get
                {
                    return mainValue;
                }
                set
                {
                    // Null, empty, "-" and unchanged text are ignored, yet the notification still
                    // fires so a binding shows the stored text again; accepted text is pushed down
                    // into the bits.
                    if (value != null && value != string.Empty && value != InvalidSign && mainValue != value)
                    {
                        mainValue = value;
                        ConvertFromByteToBits();
                    }

                    NotifyPropertyChange("Value");
                }
            }

            /// <summary>
            /// Hex text of the byte, or a placeholder copied from the bits; "0" until a constructor
            /// or the setter replaces it.
            /// </summary>
            private string mainValue = "0";

            /// <summary>
            /// 1-based position in the parameter's byte list, kept up to date by
            /// ParameterViewModel.
            /// </summary>
            public int ByteNumber
            {
                get
                {
                    return byteNumber;
                }
                set
                {
                    byteNumber = value;
                    NotifyPropertyChange("ByteNumber");
                }
            }

            public DataBitValue[] BitValues
            {
                get
                {
                    return bitValues;
                }
            }

            /// <summary>
            /// Creates exactly eight bits, each linked back to this byte.
            /// </summary>
            public DataByteValue()
            {
                bitValues = new DataBitValue[BitsNumber];
                for (int i = 0; i < BitsNumber; i++)
                {
                    bitValues[i] = new DataBitValue(this);
                }
            }

            /// <summary>
            /// Starts from hex text; e.g. "0" sets every bit to "0", and because new bits start out
            /// null all eight count as changed.
            /// </summary>
            public DataByteValue(string byteValue)
                : this()
            {
                mainValue = byteValue;

                ConvertFromByteToBits();
            }

            /// <summary>
            /// Starts from bit texts, copying at most eight and summing them up into Value; e.g.
            /// 0,0,0,0,1,0,1,0 gives "0A".
            /// </summary>
            public DataByteValue(string[] bitValues)
                : this()
            {
                for (int i = 0; i < bitValues.Length; i++)
                {
                    if (i < this.bitValues.Length)
                        this.bitValues[i].value = bitValues[i];
                }

                ConvertFromBitsToByte();
            }

            private void ConvertFromBitsToByte()
            {
                // Bits holding anything but 0 and 1 cannot form a number: if all eight hold the
                // same text, such as "?", that text becomes the value, otherwise "-". E.g. all "?"
                // gives "?", while a mix of "?" and "1" gives "-".
                if (bitValues.Any(x => x.Value != "0" && x.Value != "1"))
                {
                    if (bitValues.Any(x => bitValues[0].Value != x.Value))
                    {
                        mainValue = InvalidSign;
                    }
                    else
                    {
                        mainValue = bitValues[0].Value;
                    }
                }
                else
                {
                    // All bits are binary here, so the eight characters read as base 2 and are
                    // written as two uppercase hex digits; e.g. 10100101 is 0xA5, giving "A5".
                    byte value = 0;
                    StringBuilder byteValueBuilder = new StringBuilder();
                    foreach(DataBitValue x in bitValues)
                    {
                        byteValueBuilder.Append(x.value);
                    }
                    value = Convert.ToByte(byteValueBuilder.ToString(), 2);
                    mainValue = value.ToString("X2");
                }

                NotifyPropertyChange("Value");
            }

            /// <summary>
            /// Pushes Value into the bits. Changes are collected first and announced only after all
            /// eight bits are written, so listeners see the finished byte. For bytes held in
            /// DataBytes each announced bit also reaches ParameterViewModel's rebuild handler, so
            /// the rebuild runs once per changed bit.
            /// </summary>
            private void ConvertFromByteToBits()
            {
                byte byteValue;
                bool[] valueChanged = new bool[bitValues.Length];
                int i;
                if (byte.TryParse(this.mainValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byteValue))
                {
                    i = 0;
                    // Padding on the left to eight digits keeps the highest bit at index 0; e.g.
                    // "5" gives 0,0,0,0,0,1,0,1 and "A5" gives 1,0,1,0,0,1,0,1.
                    string asString = Convert.ToString(byteValue, 2).PadLeft(BitsNumber, '0');
                    foreach (char x in asString)
                    {
                        if (bitValues[i].value != x.ToString())
                        {
                            bitValues[i].value = x.ToString();
                            valueChanged[i] = true;
                        }

                        i++;
                    }
                }
                else
                {
                    // Text that does not parse as one hex byte, such as "?" or "1FF", is copied
                    // whole into every bit.
                    i = 0;
                    for (; i < bitValues.Length; i++)
                    {
                        if (bitValues[i].value != this.mainValue)
                        {
                            bitValues[i].value = this.mainValue;
                            valueChanged[i] = true;
                        }
                    }
                }

                i = 0;
                for(; i < bitValues.Length; i++)
                {
                    if (valueChanged[i])
                        bitValues[i].NotifyPropertyChange("Value");
                }
            }


            #region IPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected void NotifyPropertyChange(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            public override string ToString()
            {
                return this.mainValue;
            }

            /// <summary>
            /// One bit of a DataByteValue. The internal value field lets the owner set it without
            /// recomputing the byte; the Value property does recompute it.
            /// </summary>
            public class DataBitValue : INotifyPropertyChanged
            {
                internal string value;
                DataByteValue dataByteValue;

                public string Value
                {
                    get
                    {
                        return value;
                    }
                    set
                    {
                        // A new text recomputes the owning byte's Value before this bit announces
                        // its own change.
                        if (this.value != value)
                        {
                            this.value = value;
                            dataByteValue.ConvertFromBitsToByte();
                            this.NotifyPropertyChange("Value");
                        }
                    }
                }

                public DataBitValue(DataByteValue dataByteValue)
                {
                    this.dataByteValue = dataByteValue;
                }

                #region INotifyPropertyChanged Members

                public event PropertyChangedEventHandler PropertyChanged;
                protected internal void NotifyPropertyChange(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

                #endregion
            }
        }

        /// <summary>
        /// Frame header shown as hex text (ByteHeader) and as 29 bit slots, index 0 being the
        /// highest bit; a short header uses only the last 11 slots, indices 18 to 28.
        /// FormulaInputItem.Header is written as an optional "l" for long, the header bits from
        /// highest to lowest with non-binary bits as "%", and a closing "b"; the constructor reads
        /// the same layout back.
        /// </summary>
        public class HeaderViewModel : INotifyPropertyChanged
        {
            public static readonly string AnySign = "?";
            public static readonly string InvalidSign = "-";

            private static readonly int LongHeaderBits = 29;
            private static readonly int ShortHeaderBits = 11;

            /// <summary>
            /// Always 29 slots whatever LongHeader says; IsValid marks the slots the current length
            /// uses.
            /// </summary>
            DataBitValue[] bitValues = new DataBitValue[LongHeaderBits];

            private FormulaInputItem formulaInputItem;
            public string ByteHeader
            {
                get
                {
                    return byteHeader;
                }
                set
                {
                    // Accepted hex text is spread over the bits and written to the formula header,
                    // while byteHeader keeps the text as typed. Rejected text (null, empty, "-",
                    // unchanged) only re-announces the stored value.
                    if (value != null && value != string.Empty && value != InvalidSign && value != byteHeader)
                    {
                        byteHeader = value;
                        ConvertFromByteHeaderToBits();
                        ConvertFromBitsToNativeFormulaHeader();
                    }

                    NotifyPropertyChange("ByteHeader");
                }
            }

            public bool LongHeader
            {
                get
                {
                    return longHeader;
                }
                set
                {
                    // Order matters: hex text is rebuilt from the bits for the new length before
                    // the formula header is written, then slots outside the length are marked
                    // invalid.
                    longHeader = value;
                    ConvertFromBitsToByteHeader();
                    NotifyPropertyChange("ByteHeader");
                    ConvertFromBitsToNativeFormulaHeader();

                    ValidateBitsBasedOnHeaderLenght();

                    NotifyPropertyChange("LongHeader");
                }
            }

            private bool longHeader;
            private string byteHeader;
            public IEnumerable<DataBitValue> BitValues
            {
                get { return bitValues; }
            }

            /// <summary>
            /// Parses FormulaInputItem.Header from right to left, skipping its last character (the
            /// closing "b") and a leading "l", which also selects a long header. The rightmost
            /// header bit lands in slot 28; characters other than 0 and 1 become "?", and slots the
            /// text does not reach stay "0". longHeader is set through the field so the property's
            /// conversions and header rewrite do not run during construction.
            /// </summary>
            public HeaderViewModel(FormulaInputItem formulaInputItem)
            {
                this.formulaInputItem = formulaInputItem;

                int i = 0;
                for(; i < bitValues.Length; i++)
                {
                    // Ids count down from 29 at slot 0 to 1 at slot 28, so each Id is the bit's
                    // 1-based position from the low end.
                    bitValues[i] = new DataBitValue("0", bitValues.Length - i, this);
                }

                if (this.formulaInputItem != null && this.formulaInputItem.Header != null)
                {
                    int startIndex = 0;
                    if (this.formulaInputItem.Header.Length > 0 && this.formulaInputItem.Header[0] == 'l')
                    {
                        longHeader = true;
                        startIndex = 1;
                    }

                    i = this.formulaInputItem.Header.Length - 2;
                    for (int b = bitValues.Length - 1; i >= startIndex && b >= 0; i--, b--)
                    {
                        if (this.formulaInputItem.Header[i] == '0' || this.formulaInputItem.Header[i] == '1')
                        {
                            bitValues[b].value = this.formulaInputItem.Header[i].ToString();
                        }
                        else
                            bitValues[b].value = AnySign;
                    }
                }

                // ByteHeader is derived from the parsed bits, so with no item or no header the
                // bits stay zero and a short header shows "000".
                this.ConvertFromBitsToByteHeader();
                this.ValidateBitsBasedOnHeaderLenght();
            }

            /// <summary>
            /// Spreads hex text over the slots from its last digit: digit i covers positions i*4+1
            /// to i*4+4 counted from the low end, written at slot 29 minus the position, and
            /// positions beyond the header length are dropped. For a short header "7FF", the two F
            /// digits fill slots 21 to 28 and the 7 (0111) loses its leading 0, setting slots 18 to
            /// 20 to 1.
            /// </summary>
            private void ConvertFromByteHeaderToBits()
            {
                int headerLenght = longHeader ? LongHeaderBits : ShortHeaderBits;
                int minSetedBit = bitValues.Length;

                for (int i = 0; i < byteHeader.Length; i++)
                {
                    byte mainValue;
                    if (byte.TryParse(byteHeader[byteHeader.Length - i - 1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out mainValue))
                    {
                        int bitsLeft = 4;
                        string asString = Convert.ToString(mainValue, 2).PadLeft(4, '0');
                        foreach (char x in asString)
                        {
                            if (i*4 + bitsLeft <= headerLenght)
                            {
                                int bitValueIndex = bitValues.Length - i * 4 - bitsLeft;
                                bitValues[bitValueIndex].value = x.ToString();
                                if (minSetedBit > bitValueIndex)
                                    minSetedBit = bitValueIndex;
                            }
                            bitsLeft--;
                        }
                    }
                    else
                    {
                        // A non-hex character such as "?" puts "?" into each slot of its digit
                        // that lies inside the header.
                        int bitsLeft = 4;
                        for (; bitsLeft > 0; bitsLeft--)
                        {
                            if (i * 4 + bitsLeft <= headerLenght)
                            {
                                int bitValueIndex = bitValues.Length - i * 4 - bitsLeft;
                                bitValues[bitValueIndex].value = AnySign;
                                if (minSetedBit > bitValueIndex)
                                    minSetedBit = bitValueIndex;
                            }
                        }
                    }
                }

                // Slots above the highest one written are filled with "0", or with "?" when the
                // text starts with "?". E.g. a short "F" sets slots 25 to 28 to 1 and slots 0 to
                // 24 to 0, including the unused slots above the header.
                for (int i = minSetedBit - 1; i >= 0; i--)
                {
                    if (byteHeader.Length == 0 || byteHeader[0].ToString() != AnySign)
                        bitValues[i].value = "0";
                    else
                        bitValues[i].value = byteHeader[0].ToString();
                }

                // Bits were written through the field, so each is announced here; this does not
                // call back into the hex or formula conversions.
                foreach (DataBitValue x in bitValues)
                    x.NotifyPropertyChange("Value");
            }

            /// <summary>
            /// Rebuilds hex text from the slots inside the header length, four at a time from the
            /// low end. The top group is partial, 3 bits for a short header and 1 for a long one,
            /// so all ones give "7FF" or "1FFFFFFF". A slot holding an empty string counts as "?".
            /// </summary>
            private void ConvertFromBitsToByteHeader()
            {
                int headerLenght = longHeader ? LongHeaderBits : ShortHeaderBits;

                bool invalidHeader = false;
                StringBuilder byteHeaderBuilder = new StringBuilder();
                for(int i = 0; i < headerLenght; i += 4)
                {
                    StringBuilder halfByte = new StringBuilder();
                    // j walks slots 28-i down to 25-i, skipping slots above the header; inserting
                    // at the front keeps each group in slot order, highest bit first.
                    for (int j = bitValues.Length - i - 1; j > bitValues.Length - i - 5; j--)
                    {
                        if (j >= bitValues.Length - headerLenght)
                        {
                            if (bitValues[j].value != string.Empty)
                                halfByte.Insert(0, bitValues[j].value);
                            else
                                halfByte.Insert(0, AnySign);
                        }
                    }

                    string halfByteText = halfByte.ToString();
                    if (halfByteText.Any())
                    {
                        // A group with non-binary text becomes one character only when every
                        // character equals the first, e.g. "????" gives "?"; a mixed group such as
                        // "1?0?" makes the whole header "-" and stops the loop.
                        if (halfByteText.Any(x => x != '0' && x != '1'))
                        {
                            if (!halfByteText.Any(x => x != halfByteText[0]))
                            {
                                byteHeaderBuilder.Insert(0, halfByteText[0].ToString());
                            }
                            else
                            {
                                byteHeader = InvalidSign;
                                invalidHeader = true;
                                break;
                            }
                        }
                        else
                        {
                            byte value = 0;
                            value = Convert.ToByte(halfByteText, 2);

                            byteHeaderBuilder.Insert(0, value.ToString("X1"));
                        }
                    }
                    else
                    {
                        byteHeaderBuilder.Insert(0, AnySign);
                    }
                }

                // After an invalid group byteHeader is already "-", so the partly built text is
                // discarded.
                if (!invalidHeader)
                {
                    byteHeader = byteHeaderBuilder.ToString();
                }

                NotifyPropertyChange("ByteHeader");
            }

            /// <summary>
            /// Writes the slots inside the header length, highest first, to
            /// FormulaInputItem.Header; e.g. a short header of all zeros becomes "00000000000b",
            /// and a long one starts with "l". It dereferences formulaInputItem without a check, so
            /// it needs the item given to the constructor.
            /// </summary>
            private void ConvertFromBitsToNativeFormulaHeader()
            {
                int headerLenght = longHeader ? LongHeaderBits : ShortHeaderBits;

                StringBuilder header = new StringBuilder();

                if(longHeader)
                    header.Append('l');

                for(int i = bitValues.Length - headerLenght; i < bitValues.Length; i++)
                {
                    if (bitValues[i].value == "0" || bitValues[i].value == "1")
                        header.Append(bitValues[i].value);
                    else
                        header.Append("%");
                }
                header.Append('b');

                formulaInputItem.Header = header.ToString();
            }

            private void ValidateBitsBasedOnHeaderLenght()
            {
                // Marks slots from 29 minus the length up to 28 as valid: 18 to 28 for a short
                // header, all 29 for a long one.
                int headerLenght = longHeader ? LongHeaderBits : ShortHeaderBits;

                for(int i = 0; i < bitValues.Length; i++)
                {
                    bitValues[i].IsValid = i <= bitValues.Length - 1 && i > bitValues.Length - headerLenght - 1;
                }
            }

            #region IPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected void NotifyPropertyChange(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            /// <summary>
            /// Header bit slot; IsValid tells the view whether the slot lies inside the current
            /// header length.
            /// </summary>
            public class DataBitValue : INotifyPropertyChanged
            {
                internal string value;
                HeaderViewModel headerViewModel;
                bool isValid;

                public int Id { get; private set; }

                public bool IsValid
                {
                    get
                    {
                        return isValid;
                    }
                    set
                    {
                        isValid = value;
                        NotifyPropertyChange("IsValid");
                    }
                }

                public string Value
                {
                    get
                    {
                        return value;
                    }
                    set
                    {
                        // A new bit text rebuilds the hex text and then the formula header before
                        // the slot announces its own change.
                        if (this.value != value)
                        {
                            this.value = value;
                            headerViewModel.ConvertFromBitsToByteHeader();
                            headerViewModel.ConvertFromBitsToNativeFormulaHeader();

                            this.NotifyPropertyChange("Value");
                        }
                    }
                }

                public DataBitValue(string value, int id, HeaderViewModel headerViewModel)
                {
                    this.value = value;
                    this.headerViewModel = headerViewModel;

                    this.Id = id;
                }

                #region INotifyPropertyChanged Members

                public event PropertyChangedEventHandler PropertyChanged;
                protected internal void NotifyPropertyChange(string propertyName)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

                #endregion
            }
        }
        
        /// <summary>
        /// Wraps one UserVariableConfig, exposing its name and a coarse number kind; the concrete
        /// Type is chosen from that kind and the variable's bit span. variablesList is the
        /// collection this variable lives in, used to keep names unique.
        /// </summary>
        public class VariableViewModel : INotifyPropertyChanged
        {
            IEnumerable<VariableViewModel> variablesList;

            VariableTypes variableType;

            public UserVariableConfig UserVariableConfig { get; private set; }
            public string Name
            {
                get
                {
                    return UserVariableConfig.Name;
                }
                set
                {
                    // A name already used by another variable in the list is rejected; the
                    // notification fires either way so a binding shows the name that was kept.
                    if (variablesList.FirstOrDefault(x => x.Name == value && x != this) == null)
                    {
                        UserVariableConfig.Name = value;
                    }
                    NotifyPropertyChange("Name");
                }
            }

            public IEnumerable<EndianEnum> AvailableEndians {get; private set;}

            public VariableTypes VariableType
            {
                get
                {
                    return variableType;
                }
                set
                {
                    // Changing the kind re-derives the concrete Type at once, and the notification
                    // lets ParameterViewModel rebuild its data.
                    variableType = value;
                    UpdateVariableType();
                    NotifyPropertyChange("VariableType");
                }
            }
            
            public VariableViewModel(IEnumerable<VariableViewModel> variablesList, UserVariableConfig variableConfig)
            {
                this.UserVariableConfig = variableConfig;
                this.variablesList = variablesList;

                AvailableEndians = new EndianEnum[] { EndianEnum.LittleEndian, EndianEnum.BigEndian };

                // Maps the stored Type to its kind; UpdateVariableType below may then narrow or
                // widen the Type to fit the bit span.
                switch(this.UserVariableConfig.Type)
                {
                    case UserVariableConfig.TypesEnum.Byte:
                    case UserVariableConfig.TypesEnum.UInt16:
                    case UserVariableConfig.TypesEnum.UInt32:
                    case UserVariableConfig.TypesEnum.UInt64:
                        variableType = VariableTypes.NaturalNumber;
                        break;
                    case UserVariableConfig.TypesEnum.SByte:
                    case UserVariableConfig.TypesEnum.Int16:
                    case UserVariableConfig.TypesEnum.Int32:
                    case UserVariableConfig.TypesEnum.Int64:
                        variableType = VariableTypes.IntegerNumber;
                        break;
                    case UserVariableConfig.TypesEnum.Float:
                    case UserVariableConfig.TypesEnum.Double:
                        variableType = VariableTypes.RealNumber;
                        break;
                }

                UpdateVariableType();
            }

            /// <summary>
            /// The span is EndBit - StartBit, one less than the bit count: 0 to 7 chooses 8-bit
            /// types, up to 15 chooses 16-bit, up to 31 chooses 32-bit, and anything larger 64-bit,
            /// while real numbers are Float up to 31 and Double above. E.g. StartBit 8 and EndBit
            /// 23 give 15, so Int16 or UInt16. A variable found in no bit has -1 for both, span 0,
            /// and gets an 8-bit type.
            /// </summary>
            internal void UpdateVariableType()
            {
                int lenght = this.UserVariableConfig.EndBit - this.UserVariableConfig.StartBit;
                if (lenght <= 7)
                {
                    switch (variableType)
                    {
                        case VariableTypes.IntegerNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.SByte;
                            break;
                        case VariableTypes.NaturalNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Byte;
                            break;
                        case VariableTypes.RealNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Float;
                            break;
                    }
                }
                else if (lenght <= 15)
                {
                    switch (variableType)
                    {
                        case VariableTypes.IntegerNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Int16;
                            break;
                        case VariableTypes.NaturalNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.UInt16;
                            break;
                        case VariableTypes.RealNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Float;
                            break;
                    }
                }
                else if (lenght <= 31)
                {
                    switch (variableType)
                    {
                        case VariableTypes.IntegerNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Int32;
                            break;
                        case VariableTypes.NaturalNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.UInt32;
                            break;
                        case VariableTypes.RealNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Float;
                            break;
                    }
                }
                else
                {
                    switch (variableType)
                    {
                        case VariableTypes.IntegerNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Int64;
                            break;
                        case VariableTypes.NaturalNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.UInt64;
                            break;
                        case VariableTypes.RealNumber:
                            UserVariableConfig.Type = UserVariableConfig.TypesEnum.Double;
                            break;
                    }
                }
            }
            #region IPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected void NotifyPropertyChange(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        #region Properties

        public Parameter Parameter { get; private set; }
        public HeaderViewModel Header { get; private set; }
        public ObservableCollection<DataByteValue> DataBytes
        {
            get
            {
                return dataBytes;
            }
        }
        public ObservableCollection<VariableViewModel> Variables
        {
            get
            {
                return variables;
            }
        }
        /// <summary>
        /// Bound commands; each pairs an Execute method with a CanExecute test in the Commands
        /// region.
        /// </summary>
        public RelayCommand AddByte { get; private set; }
        public RelayCommand DeleteByte { get; private set; }
        public RelayCommand AddVariable { get; private set; }
        public RelayCommand DeleteVariable { get; private set; }
        #endregion

        #region Members
        /// <summary>
        /// Both collections are watched from the constructor on, so adding or removing items
        /// rebuilds the formula data.
        /// </summary>
        protected ObservableCollection<DataByteValue> dataBytes = new ObservableCollection<DataByteValue>();
        protected ObservableCollection<VariableViewModel> variables = new ObservableCollection<VariableViewModel>();
        #endregion

        /// <summary>
        /// Order matters: initial bytes are loaded before the CollectionChanged handlers are
        /// attached, so loading triggers no rebuilds, and the bytes are numbered from 1 by hand
        /// because OnDataBytesChanged did not run.
        /// </summary>
        public ParameterViewModel(Parameter parameter)
        {
            this.Parameter = parameter;

            ConvertFromFormulaInputItemToByteData();

            for (int i = 0; i < dataBytes.Count; i++)
            {
                dataBytes[i].ByteNumber = i + 1;
            }

            dataBytes.CollectionChanged += OnDataBytesChanged;
            variables.CollectionChanged += OnVariablesChanged;

            // The header view model works on the same FormulaInputItem and is created after the
            // data load.
            this.Header = new HeaderViewModel(this.Parameter.FormulaInputItem);

            AddByte = new RelayCommand(AddByteExecute, CanAddByteExecute);
            DeleteByte = new RelayCommand(DeleteByteExecute, CanDeleteByteExecute);

            AddVariable = new RelayCommand(AddVariableExecute, CanAddVariableExecute);
            DeleteVariable = new RelayCommand(DeleteVariableExecute, CanDeleteVariableExecute);
        }

        /// <summary>
        /// New variables get the rebuild handler and clear FormulaError; for any action the data is
        /// rebuilt so start and end bits follow the change.
        /// </summary>
        protected virtual void OnVariablesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (VariableViewModel x in e.NewItems)
                {
                    x.PropertyChanged += ConvertFromByteDataToFormulaInputItem;
                }

                Parameter.FormulaError = false;
            }

            ConvertFromByteDataToFormulaInputItem(null, null);
        }

        /// <summary>
        /// New bytes get the rebuild handler on each of their bits; after any change the bytes are
        /// renumbered from 1 and the data rebuilt.
        /// </summary>
        protected virtual void OnDataBytesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DataByteValue x in e.NewItems)
                {
                    foreach (var y in x.BitValues)
                        y.PropertyChanged += ConvertFromByteDataToFormulaInputItem;
                }
            }

            for (int i = 0; i < dataBytes.Count; i++)
            {
                dataBytes[i].ByteNumber = i + 1;
            }

            ConvertFromByteDataToFormulaInputItem(null, null);
        }

        /// <summary>
        /// Rebuilds FormulaInputItem.Data as one character per bit, "0", "1" or "%", eight per byte
        /// in DataBytes order. Bits whose text names a variable mark where that variable lies.
        /// sender and e are ignored, so the method serves both as an event handler and as a direct
        /// call with nulls.
        /// </summary>
        protected virtual void ConvertFromByteDataToFormulaInputItem(object sender, EventArgs e)
        {
            StringBuilder rawData = new StringBuilder();
            int currentByte = 0;
            int currentBit = 0;

            var variablesByStartIndex = new Dictionary<string, int>();
            var variablesByEndIndex = new Dictionary<string, int>();

            foreach (DataByteValue x in this.dataBytes)
            {
                foreach (DataByteValue.DataBitValue y in x.BitValues)
                {
                    if (y.Value == "1" || y.Value == "0")
                        rawData.Append(y.Value);
                    else
                    {
                        // Positions are absolute, byte*8 + bit with bit 0 the byte's highest bit;
                        // the first hit sets the start and every later hit moves the end. E.g. a
                        // name in bits 2 to 5 of the second byte gives start 10 and end 13. Gaps
                        // between hits are not checked.
                        if (variables.FirstOrDefault(v => v.UserVariableConfig.Name == y.value) != null)
                        {
                            if(variablesByStartIndex.ContainsKey(y.value))
                            {
                                if (variablesByEndIndex.ContainsKey(y.value))
                                {
                                    variablesByEndIndex.Remove(y.value);
                                }
                                variablesByEndIndex.Add(y.value, currentByte*8 + currentBit);
                            }
                            else
                            {
                                variablesByStartIndex.Add(y.value, currentByte * 8 + currentBit);
                                variablesByEndIndex.Add(y.value, currentByte * 8 + currentBit);
                            }
                        }
                        rawData.Append("%");
                    }

                    currentBit++;
                }

                currentByte++;
                currentBit = 0;
            }

            foreach (VariableViewModel x in variables)
            {
                // All variables are reset first, so any whose name no longer appears in a bit ends
                // with StartBit and EndBit of -1.
                x.UserVariableConfig.StartBit = -1;
                x.UserVariableConfig.EndBit = -1;
            }

            foreach (var x in variablesByStartIndex)
            {
                var variableByStartIndex = variables.FirstOrDefault(z => z.Name == x.Key);

                if(variableByStartIndex != null)
                    variableByStartIndex.UserVariableConfig.StartBit = x.Value;
            }

            foreach (var x in variablesByEndIndex)
            {
                var variableByEndIndex = variables.FirstOrDefault(z => z.Name == x.Key);

                if (variableByEndIndex != null)
                    variableByEndIndex.UserVariableConfig.EndBit = x.Value;
            }

            // Types are re-derived from the new spans; UpdateVariableType raises no
            // VariableViewModel notification, so this does not re-enter the handler.
            foreach (var x in variables)
            {
                x.UpdateVariableType();
            }

            // Data length is always eight times the byte count, e.g. two bytes give 16 characters.
            Parameter.FormulaInputItem.Data = rawData.ToString();
            Parameter.FormulaInputItem.NumberSystem = NumberSystems.Binary;
        }

        /// <summary>
        /// Reads Data eight characters at a time, one byte each; a trailing group shorter than
        /// eight is dropped, so 20 characters give two bytes. Any character other than 0 or 1
        /// becomes "?". With null Data nothing is loaded, no variables are read and no handlers are
        /// attached here.
        /// </summary>
        protected virtual void ConvertFromFormulaInputItemToByteData()
        {
            if (Parameter.FormulaInputItem.Data != null)
            {
                for (int i = 0; i < Parameter.FormulaInputItem.Data.Length; i += 8)
                {
                    if (i + 7 < Parameter.FormulaInputItem.Data.Length)
                    {
                        string[] bits = new string[8];
                        int j = 0;
                        foreach (char x in Parameter.FormulaInputItem.Data.Substring(i, 8))
                        {
                            if (x == '0' || x == '1')
                            {
                                bits[j] = x.ToString();
                            }
                            else
                            {
                                bits[j] = DataByteValue.AnySign;
                            }
                            j++;
                        }

                        DataBytes.Add(new DataByteValue(bits));
                    }
                }

                // Variables are loaded while the collection is not yet watched, so their handlers
                // are attached by hand just below.
                ConvertFromFormulaInputItemToVariables();

                foreach(DataByteValue x in DataBytes)
                {
                    foreach (var y in x.BitValues)
                        y.PropertyChanged += ConvertFromByteDataToFormulaInputItem;
                }

                foreach (VariableViewModel x in variables)
                {
                    x.PropertyChanged += ConvertFromByteDataToFormulaInputItem;
                }
            }
        }

        /// <summary>
        /// Fills the variables collection from the formula input; it runs during base construction.
        /// </summary>
        protected abstract void ConvertFromFormulaInputItemToVariables();

        #region Commands
        /// <summary>
        /// Deleting is offered only for an item already in the collection; null or any other object
        /// disables the command.
        /// </summary>
        protected virtual bool CanDeleteVariableExecute(object obj)
        {
            return variables.Contains(obj as VariableViewModel);
        }

        protected virtual void DeleteVariableExecute(object obj)
        {
            VariableViewModel variable = obj as VariableViewModel;
            if (variable != null)
            {
                // The config is removed from the formula item first; removing from the collection
                // then triggers the rebuild.
                this.Parameter.FormulaInputItem.DeleteVariable(variable.UserVariableConfig);
                variables.Remove(variable);
            }
        }

        protected abstract bool CanAddVariableExecute(object obj);

        protected abstract void AddVariableExecute(object obj);


        private bool CanDeleteByteExecute(object obj)
        {
            return dataBytes.Contains(obj as DataByteValue);
        }

        /// <summary>
        /// Removing a byte shifts the later bytes down, so the rebuild recomputes every variable's
        /// bit positions.
        /// </summary>
        private void DeleteByteExecute(object obj)
        {
            dataBytes.Remove(obj as DataByteValue);
        }

        /// <summary>
        /// Caps the payload at eight bytes.
        /// </summary>
        private bool CanAddByteExecute(object obj)
        {
            return dataBytes.Count < 8;
        }

        /// <summary>
        /// The new byte is all zeros; the collection handler subscribes its bits and gives it its
        /// number.
        /// </summary>
        private void AddByteExecute(object obj)
        {
            dataBytes.Add(new DataByteValue("0"));
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
