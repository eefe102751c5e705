/*
 * Carries the DesignerItem involved in an event to its subscribers; the item is fixed at
 * construction and exposed read-only.
 */
using System;

namespace CanSnifferWPF
{
    /// <summary>
    /// Parameters sent to menu manager on event
    /// </summary>
    public class DesignerItemEventArgs:EventArgs
    {
        private DesignerItem designerItem;

        /// <summary>
        /// Selected item
        /// </summary>
        public DesignerItem DesignerItem { get { return this.designerItem; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="designerItem"></param>
        public DesignerItemEventArgs(DesignerItem designerItem)
        {
            // Stored as given; a null item is accepted and passed on unchanged.
            this.designerItem = designerItem;
        }
    }
}
