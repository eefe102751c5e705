/*
 * Lets the user pick a parameter dictionary, show its receive and transmit parameters, and manage
 * the named dashboard views stored for it in DashboardViewsDic. The dictionaries are the children
 * of the parameters model's main component. The parameter collections follow the dictionary
 * through its component added and removed events. Choosing a view loads copies of its controls
 * into the dashboard view model. Edits there are only flagged by ConfigurationChangeTracker, and
 * RefreshView copies them back into the view when saving. Changing the view or dictionary first
 * runs SaveOnSwitch to ask about unsaved edits, and writing to storage goes through the optional
 * ISaveable Saver.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using Calmelia.CanSnifferModel;
using System.Data;
using MPProject.XMLLibrary;
using CanSnifferWPF.Properties;
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Specialized;

namespace CanSnifferWPF
{
    public class ParameterDictionaryChooserViewModel:INotifyPropertyChanged,IDisposable
    {
        private ObservableCollection<Parameter> txParameters;
        private ObservableCollection<Parameter> rxParameters;
        private Composite chosenComposite;
        /// <summary>
        /// Maps each SpecializedComposite this object is subscribed to onto the parameter
        /// collection built from it, so the add and remove handlers know which collection to
        /// update; it is emptied whenever ChosenComposite is set.
        /// </summary>
        private Dictionary<SpecializedComposite, ObservableCollection<Parameter>> collectionsDic = new Dictionary<SpecializedComposite,ObservableCollection<Parameter>>();
        /// <summary>
        /// Makes Dispose run its unsubscription only once.
        /// </summary>
        private bool alreadyDisposed = false;
        private DashboardViewsDic dashboardViewsDic;
        private DashboardView chosenView;
        private DashboardViewModel2 dashboardViewModel;
        private ParametersModel parametersModel;
        /// <summary>
        /// Once a dictionary is chosen, this holds the same collection instance stored in
        /// dashboardViewsDic, so adding or removing views here changes the stored list directly.
        /// </summary>
        private ObservableCollection<DashboardView> dashboardViews = new ObservableCollection<DashboardView>();
        private RelayCommand saveCommand;
        private RelayCommand deleteCommand;
        private RelayCommand addCommand;
        private RelayCommand switchSaveCommand;
        private RelayCommand saveViewAs;
        /// <summary>
        /// Holds the flag telling whether the dashboard's controls changed since the last save or
        /// view switch; CanSaveView and SaveOnSwitch read it.
        /// </summary>
        private ConfigurationChangeTracker configurationChangeTracker;

        #region Public Properties

        /// <summary>
        /// Предоставляет выбранный вид. DashboardViewModel получает кллекцию виджетов из модели вида.
        /// Внесенные изменения не сохраняются в модель, сохранение только через команду. Сохраняется только выбраный на момент вида.
        /// </summary>
        public DashboardView ChosenView
        {
            get
            {
                return chosenView;
            }
            set
            {
                // The prompt must run before chosenView is replaced, because saving calls
                // RefreshView, which writes the dashboard's controls into chosenView; run
                // afterwards, the old view's edits would be stored in the new view.
                SaveOnSwitch(null);
                dashboardViewModel.IsEditionMode = false;          
                chosenView = value;
   
            if (chosenView != null)
            {
                // Each control is copied with CopyModel, so editing the dashboard leaves the
                // view's stored controls untouched until RefreshView copies them back.
                // OnDashboardPropertyChanged handles change notifications for this property by
                // moving its subscriptions to the new collection and clearing the unsaved flag.
                dashboardViewModel.ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>(chosenView.ControlsViewModelCollection.Select(x => x.CopyModel(x) as CanSnifferControlViewModel));         
            }
            else
            {
                dashboardViewModel.ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();
            }
            NotifyPropertyChange("ChosenView");
            }
        }

        /// <summary>
        /// Предоставляет коллекцию TX-параметров выбранного словаря
        /// </summary>
        public ObservableCollection<Parameter> TxParameters
        {
            get
            {
                return txParameters;
            }
            private set
            {
                txParameters = value;
                NotifyPropertyChange("TxParameters");
            }
        }

        /// <summary>
        /// Предоставляет коллекцию RX-параметров выбранного словаря
        /// </summary>
        public ObservableCollection<Parameter> RxParameters
        {
            get
            {
                return rxParameters;
            }
            private set
            {
                rxParameters = value;
                NotifyPropertyChange("RxParameters");
            }
        }

        /// <summary>
        /// Предоставляет выбранный словарь
        /// </summary>
        public Composite ChosenComposite
        {
            get
            {
                return chosenComposite;
            }
            set
            {
                // The field is set first because AddView below reads ChosenComposite to find the
                // view list; old subscriptions are then removed before new collections are built,
                // so no stale composite keeps updating a discarded collection.
                chosenComposite = value;
                // clean collectionsDic and remove subscriptions
                foreach(var pair in collectionsDic)
                {
                    pair.Key.ComponentAdded -= OnComponentAdded;
                    pair.Key.ComponentRemoved -= OnComponentRemoved;
                    
                }
                collectionsDic.Clear();

                // Setting ChosenView to null runs the save prompt for the outgoing view and gives
                // the dashboard an empty control collection before the new dictionary's data is
                // loaded.
                ChosenView = null;
                DashboardsViews = null;
                RxParameters = null;
                TxParameters = null;
                
                if (chosenComposite != null)
                {
                    // Either collection stays null when the dictionary has no SpecializedComposite
                    // of that type; CreateCollection also subscribes to the composite and
                    // registers it in collectionsDic.
                    RxParameters = CreateCollection(chosenComposite, ParameterTypes.Receive);
                    TxParameters = CreateCollection(chosenComposite, ParameterTypes.Transmit);

                    ObservableCollection<DashboardView> temp;
                    // A dictionary chosen for the first time gets an empty view list registered in
                    // dashboardViewsDic, so later Add, Delete and SaveViewAs calls always find an
                    // entry.
                    if (!dashboardViewsDic.DashboardViews.TryGetValue(chosenComposite, out temp))
                    {
                        dashboardViewsDic.DashboardViews.Add(chosenComposite, temp = new ObservableCollection<DashboardView>());
                    }
                    DashboardsViews = temp;
                    // A chosen dictionary always ends with a view selected: the first existing
                    // one, or a newly added view named from Resources.ViewNewName when the list
                    // was empty.
                    if (temp.Any())
                    {
                        ChosenView = temp[0];
                    }
                    else
                    {
                        AddView(null);
                        ChosenView = temp.FirstOrDefault();
                    }
                }
                NotifyPropertyChange("ChosenComposite");
            }
        }

        /// <summary>
        /// Takes the first child that is a SpecializedComposite of the requested type and collects
        /// the Parameter of each LeafWithParameter child whose parameter type matches. It then
        /// subscribes to that composite's add and remove events so the collection stays current. It
        /// returns null when no such child exists.
        /// </summary>
        private ObservableCollection<Parameter> CreateCollection(Composite composite, ParameterTypes parameterType)
        {
            ObservableCollection<Parameter> collection = null;

            var spComposite = composite.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Type == parameterType) as SpecializedComposite;
            if(spComposite != null)
            {
                collection = new ObservableCollection<Parameter>(spComposite.ComponetsList.Where(x => x is LeafWithParameter && (x as LeafWithParameter).Parameter.Type == parameterType).Select(x=> ((x as LeafWithParameter).Parameter)));

                spComposite.ComponentAdded += OnComponentAdded;
                spComposite.ComponentRemoved += OnComponentRemoved;

                collectionsDic.Add(spComposite, collection);
            }

            return collection;
        }

        #region Components
        /// <summary>
        /// Reacts only to composites registered in collectionsDic and to leaves whose parameter
        /// type equals the composite's type, the same filter CreateCollection uses when building
        /// the collection.
        /// </summary>
        void OnComponentRemoved(object sender, ComponentEventArgs e)
        {
            ObservableCollection<Parameter> collection;
            var composite = sender as SpecializedComposite;
            if (composite != null && collectionsDic.TryGetValue(composite, out collection))
            {
                var leaf = e.Component as LeafWithParameter;
                if (leaf != null && composite.Type == leaf.Parameter.Type)
                {
                    collection.Remove(leaf.Parameter);
                }
            }
        }

        /// <summary>
        /// Mirrors OnComponentRemoved: a matching leaf's parameter is appended to the end of the
        /// collection built for that composite.
        /// </summary>
        void OnComponentAdded(object sender, ComponentEventArgs e)
        {
            ObservableCollection<Parameter> collection;
            var composite = sender as SpecializedComposite;
            if (composite != null && collectionsDic.TryGetValue(composite, out collection))
            {
                var leaf = e.Component as LeafWithParameter;
                if (leaf != null && composite.Type == leaf.Parameter.Type)
                {
                    collection.Add(leaf.Parameter);
                }
            }
        }
        #endregion

        /// <summary>
        /// Lists the top-level components of the main component; ChosenComposite is expected to be
        /// one of these.
        /// </summary>
        public ObservableCollection<Component> Composites
        {
            get
            {
                return parametersModel.MainComponent.ComponetsList;
            }
        }

        public ObservableCollection<DashboardView> DashboardsViews
        {
            get
            {
                return dashboardViews;
            }
            private set
            {
                dashboardViews = value;
                NotifyPropertyChange("DashboardsViews");
            }
        }

        public RelayCommand AddViewCommand
        {
            get { return addCommand; }
        }

        public RelayCommand SaveViewCommand
        {
            get { return saveCommand; }
        }

        public RelayCommand SaveViewAsCommand
        {
            get { return saveViewAs; }
        }

        public RelayCommand DeleteViewCommand
        {
            get { return deleteCommand; }
        }

        private ISaveable saver;
        /// <summary>
        /// Can only be set from outside; while it is null, saving copies controls into the view in
        /// memory but writes nothing out.
        /// </summary>
        public ISaveable Saver { private get { return saver; } set { saver = value; } }
        #endregion

        public DashboardViewsDic DashboardViewsDic
        {
            get { return dashboardViewsDic; }
        }



        /// <summary>
        /// Команда, которая вызывает сохранение во время смены вида, если есть несохраненные изменения.
        /// В этой команде реализовано взаимодействие с пользователем, открытие диалога сохранения и, в случае необходимости, сохранение.
        /// </summary>
        public RelayCommand SwitchSaveCommand
        {
            get { return switchSaveCommand; }
        }

        #region Constructors

        /// <summary>
        /// Конструктор для вьювера
        /// </summary>
        /// <param name="dashboardViewModel">
        /// DashboardViewModel отображения, с которого будет сниматься информация о редактируемых параметрах.
        /// 
        /// </param>
        public ParameterDictionaryChooserViewModel(DashboardViewModel2 dashboardViewModel, DashboardViewsDic dashboardViewsDic)
        {
            // ParamsModel of the given dashboard view model is used as the source of dictionaries.
            // The subscriptions below make any property change of that model, or the removal of
            // the chosen dictionary, clear the selection.
            this.dashboardViewModel = dashboardViewModel;
            this.parametersModel = this.dashboardViewModel.ParamsModel;
            parametersModel.PropertyChanged += OnMainComponentChanged;
            if (parametersModel.MainComponent != null)
                parametersModel.MainComponent.ComponentRemoved += OnDictionaryRemoved;

            this.dashboardViewsDic = dashboardViewsDic;
            configurationChangeTracker = new ConfigurationChangeTracker();

            // Each command calls a private method below; the Can methods gate Save, Save As, Add
            // and Delete on a chosen dictionary or view.
            switchSaveCommand = new RelayCommand(SaveOnSwitch);
            saveCommand = new RelayCommand(SaveView, CanSaveView);
            saveViewAs = new RelayCommand(SaveViewAs, CanSaveViewAs);
            addCommand = new RelayCommand(AddView, CanAddView);
            deleteCommand = new RelayCommand(DeleteView, CanDeleteView);
            
            // From here on, each replacement of the dashboard's control collection moves the
            // change-tracking subscriptions to the new collection.
            this.dashboardViewModel.PropertyChanged += OnDashboardPropertyChanged;
        }

        /// <summary>
        /// Создает коллекцию копий ControlsViewModelCollection из выбранного вида
        /// </summary>
        public void Refresh()
        {
            if (chosenView != null)
                dashboardViewModel.ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>(chosenView.ControlsViewModelCollection.Select(x => x.CopyModel(x) as CanSnifferControlViewModel));
        }

        /// <summary>
        /// Works in the opposite direction to Refresh: it copies the dashboard's current controls
        /// into the chosen view, and this is the only place a view's stored controls are updated.
        /// The unused sender and args give it an EventHandler-compatible signature.
        /// </summary>
        public void RefreshView(object sender, EventArgs e)
        {
            if (chosenView != null)
            {
                ChosenView.ControlsViewModelCollection = dashboardViewModel.ControlsViewModelCollection.Select(x => x.CopyModel(x) as CanSnifferControlViewModel).ToList();
            }
        }
        #endregion Constructors

        #region Save and Edit
        /// <summary>
        /// Passing the bool false still copies edits into the view on Yes but skips Saver.Save;
        /// null, true or any other value also saves. The unsaved flag is cleared whatever the
        /// answer, so declining is not asked again and the edits stay only in the dashboard until
        /// it is reloaded.
        /// </summary>
        public void SaveOnSwitch(object obj)
        {
            if (configurationChangeTracker.UnsavedChanges)
            {
                if (AskSaveView())
                {
                    RefreshView(null, null);
                    if (Saver != null && (!(obj is bool) || (bool)obj)) Saver.Save();
                }
                configurationChangeTracker.OnConfigurationSaved(null, null);
            }
        }

        /// <summary>
        /// obj is the view to remove. A view that holds controls needs confirmation, and
        /// AskDeleteView treats any answer but No as consent. The view is removed from the chosen
        /// dictionary's stored list.
        /// </summary>
        private void DeleteView(object obj)
        {
            var dashboardView = obj as DashboardView;
            if (dashboardView.ControlsViewModelCollection.Any())
                if (!AskDeleteView())
                    return;
            ObservableCollection<DashboardView> collection;
            if (dashboardView != null && dashboardViewsDic.DashboardViews.TryGetValue(ChosenComposite, out collection))
            {
                collection.Remove(dashboardView);
            }
        }

        private static bool AskSaveView()
        {
            return MessageBox.Show(Resources.ViewOnCloseQuestion, Resources.ViewSaveTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private static bool AskDeleteView()
        {
            return MessageBox.Show(Resources.ViewDeleteQuestion, Resources.ViewDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.No;
        }

        /// <summary>
        /// Forbids deleting the view currently shown, so ChosenView never refers to a view already
        /// removed from the list.
        /// </summary>
        bool CanDeleteView(object obj)
        {
            return obj is DashboardView && chosenView != obj;
        }

        private void AddView(object obj)
        {
            Add(obj);
        }

        /// <summary>
        /// obj is the name for the new view, so a non-string parameter disables Save As.
        /// </summary>
        private bool CanSaveViewAs(object obj)
        {
            return obj is String && chosenComposite != null;
        }

        /// <summary>
        /// Assigning the field bypasses the ChosenView setter, so there is no prompt and the
        /// dashboard keeps its edited controls. RefreshView then stores them in the new view, which
        /// makes it a copy of the current edits under the new name, and SaveView persists it.
        /// </summary>
        private void SaveViewAs(object obj)
        {
            chosenView = Add(obj);
            RefreshView(null, null);
            NotifyPropertyChange("ChosenView");
            SaveView(obj);
        }

        /// <summary>
        /// Picks a free name by appending 1, 2, and so on. Example: with "View" and "View1"
        /// present, "View" becomes "View2" after trying "View1". Returns null and adds nothing when
        /// the chosen dictionary has no view list.
        /// </summary>
        private DashboardView Add(object obj)
        {
            ObservableCollection<DashboardView> collection;
            if (dashboardViewsDic.DashboardViews.TryGetValue(ChosenComposite, out collection))
            {
                string name = obj is string ? obj as string : Resources.ViewNewName;

                string candidateName = name;
                int num = 1;
                while (collection.Any(x => x.Name == candidateName))
                {
                    candidateName = name + (num++).ToString();
                }

                var view = new DashboardView { Name = candidateName };

                collection.Add(view);
                return view;
            }
            return null;
        }
        #region save stuff

        /// <summary>
        /// The flag is cleared before the controls are copied into the view; Saver is only called
        /// while a view is chosen.
        /// </summary>
        private void SaveView(object obj)
        {
            configurationChangeTracker.OnConfigurationSaved(null, null);
            RefreshView(null, null);
            if (chosenView != null)
            {
                if (Saver != null) Saver.Save();
            }
        }

        bool CanSaveView(object obj)
        {
            return chosenView != null && configurationChangeTracker.UnsavedChanges;
        }

        private bool CanAddView(object obj)
        {
            return chosenComposite != null;
        }
        #endregion
        #endregion


        #region Receive Main Dictionary and Update Collection
        /// <summary>
        /// Fires on any property change of the parameters model, not only MainComponent. Removing
        /// before adding keeps the current main component subscribed at most once.
        /// </summary>
        private void OnMainComponentChanged(object sender, PropertyChangedEventArgs e)
        {
            ChosenComposite = null;
            if (parametersModel.MainComponent != null)
            {
                parametersModel.MainComponent.ComponentRemoved -= OnDictionaryRemoved;
                parametersModel.MainComponent.ComponentRemoved += OnDictionaryRemoved;
            }
        }

        private void OnDictionaryRemoved(object sender, ComponentEventArgs e)
        {
            if (e.Component == chosenComposite)
                ChosenComposite = null;
        }

        /// <summary>
        /// When the dashboard's control collection is replaced, the old one, available only through
        /// PropertyChangedEventArgsWithOldValue, is unhooked. The new one is hooked collection-wide
        /// and per item. The unsaved flag is cleared because the new collection has not been edited
        /// yet.
        /// </summary>
        void OnDashboardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ControlsViewModelCollection")
            {
                var argsWithOldValue = e as PropertyChangedEventArgsWithOldValue;
                if(argsWithOldValue != null)
                {
                    var collection =  argsWithOldValue.OldValue as ObservableCollection<CanSnifferControlViewModel>;
                    if (collection != null)
                    {
                        collection.CollectionChanged -= OnControlsChanged;
                        foreach (var controlViewModel in collection)
                        {
                            controlViewModel.PropertyChanged -= OnControlChanged;
                        }
                    }
                }
                configurationChangeTracker.UnsavedChanges = false;
                if (dashboardViewModel.ControlsViewModelCollection != null)
                {
                    dashboardViewModel.ControlsViewModelCollection.CollectionChanged += OnControlsChanged;
                    foreach (var controlViewModel in dashboardViewModel.ControlsViewModelCollection)
                    {
                        controlViewModel.PropertyChanged += OnControlChanged;
                    }
                }
            }
        }
        #endregion

        #region Configuration Saving Handlers

        /// <summary>
        /// При любых изменениях в контроллах, текущее состояние отображения помечается как несохраненное.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnControlsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            configurationChangeTracker.OnConfigurationChanged(sender, e);
            CanSnifferControlViewModel controlViewModel;

            // Only Add and Remove adjust per-item subscriptions; Replace, Move and Reset still set
            // the unsaved flag but leave item subscriptions as they are.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var x in e.NewItems)
                    {
                        controlViewModel = (CanSnifferControlViewModel)(x);
                        controlViewModel.PropertyChanged += OnControlChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var x in e.OldItems)
                    {
                        controlViewModel = (CanSnifferControlViewModel)(x);
                        controlViewModel.PropertyChanged -= OnControlChanged;
                    }
                    break;
            }


        }

        void OnControlChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to IsEnabled are ignored, so enabling or disabling a control does not mark
            // the configuration unsaved.
            if (e.PropertyName != "IsEnabled")
            {
                configurationChangeTracker.OnConfigurationChanged(sender, e);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Setting ChosenComposite to null here also runs the save prompt through ChosenView and
        /// unhooks every dictionary collection before the parameters model subscriptions are
        /// dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;

            if (disposing)
            {
                dashboardViewModel.PropertyChanged -= OnDashboardPropertyChanged;
                if(dashboardViewModel.ControlsViewModelCollection != null)
                {
                    dashboardViewModel.ControlsViewModelCollection.CollectionChanged -= OnControlsChanged;
                    foreach (var controlViewModel in dashboardViewModel.ControlsViewModelCollection)
                    {
                        controlViewModel.PropertyChanged -= OnControlChanged;
                    }
                }
                
                ChosenComposite = null;
                parametersModel.PropertyChanged -= OnMainComponentChanged;
                if (parametersModel.MainComponent != null)
                    parametersModel.MainComponent.ComponentRemoved -= OnDictionaryRemoved;
                foreach(var pair in collectionsDic)
                {
                    pair.Key.ComponentAdded -= OnComponentAdded;
                    pair.Key.ComponentRemoved -= OnComponentRemoved;
                }
                foreach (var controlViewModel in dashboardViewModel.ControlsViewModelCollection)
                {
                    controlViewModel.PropertyChanged -= OnControlChanged;
                }
            }

            alreadyDisposed = true;
        }
        #endregion
    }
}
