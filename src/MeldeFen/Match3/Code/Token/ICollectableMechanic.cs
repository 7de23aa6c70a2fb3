using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// Something on the board that counts toward a goal of this type.
    /// </summary>
    public interface ICollectableMechanic
    {
        PuzzleTargetType PuzzleTargetType { get; }
    }
}
