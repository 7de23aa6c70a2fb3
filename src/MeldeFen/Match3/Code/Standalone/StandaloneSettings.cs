/*
 * Holds the settings for a standalone run: the puzzle name and data path plus display flags; no
 * behaviour here.
 */
using MeldeFen.Match3.Code.Core;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Standalone {
    public class StandaloneSettings {
        public string PuzzleName;
        public string PuzzlesPersistentDataPath;
        public bool LoadColors;
        public bool ShowLocks;
        public bool HideEditorHelpers;
    }
}
