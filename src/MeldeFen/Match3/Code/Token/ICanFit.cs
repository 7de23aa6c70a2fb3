using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// A collectable that belongs to one of several goals of the same type, for example a token
    /// colour among several collect goals.
    /// </summary>
    public interface ICanFit
    {
        bool FitWith(PuzzleTargetInst puzzleTarget);

        /// <summary>
        /// Makes a new goal fit this collectable.
        /// </summary>
        void SetUpTarget(PuzzleTargetInst target);
    }
}
