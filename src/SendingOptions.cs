/*
 * Holds how a parameter is sent from the application, currently the time interval between send
 * attempts, which defaults to 100. Changes are reported through PropertyChanged. Subscribe and
 * unsubscribe use a lock-free compare-and-swap loop, so handlers can be attached from several
 * threads at once.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Clasa określająca zasady wysyłania parametru z poziomu aplikacji.
    /// </summary>
    public class SendingOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Unit is not fixed here; the setter accepts any value, including 0, and always raises the
        /// change.
        /// </summary>
        private uint timeInterval;

        /// <summary>
        /// Odstęp czasowy pomiędzy kolejnymi próbami wysłania ramki.
        /// </summary>
        public uint TimeInterval
        {
            get { return timeInterval; }
            set
            {
                timeInterval = value;
                NotifyPropertyChange("TimeInterval");
            }
        }

        public SendingOptions()
        {
            timeInterval = 100;
        }

        public SendingOptions(SendingOptions sendingOptions)
        {
            // Copies only the interval, so the new object starts without subscribers.
            timeInterval = sendingOptions.timeInterval;
        }

        #region INotifyPropertyChanged
        #region Event declaration
        // auxiliary event
        private PropertyChangedEventHandler auxiliaryEvent;

        // event accessors implementation
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Builds the combined list from a snapshot and installs it only if the field still
                // holds that snapshot. If another thread changed it meanwhile, the loop retries
                // with the newer list.
                PropertyChangedEventHandler handler = auxiliaryEvent;

                PropertyChangedEventHandler systemHandler;
                do
                {
                    systemHandler = handler;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(systemHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref auxiliaryEvent, combinedHandler, systemHandler);
                }
                while (handler != systemHandler);
            }
            remove
            {
                // Same loop for removal; removing a handler that is not subscribed leaves the list
                // as it was.
                PropertyChangedEventHandler handler = auxiliaryEvent;

                PropertyChangedEventHandler systemHandler;
                do
                {
                    systemHandler = handler;
                    PropertyChangedEventHandler removedHandler = (PropertyChangedEventHandler)Delegate.Remove(systemHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref auxiliaryEvent, removedHandler, systemHandler);
                }
                while (handler != systemHandler);
            }
        }
        #endregion Event declaration

        #region INotifyPropertyChanged helper methods
        // triggers the event
        protected void NotifyPropertyChange(string propertyName)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            PropertyChangedEventHandler handler = auxiliaryEvent;

            // check if any subscribers to the event. 
            if (handler != null)
            {
                // send all subscribers the event notification
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // triggers the event
        protected void NotifyPropertyChangedWithOldValue(string propertyName, object oldValue)
        {
            // The arguments also carry the previous value for listeners that need it.
            PropertyChangedEventHandler handler = auxiliaryEvent;

            // check if any subscribers to the event. 
            if (handler != null)
            {
                // send all subscribers the event notification
                handler(this, new PropertyChangedEventArgsWithOldValue(propertyName, oldValue));
            }
        }
        #endregion INotifyPropertyChanged helper methods
        #endregion INotifyPropertyChanged
    }
}
