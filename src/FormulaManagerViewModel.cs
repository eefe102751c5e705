/*
 * Exposes a FormulaManager's formula items to the view, with add, delete, check-all and
 * uncheck-all commands, and counts how many items are in use. Each command works directly on
 * FormulaManager.FormulaItems, so the view sees changes through that collection and not through a
 * copy held here. The counter built in the constructor watches the same collection and has to be
 * released through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Calmelia.CanSnifferFormula;
using CanSnifferWPF.Properties;
using System.Collections.Specialized;

namespace CanSnifferWPF
{
    public class FormulaManagerViewModel:IDisposable
    {
        FormulaManager formulaManager;

        RelayCommand deleteCommand;
        RelayCommand addCommand;
        RelayCommand checkAllCommand;
        RelayCommand uncheckAllCommand;

        //Дубликатор INotifyCollectionChanged, предоставляющий информацию о количестве используемых формул
        ActiveModuleCounter activeFormulaModuleCounter;

        bool disposed;
        public FormulaManagerViewModel(FormulaManager formulaManager)
        {
            this.formulaManager = formulaManager;
            // The counter gets the item collection cast to INotifyCollectionChanged and the
            // property path FormulaInputItem.IsUsed, so it follows the same flag that the
            // check-all and uncheck-all commands write.
            this.ActiveFormulaModuleCounter = new ActiveModuleCounter(this.formulaManager.FormulaItems as INotifyCollectionChanged, "FormulaInputItem.IsUsed");
            this.deleteCommand = new RelayCommand(this.DeleteCommandExecute);
            this.addCommand = new RelayCommand(this.AddCommandExecute);
            this.checkAllCommand = new RelayCommand(this.CheckAllCommandExecute);
            this.uncheckAllCommand = new RelayCommand(this.UncheckAllCommandExecute);
        }

        public FormulaManager FormulaManager
        {
            get
            {
                return this.formulaManager;
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
        }

        public RelayCommand AddCommand
        {
            get
            {
                return this.addCommand;
            }
        }

        public RelayCommand CheckAllCommand
        {
            get
            {
                return this.checkAllCommand;
            }
        }

        public RelayCommand UncheckAllCommand
        {
            get
            {
                return this.uncheckAllCommand;
            }
        }

        public ActiveModuleCounter ActiveFormulaModuleCounter 
        {
            get => this.activeFormulaModuleCounter;
            private set => this.activeFormulaModuleCounter = value;
        }

        private void UncheckAllCommandExecute(object obj)
        {
            // Each item is explicitly cast in the foreach, so an entry that is not a
            // FormulaReceiveFrameCalculationItem throws InvalidCastException instead of being
            // skipped.
            foreach (FormulaReceiveFrameCalculationItem item in this.formulaManager.FormulaItems)
            {
                item.FormulaInputItem.IsUsed = false;
            }
        }

        private void CheckAllCommandExecute(object obj)
        {
            foreach (FormulaReceiveFrameCalculationItem item in this.formulaManager.FormulaItems)
            {
                item.FormulaInputItem.IsUsed = true;
            }
        }

        private void AddCommandExecute(object obj)
        {
            this.formulaManager.Add(new FormulaInputItem(true));
        }

        private void DeleteCommandExecute(object obj)
        {
            // Arguments of any other type, including null, are ignored.
            if (obj is FormulaReceiveFrameCalculationItem)
            {
                var value = obj as FormulaReceiveFrameCalculationItem;
                // Confirmation is asked only when at least one of Data, Header or Formula is
                // non-empty. An item whose three fields are all null or empty is removed at once.
                if (value.FormulaInputItem.Data != null && value.FormulaInputItem.Data != string.Empty ||
                    value.FormulaInputItem.Header != null && value.FormulaInputItem.Header != string.Empty ||
                    value.FormulaInputItem.Formula != null && value.FormulaInputItem.Formula != string.Empty)
                {
                    // No is the default button, so accepting the default keeps the item.
                    if (MessageBox.Show(Resources.ElementDeleteQuestion, Resources.AreYouSure, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No) return;
                }
                this.formulaManager.Remove(value);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing, so the counter is released only
            // once.
            if (this.disposed) return;
            if (disposing)
            {
                this.ActiveFormulaModuleCounter.Dispose();
            }

            this.disposed = true;
        }
    }
}
