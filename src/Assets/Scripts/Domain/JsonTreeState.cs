using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// The tree: what is fixed on each floor, and the cats living there.
    /// </summary>
    [Serializable]
    public class JsonTreeState
    {
        /// <summary>
        /// A floor gets its entry with its first fix, so the keys are the floors opened so far, in
        /// the order they were opened.
        /// </summary>
        public Dictionary<string, JsonFloorState> FloorStates = new Dictionary<string, JsonFloorState>();

        /// <summary>
        /// The first entry is the tree's own cat, which lives on the active floor; the cats invited
        /// later each have a floor of their own.
        /// </summary>
        public List<BlackieInTreeJson> Evdero = new List<BlackieInTreeJson> { new BlackieInTreeJson() };

        public List<string> GetOpenFloorKeys()
        {
            return FloorStates.Keys.ToList();
        }

        /// <summary>
        /// Open floors no cat lives on yet, first opened first.
        /// </summary>
        public List<string> GetEmptyFloorKeys()
        {
            return GetOpenFloorKeys().Where(key => Evdero.All(cat => cat.RoomKey != key)).ToList();
        }
    }
}
