namespace CanSnifferWPF
{
    /// <summary>
    /// Model widoku pomiaru wielokrotnego dla kontrolki
    /// </summary>
    public class MultipleDashboardControlViewModel
    {
        /// <summary>
        /// Kolekcja wartości i etykiet tekstowych
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TextValueControl> Collection
        {
            get;
            private set;
        }

        public MultipleDashboardControlViewModel()
        {
            Collection = new System.Collections.ObjectModel.ObservableCollection<TextValueControl>(); 
        }
    }
}
