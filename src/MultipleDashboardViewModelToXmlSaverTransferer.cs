/*
 * Keeps the saver list of a MultipleDashboardsXmlSaver in step with the panels of a
 * MultipleDashboardViewModel, in both directions. The constructor first adds a view model for each
 * existing saver. It then listens to panel changes to add, remove or clear savers, and to the
 * saver's Read event to add freshly read dashboards as panels. The readingFromFile flag keeps
 * those panel additions from coming back as duplicate savers.
 */
using System.Collections.Specialized;

namespace CanSnifferWPF
{
    public class MultipleDashboardViewModelToXmlSaverTransferer
    {
        private MultipleDashboardViewModel multipleDashboardViewModel;
        private MultipleDashboardsXmlSaver multipleDashboardXmlSaver;
        private bool readingFromFile;

        public MultipleDashboardViewModelToXmlSaverTransferer(MultipleDashboardViewModel multipleDashboardViewModel,
            MultipleDashboardsXmlSaver multipleDashboardXmlSaver)
        {
            this.multipleDashboardViewModel = multipleDashboardViewModel;
            this.multipleDashboardXmlSaver = multipleDashboardXmlSaver;
            // No handler is attached yet at this point, so adding these panels cannot create
            // savers of their own.
            if (this.multipleDashboardXmlSaver.Savers != null)
            {
                foreach (var saver in this.multipleDashboardXmlSaver.Savers)
                {
                    this.multipleDashboardViewModel.AddViewModel(saver.DashboardViewModel);
                }
            }

            this.multipleDashboardViewModel.PanelItems.CollectionChanged += OnCollectionChange;
            this.multipleDashboardXmlSaver.Read += OnRead;
        }

        private void OnCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (readingFromFile) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        var panelItem = (MultipleDashboardViewModel.PanelItem) item;
                        multipleDashboardXmlSaver.Add(panelItem.DashboardViewModel);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        var panelItem = (MultipleDashboardViewModel.PanelItem)item;
                        multipleDashboardXmlSaver.Remove(panelItem.DashboardViewModel);
                    }
                    break;

                // Reset clears every saver; Replace and Move actions are ignored.
                case NotifyCollectionChangedAction.Reset:
                    multipleDashboardXmlSaver.Clear();
                    break;
            }
        }

        private void OnRead(object sender, System.EventArgs e)
        {
            // While the flag is set, OnCollectionChange returns at once, so panels added here do
            // not create second savers for dashboards that already have one.
            readingFromFile = true;
            foreach (var saver in multipleDashboardXmlSaver.Savers)
            {
                multipleDashboardViewModel.AddViewModel(saver.DashboardViewModel);
            }
            readingFromFile = false;
        }
    }
}
