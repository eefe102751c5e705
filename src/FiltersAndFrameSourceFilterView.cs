/*
 * A frame passes when its source equals the selected FrameSource, or the selection is All. It must
 * then also be accepted by the software filter manager whenever a filter type is set and at least
 * one filter is in use. Anything that is not a frame is hidden.
 */
using Calmelia.CanSnifferModel;
using System.Linq;
using System.Linq.Expressions;

namespace CanSnifferWPF
{
    public class FiltersAndFrameSourceFilterView : DefaultFilterView
    {
        public FiltersAndFrameSourceFilterView() : base() { }

        private FrameSources frameSource;
        public FrameSources FrameSource
        {
            get { return frameSource; }
            set
            {
                // Changing the source runs filtering again over the whole view.
                frameSource = value;
                Update();
                OnPropertyChanged("FrameSource");
            }
        }

        private SoftwareFiltersManager softwareFilterManager;
        public SoftwareFiltersManager SoftwareFilterManager
        {
            private get { return softwareFilterManager; }
            // Setting the manager does not refilter. It must be assigned before the view filters,
            // because DoFiltering reads it for every frame whose source matches.
            set { softwareFilterManager = value; }
        }

        public override void Update()
        {
            base.Update();
        }
        public override bool DoFiltering(object item)
        {
            if (item is FrameCanData)
            {
                FrameCanData frame = item as FrameCanData;

                if ((FrameSource == FrameSources.All || frame.FrameSource == FrameSource))
                {
                    if (SoftwareFilterManager.FilterType != SoftwareFilterType.None
                        && SoftwareFilterManager.Filters.Any(x => x.IsUsed))
                        return SoftwareFilterManager.FilterFrame(frame);
                    else
                        return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
    }
}
