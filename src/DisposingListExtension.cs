/*
 * A list extension that disposes every removed item implementing IDisposable and does nothing on
 * add, so removing a disposable item from the list also ends its use.
 */
using System;
using System.Collections.Generic;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class DisposingListExtension : IListExtendable
    {
        #region IListExtendable Members

        public void PerformDeleteAction(object item, IEnumerable<object> currentItems)
        {
            if (item is IDisposable)
                (item as IDisposable).Dispose();
        }

        public void PerformAddAction(object item, IEnumerable<object> currentItems)
        {
            
        }

        #endregion IListExtendable Members
    }
}
