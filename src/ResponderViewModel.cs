/*
 * Presents a Responder's three trigger flags (header, data and remote) as a single choice among
 * five combinations. Setting TriggerType writes all three flags on the Responder and raises
 * PropertyChanged. The constructor reads the flags back into a choice without writing them.
 */
using Calmelia.CanSnifferModel;
using System.ComponentModel;

namespace CanSnifferWPF
{
    public class ResponderViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each member names a resource string through its attribute. Only five of the eight
        /// possible flag combinations have a member.
        /// </summary>
        public enum TriggerTypes
        {
            [DescriptionFromResourcesAttribute(typeof(CanSnifferWPF.Properties.Resources), "TriggerHeader")]
            OnlyHeader,
            [DescriptionFromResourcesAttribute(typeof(CanSnifferWPF.Properties.Resources), "TriggerData")]
            OnlyData,
            [DescriptionFromResourcesAttribute(typeof(CanSnifferWPF.Properties.Resources), "TriggerRemote")]
            OnlyRemote,
            [DescriptionFromResourcesAttribute(typeof(CanSnifferWPF.Properties.Resources), "TriggerHeaderAndRemote")]
            HeaderAndRemote,
            [DescriptionFromResourcesAttribute(typeof(CanSnifferWPF.Properties.Resources), "TriggerHeaderAndData")]
            HeaderAndData
        }

        /// <summary>
        /// Written directly by the constructor, so that reading the flags does not write them back
        /// to the Responder.
        /// </summary>
        private TriggerTypes triggerType;

        public Responder ResponseRunner { get; private set; }

        public TriggerTypes TriggerType
        {
            get
            {
                return triggerType;
            }
            set
            {
                triggerType = value;
                // Every case sets all three flags, so no flag from an earlier choice lingers. For
                // example, HeaderAndRemote gives header true, data false, remote true. A value
                // outside the five members matches no case: the flags stay unchanged, but the
                // value is still stored and notified.
                switch (triggerType)
                {
                    case TriggerTypes.OnlyHeader:
                        ResponseRunner.HeaderTrigger = true;
                        ResponseRunner.DataTrigger = false;
                        ResponseRunner.RemoteTrigger = false;
                        break;
                    case TriggerTypes.HeaderAndData:
                        ResponseRunner.HeaderTrigger = true;
                        ResponseRunner.DataTrigger = true;
                        ResponseRunner.RemoteTrigger = false;
                        break;
                    case TriggerTypes.OnlyData:
                        ResponseRunner.HeaderTrigger = false;
                        ResponseRunner.DataTrigger = true;
                        ResponseRunner.RemoteTrigger = false;
                        break;
                    case TriggerTypes.OnlyRemote:
                        ResponseRunner.HeaderTrigger = false;
                        ResponseRunner.DataTrigger = false;
                        ResponseRunner.RemoteTrigger = true;
                        break;
                    case TriggerTypes.HeaderAndRemote:
                        ResponseRunner.HeaderTrigger = true;
                        ResponseRunner.DataTrigger = false;
                        ResponseRunner.RemoteTrigger = true;
                        break;
                }
                NotifyPropertyChange("TriggerType");
            }
        }



        /// <summary>
        /// Header takes priority, then data over remote. All three flags set maps to HeaderAndData,
        /// and data plus remote without header maps to OnlyData. With every flag false, triggerType
        /// keeps its default, OnlyHeader, and the flags are left as they are.
        /// </summary>
        public ResponderViewModel(Responder responseRunner)
        {
            ResponseRunner = responseRunner;
            if (ResponseRunner.HeaderTrigger)
            {
                if (ResponseRunner.DataTrigger)
                {
                    triggerType = TriggerTypes.HeaderAndData;
                }
                else
                {
                    if (ResponseRunner.RemoteTrigger)
                        triggerType = TriggerTypes.HeaderAndRemote;
                    else
                        triggerType = TriggerTypes.OnlyHeader;
                }
            }
            else
            {
                if (ResponseRunner.DataTrigger)
                    triggerType = TriggerTypes.OnlyData;
                else if (ResponseRunner.RemoteTrigger)
                    triggerType = TriggerTypes.OnlyRemote;
            }
        }

        #region NotifyPropertyChange Implementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the <see cref="ResponderViewModel.PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void NotifyPropertyChange(string propertyName)
        {
            // The null check lets TriggerType be set when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion NotifyPropertyChange Implementation
    }



}
