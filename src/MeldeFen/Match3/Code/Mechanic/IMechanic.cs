using Assets.Scripts.Json;

namespace MeldeFen.Match3.Code.Mechanic
{
    /// <summary>
    /// One mechanic of a token or cell, kept by its holder under its key (see MECH). The holder
    /// asks it about pops and containment, saves and loads it through JsonArgs, and forwards the
    /// designer's editing keys to it.
    /// </summary>
    public interface IMechanic
    {
        /// <summary>
        /// Called when the holder is popped; false keeps the holder on the board.
        /// </summary>
        bool OnPop();

        /// <summary>
        /// Above 0 while the mechanic holds its token, so the token is not free.
        /// </summary>
        int ContainerLevel();

        /// <summary>
        /// Resets the mechanic to its empty state and removes its view.
        /// </summary>
        void Clear();

        void LoadArgs(JsonArgs args);

        void SetArgs(JsonArgs args);

        /// <summary>
        /// The key to list in JsonArgs.mechanics when the mechanic's args do not name it, or null.
        /// </summary>
        string SaveThisMechanicArgsImplicitly();

        void Toggle();

        void ShiftToggle();

        void OnShiftPlus();

        void OnShiftMinus();

        void OnCtrlPlus();

        void OnCtrlMinus();

        /// <summary>
        /// Turns the mechanic a quarter step; false when it has no direction to turn.
        /// </summary>
        bool Rotate();
    }
}
