/*
 * Provides two commands for the view. One opens a Uri passed as the command parameter through the
 * shell. The other opens a ReadMe text file by relative name and shows an error box if that fails.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace CanSnifferWPF
{
    public class HyperLinkViewModel
    {
        /// <summary>
        /// A relative name, so it is resolved against the process's current directory.
        /// </summary>
        private static readonly string TheReadMeFile = "ReadMe.txt";
        private RelayCommand hyperLinkCommand;
        private RelayCommand readMeCommand;

        public RelayCommand HyperLinkCommand
        {
            get { return hyperLinkCommand; }
            private set { hyperLinkCommand = value; }
        }

        public RelayCommand ReadMeCommand
        {
            get { return readMeCommand; }
            private set { readMeCommand = value; }
        }

        public HyperLinkViewModel()
        {
            HyperLinkCommand = new RelayCommand(ExecuteHyperLink, CanExecuteHyperLink);
            ReadMeCommand = new RelayCommand(ExecuteReadMeCommand);
        }

        private void ExecuteReadMeCommand(Object obj)
        {
            try
            {
                // Any exception from starting the file, such as a missing file or no associated
                // program, ends in the message box instead of propagating.
                Process.Start(TheReadMeFile);
            }
            catch
            {
                MessageBox.Show(CanSnifferWPF.Properties.Resources.Sorry + ". " + TheReadMeFile + CanSnifferWPF.Properties.Resources.NotAvailable + ".", CanSnifferWPF.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private Boolean CanExecuteHyperLink(Object obj)
        {
            // Keeps the link command disabled for any parameter that is not a Uri, including null.
            return obj is Uri;
        }

        private void ExecuteHyperLink(Object obj)
        {
            Uri uriToLaunch = obj as Uri;
            if (uriToLaunch != null)
            {
                // AbsoluteUri passes the full escaped form of the address to the shell.
                Process.Start(uriToLaunch.AbsoluteUri);
            }
        }
    }
}
