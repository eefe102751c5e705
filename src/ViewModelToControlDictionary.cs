/*
 * Static lookup from a control type to the view model type paired with it; it holds one entry.
 */
using System;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    public static class ViewModelToControlDictionary
    {
        public static readonly Dictionary<Type, Type> Dictionary = new Dictionary<Type, Type>()
        {
            { typeof(TextValueControl), typeof(BasicDashboardControlViewModel) },

        };
    }
}
