/*
 * Backs the main terminal view, which switches between a standard frame list and a unique-header
 * list, each with its own display manager, freezer and string parsers. UniqueHeaderExecute swaps
 * all three together, and the UniqueHeader flag then picks the parser set that Copy and Add to
 * Script use. Selected rows arrive through SelectedItems, are sorted by their stored ID and turned
 * into text lines. Other commands save all stored pages to a file, clear the display, and add a
 * frame's header as a new software filter, while time precision changes from DisplaySettings are
 * pushed into both time parsers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Calmelia.CanSnifferModel;
using Microsoft.Win32;

namespace CanSnifferWPF
{
    public class TerminalViewModel : IDisposable, INotifyPropertyChanged
    {
        private bool uniqueHeader;
        public bool UniqueHeader
        {
            get
            {
                return uniqueHeader;
            }
            set
            {
                uniqueHeader = value;
                NotifyPropertyChange("UniqueHeader");
            }
        }

        private RelayCommand uniqueHeaderCommand;
        public RelayCommand UniqueHeaderCommand
        {
            get { return uniqueHeaderCommand; }
        }

        private RelayCommand saveCommand;
        public RelayCommand SaveCommand
        {
            get { return saveCommand; }
        }

        private RelayCommand copyCommand;
        public RelayCommand CopyCommand
        {
            get { return copyCommand; }
        }

        private RelayCommand clearCommand;
        public RelayCommand ClearCommand
        {
            get { return clearCommand; }
        }

        private RelayCommand addToFiltersCommand;
        public RelayCommand AddToFiltersCommand
        {
            get { return addToFiltersCommand; }
        }

        private RelayCommand addToScriptCommand;
        public RelayCommand AddToScriptCommand
        {
            get { return addToScriptCommand; }
        }

        private FrameLLCWithTimeParser standardTimeParser;
        private IFrameLLCStringParser standardCopyParser;
        private IFrameLLCStringParser standardScriptParser;
        private FrameLLCWithTimeParser uniqueHeaderTimeParser;
        private IFrameLLCStringParser uniqueHeaderCopyParser;
        private IFrameLLCStringParser uniqueHeaderScriptParser;

        /// <summary>
        /// CurrentFreezer is only ever set to one of these two freezers, matching the active
        /// display mode; the constructor starts in standard mode with the follower and raises no
        /// notification.
        /// </summary>
        private IFreezable uniqueHeaderFreezer;
        private IFreezable receivedFramesFollower;
        private IFreezable currentFreezer;
        public IFreezable CurrentFreezer
        {
            get { return currentFreezer; }
            private set
            {
                currentFreezer = value;
                NotifyPropertyChange("CurrentFreezer");
            }
        }

        private DisplayManager<FrameLLC> headerUniqueReceivedDisplayManager;
        private DisplayManager<FrameLLC> standardReceivedDisplayManager;
        private DisplayManager<FrameLLC> currentDisplayManager;
        public DisplayManager<FrameLLC> CurrentDisplayManager
        {
            get { return currentDisplayManager; }
            set
            {
                currentDisplayManager = value;
                NotifyPropertyChange("CurrentDisplayManager");
            }
        }
        private StorageToDisplayChainManager<FrameLLC> storageToDisplayChainManager;
        private DisplaySettings displaySettings;
        public DisplaySettings DisplaySettings
        {
            get { return displaySettings; }
        }

        private SoftwareFiltersManager softwareFiltersManager;
        private bool alreadyDisposed;

        public ITextable ScriptManager { get; set; }

        /// <summary>
        /// Only the view writes this, since the getter is private; a null value makes copy and
        /// script actions produce nothing.
        /// </summary>
        private IList selectedItems;
        public IList SelectedItems
        {
            private get { return selectedItems; }
            set { selectedItems = value; }
        }


        public TerminalViewModel(
            IFreezable uniqueHeaderFreezer
            , IFreezable receivedFramesFollower
            , DisplayManager<FrameLLC> headerUniqueReceivedDisplayManager
            , DisplayManager<FrameLLC> standardReceivedDisplayManager
            , StorageToDisplayChainManager<FrameLLC> storageToDisplayChainManager
            , DisplaySettings displaySettings
            , SoftwareFiltersManager softwareFiltersManager)
        {

            // Copy and script decorators share one time parser per mode, and the script variant
            // takes the same two markers in swapped order. Standard-mode markers are single
            // characters, while unique-header ones are doubled.
            standardTimeParser = new FrameLLCWithTimeParser(new StandardFrameLLCStringParser(), "DT", displaySettings.TimePrecision);
            standardCopyParser = new FrameStringParserSourceDecorator(standardTimeParser, '>' + " ", '<' + " ");
            standardScriptParser = new FrameStringParserSourceDecorator(standardTimeParser, '<' + " ", '>' + " ");
            uniqueHeaderTimeParser = new FrameLLCWithTimeParser(new StandardFrameLLCStringParser(), "DTSH", displaySettings.TimePrecision);
            uniqueHeaderCopyParser = new FrameStringParserSourceDecorator(uniqueHeaderTimeParser, ">>" + " ", "<<" + " ");
            uniqueHeaderScriptParser = new FrameStringParserSourceDecorator(uniqueHeaderTimeParser, "<<" + " ", ">>" + " ");

            this.displaySettings = displaySettings;
            this.displaySettings.PropertyChanged += OnDisplaySettingsChanged;

            this.uniqueHeaderFreezer = uniqueHeaderFreezer;
            this.receivedFramesFollower = receivedFramesFollower;
            this.currentFreezer = this.receivedFramesFollower;

            this.headerUniqueReceivedDisplayManager = headerUniqueReceivedDisplayManager;
            this.standardReceivedDisplayManager = standardReceivedDisplayManager;
            this.currentDisplayManager = this.standardReceivedDisplayManager;

            this.storageToDisplayChainManager = storageToDisplayChainManager;
            this.softwareFiltersManager = softwareFiltersManager;

            uniqueHeaderCommand = new RelayCommand(UniqueHeaderExecute);
            saveCommand = new RelayCommand(SaveExecute);
            copyCommand = new RelayCommand(CopyExecute);
            clearCommand = new RelayCommand(ClearExecute);
            addToFiltersCommand = new RelayCommand(AddToFiltersExecute, CanAddToFiltersExecute);
            addToScriptCommand = new RelayCommand(AddToScriptExecute, CanAddToScriptExecute);
        }       

        /// <summary>
        /// Only TimePrecision matters here. The parsers are updated in place because the copy and
        /// script decorators were constructed around these same two instances.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "TimePrecision")
                return;

            standardTimeParser.TimePrecision = displaySettings.TimePrecision;
            uniqueHeaderTimeParser.TimePrecision = displaySettings.TimePrecision;
        }

        /// <summary>
        /// Only the active freezer is released; the other mode's freezer keeps its state.
        /// </summary>
        private void ClearExecute(object obj)
        {
            storageToDisplayChainManager.ClearDisplay();
            currentFreezer.Freeze = false;
        }

        /// <summary>
        /// Each line already ends with CRLF, so lines are joined with no separator; nothing is
        /// written to the clipboard when no selected item parses.
        /// </summary>
        private void CopyExecute(object obj)
        {
            IFrameLLCStringParser parser = uniqueHeader ? uniqueHeaderCopyParser : standardCopyParser;
            List<string> framesAsString = ParseFramesToString(parser);
            if (framesAsString.Any())
                System.Windows.Forms.Clipboard.SetText(string.Join("", framesAsString.ToArray()));
        }

        /// <summary>
        /// Returns an empty list when SelectedItems is null. Items that are not
        /// FrameCanDataDecorator are skipped, and frames the parser rejects are dropped.
        /// </summary>
        private List<string> ParseFramesToString(IFrameLLCStringParser parser)
        {           
            string s;
            List<string> retVal = new List<string>();
            if (SelectedItems != null)
            {
                //'lista powinna być uporządkowana wg czasu, aby zresetować sortowanie na wyświetlaczu
                List<FrameCanDataDecorator> array = new List<FrameCanDataDecorator>();
                foreach (var o in SelectedItems)
                {
                    if (o is FrameCanDataDecorator)
                        array.Add(o as FrameCanDataDecorator);
                }
                // A missing or non-long "ID" counts as 0. For example, IDs 7 and 3 give 4, placing
                // 7 after 3. Because List.Sort is unstable, equal IDs keep no guaranteed order.
                array.Sort((x, y) =>
                {
                    object oId;
                    long xId = 0;
                    long yId = 0;

                    x.AdditionalProperties.TryGetValue("ID", out oId);
                    if (oId is long)
                        xId = (long)oId;

                    y.AdditionalProperties.TryGetValue("ID", out oId);
                    if (oId is long)
                        yId = (long)oId;

                    return (int)(xId - yId);
                });
                foreach (FrameCanDataDecorator fc in array)
                    if (parser.TryParse(fc, out s))
                        retVal.Add(s + "\r\n");        
            }
            return retVal;
        }

        /// <summary>
        /// Saves every stored page, not just the selection, and always uses the standard copy
        /// format whatever UniqueHeader says; the write runs through DispatchUserAction once the
        /// dialog closes.
        /// </summary>
        private void SaveExecute(object obj)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text documents (.txt)|*.txt";
            if (dlg.ShowDialog() == true)
            {                
                FrameLLCSaver saver = new FrameLLCSaver(standardCopyParser);
                storageToDisplayChainManager.DispatchUserAction(() => saver.Save(dlg.FileName, storageToDisplayChainManager.Storage.Pages));
            }
        }

        private bool CanAddToFiltersExecute(object obj)
        {
            FrameCanData fc = obj as FrameCanData;
            if (fc != null)
                return true;
            return false;
        }

        /// <summary>
        /// The header bytes are reversed before conversion to a base-16 string, and the new filter
        /// is added already enabled, with an empty second argument.
        /// </summary>
        private void AddToFiltersExecute(object obj)
        {
            FrameCanData fc = obj as FrameCanData;
            if (fc != null)
            {
                softwareFiltersManager.Add(new Filter(StringConversion.ByteArrayToString(fc.Header.Reverse().ToArray(), 16), string.Empty) { IsUsed = true });
            }
        }

        /// <summary>
        /// Leaving unique-header mode hands the unique freezer's Freeze state to the follower.
        /// Entering it freezes the follower, unfreezes the unique view and resets the selected page
        /// to -1. Each branch swaps the freezer and display manager before UpdateDisplay, and sets
        /// UniqueHeader last so bindings see the finished state.
        /// </summary>
        private void UniqueHeaderExecute(object obj)
        {
            if (uniqueHeader)
            {
                receivedFramesFollower.Freeze = uniqueHeaderFreezer.Freeze;
                CurrentFreezer = receivedFramesFollower;
                CurrentDisplayManager = standardReceivedDisplayManager;
                storageToDisplayChainManager.UpdateDisplay();
                UniqueHeader = false;
            }
            else
            {
                receivedFramesFollower.Freeze = true;
                uniqueHeaderFreezer.Freeze = false;
                CurrentFreezer = uniqueHeaderFreezer;
                // If the chain manager reports this change, AuxiliaryTerminalViewModel relays it
                // to its own bindings and refreshes its paging commands.
                storageToDisplayChainManager.SelectedIndex = -1;
                CurrentDisplayManager = headerUniqueReceivedDisplayManager;
                storageToDisplayChainManager.UpdateDisplay();
                UniqueHeader = true;
            }
        }

        /// <summary>
        /// Add to Script is enabled only once ScriptManager has been assigned from outside.
        /// </summary>
        private bool CanAddToScriptExecute(object obj)
        {
            return ScriptManager != null;
        }

        private void AddToScriptExecute(object obj)
        {
            // The null check is repeated because an ICommand can be executed without CanExecute
            // being consulted first.
            if (ScriptManager != null)
            {
                IFrameLLCStringParser parser = uniqueHeader ? uniqueHeaderScriptParser : standardScriptParser;
                List<string> framesAsString = ParseFramesToString(parser);
                if (framesAsString.Any())
                    ScriptManager.Text += string.Join("", framesAsString.ToArray());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the DisplaySettings handler needs detaching, as it is the only event this class
        /// subscribes to.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;

            if (disposing)
            {
                if (displaySettings != null)
                    displaySettings.PropertyChanged -= OnDisplaySettingsChanged;
            }
            alreadyDisposed = true;
        }

        #endregion
    }
}
