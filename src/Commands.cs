/*
 * Holds command and control helpers for WPF views. MyCommand wraps a plain or a parameter-taking
 * action with an optional plain or parameter-taking predicate; its CanExecuteChanged fires only
 * when FireCanExecutedChanged is called. RelayCommand wraps one action and predicate and forwards
 * CanExecuteChanged to CommandManager.RequerySuggested, so WPF requeries it by itself.
 * AutoUncheckedToggleButton drops its checked state on focus loss, and ListViewWithScrolledItem
 * scrolls to whatever item is bound to ScrolledItem.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class MyCommand : ICommand
    {
        /// <summary>
        /// Each constructor sets at most one action field and one predicate field; the other of
        /// each pair stays null.
        /// </summary>
        Action execute;
        Action<object> executeWithObject;

        Func<bool> canExecute;
        Func<object, bool> canExecuteWithObject;

        public MyCommand(Action execute)
        {
            this.execute = execute;
        }

        public MyCommand(Action<object> execute)
        {
            this.executeWithObject = execute;
        }

        public MyCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
        public MyCommand(Action execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecuteWithObject = canExecute;
        }
        public MyCommand(Action<object> execute, Func<bool> canExecute)
        {
            this.executeWithObject = execute;
            this.canExecute = canExecute;
        }
        public MyCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.executeWithObject = execute;
            this.canExecuteWithObject = canExecute;
        }

        /// <summary>
        /// Example: built with a Func&lt;object, bool&gt; predicate and called with a null
        /// parameter, this returns true without consulting the predicate. A non-null parameter uses
        /// the object predicate first, then the parameterless one, and true if neither exists.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (canExecute == null && canExecuteWithObject == null)
            {
                return true;
            }
            else
            {
                if (parameter != null && canExecuteWithObject != null)
                {
                    return canExecuteWithObject(parameter);
                }
                else if (canExecute != null) return canExecute();
                else return true;
            }
        }


        public event EventHandler CanExecuteChanged;


        /// <summary>
        /// The parameter-taking action wins when set and receives the parameter even if it is null.
        /// </summary>
        public void Execute(object parameter)
        {
            if (executeWithObject != null)
                executeWithObject(parameter);
            else if (execute != null)
                execute();
        }

        /// <summary>
        /// Nothing else raises CanExecuteChanged, so callers must invoke this whenever the state
        /// behind canExecute changes. The raise goes through DispatcherExtension.InvokeIfRequired.
        /// </summary>
        public void FireCanExecutedChanged()
        {
            var handler = CanExecuteChanged; // copy of reference keeps tread safety
            if (handler != null)
                DispatcherExtension.InvokeIfRequired(new Action(() => handler(this, EventArgs.Empty)));
        }
    }

    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Rejecting a null action here is why Execute can call _execute without a check.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // No predicate means the command can always execute, whatever the parameter.
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight to RequerySuggested, which WPF raises on input and focus
            // changes, so bound controls requery CanExecute without manual calls.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion // ICommand Members
    }

    // http://social.msdn.microsoft.com/Forums/en/wpf/thread/996f2556-db77-4b21-8c60-06d61157e583
    /// <summary>Toggle button that unchecks itself
    /// when it loses focus</summary>
    public class AutoUncheckedToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        #region Overrides

        ///<summary>Unchecks this button when it loses focus</summary>
        protected override void OnLostFocus(System.Windows.RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // Writes only when checked, so an already unchecked button raises no extra Unchecked
            // event.
            if (IsChecked.Value) IsChecked = false;
        }
        #endregion Overrides
    }

    // http://stackoverflow.com/questions/354849/scrollintoview-for-listview
    public class ListViewWithScrolledItem : System.Windows.Controls.ListView
    {
        public object ScrolledItem
        {
            get { return this.GetValue(ScrolledItemProperty); }
            set { this.SetValue(ScrolledItemProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ScrolledItemProperty =
            System.Windows.DependencyProperty.Register(
            "ScrolledItem",
            typeof(Object),
            typeof(ListViewWithScrolledItem),
            new System.Windows.FrameworkPropertyMetadata(null,
            new System.Windows.PropertyChangedCallback(ScrolledItemChangedCallback)));

        private static void ScrolledItemChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null ScrolledItem does nothing. Scrolling also needs an IList ItemsSource, the
            // item to be in it, and more than one item.
            System.Windows.Controls.ListView listView = d as System.Windows.Controls.ListView;
            int index = 0;
            if (e.NewValue != null)
            {
                System.Collections.IList iList = listView.ItemsSource as System.Collections.IList;
                // The index comes from ItemsSource but is applied to Items, so both must list
                // items in the same order; example: source [a, b, c] with ScrolledItem c gives
                // index 2 and scrolls to Items[2].
                if (iList != null && (index = iList.IndexOf(e.NewValue)) >= 0 && listView.Items.Count > 1)
                {
                    listView.ScrollIntoView(listView.Items[index]);
                }
            }
        }
    }
}
