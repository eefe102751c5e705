/*
 * Records designer-canvas edits as groups of ChangeObjectState entries and reverses or replays
 * them on the DesignerCanvas in Container. A new group enters through InsertToUndoRedo, which
 * clears the redo history. Undo moves groups to the redo stack and Redo moves them back, each time
 * doing the inverse or the repeat of inserts, deletes or moves. Undo, Redo and InsertToUndoRedo
 * then raise OnOffUndoRedo so listeners can re-query CanUndo and CanRedo.
 */
using System;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    public class UndoRedo
    {
        /// <summary>
        /// Each list is one user action; Undo and Redo apply a whole list at once.
        /// </summary>
        private Stack<List<ChangeObjectState>> UndoStack = new Stack<List<ChangeObjectState>>();
        private Stack<List<ChangeObjectState>> RedoStack = new Stack<List<ChangeObjectState>>();
        private EventHandler onOffUndoRedo;
        private DesignerCanvas container;

        /// <summary>
        /// Subscribes with a compare-and-swap loop instead of a lock. The combined delegate is
        /// stored only if the field still holds the value it was built from; otherwise the loop
        /// retries with the newer value.
        /// </summary>
        public event EventHandler OnOffUndoRedo
        {
            add
            {
                EventHandler before = onOffUndoRedo;
                EventHandler afterwards;
                do
                {
                    afterwards = before;
                    EventHandler desiredValue = (EventHandler)Delegate.Combine(afterwards, value);
                    before = System.Threading.Interlocked.CompareExchange<EventHandler>(ref onOffUndoRedo, desiredValue, afterwards);
                } while (before != afterwards);
            }
            remove
            {
                EventHandler before = onOffUndoRedo;
                EventHandler afterwards;
                do
                {
                    afterwards = before;
                    EventHandler desiredValue = (EventHandler)Delegate.Remove(afterwards, value);
                    before = System.Threading.Interlocked.CompareExchange<EventHandler>(ref onOffUndoRedo, desiredValue, afterwards);
                } while (before != afterwards);
            }

        }
        /// <summary>
        /// Must be set before Undo or Redo, which call into it for every entry.
        /// </summary>
        public DesignerCanvas Container
        {
            get { return container; }
            set { container = value; }

        }

        public bool CanUndo()
        {
            if (UndoStack.Count == 0)
                return false;
            else
                return true;
        }

        public bool CanRedo()
        {
            if (RedoStack.Count == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Undoes up to stateLevel groups in a row, stopping early when the stack empties; e.g.
        /// Undo(3) with two groups undoes both. A group's kind is taken from its first entry, and
        /// only entries of that kind are applied.
        /// </summary>
        public void Undo(int stateLevel = 1)
        {

            for (int i = 1; i <= stateLevel; i++)
            {

                if (UndoStack.Count == 0)
                    break;

                var listOfchangeStates = UndoStack.Pop();

                if (listOfchangeStates[0].Action == ActionType.Insert)
                {



                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Insert)
                            Container.DeleteItem(listOfchangeStates[j].item);
                    }
                    // The same action type goes to redo: Redo treats Insert as add again and
                    // Delete as delete again.
                    PushInRedo(listOfchangeStates, ActionType.Insert);
                }
                if (listOfchangeStates[0].Action == ActionType.Delete)
                {
                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Delete)
                            Container.AddItem(listOfchangeStates[j].item);
                    }
                    PushInRedo(listOfchangeStates, ActionType.Delete);
                }
                if (listOfchangeStates[0].Action == ActionType.Move)
                {
                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Move)
                        {
                            // Swaps positions: the item goes back to the stored place, and the
                            // entry keeps where it was. Example: an item moved from (10, 20) to
                            // (50, 60) has an entry at (10, 20). Undo puts it at (10, 20) and the
                            // entry now holds (50, 60), which Redo uses.
                            var oldItemLeft = System.Windows.Controls.Canvas.GetLeft(listOfchangeStates[j].item);
                            var oldItemTop = System.Windows.Controls.Canvas.GetTop(listOfchangeStates[j].item);
                            Container.SetItemPosition(listOfchangeStates[j].item, listOfchangeStates[j].Left, listOfchangeStates[j].Top);
                            listOfchangeStates[j].Left = oldItemLeft;
                            listOfchangeStates[j].Top = oldItemTop;
                        }
                    }
                    PushInRedo(listOfchangeStates, ActionType.Move);
                }
            }
            if (onOffUndoRedo != null)
            {
                onOffUndoRedo(null, null);
            }
        }

        /// <summary>
        /// Repeats each group and pushes a freshly built undo group rather than the popped list.
        /// For moves the new entry records the position before the redo, so undoing again returns
        /// there.
        /// </summary>
        public void Redo(int stateLevel = 1)
        {
            for (int i = 1; i <= stateLevel; i++)
            {
                if (RedoStack.Count == 0)
                    break;

                var listOfchangeStates = RedoStack.Pop();
                // zapis po redo dla undo wynikajacy z stanu systemu w ktorym znajduje sie redo
                if (listOfchangeStates[0].Action == ActionType.Insert)
                {
                    var tmpList = new List<ChangeObjectState>();
                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Insert)
                        {
                            Container.AddItem(listOfchangeStates[j].item);
                            tmpList.Add(CreateObject(listOfchangeStates[j].item, ActionType.Insert, 0, 0));
                        }
                    }
                    UndoStack.Push(tmpList);
                }
                if (listOfchangeStates[0].Action == ActionType.Delete)
                {
                    var tmpList = new List<ChangeObjectState>();
                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Delete)
                        {
                            Container.DeleteItem(listOfchangeStates[j].item);
                            tmpList.Add(CreateObject(listOfchangeStates[j].item, ActionType.Delete, 0, 0));
                        }
                    }
                    UndoStack.Push(tmpList);
                }
                if (listOfchangeStates[0].Action == ActionType.Move)
                {
                    var tmpList = new List<ChangeObjectState>();
                    for (int j = 0; j < listOfchangeStates.Count; j++)
                    {
                        if (listOfchangeStates[j].Action == ActionType.Move)
                        {
                            var oldItemLeft = System.Windows.Controls.Canvas.GetLeft(listOfchangeStates[j].item);
                            var oldItemTop = System.Windows.Controls.Canvas.GetTop(listOfchangeStates[j].item);
                            Container.SetItemPosition(listOfchangeStates[j].item, listOfchangeStates[j].Left, listOfchangeStates[j].Top);

                            tmpList.Add(CreateObject(listOfchangeStates[j].item, ActionType.Move, oldItemLeft, oldItemTop));
                        }
                    }
                    UndoStack.Push(tmpList);
                }
            }

            if (onOffUndoRedo != null)
            {
                onOffUndoRedo(null, null);
            }
        }


        /// <summary>
        /// Starting a new action after undos discards the redo history, since those steps no longer
        /// follow from the current state.
        /// </summary>
        public  void InsertToUndoRedo(List<ChangeObjectState> datalist)
        {
            UndoStack.Push(datalist);
            RedoStack.Clear();
            if (onOffUndoRedo != null)
            {
                onOffUndoRedo(null, null);
            }
        }

        /// <summary>
        /// Builds new entry objects carrying the given action type, so the redo group shares only
        /// the items, not the entries, with the popped undo group.
        /// </summary>
        public  void PushInRedo(List<ChangeObjectState> list, ActionType actionType)
        {
            var oppositeList = new List<ChangeObjectState>();

            for (int i = 0; i < list.Count; i++)
            {
                ChangeObjectState tmpObState = new ChangeObjectState();
                tmpObState.Action = actionType;
                tmpObState.item = list[i].item;
                tmpObState.Left = list[i].Left;
                tmpObState.Top = list[i].Top;
                oppositeList.Add(tmpObState);
            }
            RedoStack.Push(oppositeList);

        }

        /// <summary>
        /// Left and Top matter only for Move entries; Insert and Delete pass 0.
        /// </summary>
        public ChangeObjectState CreateObject(DesignerItem item, ActionType actionType, double left = 0, double top = 0)
        {
            ChangeObjectState tmp = new ChangeObjectState();
            tmp.Action = actionType;
            tmp.Left = left;
            tmp.Top = top;
            tmp.item = item;
            return tmp;
        }

       

    }

    /// <summary>
    /// For Move entries, Left and Top are the position the item is set to when the entry is
    /// applied; they swap with the current position on each undo.
    /// </summary>
    public class ChangeObjectState
    {
        public double Left;
        public double Top;
        public DesignerItem item;
        //действие, которое было произведено над элементом 
        public ActionType Action;
    }


}
