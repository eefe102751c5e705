/*
 * Undo and redo history built on two stacks of IUndoRedoItem. Undo pops from the undo stack, calls
 * the item's Undo and pushes the item onto the redo stack; Redo does the reverse. The manager
 * itself implements IUndoRedoItem.
 */
using System.Collections.Generic;
using System.Linq;

namespace CanSnifferWPF
{
    public class UndoRedoManager : IUndoRedoItem
    {
        Stack<IUndoRedoItem> undoStack = new Stack<IUndoRedoItem>();
        Stack<IUndoRedoItem> redoStack = new Stack<IUndoRedoItem>();

        public void Add(IUndoRedoItem item)
        {
            undoStack.Push(item);
            // A new action drops the redo history, since redoing older steps after a fresh change
            // would apply them out of order.
            redoStack.Clear();
        }

        public bool CanRedo
        {
            get
            {
                return redoStack.Any();
            }
        }

        public bool CanUndo
        {
            get
            {
                return undoStack.Any();
            }
        }

        public void Redo()
        {
            // On an empty stack Redo and Undo do nothing rather than throw.
            if (redoStack.Any())
            {
                IUndoRedoItem element = redoStack.Pop();
                element.Redo();
                undoStack.Push(element);
            }
        }

        public void Undo()
        {
            if (undoStack.Any())
            {
                IUndoRedoItem element = undoStack.Pop();
                element.Undo();
                redoStack.Push(element);
            }
        }
    }
}
