using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token.Collectable
{
    /// <summary>
    /// A goal picture whose collectable mechanic sits behind it rather than on it.
    /// </summary>
    public interface IColleclableHolder
    {
        ICollectableMechanic Collectable { get; }
    }
}
