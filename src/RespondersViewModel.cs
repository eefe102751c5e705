/*
 * Presents the Responder entries of a shared ExtendableList as ResponderViewModel wrappers and
 * keeps the model list and the view collection in step on every add and delete. The base class
 * supplies the commands and the sender subscription. This class fills the collection, overrides
 * the start/stop-all and add/delete behaviour, and owns a counter of running entries. Both lists
 * have to be changed together, because the collection is built from the model only once, in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calmelia.CanSnifferModel;
using System.Windows;
using CanSnifferWPF.Properties;
using System.Collections.ObjectModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// ViewModel для представления всех запросив-ответов
    /// </summary>
    public class RespondersViewModel : SendElementsViewModel
    {
        bool alreadyDisposed;

        public RespondersViewModel(ExtendableList loopRunner, IFrameLLCSender frameLLCSender) : base(loopRunner, frameLLCSender)
        {
            // The counter is set up on the model list itself with the IsRunning path, so it
            // follows changes made to loopRunner rather than to the view collection.
            this.SendActiveModuleCounter = new ActiveModuleCounter(loopRunner, "IsRunning");

            // Only Responder entries are wrapped; other kinds of runners in the same list stay out
            // of this view.
            this.collection = new ObservableCollection<object>
                (
                    this.loopRunner.Collection.Where(x => x is Responder).Select
                    (
                        x => new ResponderViewModel(x as Responder)
                    )
                );
        }

        protected override void Add(object obj)
        {
            Responder responder = new Responder(frameLLCSender);
            this.loopRunner.Add(responder);
            this.collection.Add(new ResponderViewModel(responder));
        }

        protected override void Delete(object obj)
        {
            if (obj is ResponderViewModel)
            {
                ResponderViewModel responderViewModel = obj as ResponderViewModel;
                    //Если хоть одно из полей не является пустым, то подтвердить удаление
                    if (responderViewModel.ResponseRunner.ReceiveHeader != null && responderViewModel.ResponseRunner.ReceiveHeader != string.Empty
                        || responderViewModel.ResponseRunner.SendHeader != null && responderViewModel.ResponseRunner.SendHeader != string.Empty
                        || responderViewModel.ResponseRunner.ReceiveData != null && responderViewModel.ResponseRunner.ReceiveData != string.Empty
                        || responderViewModel.ResponseRunner.SendData != null && responderViewModel.ResponseRunner.SendData != string.Empty
                        )
                    {
                        // Confirmation is needed only when at least one of the four header and
                        // data fields is non-empty. No is the default answer, and choosing it
                        // leaves both lists unchanged.
                        if (MessageBox.Show(Resources.ElementDeleteQuestion, Resources.AreYouSure, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No) return;
                    }
                    // The runner is removed from the model list and its wrapper from the view
                    // collection, which keeps the two aligned.
                    this.loopRunner.Remove(responderViewModel.ResponseRunner);
                    this.collection.Remove(responderViewModel);
            }
        }

        protected override void StartAllCommandExecute()
        {
            // Unlike the sender views, every responder is started whatever its loop setting.
            foreach (Object item in this.collection)
            {
                ResponderViewModel responderViewModel = item as ResponderViewModel;
                if (responderViewModel != null)
                    responderViewModel.ResponseRunner.IsRunning = true;
            }
        }

        protected override void StopAllCommandExecute()
        {
            foreach (Object item in this.collection)
            {
                ResponderViewModel responderViewModel = item as ResponderViewModel;
                if (responderViewModel != null)
                    responderViewModel.ResponseRunner.IsRunning = false;
            }
        }

        protected override bool CanStartStopAllCommandExecute()
        {
            // Always true, so starting and stopping all responders does not depend on the sender's
            // CanSend state, which the base rule checks.
            return true;
        }

        /// <summary>
        /// Реализация интерфейса IDisposible
        /// Произведет высвобождение ресурсов
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.alreadyDisposed) return;
            if (disposing)
            {
                // The counter is released before base.Dispose disposes the collection items and
                // detaches from the sender. This class keeps its own flag because the base flag is
                // private.
                this.SendActiveModuleCounter.Dispose();
            }

            base.Dispose(disposing);

            this.alreadyDisposed = true;
        }
    }
}
