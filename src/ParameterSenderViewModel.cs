/*
 * Exposes a ParameterSender to the view, with a send command and the name and form of its
 * formula's Output-mode variable. The command is enabled only while the sender's IFrameLLCSender
 * exists and reports CanSend. Its enabled state is re-queried on every PropertyChanged from that
 * sender. Changes to the Output variable are reported as FormulaForm changes, and Dispose removes
 * both subscriptions.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Linq;
    using Calmelia.CanSnifferFormula;
    using System.ComponentModel;

    public class ParameterSenderViewModel : IDisposable, INotifyPropertyChanged
    {
        private bool alreadyDisposed;
        private ParameterSender parameterSender;
        private MyCommand sendCommand;
        private UserVariableConfig userVariable;

        #region Propiedades

        public ParameterSender ParameterSender
        {
            get { return this.parameterSender; }
        }

        public MyCommand SendCommand
        {
            get { return sendCommand; }
        }

        /// <summary>
        /// Both formula properties fall back to an empty string when the formula has no variable in
        /// Output mode.
        /// </summary>
        public string FormulaForm
        {
            get { return this.userVariable != null ? this.userVariable.AdditionalInfo : string.Empty; }
        }

        public string FormulaName
        {
            get { return this.userVariable != null ? this.userVariable.Name : string.Empty; }
        }
        #endregion
        public ParameterSenderViewModel(ParameterSender parameterSender)
        {
            this.parameterSender = parameterSender;
            if (this.parameterSender.FrameLLCSender != null) this.parameterSender.FrameLLCSender.PropertyChanged += this.OnConnectionChange;

            // Only the first Output-mode variable is tracked. It is captured once here, so a
            // variable switched to Output mode later is not picked up.
            this.userVariable = this.parameterSender.Parameter.FormulaInputItem.UserVariablesConfig.FirstOrDefault(x => x.Mode == UserVariableConfig.VariableModes.Output);

            if (this.userVariable != null) this.userVariable.PropertyChanged += OnFormulaChanged;

            sendCommand = new MyCommand(SendCommandExecute, CanSendCommandExecute);
        }

        private bool CanSendCommandExecute()
        {
            return parameterSender.FrameLLCSender != null && parameterSender.FrameLLCSender.CanSend;
        }

        /// <summary>
        /// In loop mode each execution toggles IsRunning, so one press sets it and the next clears
        /// it. Otherwise a single Send is made.
        /// </summary>
        private void SendCommandExecute()
        {
            if (this.ParameterSender.StandardSendRunner.Loop)
            {
                this.ParameterSender.StandardSendRunner.IsRunning = !this.ParameterSender.StandardSendRunner.IsRunning;
            }
            else this.ParameterSender.StandardSendRunner.Send();
        }

        private void OnConnectionChange(object sender, PropertyChangedEventArgs e)
        {
            sendCommand.FireCanExecutedChanged();
        }

        /// <summary>
        /// Any property change on the Output variable, including its Name, is reported only as
        /// FormulaForm.
        /// </summary>
        private void OnFormulaChanged(object sender, PropertyChangedEventArgs e)
        {
            this.NotifyPropertyChange("FormulaForm");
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
        /// Only event subscriptions are removed. The wrapped ParameterSender is not disposed here,
        /// so whoever created it must dispose it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed) return;
            if (disposing)
            {
                if (this.parameterSender.FrameLLCSender != null) this.parameterSender.FrameLLCSender.PropertyChanged -= this.OnConnectionChange;
                if (this.userVariable != null) this.userVariable.PropertyChanged -= OnFormulaChanged;
            }
            this.alreadyDisposed = true;
        }
        #endregion IDisposable Members


    }
}
