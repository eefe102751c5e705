/*
 * Auto-scrolls a Selector on a timer. On each tick, unless frozen, it checks on the dispatcher
 * thread whether the item count has grown since the last check and, if so, scrolls to the last
 * item. ScrollIntoView is looked up on the control's runtime type, since Selector does not declare
 * it. A control without a public ScrollIntoView(object) is never scrolled, but the count is still
 * tracked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Reflection;
using Calmelia.CanSnifferModel;
using System.Timers;

namespace CanSnifferWPF
{
    [Obsolete]
    public class FramesScrollFollower: RefreshingTimer, IFreezable, INotifyPropertyChanged
    {
        private Selector listView;
        private int previousCounter;
        private MethodInfo scrollIntoView;

        public bool Freeze
        {
            get { return freeze; }
            set
            {
                freeze = value;
                NotifyPropertyChange("Freeze");
            }
        }

        private bool freeze = false;


        public FramesScrollFollower(Selector listView, int timeInterval) : base(timeInterval)
        {
            this.listView = listView;
            try
            {
                // GetMethod returns null when no such method exists, which leaves scrolling off
                // for this instance's whole lifetime.
                scrollIntoView = this.listView.GetType().GetMethod("ScrollIntoView", new[] { typeof(object) });
            }
            catch (Exception)
            {
                
            }
            
        }



        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            if (!freeze)
            {
                DispatcherExtension.BeginInvokeIfRequired(() =>
                {
                    // Only growth scrolls. A count going from 10 to 12 scrolls to item index 11,
                    // while 12 to 12 does nothing. A shrink just lowers the baseline.
                    if (scrollIntoView != null && previousCounter < listView.Items.Count)
                        scrollIntoView.Invoke(listView, new[] { listView.Items[listView.Items.Count - 1] });
                    // While frozen this line does not run, so on the first tick after unfreezing,
                    // any items that arrived during the freeze cause a scroll.
                    previousCounter = listView.Items.Count;
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
