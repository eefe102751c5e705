/*
 * A list extension that connects items implementing IFrameGetable<T> to a shared frame source.
 * Adding such an item subscribes its GetFrames to FramesReceived, and removing it unsubscribes, so
 * only items currently in the list receive frames. Other items are ignored.
 */
using System.Collections.Generic;
using OblaLia.CommunicationClassLibrary;
using Calmelia.CanSnifferModel;
namespace CanSnifferWPF
{
    public class FrameGetableExtension<T> : IListExtendable
    {
        private IFrameDeliverable<T> frameDeliverable;

        public FrameGetableExtension(IFrameDeliverable<T> frameDeliverable)
        {
            this.frameDeliverable = frameDeliverable;
        }

        public void PerformDeleteAction(object item, IEnumerable<object> currentItems)
        {
            if (item is IFrameGetable<T>)
                frameDeliverable.FramesReceived -= (item as IFrameGetable<T>).GetFrames;
        }

        public void PerformAddAction(object item, IEnumerable<object> currentItems)
        {
            if (item is IFrameGetable<T>)
                frameDeliverable.FramesReceived += (item as IFrameGetable<T>).GetFrames;
        }
    }
}
