/*
 * Hands out script numbers to IModuleSnifferScriptable items in a list, so that at most
 * maxValidSenders of them hold a valid slot, 0 to maxValidSenders-1. Adding an item gives it the
 * lowest unused number. Removing one moves modules with out-of-range numbers into the freed slots.
 * While scripting is on, an IsEnabled change on any item triggers swaps, so that enabled modules
 * without a valid slot take the slot of a disabled one. Script passes the on/off state to every
 * scriptable item in the list given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class SnifferScriptListExtension : IListExtendable, ISnifferScriptable
    {
        private byte maxValidSenders;
        private bool snifferScript;
        private IEnumerable extendableList;

        public bool Script
        {
            get
            {
                return snifferScript;
            }
            set
            {
                snifferScript = value;
                // Only items already in extendableList are updated here; items added later get the
                // value in PerformAddAction.
                foreach (var item in extendableList)
                {
                    if (item is IModuleSnifferScriptable)
                        (item as IModuleSnifferScriptable).Script = snifferScript;
                }
            }
        }

        public SnifferScriptListExtension(byte maxValidSenders, bool snifferScript, IEnumerable extendableList)
        {
            this.maxValidSenders = maxValidSenders;
            this.snifferScript = snifferScript;
            this.extendableList = extendableList;
        }

        public void PerformDeleteAction(object item, IEnumerable<object> currentItems)
        {
            // The free number is recomputed from the items after each assignment. For example,
            // with a maximum of 4 and numbers 0, 1, 3, 4, 5, module 4 gets 2. The free number then
            // becomes 4, which is not valid, so the loop stops and module 5 keeps its number.
            foreach (var x in currentItems.Where(x => x is IModuleSnifferScriptable && (x as IModuleSnifferScriptable).ScriptNumber >= maxValidSenders && x != item))
            {
                byte freeNumber = FindFreeScriptNumber(currentItems);
                if (freeNumber < maxValidSenders)
                {
                    var module = x as IModuleSnifferScriptable;
                    module.ScriptNumber = freeNumber;
                }
                else
                {
                    break;
                }
            }

            INotifyPropertyChanged inItem = item as INotifyPropertyChanged;
            if (inItem != null)
            {
                inItem.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            }
        }

        public void PerformAddAction(object item, IEnumerable<object> currentItems)
        {
            IModuleSnifferScriptable module = item as IModuleSnifferScriptable;   
            if (module != null)
            {
                // The number comes from the snapshot. That snapshot excludes the new item on Add
                // and Insert, but on an indexer set it still contains the item being replaced.
                module.MaxScriptNumber = maxValidSenders;
                module.Script = snifferScript;
                module.ScriptNumber = FindFreeScriptNumber(currentItems);
            }

            INotifyPropertyChanged inItem = item as INotifyPropertyChanged;
            if (inItem != null)
            {
                inItem.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            }
        }

        private byte FindFreeScriptNumber(IEnumerable<object> currentItems)
        {
            // Returns the lowest gap in the sorted numbers. For 0, 1, 3 the result is 2; for an
            // empty list it is 0; duplicates such as 0, 0, 1 give 2. A full run from 0 to 255
            // gives 0 after the byte cast.
            List<byte> numbers = currentItems.Where(x => x is IModuleSnifferScriptable).Select(x => (x as IModuleSnifferScriptable).ScriptNumber).ToList();
            numbers.Sort();
            int candidate = -1;
            foreach (var x in numbers)
            {
                if (x > candidate + 1)
                {
                    break;
                }
                candidate = x;
            }
            return (byte)(candidate + 1);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The whole list is rescanned rather than just the sender, and only IsEnabled changes
            // made while scripting is on are handled.
            if (snifferScript && e.PropertyName == "IsEnabled")
            {
                List<IModuleSnifferScriptable> modules = extendableList.Cast<object>().Where(x => x is IModuleSnifferScriptable).Select(x => x as IModuleSnifferScriptable).ToList();
                var notRunnngModules = modules.Where(x => x.ScriptNumber >= maxValidSenders && x.IsEnabled).ToList();
                foreach (var module in notRunnngModules)
                {
                    // After a swap, the disabled module holds the out-of-range number, so the next
                    // search finds a different disabled module. Only the module that gained a
                    // valid slot sends its configuration frame.
                    var otherModule = modules.FirstOrDefault(x => !x.IsEnabled && x.ScriptNumber < maxValidSenders);
                    if (otherModule != null)
                    {
                        byte prevScript = otherModule.ScriptNumber;
                        otherModule.ScriptNumber = module.ScriptNumber;
                        module.ScriptNumber = prevScript;
                        module.SendConfigurationFrame();
                    }
                }
            }
        }
    }
}
