/*
 * Base for filter views. Assigning View installs DoFiltering as the view's filter predicate, and
 * Update installs it again so subclasses can refilter when their criteria change.
 */
using System;
using System.ComponentModel;
using Calmelia.CanSnifferModel;
using System.Linq.Expressions;

namespace CanSnifferWPF
{
    public abstract class DefaultFilterView : INotifyPropertyChanged
    {
        protected ICollectionView view;

        public abstract Boolean DoFiltering(Object item);

        public ICollectionView View
        {
            get { return view; }
            set 
            {
                view = value;
                Update();
                OnPropertyChanged("View");
            }
        }
        public virtual void Update()
        {
            if (view != null)
            {
                // Assigning a predicate makes the collection view re-evaluate every item.
                view.Filter = new Predicate<Object>(DoFiltering);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs( name );
                handler(this, args);
            }
        }
    }
}
