/*
 * Lets the view edit a StandardSendRunner's data as a list of byte cells and its header as text
 * with a long-header switch, writing every edit straight back to the runner. Data is rebuilt from
 * all cells as space-separated hex whenever a cell's Value changes or cells are added or removed.
 * The switching flag suppresses that rebuild while BytesSeparated reloads the cells from the
 * runner. The Header setter stores the text without any 'l' and writes it to the runner with an
 * 'l' prefix only when the parsed header exceeds two bytes. The send command is gated by the frame
 * sender being present and reporting CanSend.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using Calmelia.CanSnifferModel;

    public class SendRunnerViewModel : IDisposable, INotifyPropertyChanged
    {
        private StandardSendRunner standardSendRunner;
        private bool alreadyDisposed = false;
        private ObservableCollection<ByteValue> byteValues;
        private bool bytesSeparated;

        private NumberNotations numberNotation = NumberNotations.Hexadecimal;

        private RelayCommand addByteCommand;
        private RelayCommand deleteByteCommand;
        private RelayCommand longHeaderCommand;
        private MyCommand sendCommand;
        private IFrameLLCSender frameSender;
        private bool longHeader;
        private string header;
        private bool longHeaderChangeEnabled;
        /// <summary>
        /// switching is true only inside the BytesSeparated setter. While it is set,
        /// OnCollectionChanged still attaches or detaches cell handlers but skips recomputing Data,
        /// so the Clear and the Adds there never write a half-built byte list to the runner.
        /// </summary>
        private bool switching = false;

        public SendRunnerViewModel(StandardSendRunner standardSendRunner, IFrameLLCSender frameLLCSender)
        {
            #region Properties
            this.frameSender = frameLLCSender;
            if(frameSender != null) this.frameSender.PropertyChanged += OnConnectionChanged;

            this.standardSendRunner = standardSendRunner;

            // Construmos la colección de bytes con los datos introducidos en standardSendRunner
            this.byteValues = new ObservableCollection<ByteValue>(standardSendRunner.Data.StringToByteArray().Select(x => new ByteValue { Value = x }));

            // Cells created from the runner's Data are subscribed here, because the
            // CollectionChanged handler is attached only afterwards and never sees them.
            foreach (ByteValue item in this.byteValues)
            {
                item.PropertyChanged += this.CalculateData;
            }

            this.byteValues.CollectionChanged += this.OnCollectionChanged;
            #endregion

            #region Comandos
            this.addByteCommand = new RelayCommand(this.AddByte);
            this.deleteByteCommand = new RelayCommand(this.DeleteByte);

            this.longHeaderCommand = new RelayCommand(LongHeaderCommandExecute);

            this.sendCommand = new MyCommand(this.SendCommandExecute, this.CanSendCommandExecute);
            #endregion
            // The displayed header omits the 'l' marker and lists the parsed bytes in reverse
            // order as hex. LongHeader starts true when the header parses to more than two bytes,
            // and in that case the toggle starts disabled.
            this.header = StringConversion.ByteArrayToString(this.standardSendRunner.Header.StringToByteArrayHeader('l').Reverse().ToArray(), 16);
            longHeader = this.standardSendRunner.Header.StringToByteArrayHeader('l').Length > 2;

            longHeaderChangeEnabled = this.standardSendRunner.Header.StringToByteArrayHeader('l').Length <= 2;
        }

        #region Propiedades

        public ObservableCollection<ByteValue> ByteValues
        {
            get { return this.byteValues; }
        }
        public NumberNotations NumberNotation
        {
            get
            {
                return this.numberNotation;
            }

            set
            {
                this.numberNotation = value;

                // Choosing Decimal also turns BytesSeparated on, which reloads the cells if they
                // were not separated. Other notations leave it unchanged.
                if (this.numberNotation == NumberNotations.Decimal)
                {
                    this.BytesSeparated = true;
                }

                this.NotifyPropertyChange("NumberNotation");
            }
        }

        public bool BytesSeparated
        {
            get
            {
                return this.bytesSeparated;
            }

            set
            {
                switching = true;
                // Cells are reloaded from the runner's Data only on a change from false to true.
                // Setting false, or true again, keeps the current cells. The new cells get
                // CalculateData attached through OnCollectionChanged.
                if (!this.bytesSeparated && value)
                {
                    this.byteValues.Clear();

                    foreach (byte b in this.standardSendRunner.Data.StringToByteArray())
                    {
                        this.byteValues.Add(new ByteValue { Value = b });
                    }
                }

                this.bytesSeparated = value;
                this.NotifyPropertyChange("BytesSeparated");
                switching = false;
            }
        }

        public RelayCommand AddByteCommand
        {
            get { return this.addByteCommand; }
        }

        public RelayCommand DeleteByteCommand
        {
            get { return this.deleteByteCommand; }
        }

        public StandardSendRunner StandardSendRunner
        {
            get { return this.standardSendRunner; }
        }

        public MyCommand SendCommand
        {
            get { return this.sendCommand; }
        }

        public bool LongHeader
        {
            get { return longHeader; }
            set
            {
                // Storing the flag and then reassigning the current header rewrites the runner's
                // header with or without the 'l' prefix. The Header setter may then reset
                // longHeader from the parsed length, and it raises the LongHeader notification.
                longHeader = value;

                Header = header;
            }
        }

        public bool LongHeaderChangeEnabled
        {
            get { return longHeaderChangeEnabled; }
            private set
            {
                longHeaderChangeEnabled = value;
                NotifyPropertyChange("LongHeaderChangeEnabled");
            }
        }

        public string Header
        {
            get
            {
                return header;
            }

            set
            {
                header = value;
                // Both 'l' and 'L' are removed from the input, so the marker can only come from
                // the longHeader flag.
                header = header.Replace('l'.ToString().ToLower(), "").Replace('l'.ToString().ToUpper(), "");

                var byteLongHeader = (longHeader ? 'l'.ToString() : string.Empty) + header;
                var arrayHeader = byteLongHeader.StringToByteArrayHeader('l');
                // longHeader becomes whether the header, parsed with the marker it would carry,
                // exceeds two bytes. The stored flag therefore follows the parsed length rather
                // than only the requested value.
                longHeader = arrayHeader.Length > 2;
                NotifyPropertyChange("LongHeader");

                this.standardSendRunner.Header = (longHeader ? 'l'.ToString() : string.Empty) + header;

                NotifyPropertyChange("Header");

                // The long-header toggle stays available only while the bare header fits in two
                // bytes.
                LongHeaderChangeEnabled = header.StringToByteArrayHeader('l').Length <= 2;
            }
        }
        #endregion

        #region Comandos

        /// <summary>
        /// A new cell holds 0. The collection's Add notification subscribes it and appends that
        /// byte to the runner's Data.
        /// </summary>
        private void AddByte(object obj)
        {
            this.byteValues.Add(new ByteValue());
        }

        private void DeleteByte(object obj)
        {
            // Parameters that are not ByteValue cells, including null, are ignored.
            if (obj is ByteValue)
            {
                this.byteValues.Remove(obj as ByteValue);
            }
        }
        #endregion
        #region Manejadores de eventos
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var item in e.NewItems)
                        {
                            (item as ByteValue).PropertyChanged += CalculateData;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var item in e.OldItems)
                        {
                            (item as ByteValue).PropertyChanged -= CalculateData;
                        }
                    }

                    break;
            }

            // Other actions, such as Reset or Replace, attach or detach nothing but still
            // recompute Data unless switching is set.
            if(!switching)
            {
                this.CalculateData(sender, null);
            }
        }

        /// <summary>
        /// The arguments are ignored: Data is rebuilt from every cell in collection order. For
        /// example, cells 10 and 255 give the hex text for 0A and FF, separated by a space.
        /// </summary>
        private void CalculateData(object sender, PropertyChangedEventArgs e)
        {
            this.standardSendRunner.Data = StringConversion.ByteArrayToString(this.byteValues.Select(x => x.Value).ToArray(), " ", 16);
        }

        private bool CanSendCommandExecute()
        {
            return this.frameSender != null && this.frameSender.CanSend;
        }

        /// <summary>
        /// A looping runner has IsRunning toggled on each execution, and a non-looping one sends
        /// once.
        /// </summary>
        private void SendCommandExecute()
        {
            if (this.standardSendRunner.Loop)
            {
                this.standardSendRunner.IsRunning = !this.standardSendRunner.IsRunning;
            }
            else this.standardSendRunner.Send();
        }

        /// <summary>
        /// Any property change on the frame sender re-queries CanSendCommandExecute.
        /// </summary>
        private void OnConnectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.sendCommand.FireCanExecutedChanged();
        }

        private void LongHeaderCommandExecute(object obj)
        {
            byte[] headerBytes = header.StringToByteArrayHeader('*');
        }

        #endregion

        #region MVVM
        /// <summary>
        ///     raised when a property on this object has a new value
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">the property that has a new value</param>
        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion MVVM

        #region Class ByteValue

        /// <summary>
        /// ByteValue raises Value on every assignment, even of the same byte, so each such set
        /// rebuilds the runner's Data.
        /// </summary>
        public class ByteValue : INotifyPropertyChanged
        {
            private byte value;

            public byte Value
            {
                get { return this.value; }
                set
                {
                    this.value = value;
                    this.NotifyPropertyChange("Value");
                }
            }
            #region MVVM
            /// <summary>
            ///     raised when a property on this object has a new value
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            ///     Raises this object's PropertyChanged event.
            /// </summary>
            /// <param name="propertyName">the property that has a new value</param>
            protected void NotifyPropertyChange(string propertyName)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;

                if (handler != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
            #endregion MVVM
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// A second call returns at once. Only the frame sender subscription is removed, and that
        /// happens whether or not disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed) return;
            if (disposing)
            {

            }

            if (this.frameSender != null)
                this.frameSender.PropertyChanged -= this.OnConnectionChanged;

            this.alreadyDisposed = true;
        }
        #endregion IDisposable Members
    }
}
