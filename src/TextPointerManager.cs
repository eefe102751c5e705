/*
 * Keeps a TextBox's line count in step with the script runner's CommandNumber, adding one line
 * break per command so the text tracks the running command. The constructor subscribes to the
 * runner's PropertyChanged. A change only raises a flag, and the timer base (built with 30) checks
 * that flag in OnElapsed. When the number goes backwards, the text is cleared and rebuilt from
 * zero. Dispose unhooks the runner so it no longer keeps this object alive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Calmelia.CanSnifferModel;
namespace CanSnifferWPF
{
    [Obsolete]
    public class TextPointerManager : RefreshingTimer
    {
        private StandardScriptRunner standardScriptRunner;

        /// <summary>
        /// CommandNumber already shown as line breaks in the text box; the next update compares
        /// against it.
        /// </summary>
        private int lastNumber;

        private TextBox textBox;

        /// <summary>
        /// Set by OnPropertyChanged and cleared by OnElapsed, so several CommandNumber changes
        /// between ticks collapse into a single update.
        /// </summary>
        private bool refreshDemanded;

        private bool disposed;

        public TextPointerManager(StandardScriptRunner standardScriptRunner, TextBox textBox)
            : base(30)
        {
            this.standardScriptRunner = standardScriptRunner;
            this.standardScriptRunner.PropertyChanged += OnPropertyChanged;
            this.textBox = textBox;
        }

        protected override void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (refreshDemanded)
            {
                refreshDemanded = false;
                int commandNumber = standardScriptRunner.CommandNumber;
                int lineBreakCount = 0;
                // Example: lastNumber 3 and CommandNumber 5 append 2 breaks. CommandNumber 2
                // clears the box and appends 2 breaks. Equal numbers append an empty string.
                if (commandNumber > lastNumber)
                {
                    lineBreakCount = commandNumber - lastNumber;
                }
                if (commandNumber < lastNumber)
                {
                    if (textBox != null)
                    {
                        Action clearText = delegate
                        {
                            textBox.Text = string.Empty;
                        };
                        clearText.BeginInvokeIfRequired();
                    }
                    lineBreakCount = commandNumber;
                }
                List<string> strings = new List<string>();
                for (int i = 0; i < lineBreakCount; i++)
                    strings.Add("\r\n");
                if (textBox != null)
                    (new Action(() => textBox.AppendText(string.Join(string.Empty, strings)))).BeginInvokeIfRequired();
                lastNumber = commandNumber;
            }
        }
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CommandNumber")
            {
                refreshDemanded = true;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Guard so a second Dispose neither unsubscribes again nor disposes the base twice.
            if (disposed) return;
            standardScriptRunner.PropertyChanged -= OnPropertyChanged;
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
