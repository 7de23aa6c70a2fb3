namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// A collectable whose goal amount stays within [min, max] when the designer raises it.
    /// </summary>
    public interface IClampedCollectable
    {
        int[] GetClampRange();
    }
}
