/*
 * Restores a list selection across pauses in updating. When updates stop, it remembers the
 * selected decorated frame. When they start again, it selects the first item whose idProperty
 * value equals the remembered one and scrolls to it. Both handlers run their work through
 * InvokeIfRequired on the list's thread.
 */
using System;
using System.Windows.Controls;
using Calmelia.CanSnifferModel;
using System.Windows.Controls.Primitives;
using System.Reflection;

namespace CanSnifferWPF
{
    [Obsolete]
    public class SelectedFrameFinder
    {
        private Selector listBox;
        private String idProperty;
        private FrameCanDataDecorator lastSelectedFrame;
        
        MethodInfo scrollIntoView;

        public SelectedFrameFinder(Selector listBox, String idProperty)
        {
            this.listBox = listBox;
            try
            {
                // Selector itself has no ScrollIntoView, while ListBox and DataGrid do, so the
                // one-argument overload is looked up by reflection. When it is absent the field
                // stays null and scrolling is skipped.
                scrollIntoView = this.listBox.GetType().GetMethod("ScrollIntoView", new Type[] { typeof(object) });
            }
            catch (Exception) { }
            this.idProperty = idProperty;
        }

        public void OnStopUpdated(object sender, EventArgs e)
        {
            listBox.InvokeIfRequired(() => {
                // A selection that is empty or not decorated leaves the remembered frame
                // unchanged.
                if (listBox.SelectedItem as FrameCanDataDecorator != null)
                    lastSelectedFrame = listBox.SelectedItem as FrameCanDataDecorator;
            });
        }
        public void OnStartUpdated(object sender, EventArgs e)
        {
            // The remembered frame is never cleared, so each restart tries to reselect it.
            if (lastSelectedFrame != null)
            {
                listBox.InvokeIfRequired(() => {
                    Object value1, value2;
                    Object found = null;
                    // Both the item and the remembered frame need the property; items lacking it
                    // are skipped, and the first equal value wins.
                    foreach (Object o in listBox.Items)
                    {
                        if (o is FrameCanDataDecorator
                            && (o as FrameCanDataDecorator).AdditionalProperties.TryGetValue(idProperty, out value1)
                            && lastSelectedFrame.AdditionalProperties.TryGetValue(idProperty, out value2)
                            && value1.Equals(value2))
                        {
                            found = o;
                            break;
                        }
                    }

                    if (found != null)
                    {
                        listBox.SelectedItem = found;
                        if(scrollIntoView != null)
                            scrollIntoView.Invoke(listBox, new Object[] { found });
                    }
                });
            }
        }
    }
}
