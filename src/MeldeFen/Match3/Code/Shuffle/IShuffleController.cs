using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Shuffle {
    /// <summary>
    /// Shows a reshuffle: called once before, once per moved token, and once after.
    /// </summary>
    public interface IShuffleController {
        void OnShuffleStart();

        void MoveToken(AbstractToken token);

        void OnShuffleComplete();
    }
}
