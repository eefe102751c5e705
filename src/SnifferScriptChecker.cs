/*
 * Periodically asks a requester for the device's script configuration and validates each reply
 * against the scriptable items of a collection. Setting Script starts or stops an auto-resetting
 * timer, and each tick calls requester.Send. The reply arrives through ConfigurationReceived. The
 * handler then filters the collection to ISnifferSciptableWithValidation items through the
 * dispatcher and passes them, with the received frame list, to the validator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Calmelia.CanSnifferModel;
using System.Timers;

namespace CanSnifferWPF
{
    public class SnifferScriptChecker: ISnifferScriptable
    {
        private SnifferScriptRequester requester;
        private IEnumerable<object> collection;
        private Timer timer;
        private SnifferScriptConsistencyValidator validator;

        public SnifferScriptChecker(SnifferScriptRequester requester, IEnumerable<object> collection, SnifferScriptConsistencyValidator validator, int interval)
        {
            this.validator = validator;
            this.collection = collection;
            this.requester = requester;
            this.requester.ConfigurationReceived += new EventHandler<ConfigurationReceivedEventArgs>(OnConfigurationReceived);
            timer = new Timer();
            timer.Interval = interval;
            timer.Elapsed += new ElapsedEventHandler(OnElapsed);
            // A System.Timers.Timer starts disabled, so nothing is requested until Script is set
            // to true.
            timer.AutoReset = true;
        }

        private void OnConfigurationReceived(object sender, ConfigurationReceivedEventArgs e)
        {
            List<ISnifferSciptableWithValidation> collection = null; 
            // Only the filtering goes through the dispatcher. The list built here is then passed
            // to the validator on the thread that raised the event.
            DispatcherExtension.InvokeIfRequired(() =>
                collection = this.collection.Where(x => x is ISnifferSciptableWithValidation).Select(x => x as ISnifferSciptableWithValidation).ToList()
            );
            validator.Validate(e.FrameList, collection);
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Send is called from
            // there.
            requester.Send();
        }

        public bool Script
        {
            get
            {
                return timer.Enabled;
            }
            set
            {
                timer.Enabled = value;
            }
        }
    }
}
