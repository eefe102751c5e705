/*
 * Holds one dashboard's control view models and the commands that act on them. Edition mode flips
 * IsEnabled on the current controls. Export and Import go through file dialogs and an XMLSaver
 * carrying a DashboardControlsXMlSaver named dashboard, and Import replaces the whole collection.
 * Replacing the collection raises PropertyChanged with the previous collection attached.
 * GetParameters gathers the distinct parameters the controls use, and Dispose tears down the
 * chooser and communication view model once, then raises Disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using MPProject.XMLLibrary;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Windows;
using Infralution.Localization.Wpf;

namespace CanSnifferWPF
{
    public class DashboardViewModel2 : INotifyPropertyChanged, IDisposable
    {
        private string _name;
        private CanSnifferControlViewModel _selectedViewModel;
        RelayCommand _modeChange;
        RelayCommand _export;
        RelayCommand _import;

        ParametersModel _paramsModel;
        private ParameterDictionaryChooserViewModel _dictionaryChooser;
        DashboardOnControlRemoveSendingBreaker dashboardOnControlRemoveBreaker;

        /// <summary>
        /// Control types offered for adding, filled from CanSnifferControlsExtractor in each
        /// constructor.
        /// </summary>
        ObservableCollection<Type> _availableControlsCollection;

        ObservableCollection<CanSnifferControlViewModel> _controlsViewModelCollection;
        bool _alreadyDisposed = false;

        public event EventHandler Disposed;

        bool _isEditionMode = false;

        /// <summary>
        /// Without a parameters model, ParamsModel starts null and DictionaryChooser stays null.
        /// </summary>
        public DashboardViewModel2()
        {
            var controlsClasses = CanSnifferControlsExtractor.GetControlsClasses();
            _availableControlsCollection = new ObservableCollection<Type>(controlsClasses);
            _controlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();

            _modeChange = new RelayCommand(x => IsEditionMode = !IsEditionMode);
            _import = new RelayCommand(ImportExecute);
            _export = new RelayCommand(ExportExecute);
            _paramsModel = null;
        }

        public DashboardViewModel2(ParametersModel model)
        {
            var controlsClasses = CanSnifferControlsExtractor.GetControlsClasses();
            _availableControlsCollection = new ObservableCollection<Type>(controlsClasses);
            _controlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();

            _modeChange = new RelayCommand(x => IsEditionMode = !IsEditionMode);
            _import = new RelayCommand(ImportExecute);
            _export = new RelayCommand(ExportExecute);
            _paramsModel = model;
        }

        /// <summary>
        /// The chained constructor runs first, so the chooser and breaker receive this instance
        /// with its collections and commands already set.
        /// </summary>
        public DashboardViewModel2(ParametersModel model, DashboardViewsDic dashboardViewDic): this(model)
        {
            _dictionaryChooser = new ParameterDictionaryChooserViewModel(this, dashboardViewDic);
            dashboardOnControlRemoveBreaker = new DashboardOnControlRemoveSendingBreaker(this);
        }

        /// <summary>
        /// This constructor sets Name but creates no commands, so ModeChange, Export and Import
        /// return null for instances made this way.
        /// </summary>
        public DashboardViewModel2(string name)
        {
            IEnumerable<Type> controlsClasses = CanSnifferControlsExtractor.GetControlsClasses();
            _availableControlsCollection = new ObservableCollection<Type>(controlsClasses);
            _controlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();
            Name = name;
        }

        public ParameterDictionaryChooserViewModel DictionaryChooser
        {
            get { return _dictionaryChooser; }
        }

        public CommunicationViewModel CommunicationViewModel { get; set; }

        public ObservableCollection<Type> AvailableControlsViewModelsCollection
        {
            get
            {
                return _availableControlsCollection;
            }
            set
            {
                if (_availableControlsCollection != value)
                {
                    _availableControlsCollection = value;
                    OnPropertyChanged("AvailableControlsViewModelsCollection");
                }
            }
        }

        public ObservableCollection<CanSnifferControlViewModel> ControlsViewModelCollection
        {
            get
            {
                return _controlsViewModelCollection;
            }
            set
            {
                // Uses reference comparison, so assigning the instance already held raises
                // nothing; the event args carry the previous collection for handlers.
                if (_controlsViewModelCollection != value)
                {
                    ObservableCollection<CanSnifferControlViewModel> oldControlsViewModelCollection = _controlsViewModelCollection;
                    _controlsViewModelCollection = value;
                    OnPropertyChangedWithOldValue("ControlsViewModelCollection", oldControlsViewModelCollection);
                }
            }
        }

        /// <summary>
        /// Stored without change notification; GetXElement writes it as the Name element.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                }
            }
        }

        public CanSnifferControlViewModel SelectedViewModel
        {
            get
            {
                return _selectedViewModel;
            }
            set
            {
                if (_selectedViewModel != value)
                {
                    _selectedViewModel = value;
                }
            }
        }

        public RelayCommand ModeChange
        {
            get
            {
                return _modeChange;
            }
        }

        public RelayCommand Export
        {
            get
            {
                return _export;
            }
        }

        public RelayCommand Import
        {
            get
            {
                return _import;
            }
        }

        public bool IsEditionMode
        {
            get
            {
                return _isEditionMode;
            }
            set
            {

                // Only controls in the collection at the moment of the switch are updated;
                // entering edition mode sets each IsEnabled to false, and leaving it sets them
                // back to true.
                if (_isEditionMode != value)
                {
                    _isEditionMode = value;

                    foreach (var control in ControlsViewModelCollection)
                    {
                        control.IsEnabled = !_isEditionMode;
                    }

                    OnPropertyChanged("IsEditionMode");
                }
            }
        }

        public ParametersModel ParamsModel
        {
            get
            {
                return _paramsModel;
            }
            set
            {
                if (_paramsModel != value)
                {
                    _paramsModel = value;
                    OnPropertyChanged("ParamsModel");
                }
            }
        }

        /// <summary>
        /// Assigns a fresh collection rather than emptying the current one, so the change event
        /// fires and carries the old collection.
        /// </summary>
        public void Clear()
        {
            ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();
        }

        private void ExportExecute(object obj)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.DefaultExt = ".xml";
            fileDialog.Filter = "XML documents (.xml)|*.xml|" + Properties.Resources.AllFiles + "|*.*";
            fileDialog.Title = Properties.Resources.DashboardExport;
            fileDialog.RestoreDirectory = true;

            // ShowDialog returns a nullable bool whose Value is true only when the user confirmed
            // a file.
            if (fileDialog.ShowDialog().Value)
            {
                XMLSaver saver = new XMLSaver(fileDialog.FileName, "config");
                var myXmlSaver = new DashboardControlsXMlSaver("dashboard");
                saver.Add(myXmlSaver);
                // Controls must be assigned before Save. The node name dashboard matches the one
                // ImportExecute reads, so exported files can be imported back.
                myXmlSaver.Controls = ControlsViewModelCollection;

                saver.Save();
            }
        }

        private void ImportExecute(object obj)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.DefaultExt = ".xml";
            fileDialog.Filter = "XML documents (.xml)|*.xml|" + Properties.Resources.AllFiles + "|*.*";
            fileDialog.Title = Properties.Resources.DashboardImport;
            fileDialog.RestoreDirectory = true;

            if (fileDialog.ShowDialog().Value)
            {
                XMLSaver saver = new XMLSaver(fileDialog.FileName, "config");
                var myXmlSaver = new DashboardControlsXMlSaver("dashboard");
                saver.Add(myXmlSaver);
                // If Controls is still null after Read, the current collection is kept; otherwise
                // the setter replaces it and raises the change event with the old collection.
                saver.Read();
                if (myXmlSaver.Controls != null)
                    ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>(myXmlSaver.Controls);
            }
        }



        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        protected void OnPropertyChangedWithOldValue(string name, object oldValue)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgsWithOldValue(name, oldValue));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Builds a Dashboard element with a Name child followed by one element per control; a null
        /// name gives an empty Name element.
        /// </summary>
        public System.Xml.Linq.XElement GetXElement()
        {
            System.Xml.Linq.XElement xElement = new System.Xml.Linq.XElement("Dashboard");

            xElement.Add(new System.Xml.Linq.XElement("Name", _name));

            foreach (var control in ControlsViewModelCollection)
            {
                xElement.Add(control.ParseToXElement());
            }

            return xElement;
        }

        /// <summary>
        /// Keeps first-seen order and uses List.Contains to drop repeats, so a parameter used by
        /// two controls appears once; the cost grows with the square of the parameter count.
        /// </summary>
        public List<Parameter> GetParameters()
        {
            List<Parameter> resultList = new List<Parameter>();

            foreach (CanSnifferControlViewModel viewModel in ControlsViewModelCollection)
            {
                IEnumerable<Parameter> neededParameters = viewModel.GetUsedParameters();

                foreach (Parameter parameter in neededParameters)
                {
                    if (!resultList.Contains(parameter))
                        resultList.Add(parameter);
                }
            }

            return resultList;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing. Disposed is raised from a local copy and then
        /// cleared, so its handlers are not held after disposal; the flag is set even when
        /// disposing is false.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (_alreadyDisposed)
                return;

            if (disposing)
            {
                if (_dictionaryChooser != null)
                    _dictionaryChooser.Dispose();

                if (CommunicationViewModel != null)
                    CommunicationViewModel.Dispose();

                var eventHandler = Disposed;

                if (eventHandler != null)
                    eventHandler(this, EventArgs.Empty);

                Disposed = null;
            }

            _alreadyDisposed = true;
        }

        #endregion
    }
}
