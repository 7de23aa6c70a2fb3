namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// The designers' control of the board, made by M3Core.Init next to the core's other
    /// controllers. The level editor's commands themselves go through M3EditorUtils.
    /// </summary>
    public class EditorControl
    {
        private readonly M3Core _m3Core;

        public EditorControl(M3Core m3Core)
        {
            _m3Core = m3Core;
        }
    }
}
