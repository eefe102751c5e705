/*
 * A list extension that ties each ISendRunner in the list to a shared timer manager. Adding a
 * runner hooks its Run to Elapsed, and removing it unhooks it, so only runners in the list run on
 * each tick.
 */
using System;
using System.Collections.Generic;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class SendRunnerExtension : IListExtendable
    {
        private ITimeManagable timerManager;

        public SendRunnerExtension(ITimeManagable timerManager)
        {
            this.timerManager = timerManager;
        }


        #region IListExtendable Members

        public void PerformDeleteAction(object item, IEnumerable<object> currentItems)
        {
            ISendRunner runner = item as ISendRunner;
            if (runner != null)
            {
                // A freshly built delegate matches the one added earlier, because delegate
                // equality compares the target and the method.
                timerManager.Elapsed -= new EventHandler<TimeEventArgs>(runner.Run);
            }
        }

        public void PerformAddAction(object item, IEnumerable<object> currentItems)
        {
            ISendRunner runner = item as ISendRunner;
            if (runner != null)
            {
                timerManager.Elapsed += new EventHandler<TimeEventArgs>(runner.Run);
            }
        }

        #endregion
    }
}
