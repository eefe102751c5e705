/*
 * Keeps an observable collection of dashboard views for each Composite key and keeps view names
 * unique within each collection. Dictionary change events hook or unhook the handlers of each
 * collection and of the views in it, and collection change events do the same for single views.
 * OnNameChanged then reverts any rename that would duplicate a sibling's name, using the old name
 * carried in the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using DragAndDrop;

namespace CanSnifferWPF
{
    /// <summary>
    /// Dictionary zawierający Composite powiązany deszboardem jako kluczem
    /// i listę deszboardów jako wartością
    /// </summary>
    public class DashboardViewsDic : IReloadable
    {
        private ObservableDictionary<Composite, ObservableCollection<DashboardView>> dashboardViews;

        /// <summary>
        /// Set while OnNameChanged runs, so the rename it makes itself is not checked again.
        /// </summary>
        private bool recursionLock = false;

        public DashboardViewsDic()
        {
            dashboardViews = new ObservableDictionary<Composite, ObservableCollection<DashboardView>>();
            dashboardViews.CollectionChanged += OnDictionaryCollectionChanged;
        }

        private void OnDictionaryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                    {
                        // Views already in a collection when that collection is added are hooked
                        // here; views added later are hooked in OnViewCollectionChanged.
                        var newKeyValue = (KeyValuePair<Composite, ObservableCollection<DashboardView>>)newItem;
                        newKeyValue.Value.CollectionChanged += OnViewCollectionChanged;
                        foreach (var dashboard in newKeyValue.Value)
                        {
                            dashboard.PropertyChanged += OnNameChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems)
                    {
                        var oldKeyValue = (KeyValuePair<Composite, ObservableCollection<DashboardView>>)oldItem;
                        oldKeyValue.Value.CollectionChanged -= OnViewCollectionChanged;
                        foreach (var dashboard in oldKeyValue.Value)
                        {
                            dashboard.PropertyChanged -= OnNameChanged;
                        }
                    }
                    break;
                // Unhooks from the entries the dictionary holds at the moment the Reset event is
                // handled.
                case NotifyCollectionChangedAction.Reset:
                    foreach (var kvp in dashboardViews)
                    {
                        kvp.Value.CollectionChanged -= OnViewCollectionChanged;
                        foreach (var dashboard in kvp.Value)
                        {
                            dashboard.PropertyChanged -= OnNameChanged;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Acts only on PropertyChangedEventArgsWithOldValue, which DashboardView raises for Name.
        /// The sibling list is the first collection that contains the sender. Example: with
        /// siblings named A and B, renaming B to A finds the other A, so B's name is set back to B.
        /// That assignment raises the event again, and the lock makes the nested call do nothing.
        /// Names may still repeat under different keys.
        /// </summary>
        private void OnNameChanged(object sender, PropertyChangedEventArgs e)
        {
            var argsWithOldValue = e as PropertyChangedEventArgsWithOldValue;
            var dv = sender as DashboardView;
            if(!recursionLock)
            {
                recursionLock = true;
                if (argsWithOldValue != null && dv !=null)
                {
                    var siblingViews = dashboardViews.Values.FirstOrDefault(
                        x => x.Any( y => y == sender ) );
                    if (siblingViews != null )
                    {
                        foreach ( var dashboardView in siblingViews)
                        {
                            if ( dashboardView.Name == dv.Name && dashboardView != dv )
                            {
                                dv.Name = argsWithOldValue.OldValue as string;
                                break;
                            }
                        }
                    }
                }
                recursionLock = false;
            }
        }

        private void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                    {
                        var newDashboard = (DashboardView) newItem;
                        newDashboard.PropertyChanged += OnNameChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    // Reset notifications from an ObservableCollection carry no old items, so
                    // nothing is unhooked in that case.
                    if (e.OldItems == null)
                        break;
                    foreach (var oldItem in e.OldItems)
                    {
                        var oldDashboard = (DashboardView) oldItem;
                        oldDashboard.PropertyChanged -= OnNameChanged;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the observable dictionary itself, so additions and removals made through it
        /// raise the events that keep the subscriptions in step.
        /// </summary>
        public IDictionary<Composite, ObservableCollection<DashboardView>> DashboardViews
        {
            get
            {
                return dashboardViews;
            }
        }

        public void Clear()
        {
            dashboardViews.Clear();
        }

        public void Reload()
        {
        }
    }
}
