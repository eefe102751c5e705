/*
 * Keeps a StandardSendRunner's header, data, name, remote flag and interval in step with a
 * Parameter and its formula, so the parameter can be sent through an IFrameLLCSender. The
 * constructor subscribes ChangeSentFrame to PropertyChanged on the parameter, its SendingOptions
 * and its FormulaInputItem, and setting CurrentValue also calls it. Each call copies label data,
 * recalculates the formula and, when the result is a FrameCanData, writes its header and data into
 * the runner as hex text. Runner property changes are re-raised here under the same names, and the
 * remaining members forward straight to the runner. Dispose removes the three subscriptions and
 * disposes the formula and the runner.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Calmelia.CanSnifferFormula;
    using Calmelia.CanSnifferModel;

    public class ParameterSender : IDisposable, INotifyPropertyChanged, ISnifferSciptableWithValidation
    {
        private StandardSendRunner standardSendRunner;
        private Parameter parameter;
        private bool alreadyDisposed;

        private FormulaTransmitFrameCalculationItem formula;
        private double currentValue;

        /// <summary>
        /// The parameter, its SendingOptions and its FormulaInputItem are all dereferenced here, so
        /// none may be null. The final ChangeSentFrame call fills the runner before any event has
        /// fired, and it must come after the formula is created because it calculates that formula.
        /// </summary>
        public ParameterSender(Parameter parameter, IFrameLLCSender frameLLCSender, bool autonomic = false)
        {
            Autonomic = autonomic;
            this.parameter = parameter;
            this.FrameLLCSender = frameLLCSender;
            this.standardSendRunner = new StandardSendRunner(frameLLCSender);
            this.standardSendRunner.PropertyChanged += (obj, e) => this.NotifyPropertyChange(e.PropertyName);

            this.formula = new FormulaTransmitFrameCalculationItem(parameter.FormulaInputItem);

            parameter.PropertyChanged += this.ChangeSentFrame;
            this.parameter.SendingOptions.PropertyChanged += this.ChangeSentFrame;
            parameter.FormulaInputItem.PropertyChanged += this.ChangeSentFrame;

            this.ChangeSentFrame();
        }

        public IFrameLLCSender FrameLLCSender { get; private set; }

        public double CurrentValue
        {
            get
            {
                return this.currentValue;
            }

            set
            {
                // The value is also pushed into the first formula variable in UserInput mode, if
                // there is one. With none, the value is only stored, yet the frame is still
                // recalculated. The change notification comes last, after the runner already holds
                // the new header and data.
                this.currentValue = value;
                UserVariableConfig userInput;
                if((userInput = this.formula.FormulaInputItem.UserVariablesConfig.FirstOrDefault(x=>x.Mode == UserVariableConfig.VariableModes.UserInput)) != null)
                {
                    userInput.Value = this.currentValue;
                }

                this.ChangeSentFrame();

                this.NotifyPropertyChange("CurrentValue");
            }
        }

        public StandardSendRunner StandardSendRunner
        {
            get { return this.standardSendRunner; }
        }

        public Parameter Parameter { get { return parameter; } }

        public bool Autonomic { get; private set; }

        private void ChangeSentFrame(object sender, EventArgs e)
        {
            this.ChangeSentFrame();
        }

        /// <summary>
        /// Label data is copied before the formula runs, so the name, remote flag and interval
        /// reach the runner even when the result is not a FrameCanData. In that case the runner
        /// keeps its previous Header and Data.
        /// </summary>
        private void ChangeSentFrame()
        {
            ParameterToSenderRunnerConverter.ConvertFromParameterLabelData(this.parameter, this.standardSendRunner);

            this.formula.CalculateValue();

            var f = this.formula.FormulaValueItem.Value as FrameCanData;
            if (f != null)
            {
                // Header bytes are formatted in reverse order, while Data keeps its byte order
                // with space separators. For example, header bytes {0x01, 0x02} are written as
                // 0x02 then 0x01.
                this.standardSendRunner.Header = StringConversion.ByteArrayToString(f.Header.Reverse().ToArray(), 16);
                this.standardSendRunner.Data = StringConversion.ByteArrayToString(f.Data, " ", 16);
            }
        }

        /// <summary>
        /// Script, ScriptNumber, MaxScriptNumber, IsEnabled and the later members keep no state of
        /// their own and read or write the runner directly.
        /// </summary>
        public bool Script
        {
            get
            {
                return this.standardSendRunner.Script;
            }

            set
            {
                this.standardSendRunner.Script = value;
            }
        }

        public byte ScriptNumber
        {
            get
            {
                return this.standardSendRunner.ScriptNumber;
            }

            set
            {
                this.standardSendRunner.ScriptNumber = value;
            }
        }

        public byte MaxScriptNumber
        {
            set
            {
                this.standardSendRunner.MaxScriptNumber = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.standardSendRunner.IsEnabled;
            }

            set
            {
                this.standardSendRunner.IsEnabled = value;
            }
        }

        public void SendConfigurationFrame()
        {
            this.standardSendRunner.SendConfigurationFrame();
        }

        public bool Validate(IEnumerable<FrameLLC> frames)
        {
            return this.standardSendRunner.Validate(frames);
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

        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// alreadyDisposed makes repeated calls do nothing. With disposing true, the three
        /// ChangeSentFrame subscriptions made in the constructor are removed, and the formula and
        /// runner this sender created are disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed) return;
            if (disposing)
            {
                this.parameter.PropertyChanged -= this.ChangeSentFrame;
                this.parameter.FormulaInputItem.PropertyChanged -= this.ChangeSentFrame;
                this.parameter.SendingOptions.PropertyChanged -= this.ChangeSentFrame;
                this.formula.Dispose();
                this.standardSendRunner.Dispose();
            }

            this.alreadyDisposed = true;
        }
        #endregion IDisposable Members

        public void Run(object sender, TimeEventArgs e)
        {
            this.standardSendRunner.Run(sender, e);
        }

        public int SendingNumber
        {
            get
            {
                return this.standardSendRunner.SendingNumber;
            }
        }

        public bool IsRunning
        {
            get
            {
                return this.standardSendRunner.IsRunning;
            }

            set
            {
                this.standardSendRunner.IsRunning = value;
            }
        }
    }
}
