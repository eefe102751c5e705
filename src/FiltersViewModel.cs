/*
 * Exposes a set of software filters both as an editable list and as semicolon-separated text, with
 * a converter keeping the two views in step. The converter's text is rebuilt from the filters on
 * construction, when a filter is added, when console view is switched on and before saving.
 * Setting Text feeds the text back through the converter. Text files can be loaded into or saved
 * from that text. Dispose detaches from the filters' FilterAdded event and disposes the
 * used-filters counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Calmelia.CanSnifferModel;
using Microsoft.Win32;

namespace CanSnifferWPF
{
    #region Class FiltersViewModel
    public class FiltersViewModel : ITextable, IDisposable, INotifyPropertyChanged
    {
        #region COnstructor
        public FiltersViewModel(SoftwareFiltersWithObservableCollection softwareFilters, SourceFilter sourceFilter)
        {
            this.softwareFilters = softwareFilters;
            this.UsedSoftwareFiltersCounter = new UsedSoftwareFiltersCounter(this.softwareFilters);
            this.sourceFilter = sourceFilter;
            saveToFileCommand = new RelayCommand(Save);
            loadFromFileCommand = new RelayCommand(Load);
            deleteCommand = new RelayCommand(Delete);
            addCommand = new RelayCommand(Add);
            updateConsoleCommand = new RelayCommand(UpdateConsole);
            // Semicolon separates filters in the text form. Calling UpdateText right away gives
            // Text a value matching the filters present at construction.
            textToSoftwareFilterConverter = new TextToSoftwareFiltersManagerConverter(this.softwareFilters, ';');
            textToSoftwareFilterConverter.UpdateText();
            this.softwareFilters.FilterAdded += OnFilterAdded;
        }
        #endregion
        #region Properties
        public SoftwareFiltersWithObservableCollection SoftwareFilters
        {
            get { return softwareFilters; }
        }
        public SourceFilter SourceFilter
        {
            get { return sourceFilter; }
        }
        public RelayCommand SaveToFileCommand
        {
            get { return saveToFileCommand; }
        }
        public RelayCommand LoadFromFileCommand
        {
            get { return loadFromFileCommand; }
        }
        public RelayCommand DeleteCommand
        {
            get { return deleteCommand; }
        }
        public RelayCommand AddCommand
        {
            get { return addCommand; }
        }
        public UsedSoftwareFiltersCounter UsedSoftwareFiltersCounter { get; private set; }
        #endregion

        #region Interface implementation
        /// <summary>
        /// Reads come straight from the converter; writes go through the converter's Update and
        /// then notify that Text changed.
        /// </summary>
        public string Text
        {
            get
            {
                return textToSoftwareFilterConverter.Text;
            }
            set
            {
                textToSoftwareFilterConverter.Update(value);
                NotifyPropertyChange("Text");
            }
        }

        public bool consoleView= false;
        /// <summary>
        /// Switching the console view on rebuilds the text so it reflects list edits made while it
        /// was off. Switching it off leaves the text as is.
        /// </summary>
        public bool ConsoleView
        {
            get
            {
                return consoleView;
            }
            set
            {
                consoleView = value;
                if (consoleView)
                {
                    textToSoftwareFilterConverter.UpdateText();
                    NotifyPropertyChange("Text");
                }
                NotifyPropertyChange("ConsoleView");
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Rebuilds the text without raising a Text change notification.
        /// </summary>
        public void UpdateConsole(object obj)
        {
            textToSoftwareFilterConverter.UpdateText();
        }
        void Add(object obj)
        {
            softwareFilters.Add(new Filter());
        }
        void Delete(object obj)
        {
            // Parameters that are not Filter instances, including null, are ignored.
            if (obj is Filter) softwareFilters.Remove(obj as Filter);
        }
        /// <summary>
        /// The whole file is assigned to Text, so its contents pass through the converter's Update
        /// as if typed.
        /// </summary>
        void Load(object obj)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.RestoreDirectory = true;
            ofd.DefaultExt = ".txt";
            ofd.Filter = Properties.Resources.TextDocuments+"|*.txt|" + Properties.Resources.AllFiles + "|*.*";
            if (ofd.ShowDialog() == true)
            {
                Text = File.ReadAllText(ofd.FileName);
            }
        }

        void Save(object obj)
        {
            // With the console view off, the text may lag behind list edits, so it is rebuilt
            // before writing.
            if (!consoleView) UpdateConsole(null);
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.RestoreDirectory = true;
            sfd.DefaultExt = ".txt";
            sfd.Filter = Properties.Resources.TextDocuments+"|*.txt";
            if (sfd.ShowDialog() == true)
            {
                File.WriteAllText(sfd.FileName, Text);
            }
        }
        /// <summary>
        /// Only the FilterAdded event is handled here. Refreshing the text after other list changes
        /// relies on UpdateConsole, ConsoleView or Save.
        /// </summary>
        void OnFilterAdded(object sender, FilterEventArgs e)
        {
            textToSoftwareFilterConverter.UpdateText();
            NotifyPropertyChange("Text");
        }
        #endregion
        #region Private Fields
        SoftwareFiltersWithObservableCollection softwareFilters;
        SourceFilter sourceFilter;
        TextToSoftwareFiltersManagerConverter textToSoftwareFilterConverter;
        RelayCommand saveToFileCommand;
        RelayCommand loadFromFileCommand;
        RelayCommand deleteCommand;
        RelayCommand addCommand;
        RelayCommand updateConsoleCommand;
        bool alreadyDisposed;
        #endregion

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose has to work only one time. 
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;
            if (disposing)
            {
                // These two steps undo the constructor's event subscription and counter creation.
                softwareFilters.FilterAdded -= OnFilterAdded;
                this.UsedSoftwareFiltersCounter.Dispose();
            }
            alreadyDisposed = true;
        }
        #endregion 

    }
    #endregion
}
