namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// A reversible change made while a line is drawn.
    /// </summary>
    public interface ITokenAction
    {
        void Do();

        void Undo();
    }
}
