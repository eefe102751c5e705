/*
 * Holds one CAN parameter's configuration and live state, and reports writes to it through
 * PropertyChanged. Subscriptions go through a lock-free delegate list. While a WPF application
 * runs, each subscribe or unsubscribe recomputes IsUsed from whether any subscriber is a WPF view.
 * ParametersCalculator listens for that IsUsed change to start or stop calculating the parameter.
 * Identity is the numeric id alone, because Equals and GetHashCode ignore every other field. Every
 * setter except FormulaInputItem raises its change event on each write, even when the value is
 * unchanged.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Calmelia.CanSnifferFormula;

    public class Parameter : IEquatable<Parameter>, INotifyPropertyChanged
    {

        #region Properties
        private string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                string oldName = name;
                name = value;
                // The previous name travels with the event, so listeners such as LeafWithParameter
                // can pass on what the parameter was renamed from.
                NotifyPropertyChangedWithOldValue("Name", oldName);
            }
        }

        private double minValue;
        public double MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                NotifyPropertyChange("MinValue");
            }
        }

        private double maxValue;
        public double MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                NotifyPropertyChange("MaxValue");
            }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyPropertyChange("Description");
            }
        }

        private bool formulaError;
        public bool FormulaError
        {
            get
            {
                return formulaError;
            }

            set
            {
				formulaError = value;
                NotifyPropertyChange("FormulaError");
            }
        }

        private string errorMessage;
        public string FormulaErrorMessage
        {
            get
            {
				return errorMessage;
            }
            set
            {
				errorMessage = value;
                NotifyPropertyChange("FormulaErrorMessage");
            }
        }

        /// <summary>
        /// Internal so code in the same assembly can set it without raising an Id change; it alone
        /// decides equality and hash.
        /// </summary>
        internal ulong id;

        private UnitsEnumerator unit;
        public UnitsEnumerator Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
                NotifyPropertyChange("Unit");
            }
        }

        public ulong Id
        {
            get { return id; }
            set
            {
                id = value;
                NotifyPropertyChange("Id");

            }
        }

        private FormulaInputItem formulaInputItem;
        /// <summary>
        /// Not serialized, and its setter raises no change event; IsUsed reads and writes its flag
        /// through this object.
        /// </summary>
        [XmlIgnoreAttribute]
        public FormulaInputItem FormulaInputItem
        {
            get { return formulaInputItem; }
            set { formulaInputItem = value; }
        }

        private object currentValue;
        /// <summary>
        /// Właściwość przechowująca obliczoną wartość.
        /// </summary>
        [XmlIgnoreAttribute]
        public object CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                // The event fires on whichever thread runs the setter. ParametersCalculator sets
                // this from its timer threads, and for transmit parameters the change triggers a
                // recalculation and a send.
                currentValue = value;
                NotifyPropertyChange("CurrentValue");
            }
        }

        /// <summary>
        /// Własność informająca czy parametr jest w jakikolwiek sposób używany w naciśniętej aplikacji
        /// </summary>
        [XmlIgnoreAttribute]
        public bool IsUsed
        {
            get
            {
                // The flag lives in formulaInputItem. Without one, the getter reads false and the
                // setter stores nothing, yet still raises IsUsed.
                return formulaInputItem != null ? formulaInputItem.IsUsed : false;
            }
            set
            {
                if (formulaInputItem != null) formulaInputItem.IsUsed = value;
                NotifyPropertyChange("IsUsed");
            }
        }

        [XmlIgnoreAttribute]
        private bool running;
        /// <summary>
        /// Własność informująca, czy wysyłanie parametru jest aktywne.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool IsRunning
        {
            get { return running; }
            set
            {
                running = value;
                NotifyPropertyChange("IsRunning");
            }
        }

        /// <summary>
        /// Własność przechowująca format wyświetlania wartości parametru.
        /// </summary>
        private string stringFormat;
        public string StringFormat
        {
            get
            {
                return stringFormat;
            }
            set
            {
                stringFormat = value;
                NotifyPropertyChange("StringFormat");
            }
        }

        /// <summary>
        /// Both automatic flags start true, while MinValue and MaxValue start at 0.
        /// </summary>
        private bool automaticMaxValue = true;

        public bool AutomaticMaxValue
        {
            get { return automaticMaxValue; }
            set 
            { 
                automaticMaxValue = value;
                NotifyPropertyChange("AutomaticMaxValue");
            }
        }


        private bool automaticMinValue = true;

        public bool AutomaticMinValue
        {
            get { return automaticMinValue; }
            set 
            { 
                automaticMinValue = value;
                NotifyPropertyChange("AutomaticMinValue");
            }
        }

        private SendingOptions sendingOptions;
        /// <summary>
        /// Opcje wysyłania, w przypadku parametrów nadawanych, w tej własności przechowuje się odstęp czasowy pomiędzy kolejnymi próbami wysyłania.
        /// </summary>
        public SendingOptions SendingOptions
        {
            get { return sendingOptions; }
            set
            {
                sendingOptions = value;
                NotifyPropertyChange("SendingOptions");
            }
        }

        private ParameterTypes type;
        /// <summary>
        /// Własność opisująca czy parametr jest nadawany czy odbierany.
        /// </summary>
        public ParameterTypes Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                NotifyPropertyChange("Type");
            }
        }

        private bool valueAutoClear;
        /// <summary>
        /// Właściwość określająca, czy wartość aktualna ma być co określony czas czyszczona.
        /// </summary>
        public bool ValueAutoClear
        {
            get
            {
                return valueAutoClear;
            }
            set
            {
                valueAutoClear = value;
                NotifyPropertyChange("ValueAutoClear");
            }
        }

        private static readonly uint MinClearTimeout = 5;
        private uint autoClearTimeOut = MinClearTimeout;
        /// <summary>
        /// Czas w sekundach, przed wyczyszczeniem parametru.
        /// </summary>
        public uint AutoClearTimeOut
        {
            get
            {
                return autoClearTimeOut;
            }
            set
            {
                // Values below 5 are dropped, but the notification is raised anyway. For example,
                // setting 3 leaves 5 (the default) in place, while setting 10 stores 10.
                if(value >= MinClearTimeout)
                    autoClearTimeOut = value;
                NotifyPropertyChange("AutoClearTimeOut");
            }
        }
        #endregion

        #region Constructors
        public Parameter()
        {
            // New parameters are received by default and get SendingOptions with a 100 interval.
            type = ParameterTypes.Receive;
            sendingOptions = new SendingOptions();
        }

        public Parameter(ParameterTypes parameterType) : this()
        {
            // Runs after the chained constructor, so only the type differs from the defaults.
            type = parameterType; 
        }

        /// <summary>
        /// Writes fields directly, so no events fire, and the new object has no subscribers.
        /// Configuration, unit and id are copied; CurrentValue, IsRunning, FormulaError and
        /// FormulaErrorMessage are not. SendingOptions and FormulaInputItem are new objects built
        /// from the source's.
        /// </summary>
        public Parameter(Parameter parameter)
        {
            name = parameter.name;
            type = parameter.type;
            maxValue = parameter.maxValue;
            minValue = parameter.minValue;
            description = parameter.description;
            FormulaInputItem = new FormulaInputItem(parameter.FormulaInputItem);
            id = parameter.id;
            unit = parameter.unit;
            sendingOptions = new SendingOptions(parameter.sendingOptions);
            stringFormat = parameter.stringFormat;
            automaticMaxValue = parameter.automaticMaxValue;
            automaticMinValue = parameter.automaticMinValue;
            valueAutoClear = parameter.valueAutoClear;
            autoClearTimeOut = parameter.autoClearTimeOut;
        }
        #endregion

        #region INotifyPropertyChanged
        #region Event declaration

        // auxiliary event
        private PropertyChangedEventHandler auxiliaryEvent;

        // event accessors implementation
        private event PropertyChangedEventHandler auxiliaryEvent_Event
        {
            // Lock-free add. It builds the combined list from a snapshot, then swaps it in only if
            // the field still holds that snapshot. If another thread changed it meanwhile,
            // CompareExchange returns the newer list and the loop retries on it.
            add
            {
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
                PropertyChangedEventHandler handler = auxiliaryEvent;

                PropertyChangedEventHandler systemHandler;
                do
                {
                    systemHandler = handler;
                    // Delegate.Remove returns the list unchanged if value is not in it, and null
                    // once the last handler is removed.
                    PropertyChangedEventHandler removedHandler = (PropertyChangedEventHandler)Delegate.Remove(systemHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref auxiliaryEvent, removedHandler, systemHandler);
                }
                while (handler != systemHandler);
            }
        }

        /// <summary>
        /// Every subscribe or unsubscribe recomputes IsUsed. A change there is raised to the
        /// handlers in the list at that moment, including one just added.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                auxiliaryEvent_Event += value;
                SetIsUsed();
            }
            remove
            {
                auxiliaryEvent_Event -= value;
                SetIsUsed();
            }
        }
        #endregion Event declaration

        private void SetIsUsed()
        {
            // Counts subscribers whose target is a WPF view. For example, with a view and
            // ParametersCalculator subscribed, IsUsed is true. When the view unsubscribes, only
            // the calculator's non-view target remains, so IsUsed drops to false.
            bool isUsed = false;

            // Only views bind: without a running WPF application usage stays as its creator set it.
            if (!DispatcherExtension.ApplicationRuns())
                return;
            if (auxiliaryEvent != null)
                isUsed = auxiliaryEvent.GetInvocationList().Any(x => IsView(x.Target));

            // Setting only on change avoids raising IsUsed again for each subscription that leaves
            // usage as it was.
            if (IsUsed != isUsed)
                IsUsed = isUsed;
        }

        /// <summary>
        /// A view subscribes as a WPF DispatcherObject. The WPF type stays in this method of its own,
        /// reached only while a WPF application runs.
        /// </summary>
        private static bool IsView(object target)
        {
            // Static handlers have a null target, and null is not a DispatcherObject, so they
            // never count as a view.
            return target is System.Windows.Threading.DispatcherObject;
        }
  
        #region INotifyPropertyChanged helper methods
        // triggers the event
        protected void NotifyPropertyChange(string propertyName)
        {
            // Copying to a local means a concurrent unsubscribe that nulls the field between the
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = auxiliaryEvent;

            // check if any subscribers to the event. 
            if (handler != null)
            {
                // send all subscribers the event notification
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Same as NotifyPropertyChange, but the arguments also carry the value before the write.
        /// </summary>
        protected void NotifyPropertyChangedWithOldValue(string propertyName, object oldValue)
        {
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

        #region Equatable

        public override string ToString()
        {
            return "Name: " + name + "   Description: " + description;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a plain Parameter.
            if (GetType() != obj.GetType())
                return false;
            return Equals(obj as Parameter);
        }
        public override int GetHashCode()
        {
            // Derived from id alone, matching Equals. Dictionaries keyed by Parameter, as in
            // ParametersCalculator, therefore find an entry only under the id it had when it was
            // added.
            return (int)id;
        }

        public bool Equals(Parameter other)
        {
            // Two distinct objects with the same id are equal, such as a parameter and its copy.
            return id == other.id;
        }

        #endregion
    }
}
