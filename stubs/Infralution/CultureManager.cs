/*
 * Replacement of the outside localisation library (Infralution.Localization.Wpf): the one place
 * that sets the program's UI culture and tells the resource-backed texts to read themselves again.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    public static class CultureManager
    {
        /// <summary>
        /// Raised after UICulture has been set.
        /// </summary>
        public static event EventHandler UICultureChanged;

        /// <summary>
        /// Setting it makes the culture the current thread's UI culture and the default UI culture
        /// of threads started later, so resource lookups use it, and then raises UICultureChanged.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                UICultureChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
