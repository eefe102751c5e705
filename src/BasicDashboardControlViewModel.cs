/*
 * Computes one value from received CAN frames through a formula item and publishes it as Value
 * with change notifications. GetFrames serves as the frame-receiving callback: it feeds each CAN
 * data frame of a batch to the formula item in order, then reads the result once. Dispose releases
 * the formula item.
 */
using System;
using OblaLia.CommunicationClassLibrary;
using Calmelia.CanSnifferModel.Messages;
using Calmelia.CanSnifferFormula;
using System.ComponentModel;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class BasicDashboardControlViewModel : IDisposable, IFrameGetable<FrameLLC>, INotifyPropertyChanged
    {
        private string name;
        public FormulaInputItem FormulaInputItem
        {
            get
            {
                return formulaItem.FormulaInputItem;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            // Raises the notification on every assignment, even when the name is unchanged.
            set
            {
                name = value;
                NotifyPropertyChange("Name");
            }
        }
        [Browsable(false)]
        public object Value
        {
            // The setter is private and does no equality check, so each GetFrames call raises a
            // Value notification.
            get { return value; }
            private set 
            {
                this.value = value;
                NotifyPropertyChange("Value");
            }
        }

        private object value;

        FormulaReceiveFrameCalculationItem formulaItem;
        public BasicDashboardControlViewModel()
        {
            formulaItem = new FormulaReceiveFrameCalculationItem(
                new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                new AlnevanDataComparerFactory("%", "?"),
                new StandardInterpreterFactoryWithVariablesConfigs(),
                new FormulaInputItem(true) { IsUsed = true }
                );
        }

        /// <summary>
        /// Only FrameCanData frames are evaluated; any other FrameLLC in the batch is skipped.
        /// Value is read once after the loop, so results computed for earlier frames of the batch
        /// are not published on their own. A batch with no CAN data frames still assigns Value,
        /// repeating the formula item's current result.
        /// </summary>
        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            foreach (FrameLLC frame in e.Frames)
            {
                if (frame is FrameCanData)
                {
                    formulaItem.FrameCanData = frame as FrameCanData;
                    formulaItem.CalculateValue();
                }
            }
            Value = formulaItem.FormulaValueItem.Value;
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Only the formula item is released, and only on the disposing path; no finalizer calls
        /// Dispose(false).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                formulaItem.Dispose();
            }
        }
        #endregion IDisposable
    }
}
