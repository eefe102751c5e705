/*
 * Extends the send list with a second mode, in which the view collection shows ParameterSender
 * entries from a separate ExtendableList instead of the fast-sending runners. The Mode property,
 * stored in SendersSettings, decides which source fills the collection. Changing it stops and
 * disposes the current wrappers and rebuilds the collection from the other list. In parameter
 * mode, changes to the parameter list are mirrored into the view through a CollectionChanged
 * handler, and start/stop-all act on the loop-enabled runners inside each ParameterSender.
 * Autonomic parameter senders are never shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calmelia.CanSnifferModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CanSnifferWPF
{
    public class SendersWithParametersViewModel : SendersViewModel, INotifyPropertyChanged
    {
        ExtendableList parametersLoopRunner;

        SendersSettings sendersSettings;
        
        bool disposed;

        public SendersSettings.SendersMode Mode 
        {
            get 
            {
                return this.sendersSettings.Mode;
            }
            set
            {
                // The collection is rebuilt only on an actual change, but the setting is written
                // and PropertyChanged raised on every assignment.
                if (value != this.Mode)
                {
                    this.SwitchCollection(value);
                }
                this.sendersSettings.Mode = value;
                NotifyPropertyChange(@"Mode");
            } 
        }

        private void SwitchCollection(SendersSettings.SendersMode mode)
        {
            this.ClearCurrentCollection();
            switch (mode)
            {
                case SendersSettings.SendersMode.FastSending:
                    foreach (var item in this.loopRunner.Collection.Where(x => x is StandardSendRunner))
                    {
                        this.collection.Add(new SendRunnerViewModel(item as StandardSendRunner, frameLLCSender));
                    }
                    break;
                case SendersSettings.SendersMode.Parameters:
                    // Autonomic parameter senders are left out, matching the filter used when
                    // parameters are added later.
                    foreach (var item in this.parametersLoopRunner.Collection.Where(x => (x is ParameterSender && !(x as ParameterSender).Autonomic)))
                    {
                        this.collection.Add(new ParameterSenderViewModel(item as ParameterSender));
                    }
                    break;
            }
        }

        private void ClearCurrentCollection()
        {
            // Runners are stopped in a first pass and wrappers disposed in a second, so nothing
            // keeps sending after it has left the view. Autonomic parameter senders keep running.
            foreach (var item in this.collection)
            {
                var sendRunnerViewModel = item as SendRunnerViewModel;
                if (sendRunnerViewModel != null)
                {
                    sendRunnerViewModel.StandardSendRunner.IsRunning = false;
                }
                var parameterSenderViewModel = item as ParameterSenderViewModel;
                if (parameterSenderViewModel != null && !parameterSenderViewModel.ParameterSender.Autonomic)
                {
                    parameterSenderViewModel.ParameterSender.StandardSendRunner.IsRunning = false;
                }
            }
            foreach (var item in this.collection)
            {
                //Выпустить ссылки у элементов коллекции
                var disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            // Clear is called only after disposing, because the wrappers can no longer be reached
            // afterwards.
            this.collection.Clear();
        }

        public SendersWithParametersViewModel(ExtendableList loopRunner, ExtendableList parametersLoopRunner, IFrameLLCSender frameSender, SendersSettings sendersSettings)
            : base(loopRunner, frameSender)
        {
            this.sendersSettings = sendersSettings;
            this.parametersLoopRunner = parametersLoopRunner;
            // The handler is attached before the first fill and detached in Dispose.
            this.parametersLoopRunner.CollectionChanged += this.OnParametersChange;
            // The base constructor has already filled the collection with fast-sending wrappers.
            // This call clears that list, stopping those runners, and rebuilds it for the saved
            // mode.
            this.SwitchCollection(this.sendersSettings.Mode);
        }

        protected override void StartAllCommandExecute()
        {
            // In fast-sending mode the SendersViewModel rule applies. In parameter mode, only
            // ParameterSenders whose inner runner has Loop set are started.
            if (this.Mode == SendersSettings.SendersMode.FastSending)
                base.StartAllCommandExecute();
            else
                foreach (Object item in this.collection)
                {
                    ParameterSenderViewModel sendParameterRunnerViewModel = item as ParameterSenderViewModel;
                    if (sendParameterRunnerViewModel != null && sendParameterRunnerViewModel.ParameterSender.StandardSendRunner.Loop)
                        sendParameterRunnerViewModel.ParameterSender.StandardSendRunner.IsRunning = true;
                }
        }

        protected override void StopAllCommandExecute()
        {
            if (this.Mode == SendersSettings.SendersMode.FastSending)
                base.StopAllCommandExecute();
            else
                foreach (Object item in this.collection)
                {
                    ParameterSenderViewModel sendParameterRunnerViewModel = item as ParameterSenderViewModel;
                    if (sendParameterRunnerViewModel != null && sendParameterRunnerViewModel.ParameterSender.StandardSendRunner.Loop)
                        sendParameterRunnerViewModel.ParameterSender.StandardSendRunner.IsRunning = false;
                }
        }

        private void OnParametersChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes are ignored in fast-sending mode; the next switch to parameter mode rebuilds
            // the collection from the list anyway.
            if (this.sendersSettings.Mode == SendersSettings.SendersMode.Parameters)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // New items are appended at the end of the collection, so the view follows
                        // arrival order rather than the items' positions in the parameter list.
                        foreach (var item in e.NewItems)
                        {
                            var parameterSender = item as ParameterSender;
                            if (parameterSender != null && !parameterSender.Autonomic)
                            {
                                this.collection.Add(new ParameterSenderViewModel(parameterSender));
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in e.OldItems)
                        {
                            var parameterSender = item as ParameterSender;
                            if (parameterSender != null && !parameterSender.Autonomic)
                            {
                                // The wrapper is found by reference to the removed
                                // ParameterSender; a sender with no wrapper is skipped.
                                var vm = this.collection.FirstOrDefault
                                    (
                                        y => y is ParameterSenderViewModel && (y as ParameterSenderViewModel).ParameterSender == parameterSender
                                    ) as ParameterSenderViewModel;
                                if (vm != null)
                                {
                                    this.collection.Remove(vm);
                                    vm.Dispose();
                                    // Both the wrapper and the removed ParameterSender itself are
                                    // disposed here, so the sender is treated as finished once it
                                    // leaves the list.
                                    parameterSender.Dispose();
                                }
                            }
                        }
                        break;
                    // Move and Replace actions are not handled. Reset empties the view without
                    // reloading from the parameter list.
                    case NotifyCollectionChangedAction.Reset:
                        this.ClearCurrentCollection();
                        break;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        protected override void Dispose(bool disposing)
        {
            if (this.disposed) return;
            if (disposing)
            {
                // Unsubscribing first stops parameter-list events from reaching a collection that
                // base.Dispose is about to dispose.
                this.parametersLoopRunner.CollectionChanged -= this.OnParametersChange;
            }
            base.Dispose(disposing);
            this.disposed = true;
        }
    }
}
