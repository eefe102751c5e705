/*
 * A step that can be undone with Undo and done again with Redo.
 */
namespace CanSnifferWPF
{
    public interface IUndoRedoItem 
    {
        void Redo();
        void Undo(); 
    }
}
