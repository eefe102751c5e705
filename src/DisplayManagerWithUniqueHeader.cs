/*
 * Keeps one display row per frame header and frame source. Incoming frames are merged into a
 * working list that is the master copy, and the bound collection is kept as its mirror. A frame
 * with an unseen key is appended, which forces a sort of the working list and a full rebuild of
 * the bound collection in one batch. A frame with a known key replaces its row, and only the
 * positions recorded in the changed-index list are copied across. The derived class also tells
 * decorated frames apart by the values of named additional properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calmelia.CanSnifferModel;
using System.Windows;
using System.Threading;

namespace CanSnifferWPF
{
    public class DisplayManagerWithUniqueHeader : DisplayManager<FrameLLC>
    {
        /// <summary>
        /// After each AddFrames call this holds the same elements in the same order as
        /// auxiliaryList, so changed rows can be copied across by index.
        /// </summary>
        protected BatchingObservableCollection<FrameCanData> data;
        protected List<FrameCanData> auxiliaryList;
        /// <summary>
        /// Positions in auxiliaryList replaced during the current AddFrames call, with no
        /// duplicates.
        /// </summary>
        protected List<int> changedIndex;

        public override IEnumerable<FrameLLC> Data
        {
            get { return data;     }
        }

        protected override void AddFrames(List<object> values)
        {
            // The list covers only this call, so rows replaced in earlier calls are not copied
            // again.
            changedIndex.Clear();
            bool needToSort = false;
            foreach (object v in values)
                if (v is FrameCanData)
                    needToSort |= ManageFrame(v as FrameCanData);


            // needToSort is true when at least one frame created a new row. New rows are appended
            // unordered, so a sort and a full rebuild are needed to place them.
            if (needToSort)
                Sort(false);

            // Records whether a caller already opened a batch, so the batch is ended here only if
            // this method opened it.
            bool wasInBatchupdate = data.InBatchUpdate;
            if (needToSort)
            {
                if(!data.InBatchUpdate)
                    data.BatchUpdate();
                data.Clear();
                foreach (FrameCanData f in auxiliaryList)
                {
                    data.Add(f);
                }
                if (!wasInBatchupdate)
                    data.InvokeIfRequired(() => { data.EndBatch(); });
                    
            }
            else
            {
                // Only replaced rows are copied. With no batch open the copy is marshalled through
                // InvokeIfRequired; inside a batch it runs on the calling thread.
                if(!data.InBatchUpdate)
                    data.InvokeIfRequired(() => { 
                        foreach (int i in changedIndex)
                        {
                            data[i] = auxiliaryList[i];
                        } 
                    });
                else
                {
                    foreach (int i in changedIndex)
                    {
                        data[i] = auxiliaryList[i];
                    } 
                }
                // Each update-only pass blocks the calling thread for 250 ms, so such passes run
                // at most about four times a second per thread.
                Thread.Sleep(250);
            }
        }

        protected override void ClearData()
        {
        }

        protected override void ResetData()
        {
            // An open batch is ended before clearing and reopened afterwards, so a caller that was
            // batching stays batching.
            bool wasInbatch = data.InBatchUpdate;
            if (wasInbatch)
                data.InvokeIfRequired(() => { data.EndBatch(); });
            data.InvokeIfRequired(() => { data.Clear(); });
            auxiliaryList.Clear();
            this.changedIndex.Clear();

            if (wasInbatch)
                data.InvokeIfRequired(() => { data.BatchUpdate(); });
        }

        protected override void EndBatch()
        {
            data.InvokeIfRequired(() => { data.EndBatch(); });
        }

        protected override void BatchUpdate()
        {
            // Starts a batch only when none is open, so repeated calls open just one batch.
            if (!data.InBatchUpdate)
                data.InvokeIfRequired(() => { data.BatchUpdate(); });
        }

        protected override void InitializeData()
        {
            data = new BatchingObservableCollection<FrameCanData>();
            auxiliaryList = new List<FrameCanData>();
            changedIndex = new List<int>();
        }

        protected virtual bool ManageFrame(FrameCanData frame)
        {
            FrameCanData existingElement;
            int i = 0;
            // The predicate counts every non-matching row before the first match, and
            // FirstOrDefault stops there, so i ends as the index of the match. For rows A, B, C
            // and a frame matching B, A raises i to 1 and B matches, so row 1 is replaced. A match
            // updates the row in place and returns false; no match appends the frame and returns
            // true.
            if ((existingElement = auxiliaryList.FirstOrDefault(x => { if (x.Header.SequenceEqual(frame.Header) && x.FrameSource == frame.FrameSource) return true; else { i++; return false; } })) != null)
            {
                auxiliaryList[i] = frame;
                if (!changedIndex.Contains(i))
                    changedIndex.Add(i);
                return false;
            }
            else
            {
                auxiliaryList.Add(frame);
                return true;
            }
        }
        protected virtual void Sort(bool endBatch)
        {
            // Orders by header length first, then compares elements from the last index down, so
            // the last element weighs most. Headers [1, 2] and [2, 1] differ first at index 1,
            // where 2 > 1, so [1, 2] sorts after [2, 1]. A two-element header always comes before
            // a four-element one.
            auxiliaryList.Sort((x, y) => 
            {
                if (x.Header.Length != y.Header.Length)
                    return x.Header.Length - y.Header.Length;
                for(int i = x.Header.Length-1; i >=0; i--)
                {
                    if (x.Header[i] > y.Header[i])
                        return 1;
                    else if (x.Header[i] < y.Header[i])
                        return -1;
                }
                return 0;
            });
        }
    }

    public class DisplayManagerWithUniqueHeaderWithAdditionalPropertiesDistinguishing : DisplayManagerWithUniqueHeader
    {
        /// <summary>
        /// Names of the additional properties that must all match for a decorated frame to reuse a
        /// row.
        /// </summary>
        private List<string> additionalProperties = new List<string>();
        public DisplayManagerWithUniqueHeaderWithAdditionalPropertiesDistinguishing(params string[] additionalProperties)
        {
            this.additionalProperties.AddRange(additionalProperties);
        }

        protected override bool ManageFrame(FrameCanData frame)
        {
            if (frame is FrameCanDataDecorator)
            {
                // Candidates share the header; frame source is not compared on this path.
                IEnumerable<FrameCanData> frames = auxiliaryList.Where(x => x.Header.SequenceEqual(frame.Header));
                foreach (FrameCanData existingFrame in frames)
                {
                    // Undecorated rows with the same header are passed over, so a decorated frame
                    // never replaces one.
                    if(existingFrame is FrameCanDataDecorator)
                    {
                        bool sameProperties = true;
                        foreach (string s in additionalProperties)
                        {
                            object first; object second;
                            // A frame that lacks any listed property, or has a differing value,
                            // does not match. With property Node, an incoming Node 3 replaces the
                            // row holding Node 3, while Node 4 gets a new row. With no names
                            // listed, the first decorated row with the same header matches.
                            if(!(frame as FrameCanDataDecorator).AdditionalProperties.TryGetValue(s, out first)
                                ||  !(existingFrame as FrameCanDataDecorator).AdditionalProperties.TryGetValue(s, out second)
                                ||  !first.Equals(second))
                            {
                                sameProperties = false;
                                break;
                            }
                        }
                        if (sameProperties)
                        {
                            int index = auxiliaryList.IndexOf(existingFrame);
                            auxiliaryList[index] = frame;
                            if (!changedIndex.Contains(index))
                                changedIndex.Add(index);
                            return false;
                        }

                    }
                }

                auxiliaryList.Add(frame);
                return true;
            }
            else return base.ManageFrame(frame);
            
        }

        protected override void Sort(bool endBatch)
        {
            base.Sort(endBatch);
        }
    }
}
