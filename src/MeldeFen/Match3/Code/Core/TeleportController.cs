/*
 * Pairs teleport entry and exit cells by their teleport number into TeleporterNode records,
 * rebuilt from the core's cells on each UpdateTeleports call.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Teleporter;

namespace MeldeFen.Match3.Code.Core
{
    public class TeleportController
    {
        /// <summary>
        /// Keyed by teleport number; a node's In and Out are set independently.
        /// </summary>
        readonly Dictionary<int, TeleporterNode> _teleporters = new Dictionary<int, TeleporterNode>();
        private readonly M3Core _m3Core;

        public TeleportController(M3Core m3Core)
        {
            _m3Core = m3Core;
        }
        
        public Dictionary<int, TeleporterNode> Teleporters => _teleporters;

        public void UpdateTeleports()
        {
            // Clearing first drops pairs whose cells are gone.
            Clear();

            var teleEnters = _m3Core.Cells.Values.Where(c => c["TeleportEntry"] > 0).ToList();
            foreach (var teleEnter in teleEnters)
            {
                int teleportNumber = teleEnter.GetMechanic<TeleportCellIntMechanic>().TeleportNumber;
                // A number found only on an entry leaves Out unset, and vice versa. If several
                // cells share a number and role, the last one enumerated wins.
                if (!_teleporters.ContainsKey(teleportNumber))
                {
                    _teleporters.Add(teleportNumber, new TeleporterNode());
                }
                _teleporters[teleportNumber].In = teleEnter;
            }
            // A cell flagged as both entry and exit fills both sides of its node.
            var teleExits = _m3Core.Cells.Values.Where(c => c["TeleportExit"] > 0).ToList();
            foreach (var teleExit in teleExits)
            {
                int teleportNumber = teleExit.GetMechanic<TeleportCellIntMechanic>().TeleportNumber;
                if (!_teleporters.ContainsKey(teleportNumber))
                {
                    _teleporters.Add(teleportNumber, new TeleporterNode());
                }
                _teleporters[teleportNumber].Out = teleExit;
            }
        }
        public void Clear()
        {
            _teleporters.Clear();
        }
    }
}
