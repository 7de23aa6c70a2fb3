namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// A token whose own content the designer steps up or down; only the sign of value matters.
    /// </summary>
    public interface ICanChangeContent
    {
        void ChangeValue(int value);
    }
}
