/*
 * Backs the dashboard designer's editing commands: undo, redo, cut, copy, paste, delete, select
 * all and zoom, each a RelayCommand. Every can-execute check requires InEditionMode to be true.
 * All commands except zoom take the target DesignerCanvas as their parameter and act on its
 * children, treated as DesignerItems, and on its UndoRedo history. Copied items are kept as
 * references in a list owned by this model. ScaleRate carries the zoom factor for binding and
 * moves in steps of 0.1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CanSnifferWPF
{
    public class DashboardCanvasViewModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// This flag gates every command: while it is false, all nine can-execute checks return
        /// false. The setter notifies even when the value does not change.
        /// </summary>
        private bool inEditionMode = false;
        public bool InEditionMode
        {
            get { return inEditionMode; }
            set
            {
                inEditionMode = value;
                NotifyPropertyChange("InEditionMode");
            }
        }

        // Skala zoomu obszaru
        private double scaleRate = 1;
        /// <summary>
        /// The setter applies no bounds and notifies even for an unchanged value, so the 0.5 to 2
        /// range is kept only by the zoom commands' checks.
        /// </summary>
        public double ScaleRate
        {
            get { return scaleRate; }
            set 
            { 
                scaleRate = value;
                NotifyPropertyChange("ScaleRate");
            }
        }

        /// <summary>
        /// Holds references to the items last copied or cut, not clones. It is null until the first
        /// copy and is replaced only when a copy finds a selection.
        /// </summary>
        private List<DesignerItem> itemsToPaste;

        public RelayCommand Undo { get; private set; }
        public RelayCommand Redo { get; private set; }
        public RelayCommand Cut { get; private set; }
        public RelayCommand Copy { get; private set; }
        public RelayCommand Paste { get; private set; }
        public RelayCommand Delete { get; private set; }
        public RelayCommand SelectAll { get; private set; }
        public RelayCommand ZoomIn { get; private set; }
        public RelayCommand ZoomOut { get; private set; }
        #endregion

        #region Contructor
        public DashboardCanvasViewModel()
        {
            Undo = new RelayCommand(UndoExecute, CanUndoExecute);
            Redo = new RelayCommand(RedoExecute, CanRedoExecute);
            SelectAll = new RelayCommand(SelectAllExecute, CanSelectAllExecute);
            Copy = new RelayCommand(CopyExecute, CanCopyExecute);
            Cut = new RelayCommand(CutExecute, CanCutExecute);
            Delete = new RelayCommand(DeleteExecute, CanDeleteExecute);
            Paste = new RelayCommand(PasteExecute, CanPasteExecute);
            ZoomIn = new RelayCommand(ZoomInExecute, CanZoomInExecute);
            ZoomOut = new RelayCommand(ZoomOutExecute, CanZoomOutExecute);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Zooming out is allowed while the scale exceeds 0.5, so stepping down from 1.0 stops at
        /// exactly 0.5.
        /// </summary>
        private bool CanZoomOutExecute(object obj)
        {
            return InEditionMode && scaleRate > 0.5;
        }

        private void ZoomOutExecute(object obj)
        {
            // Rounding to one decimal keeps each step on tenths. Without it, binary rounding error
            // builds up across steps (as when 0.3 - 0.1 gives 0.19999999999999998) and could shift
            // where the bound checks stop.
            ScaleRate = Math.Round(scaleRate - 0.1, 1);
        }

        private bool CanZoomInExecute(object obj)
        {
            // Zooming in is allowed while the scale is below 2, so from 1.0 ten steps reach 2.0
            // and stop.
            return InEditionMode && scaleRate < 2;
        }

        private void ZoomInExecute(object obj)
        {
            ScaleRate = Math.Round(scaleRate + 0.1, 1);
        }

        private bool CanPasteExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas && itemsToPaste != null && itemsToPaste.Count > 0;
        }

        private void PasteExecute(object obj)
        {
        }

        private bool CanDeleteExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas;
        }

        /// <summary>
        /// A parameter that is not a canvas becomes null here, and DeleteSelectedItems ignores
        /// null.
        /// </summary>
        private void DeleteExecute(object obj)
        {
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            DeleteSelectedItems(designerCanvas);
        }

        private bool CanCutExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas && (obj as DesignerCanvas).SelectedItems.Any();
        }

        private void CutExecute(object obj)
        {
            // The copy must come first, because deleting deselects each item and would leave
            // nothing selected to copy.
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            CopySelectedItems(designerCanvas);
            DeleteSelectedItems(designerCanvas);
        }

        private bool CanCopyExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas && (obj as DesignerCanvas).SelectedItems.Any();
        }

        private void CopyExecute(object obj)
        {
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            CopySelectedItems(designerCanvas);
        }

        private bool CanSelectAllExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas;
        }

        /// <summary>
        /// The foreach casts every child to DesignerItem, so any other kind of child throws
        /// InvalidCastException.
        /// </summary>
        private void SelectAllExecute(object obj)
        {
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            if (designerCanvas != null)
            {
                foreach (DesignerItem item in designerCanvas.Children)
                {
                    item.IsSelected = true;
                }
            }
        }

        private bool CanRedoExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas && (obj as DesignerCanvas).UndoRedo.CanRedo();
        }

        /// <summary>
        /// This relies on CanRedoExecute having confirmed that obj is a canvas; given anything
        /// else, the cast yields null and the call throws. The selection is cleared afterwards.
        /// </summary>
        private void RedoExecute(object obj)
        {
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            designerCanvas.UndoRedo.Redo();
            designerCanvas.DeselectAll();
        }


        private bool CanUndoExecute(object obj)
        {
            return InEditionMode && obj is DesignerCanvas && (obj as DesignerCanvas).UndoRedo.CanUndo();
        }

        /// <summary>
        /// Like redo, this relies on the can-execute check for a non-null canvas and clears the
        /// selection after stepping back.
        /// </summary>
        private void UndoExecute(object obj)
        {
            DesignerCanvas designerCanvas = obj as DesignerCanvas;
            designerCanvas.UndoRedo.Undo();
            designerCanvas.DeselectAll();
        }

        #endregion

        #region methods
        /// <summary>
        /// Selected items are collected in a first pass and removed in a second, because removing
        /// from Children while indexing it would shift later items. Each item is deselected before
        /// its delete state is recorded, and all states go to UndoRedo in one InsertToUndoRedo
        /// call. When nothing was selected, no entry is added. Every child must be a DesignerItem;
        /// otherwise the as-cast gives null and reading IsSelected throws.
        /// </summary>
        private void DeleteSelectedItems(DesignerCanvas designerCanvas)
        {
            if (designerCanvas != null && designerCanvas.Children != null)
            {
                List<DesignerItem> itemsToDelete = new List<DesignerItem>();
                for (int i = 0; i < designerCanvas.Children.Count; ++i)
                {
                    if ((designerCanvas.Children[i] as DesignerItem).IsSelected)
                    {
                        itemsToDelete.Add(designerCanvas.Children[i] as DesignerItem);
                    }
                }

                List<ChangeObjectState> itemsUndoable = new List<ChangeObjectState>();
                ChangeObjectState state;
                foreach (DesignerItem itemToDelete in itemsToDelete)
                {
                    itemToDelete.IsSelected = false;
                    state = designerCanvas.UndoRedo.CreateObject(itemToDelete, ActionType.Delete);
                    itemsUndoable.Add(state);
                    designerCanvas.Children.Remove(itemToDelete);
                }
                if (itemsUndoable.Count > 0)
                    designerCanvas.UndoRedo.InsertToUndoRedo(itemsUndoable);
            }
        }

        /// <summary>
        /// The canvas must not be null. The copied list is replaced only when something is
        /// selected, so copying with an empty selection keeps the earlier list. Items are stored in
        /// child order, not in the order they were selected.
        /// </summary>
        private void CopySelectedItems(DesignerCanvas designerCanvas)
        {
            if (designerCanvas.SelectedItems.Count() > 0)
            {
                itemsToPaste = new List<DesignerItem>();
                for (int i = 0; i < designerCanvas.Children.Count; ++i)
                {
                    if ((designerCanvas.Children[i] as DesignerItem).IsSelected)
                    {
                        itemsToPaste.Add(designerCanvas.Children[i] as DesignerItem);
                    }
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
