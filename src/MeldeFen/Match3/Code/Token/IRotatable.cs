namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// A token the designer turns a quarter step at a time.
    /// </summary>
    public interface IRotatable
    {
        void Rotate();
    }
}
