/*
 * Presents the StandardSendRunner entries of a shared ExtendableList as SendRunnerViewModel
 * wrappers and adds a way to fill the list from the transmit parameters of a group. Every add or
 * delete changes both the model list and the view collection, because the collection is built from
 * the model only in the constructor. Groups lists the candidate groups under the assigned
 * Composite. AddFromGroup turns the chosen group's transmit parameters into new send runners, and
 * can drop the existing ones first.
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
    /// ViewModel для представления всех "быстрое отправки" запросов
    /// </summary>
    public class SendersViewModel : SendElementsViewModel
    {
        //Команда добавления из группы параметров
        RelayCommand addFromGroupCommand;

        public SendersViewModel(ExtendableList loopRunner, IFrameLLCSender frameSender) : base(loopRunner, frameSender)
        {
            // CanAddFromGroup is passed as the can-execute check, so the command is enabled only
            // for a Composite argument.
            this.addFromGroupCommand = new RelayCommand(AddFromGroup, this.CanAddFromGroup);

            this.collection = new ObservableCollection<object>
                (
                    this.loopRunner.Collection.Where(x => x is StandardSendRunner).Select
                    (
                        x => new SendRunnerViewModel(x as StandardSendRunner, frameLLCSender)
                    )
                );
        }

        public RelayCommand AddFromGroupCommand
        {
            get
            {
                return this.addFromGroupCommand;
            }
        }

        Composite composite;
        /// <summary>
        /// Write-only; Groups reads it and returns null until a Composite has been assigned.
        /// </summary>
        public Composite Composite
        {
            set
            {
                this.composite = value;
            }
        }

        public IEnumerable<Composite> Groups
        {
            get
            {
                if (composite != null)
                {
                    // A node qualifies when at least one of its direct components is a
                    // SpecializedComposite of type Transmit that itself has components. Nodes are
                    // taken from the whole tree returned by GetAllCompositeNodes.
                    return composite.GetAllCompositeNodes().Where(x => x.ComponetsList.Any(y => y is SpecializedComposite && (y as SpecializedComposite).Type == ParameterTypes.Transmit && (y as SpecializedComposite).ComponetsList.Any()));
                }
                else return null;
            }
        }

        protected override void StopAllCommandExecute()
        {
            foreach (Object item in this.collection)
            {
                SendRunnerViewModel sendRunnerViewModel = item as SendRunnerViewModel;
                // Only runners with Loop set are stopped, and StartAllCommandExecute likewise
                // starts only those; one-shot runners are left alone.
                if (sendRunnerViewModel != null && sendRunnerViewModel.StandardSendRunner.Loop)
                    sendRunnerViewModel.StandardSendRunner.IsRunning = false;
            }
        }

        protected override void StartAllCommandExecute()
        {
            foreach (Object item in this.collection)
            {
                SendRunnerViewModel sendRunnerViewModel = item as SendRunnerViewModel;
                if (sendRunnerViewModel != null && sendRunnerViewModel.StandardSendRunner.Loop)
                    sendRunnerViewModel.StandardSendRunner.IsRunning = true;
            }
        }

        protected override void Add(object obj)
        {
            // The new runner shares the base sender and goes into both lists, so the two stay
            // aligned.
            StandardSendRunner standardSendRunner = new StandardSendRunner(frameLLCSender);
            this.loopRunner.Add(standardSendRunner);
            this.collection.Add(new SendRunnerViewModel(standardSendRunner, frameLLCSender));
        }

        protected override void Delete(object obj)
        {
            if (obj is SendRunnerViewModel)
            {
                SendRunnerViewModel sendRunnerViewModel = obj as SendRunnerViewModel;
                    //Если хоть одно из полей не является пустым, то подтвердить удаление
                    if (sendRunnerViewModel.StandardSendRunner.Header != null && sendRunnerViewModel.StandardSendRunner.Header != string.Empty
                        || sendRunnerViewModel.StandardSendRunner.Data != null && sendRunnerViewModel.StandardSendRunner.Data != string.Empty
                        )
                    {
                        if (MessageBox.Show(Resources.ElementDeleteQuestion, Resources.AreYouSure, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No) return;
                    }
                    // The wrapper is disposed before it leaves both lists. Confirmation above is
                    // needed only when Header or Data is non-empty, and No, the default, cancels
                    // the delete.
                    sendRunnerViewModel.Dispose();
                    this.loopRunner.Remove(sendRunnerViewModel.StandardSendRunner);
                    this.collection.Remove(sendRunnerViewModel);
            }
        }

        bool CanAddFromGroup(object obj)
        {
            return obj is Composite;
        }

        //Команда для добавления в SendersViewModel запроса от всех параметров из переданной группы
        void AddFromGroup(object obj)
        {
            Composite composite = obj as Composite;
            if (composite != null)
            {
                MessageBoxResult drop = MessageBox.Show(Resources.TransmitParameterAddQuestion, Resources.AllDeleteTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // Cancel adds nothing. Yes keeps the current senders and appends the new ones. No
                // removes every existing send runner before adding.
                if (drop == MessageBoxResult.Cancel) return;

                if (drop == MessageBoxResult.No)
                {
                    // ToList takes a snapshot, because removing from the ObservableCollection
                    // while enumerating it directly would throw.
                    foreach (SendRunnerViewModel item in this.collection.OfType<SendRunnerViewModel>().ToList())
                    {
                        item.Dispose();
                        this.loopRunner.Remove(item.StandardSendRunner);
                        this.collection.Remove(item);
                    }
                }

                // Every leaf in the group's tree is examined. Only leaves whose parameter is
                // non-null and of type Transmit become new runners; the others are skipped without
                // a message.
                foreach (LeafWithParameter leaf in composite.GetAllLeafNodes<LeafWithParameter>())
                {
                    if (leaf.Parameter != null && leaf.Parameter.Type == ParameterTypes.Transmit)
                    {
                        StandardSendRunner sendRunner = ParameterToSenderRunnerConverter.ConvertFromParameter(leaf.Parameter, frameLLCSender);
                        this.loopRunner.Add(sendRunner);
                        this.collection.Add(new SendRunnerViewModel(sendRunner, frameLLCSender));
                    }
                }
            }
        }
    }
}
