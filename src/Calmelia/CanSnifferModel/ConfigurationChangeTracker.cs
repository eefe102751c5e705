namespace Calmelia.CanSnifferModel
{
    using System;

    /// <summary>
    /// Remembers whether the configuration has changed since it was last saved or read. Its two
    /// handlers fit any event (property, collection, filter and value-changed events mark a change;
    /// a saved file clears it).
    /// </summary>
    public class ConfigurationChangeTracker
    {
        private volatile bool unsavedChanges;

        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set { unsavedChanges = value; }
        }

        public void OnConfigurationChanged(object sender, EventArgs e)
        {
            UnsavedChanges = true;
        }

        public void OnConfigurationSaved(object sender, EventArgs e)
        {
            UnsavedChanges = false;
        }
    }
}
