/*
 * Senders of CAN frames. A SendRunner counts what it sent and knows its device script slot: while
 * the device runs scripts (Script) and the slot is valid, the device does the work and the runner
 * uploads its settings whenever they or its running state change. StandardSendRunner sends one
 * frame once (Send) or, while running, every TimeInterval ms on the ticks of the cyclic timer.
 * Saved state sits in public properties; runtime state is marked XmlIgnore.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    public abstract class SendRunner : ISnifferSciptableWithValidation, INotifyPropertyChanged, IDisposable
    {
        private volatile bool isRunning;
        private int sendingNumber;
        private bool script;
        private byte scriptNumber;
        private byte maxScriptNumber;
        private bool isEnabled;
        private string comment = string.Empty;
        private bool disposed;

        protected SendRunner(IFrameLLCSender frameLLCSender)
        {
            FrameLLCSender = frameLLCSender;
        }

        [XmlIgnore]
        public IFrameLLCSender FrameLLCSender { get; private set; }

        [XmlIgnore]
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                if (isRunning == value)
                    return;
                isRunning = value;
                OnRunningChanged();
                OnPropertyChanged(nameof(IsRunning));
                IsEnabled = value;
            }
        }

        [XmlIgnore]
        public int SendingNumber
        {
            get { return sendingNumber; }
            protected set
            {
                sendingNumber = value;
                OnPropertyChanged(nameof(SendingNumber));
            }
        }

        [XmlIgnore]
        public bool Script
        {
            get { return script; }
            set
            {
                script = value;
                OnPropertyChanged(nameof(Script));
                UploadIfEnabled();
            }
        }

        [XmlIgnore]
        public byte ScriptNumber
        {
            get { return scriptNumber; }
            set
            {
                scriptNumber = value;
                OnPropertyChanged(nameof(ScriptNumber));
                UploadIfEnabled();
            }
        }

        [XmlIgnore]
        public byte MaxScriptNumber
        {
            get { return maxScriptNumber; }
            set { maxScriptNumber = value; }
        }

        /// <summary>
        /// Should run on the device; follows IsRunning. A change uploads the slot (enabled or not).
        /// </summary>
        [XmlIgnore]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                if (script)
                    SendConfigurationFrame();
            }
        }

        public string Comment
        {
            get { return comment; }
            set { SetSetting(ref comment, value, nameof(Comment)); }
        }

        /// <summary>
        /// The device does the work: scripts are on and the slot is valid.
        /// </summary>
        protected bool RunsOnDevice => script && scriptNumber < maxScriptNumber;

        public abstract void Run(object sender, TimeEventArgs e);

        public void SendConfigurationFrame()
        {
            if (scriptNumber < maxScriptNumber && FrameLLCSender != null)
                FrameLLCSender.Send(CreateSlotFrame());
        }

        /// <summary>
        /// The slot as the device should hold it.
        /// </summary>
        protected abstract FrameScriptSlot CreateSlotFrame();

        public bool Validate(IEnumerable<FrameLLC> frames)
        {
            if (scriptNumber >= maxScriptNumber)
                return true;
            FrameScriptSlot expected = CreateSlotFrame();
            FrameScriptSlot found = frames.OfType<FrameScriptSlot>().FirstOrDefault(x => x.Kind == expected.Kind && x.SlotNumber == scriptNumber);
            if (found == null)
                return false;
            return isEnabled ? expected.SameConfiguration(found) : !found.Enabled;
        }

        protected virtual void OnRunningChanged()
        {
        }

        /// <summary>
        /// Sets a saved setting, tells listeners, and uploads it when the device runs the module.
        /// </summary>
        protected void SetSetting<T>(ref T field, T value, string propertyName)
        {
            field = value;
            OnPropertyChanged(propertyName);
            UploadIfEnabled();
        }

        private void UploadIfEnabled()
        {
            if (script && isEnabled)
                SendConfigurationFrame();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stops the runner; a slot the device runs is switched off.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            IsRunning = false;
            disposed = true;
        }
    }

    public class StandardSendRunner : SendRunner
    {
        private string header = string.Empty;
        private string data = string.Empty;
        private bool remote;
        private bool loop;
        private uint timeInterval = 100;
        private long lastSendTime;
        private volatile bool sendAtNextTick;

        public StandardSendRunner(IFrameLLCSender frameLLCSender) : base(frameLLCSender)
        {
        }

        /// <summary>
        /// Hex number, most significant digit first; a leading 'l' makes it a 29-bit header.
        /// </summary>
        public string Header
        {
            get { return header; }
            set { SetSetting(ref header, value ?? string.Empty, nameof(Header)); }
        }

        /// <summary>
        /// Hex bytes separated by spaces.
        /// </summary>
        public string Data
        {
            get { return data; }
            set { SetSetting(ref data, value ?? string.Empty, nameof(Data)); }
        }

        public bool Remote
        {
            get { return remote; }
            set { SetSetting(ref remote, value, nameof(Remote)); }
        }

        /// <summary>
        /// The send button starts and stops cyclic sending instead of sending once; switching it off
        /// stops the runner.
        /// </summary>
        public bool Loop
        {
            get { return loop; }
            set
            {
                SetSetting(ref loop, value, nameof(Loop));
                if (!value)
                    IsRunning = false;
            }
        }

        /// <summary>
        /// Period of cyclic sending in ms.
        /// </summary>
        public uint TimeInterval
        {
            get { return timeInterval; }
            set { SetSetting(ref timeInterval, value, nameof(TimeInterval)); }
        }

        public FrameCanData CreateFrame()
        {
            return new FrameCanData(header.StringToByteArrayHeader('l'), data.StringToByteArray(), FrameSources.Out, remote);
        }

        /// <summary>
        /// Sends the frame once and counts it.
        /// </summary>
        public void Send()
        {
            if (FrameLLCSender.Send(CreateFrame()))
                SendingNumber++;
        }

        /// <summary>
        /// On each tick: while running and not run by the device, sends at the first tick and then
        /// whenever TimeInterval ms have passed since the last sending.
        /// </summary>
        public override void Run(object sender, TimeEventArgs e)
        {
            if (!IsRunning || RunsOnDevice)
                return;
            if (sendAtNextTick || e.Time - lastSendTime >= timeInterval)
            {
                sendAtNextTick = false;
                lastSendTime = e.Time;
                Send();
            }
        }

        protected override void OnRunningChanged()
        {
            sendAtNextTick = true;
        }

        protected override FrameScriptSlot CreateSlotFrame()
        {
            return new FrameScriptSlot
            {
                Kind = ScriptSlotKinds.Sender,
                SlotNumber = ScriptNumber,
                Enabled = IsEnabled,
                Interval = timeInterval,
                Frame = CreateFrame()
            };
        }
    }
}
