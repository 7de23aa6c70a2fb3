namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    /// <summary>
    /// A mechanic measured by one level; the holder's indexer reads and writes it.
    /// </summary>
    public interface IIntMechanic : IMechanic
    {
        int IntValue { get; set; }
    }
}
