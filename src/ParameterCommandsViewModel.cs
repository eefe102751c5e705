/*
 * Exposes the commands that edit a tree of Component objects: add, delete, cut, copy, paste,
 * import, export, sort, undo and redo. Each command gets the bound command parameter as obj, and
 * its can-execute method checks that object's type. The tree has a root with no Parent, groups of
 * type None under it, and typed RX and TX composites inside each group that hold LeafWithParameter
 * items. Every change to the tree goes through AddComponent or RemoveComponent. These wrap the
 * change in an undo item, run it at once and record it in undoRedoManager, and the undo items also
 * register and release ids in CompositeIdManager and ParameterIdManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using OblaLia.XMLLibrary;
using Microsoft.Win32;
using CanSnifferWPF.Services.ServiceInterfaces;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Zawiera wszystkie komendy do wczytywania, zapisywania oraz zarzadzania parametrami
    /// </summary>
    public class ParameterCommandsViewModel : INotifyPropertyChanged
    {
        #region -Commands-

        /// <summary>
        /// Adds a parameter whose type is taken from the selected typed composite or parameter
        /// leaf.
        /// </summary>
        public RelayCommand AddParameterCommand { get; private set; }

        public RelayCommand AddReceiveParameter { get; private set; }
        public RelayCommand AddTransmitParameter { get; private set; }
        public RelayCommand AddComposite { get; private set; }
        public RelayCommand Delete { get; private set; }
        public RelayCommand Cut { get; private set; }
        public RelayCommand Copy { get; private set; }
        public RelayCommand Paste { get; private set; }

        public RelayCommand Export { get; private set; }
        public RelayCommand Import { get; private set; }

        public RelayCommand Sort { get; private set; }

        public RelayCommand Undo { get; private set; }
        public RelayCommand Redo { get; private set; }

        #endregion

        #region -Properties-

        /// <summary>
        /// Holds the same clone as CopiedElement. Paste clones it again, so every paste inserts an
        /// independent copy.
        /// </summary>
        Component currentClipboardComponent;
        Component copiedElement;
        public Component CopiedElement
        {
            get { return copiedElement; }
            private set
            {
                copiedElement = value;
                NotifyPropertyChange("CopiedElement");
            }
        }

        object selectedItem;
        public object SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; NotifyPropertyChange("SelectedItem"); }
        }

        /// <summary>
        /// Set by AddComponent to the composite that received a new child, so that the view can
        /// expand it.
        /// </summary>
        object expandedItem;
        public object ExpandedItem
        {
            get { return expandedItem; }
            set { expandedItem = value; NotifyPropertyChange("ExpandedItem");  }
        }

        /// <summary>
        /// Holds the history used by the Undo and Redo commands. Only changes made through
        /// AddComponent and RemoveComponent are recorded in it.
        /// </summary>
        UndoRedoManager undoRedoManager = new UndoRedoManager();

        #endregion

        #region -Constructors-

        /// <summary>
        /// Each command pairs an execute method with a can-execute method that receives the same
        /// parameter object.
        /// </summary>
        public ParameterCommandsViewModel()
        {
            AddComposite = new RelayCommand(AddCompositeExecute, CanAddCompositeExecute);
            AddReceiveParameter = new RelayCommand(AddReceiveParameterExecute, CanAddParameterExecute);
            AddTransmitParameter = new RelayCommand(AddTransmitParameterExecute, CanAddParameterExecute);
            AddParameterCommand = new RelayCommand(AddParameterExecute, CanAddCustomParameterExecute);
            Delete = new RelayCommand(DeleteExecute, CanDeleteExecute);
            Cut = new RelayCommand(CutExecute, CanCutExecute);
            Paste = new RelayCommand(PasteExecute, CanPasteExecute);
            Copy = new RelayCommand(CopyExecute, CanCopyExecute);
            Import = new RelayCommand(ImportExecute, CanImportExecute);
            Export = new RelayCommand(ExportExecute, CanExportExecute);
            Sort = new RelayCommand(SortExecute, CanSortExecute);

            Undo = new RelayCommand(UndoExecute, CanUndoExecute);
            Redo = new RelayCommand(RedoExecute, CanRedoExecute);
        }

        #endregion

        #region -Execution Methods-

        private bool CanRedoExecute(object obj)
        {
            return undoRedoManager.CanRedo;
        }

        private void RedoExecute(object obj)
        {
            undoRedoManager.Redo();
        }

        private bool CanUndoExecute(object obj)
        {
            return undoRedoManager.CanUndo;
        }

        private void UndoExecute(object obj)
        {
            undoRedoManager.Undo();
        }

        private bool CanSortExecute(object obj)
        {
            // Only composites can sort their children.
            return obj is Composite;  
        }

        private void SortExecute(object obj)
        {
            Composite composite;
            if ((composite = obj as Composite) != null)
            {
                composite.Sort();
            }
        }

        private bool CanExportExecute(object obj)
        {
            return obj is Component;
        }

        /// <summary>
        /// Writes the component under a "Parameters" saver into an XML file with root "config". For
        /// export only a LeafWithParameterSaver is attached as an extra saver.
        /// </summary>
        private void ExportExecute(object obj)
        {
            Component component;
            if ((component = obj as Component) != null)
            {
                SaveFileDialog saveWindow = new SaveFileDialog();
                saveWindow.DefaultExt = ".xml";
                saveWindow.Filter = "XML documents (.xml)|*.xml|" + CanSnifferWPF.Properties.Resources.AllFiles + "|*.*";
                saveWindow.Title = CanSnifferWPF.Properties.Resources.ExportFileDialog;
                saveWindow.RestoreDirectory = true;

                // ShowDialog returns a nullable bool. Cancelling the dialog gives false, and then
                // nothing is written.
                if ((bool)saveWindow.ShowDialog())
                {
                    XMLSaver saver = new XMLSaver(saveWindow.FileName, "config");
                    ComponentSaver parametersSaver = new ComponentSaver("Parameters") { Component = component };
                    parametersSaver.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
                    saver.Add(parametersSaver);
                    saver.Save();
                }
            }
        }

        private bool CanImportExecute(object obj)
        {
            return obj is Component;
        }

        /// <summary>
        /// Reads a "Parameters" section from the chosen file, with savers for parameter leaves and
        /// specialized composites attached. It then places what was read relative to the selected
        /// component, or shows an error when nothing could be read.
        /// </summary>
        private void ImportExecute(object obj)
        {
            OpenFileDialog openWindow = new OpenFileDialog();
            openWindow.DefaultExt = ".xml";
            openWindow.Filter = "XML documents (.xml)|*.xml|" + CanSnifferWPF.Properties.Resources.AllFiles + "|*.*";
            openWindow.Title = CanSnifferWPF.Properties.Resources.ImportFileDialog;
            openWindow.RestoreDirectory = true;

            if ((bool)openWindow.ShowDialog())
            {
                XMLSaver saver = new XMLSaver(openWindow.FileName, "config");
                ComponentSaver parametersSaver = new ComponentSaver("Parameters");
                parametersSaver.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
                parametersSaver.AdditionalComponentSavers.Add(new SpecializedCompositeSaver());
                saver.Add(parametersSaver);
                saver.Read();

                Component selectedComponent = obj as Component;

                if (parametersSaver.Component != null)
                {
                    // The check is on the exact type. A plain Composite is treated as a wrapper,
                    // so its children are placed one by one, while a SpecializedComposite or a
                    // leaf is placed as a whole.
                    if (parametersSaver.Component.GetType() == typeof(Composite))
                    {
                        foreach (Component component in (parametersSaver.Component as Composite).ComponetsList)
                        {
                            PutComponent(component, selectedComponent);
                        }
                    }
                    else
                        PutComponent(parametersSaver.Component, selectedComponent);
                }
                else
                {
                    MessageBox.Show(CanSnifferWPF.Properties.Resources.ImportParameterErrorMessage, CanSnifferWPF.Properties.Resources.ImportParameterError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Finds where an imported or pasted component belongs and adds it there. Nothing happens
        /// when selectedComponent is null. A selected leaf targets its parent, and a selected
        /// composite targets itself.
        /// </summary>
        private void PutComponent(Component addedComponent, Component selectedComponent)
        {
            Composite parent = null;
            if (selectedComponent != null)
            {
                if (selectedComponent is Leaf)
                    parent = selectedComponent.Parent;
                else if (selectedComponent is Composite)
                    parent = selectedComponent as Composite;

                if (addedComponent is Composite)
                {
                    // A typed composite climbs until the target's grandparent is null, which
                    // leaves the target one level under the root. Trace: with RX selected inside
                    // group G under root R, RX's grandparent R is not null so the target becomes
                    // G, and G's grandparent is null so the climb stops at G.
                    if (addedComponent is SpecializedComposite && (addedComponent as SpecializedComposite).Type != ParameterTypes.None)
                    {
                        while (parent != null && parent.Parent != null && parent.Parent.Parent != null)
                        {
                            parent = parent.Parent;
                        }
                    }
                    else
                    {
                        // Any other composite climbs all the way to the root.
                        while (parent != null && parent.Parent != null)
                        {
                            parent = parent.Parent;
                        }
                    }
                }

                // A parameter leaf must end up in the typed composite that matches its parameter's
                // type. Example: a Transmit leaf pasted onto an RX item first moves up to the
                // group and then into that group's TX child. When no such child exists, parent
                // becomes null.
                if (addedComponent is LeafWithParameter)
                {
                    ParameterTypes type = (addedComponent as LeafWithParameter).Parameter.Type;
                    if (parent is SpecializedComposite && (parent as SpecializedComposite).Type != ParameterTypes.None)
                    {
                        SpecializedComposite parentSpecializedComposite = parent as SpecializedComposite;
                        if (parentSpecializedComposite.Type != type)
                            parent = parentSpecializedComposite.Parent;
                    }

                    if (parent != null)
                        if (!(parent is SpecializedComposite) || (parent as SpecializedComposite).Type == ParameterTypes.None)
                            parent = (parent.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Type == type) as Composite);
                }

                // Leaves are never added directly under the root, while composites may go
                // anywhere. Any other case shows the import error.
                if (addedComponent != null && parent != null && (addedComponent is Composite || parent.Parent != null))
                {
                    // A typed composite is merged into a sibling of the same type when one exists.
                    // Its children are renamed to avoid clashes and added one at a time as
                    // separate undo steps. Without such a sibling, the composite is added whole.
                    if (addedComponent is SpecializedComposite && (addedComponent as SpecializedComposite).Type != ParameterTypes.None)
                    {
                        SpecializedComposite importedComposite = addedComponent as SpecializedComposite;
                        SpecializedComposite specializedComposite = parent.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Type == importedComposite.Type) as SpecializedComposite;

                        if (specializedComposite != null)
                            foreach (Component component in importedComposite.ComponetsList)
                            {
                                component.Name = CreateNameForNewComponent(component.Name, specializedComposite, component.GetType());
                                AddComponent(component, specializedComposite);
                            }
                        else
                        {
                            AddComponent(importedComposite, parent);
                        }
                        
                    }
                    else
                    {
                        // The name is made unique among siblings of the same kind before adding.
                        addedComponent.Name = CreateNameForNewComponent(addedComponent.Name, parent, addedComponent.GetType());
                        AddComponent(addedComponent, parent);
                    }
                }
                else
                {
                    ShowImportError();
                }
            }
        }

        private static void ShowImportError()
        {
            MessageBox.Show(CanSnifferWPF.Properties.Resources.ImportParameterErrorMessage, CanSnifferWPF.Properties.Resources.ImportParameterError, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The root has no Parent and so cannot be copied.
        /// </summary>
        private bool CanCopyExecute(object obj)
        {
            return obj is Component && (obj as Component).Parent != null;
        }

        private void CopyExecute(object obj)
        {
            Component component;
            if ((component = obj as Component) != null)
            {
                // Only a clone is stored, so later edits to the original do not change what gets
                // pasted.
                currentClipboardComponent = (CopiedElement = component.Clone());
            }
        }

        private bool CanPasteExecute(object obj)
        {
            return obj is Component && currentClipboardComponent != null;
        }

        private void PasteExecute(object obj)
        {
            // Cloning again here lets repeated pastes insert separate objects rather than the same
            // instance several times.
            PutComponent(currentClipboardComponent.Clone(), obj as Component);
        }

        private bool CanCutExecute(object obj)
        {
            return obj is Component && (obj as Component).Parent != null;
        }

        /// <summary>
        /// The removal is recorded in the undo history. The clipboard receives a clone taken after
        /// the removal.
        /// </summary>
        private void CutExecute(object obj)
        {
            Component component;
            if ((component = obj as Component) != null)
            {
                Composite parent = component.Parent;
                if (parent != null)
                {
                    RemoveComponent(component, parent);
                }
                currentClipboardComponent = (CopiedElement = component.Clone());
            }
        }

        private bool CanDeleteExecute(object obj)
        {
            // Leaves and None-type groups can be deleted. The root and the typed RX and TX
            // composites cannot.
            return obj is Component && (obj as Component).Parent != null && (!(obj is SpecializedComposite) || ((SpecializedComposite)obj).Type == ParameterTypes.None);
        }

        private void DeleteExecute(object obj)
        {
            // The default button is No, and answering No leaves the tree untouched.
            if(MessageBox.Show(CanSnifferWPF.Properties.Resources.ElementDeleteQuestion, CanSnifferWPF.Properties.Resources.AreYouSure, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
               return;

            Component component;
            if ((component = obj as Component) != null)
            {
                Composite parent = component.Parent;
                if (parent != null)
                {
                    RemoveComponent(component, parent);
                }
            }
        }

        private bool CanAddParameterExecute(object obj)
        {
            return obj is Component && (obj as Component).Parent != null;
        }

        private void AddReceiveParameterExecute(object obj)
        {
            AddParameter(obj, ParameterTypes.Receive);
        }

        private void AddTransmitParameterExecute(object obj)
        {
            AddParameter(obj, ParameterTypes.Transmit);
        }

        /// <summary>
        /// Resolves the typed composite that should hold the new parameter, then builds the
        /// parameter and adds it there. Trace with type Transmit and a leaf in RX selected: the
        /// parent starts as RX, and because Receive differs from Transmit and is not None, the
        /// target moves up to the group and then to its TX child. With a group selected, the second
        /// branch picks that group's child of the requested type. If no such child is found,
        /// nothing is added.
        /// </summary>
        private void AddParameter(object obj, ParameterTypes type)
        {
            Composite parent = null;
            if (obj is Composite) parent = obj as Composite;
            if (obj is Leaf) parent = (obj as Leaf).Parent;

            if (parent != null)
            {
                if (parent is SpecializedComposite && (parent as SpecializedComposite).Type != type && (parent as SpecializedComposite).Type != ParameterTypes.None)
                {
                    parent = parent.Parent;
                    if (parent != null)
                        parent = parent.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Type == type) as SpecializedComposite;
                }
                else if (!(parent is SpecializedComposite) || (parent as SpecializedComposite).Type != type)
                {
                    parent = parent.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Type == type) as SpecializedComposite;
                }
            }

            if (parent != null)
            {
                // The name only has to be unique among LeafWithParameter siblings in the target.
                string name = CreateNameForNewComponent(CanSnifferWPF.Properties.Resources.NewParameter, parent, typeof(LeafWithParameter));

                LeafWithParameter newComponent = new LeafWithParameter { Name = name };
                newComponent.Parameter.Type = type;
                // None and Receive get a single SystemInput variable. Transmit gets a Double user
                // input plus an output variable named "N".
                switch (type)
                {
                    case ParameterTypes.None:
                    case ParameterTypes.Receive:
                        newComponent.Parameter.FormulaInputItem = new FormulaInputItem(false) { NumberSystem = NumberSystems.Binary, Header = "00000000000b", IsUsed = true };

                        UserVariableConfig outputRX = newComponent.Parameter.FormulaInputItem.AddVariable();
                        outputRX.Mode = UserVariableConfig.VariableModes.SystemInput;

                        break;
                    case ParameterTypes.Transmit:
                        newComponent.Parameter.FormulaInputItem = new FormulaInputItem(false) { NumberSystem = NumberSystems.Binary, Header = "00000000000b", IsUsed = true };

                        UserVariableConfig input = newComponent.Parameter.FormulaInputItem.AddVariable();
                        input.Mode = UserVariableConfig.VariableModes.UserInput;
                        input.Type = UserVariableConfig.TypesEnum.Double;

                        UserVariableConfig output = newComponent.Parameter.FormulaInputItem.AddVariable();
                        output.Mode = UserVariableConfig.VariableModes.Output;
                        output.Name = "N";
                        output.AdditionalInfo = "n";
                        break;
                }
                AddComponent(newComponent, parent);
            }
        }

        /// <summary>
        /// A leaf whose parameter type is None passes CanAddCustomParameterExecute but adds nothing
        /// here.
        /// </summary>
        private void AddParameterExecute(object obj)
        {
            SpecializedComposite specializedComposite = obj as SpecializedComposite;
            LeafWithParameter leaf = obj as LeafWithParameter;

            if (specializedComposite != null && specializedComposite.Type != ParameterTypes.None)
            {
                AddParameter(specializedComposite, specializedComposite.Type);
            }
            if (leaf != null && leaf.Parameter.Type != ParameterTypes.None)
            {
                AddParameter(leaf, leaf.Parameter.Type);
            }
        }

        private bool CanAddCustomParameterExecute(object obj)
        {
            return ((obj is SpecializedComposite && (obj as SpecializedComposite).Type != ParameterTypes.None) || obj is LeafWithParameter);
        }

        private bool CanAddCompositeExecute(object obj)
        {
            return obj is Composite;
        }

        /// <summary>
        /// Creates a None-type group under the selected composite, then gives it RX and TX
        /// children. AddComponent must run first because it sets the group's Id, taken from the
        /// registry under the root or from the parent otherwise, and both children copy that Id.
        /// The children are added with Add directly, so they form no separate undo steps and are
        /// restored or removed together with the group.
        /// </summary>
        private void AddCompositeExecute(object obj)
        {
            Composite composite = obj as Composite;
            if (composite != null)
            {
                string name = CreateNameForNewComponent(CanSnifferWPF.Properties.Resources.NewGroup, composite, typeof(Composite));
                SpecializedComposite specializedComposite = new SpecializedComposite(ParameterTypes.None) { Name = name };
                AddComponent(specializedComposite, composite);
                specializedComposite.Add(new SpecializedComposite(ParameterTypes.Receive) { Name = "RX", Id = specializedComposite.Id });
                specializedComposite.Add(new SpecializedComposite(ParameterTypes.Transmit) { Name = "TX", Id = specializedComposite.Id });
            }
        }

        #endregion

        #region -Private Methods-

        /// <summary>
        /// Shared logic of the undo items. It holds the affected component, its parent and the id
        /// given to parameters and typed composites below it, where 0 means no id. Add and Remove
        /// are exact inverses, so undo and redo can alternate freely.
        /// </summary>
        private class ComponentAction
        {
            private Composite parent;
            private Component component;
            private uint id;

            public ComponentAction(Component component, Composite parent)
            {
                this.parent = parent;
                this.component = component;
            }

            public ComponentAction(Component component, Composite parent, uint id)
                : this(component, parent)
            {
                this.id = id;
            }

            protected void Add()
            {
                parent.Add(component);
                var spe = component as SpecializedComposite;
                // A top-level group is registered again here because Remove unregistered it. If
                // another group has taken its old id meanwhile, the registry hands out a new one.
                // The id field is updated before the subtree is walked.
                if (spe != null && spe.Type == ParameterTypes.None && parent.Parent == null)
                    id = CompositeIdManager.Instance.AssignId(spe);
                // Walks the subtree. Parameters get ids from ParameterIdManager, seeded with the
                // bytes of id when it is nonzero, and specialized composites take id as their Id.
                AssignId(component);
            }

            protected void Remove()
            {
                // Detaches the component first, then releases every parameter id in its subtree,
                // and finally frees a top-level group's registry entry.
                parent.Remove(component);
                DeAssignId(component);
                var spe = component as SpecializedComposite;
                if (spe != null && spe.Type == ParameterTypes.None && parent.Parent == null)
                {
                    CompositeIdManager.Instance.Unregister(spe);
                }
            }

            private void AssignId(Component component)
            {
                if (component is LeafWithParameter)
                {
                    if (id != 0)
                        ParameterIdManager.Instance.AssignId(((LeafWithParameter)component).Parameter, BitConverter.GetBytes(id));
                    else
                        ParameterIdManager.Instance.AssignId(((LeafWithParameter)component).Parameter);
                }
                else if (component is Composite)
                {
                    if (id != 0 && component is SpecializedComposite)
                        (component as SpecializedComposite).Id = id;
                    foreach (Component c in ((Composite)component).ComponetsList)
                    {
                        AssignId(c);
                    }
                }
            }

            private void DeAssignId(Component component)
            {
                if (component is LeafWithParameter)
                {
                    ParameterIdManager.Instance.RemoveParameter(((LeafWithParameter)component).Parameter);
                }
                else if (component is Composite)
                {
                    foreach (Component c in ((Composite)component).ComponetsList)
                        DeAssignId(c);
                }
            }
        }

        /// <summary>
        /// Redo performs the removal and Undo puts the component back.
        /// </summary>
        private class RemoveComponentUndoRedo : ComponentAction, IUndoRedoItem
        {
            public RemoveComponentUndoRedo(Component component, Composite composite) : base(component, composite) { }

            public RemoveComponentUndoRedo(Component component, Composite composite, uint id) : base(component, composite, id) { }
            public void Redo()
            {
                Remove();
            }

            public void Undo()
            {
                Add();
            }
        }

        /// <summary>
        /// Redo performs the insertion and Undo takes it out again.
        /// </summary>
        private class AddComponentUndoRedo : ComponentAction, IUndoRedoItem
        {
            public AddComponentUndoRedo(Component component, Composite composite) : base(component, composite) { }

            public AddComponentUndoRedo(Component component, Composite composite, uint id) : base(component, composite, id) { }
            public void Redo()
            {
                Add();
            }

            public void Undo()
            {
                Remove();
            }
        }

        private void RemoveComponent(Component component, Composite parent)
        {
            // The parent's Id is kept so that undoing the removal gives re-added parameters the
            // same seed id. A plain Composite parent yields 0.
            RemoveComponentUndoRedo removeComponentUndoRedo = new RemoveComponentUndoRedo(component, parent, parent is SpecializedComposite ? (parent as SpecializedComposite).Id : 0);
            removeComponentUndoRedo.Redo();
            undoRedoManager.Add(removeComponentUndoRedo);
        }

        /// <summary>
        /// Picks the id for the new subtree: a specialized composite placed directly under the root
        /// gets one from the registry, and anything under a specialized composite takes that
        /// parent's Id. The change is then run, recorded and sorted into place, and the view is
        /// pointed at it.
        /// </summary>
        private void AddComponent(Component component, Composite parent)
        {
            uint id = 0;

            if (parent.Parent == null && component is SpecializedComposite)
            {
                id = CompositeIdManager.Instance.AssignId(component as SpecializedComposite);
            }
            else if (parent is SpecializedComposite)
                id = (parent as SpecializedComposite).Id;

            AddComponentUndoRedo addComponentUndoRedo = new AddComponentUndoRedo(component, parent, id);
            addComponentUndoRedo.Redo();
            undoRedoManager.Add(addComponentUndoRedo);
            parent.Sort();
            // Assigning null before the real value makes bound controls receive a distinct change
            // even when the value was already the same object.
            ExpandedItem = null;
            ExpandedItem = parent;
            SelectedItem = null;
            SelectedItem = component;
        }

        /// <summary>
        /// Returns proposedName, or that name with the first free number appended. Example: if
        /// siblings named "X" and "X 1" exist, "X 1" and then "X 2" are tried and "X 2" is
        /// returned. Only siblings whose type is assignable to componentType count, and the lambda
        /// rereads actualName on each pass.
        /// </summary>
        private string CreateNameForNewComponent(string proposedName, Composite composite, Type componentType)
        {
            string actualName = proposedName;
            int n = 1;
            while (composite.ComponetsList.FirstOrDefault(x => componentType.IsAssignableFrom(x.GetType()) && x.Name == actualName) != null)
                actualName = proposedName + " " + (n++);
            return actualName;
        }

        #endregion

        #region -INotyfication-

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when any handler is attached.
        /// </summary>
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
