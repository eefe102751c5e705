/*
 * Keeps one process-wide registry that maps 32-bit ids to SpecializedComposite objects. AssignId
 * keeps an id the object already holds when it can and otherwise draws a random unused one and
 * writes it back to the object. Unregister and Clear drop entries, so ids can be handed out again.
 */
using System;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    /// <summary>
    /// Class responsible for maintaining IDs associated with specialized composites.
    /// </summary>
    public class CompositeIdManager
    {
        private static CompositeIdManager instance =
            new CompositeIdManager();

        public static CompositeIdManager Instance
        {
            get
            {
                return instance;
            }
        }

        private Dictionary<uint, SpecializedComposite> composites = new Dictionary<uint, SpecializedComposite>();

        private CompositeIdManager()
        {
        }

        /// <summary>
        /// Assigns ID to specialized composite object.
        /// </summary>
        /// <returns>ID assigned to this specialized composite object</returns>
        public uint AssignId(SpecializedComposite specializedComposite)
        {
            SpecializedComposite composite;
            // Id 0 means no id yet. An object already stored under its own id just gets it back,
            // so repeated calls add no second entry.
            if (specializedComposite.Id != 0 && composites.TryGetValue(specializedComposite.Id, out composite) && composite == specializedComposite)
            {
                return specializedComposite.Id;
            }
            else if (specializedComposite.Id != 0 && !composites.ContainsKey(specializedComposite.Id))
            {
                // A nonzero id that nobody holds is adopted unchanged.
                composites.Add(specializedComposite.Id, specializedComposite);
                return specializedComposite.Id;
            }
            else
            {
                // Reached when Id is 0 or when a different object holds the id. Four random bytes
                // are drawn and read as a uint, and this repeats until the value is not a key in
                // the map.
                Random r = new Random();
                UInt32 id;
                byte[] idBytes = new byte[4];
                do
                {
                    r.NextBytes(idBytes);
                    id = BitConverter.ToUInt32(idBytes, 0);
                }
                while (composites.ContainsKey(id));
                // The object's Id is overwritten, so an object whose id clashed leaves with a new
                // one.
                specializedComposite.Id = id;
                composites.Add(id, specializedComposite);
                return id;
            }
        }

        public void Unregister(SpecializedComposite specializedComposite)
        {
            // Removal goes by the object's current Id only and does not check which object is
            // stored under it.
            composites.Remove(specializedComposite.Id);
        }

        public void Clear()
        {
            composites.Clear();
        }
    }
}
