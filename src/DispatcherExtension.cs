/*
 * Runs actions on the WPF application's thread: Invoke waits for the action (callers read its
 * results right after), BeginInvoke does not. Without a running WPF application (tests, tools) the
 * action runs at once on the calling thread, except an action that only serves the user interface
 * (InvokeIfApplicationRuns), which is left out. Every touch of a WPF type sits in a method of its
 * own, so this class also works where WPF cannot be loaded.
 */
namespace CanSnifferWPF
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Threading;

    public static class DispatcherExtension
    {
        private static bool wpfMissing;

        public static void InvokeIfRequired(this Action action)
        {
            if (ApplicationRuns())
                InvokeOnApplication(action, false);
            else
                action();
        }

        public static void BeginInvokeIfRequired(this Action action)
        {
            if (ApplicationRuns())
                InvokeOnApplication(action, true);
            else
                action();
        }

        /// <summary>
        /// For an action that only serves the user interface (the wait cursor): run on the
        /// application's thread, and left out when no WPF application runs.
        /// </summary>
        public static void InvokeIfApplicationRuns(this Action action)
        {
            if (ApplicationRuns())
                InvokeOnApplication(action, false);
        }

        public static void InvokeIfRequired<T>(this BatchingObservableCollection<T> collection, Action action)
        {
            InvokeIfRequired(action);
        }

        public static void InvokeIfRequired(this DispatcherObject dispatcherObject, Action action)
        {
            if (dispatcherObject.CheckAccess())
                action();
            else
                dispatcherObject.Dispatcher.Invoke(action);
        }

        internal static bool ApplicationRuns()
        {
            if (wpfMissing)
                return false;
            try
            {
                return ApplicationDispatcher() != null;
            }
            catch (Exception e) when (e is IOException || e is TypeLoadException)
            {
                wpfMissing = true;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ApplicationDispatcher()
        {
            return System.Windows.Application.Current?.Dispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeOnApplication(Action action, bool asynchronous)
        {
            Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else if (asynchronous)
                dispatcher.BeginInvoke(action);
            else
                dispatcher.Invoke(action);
        }
    }
}
