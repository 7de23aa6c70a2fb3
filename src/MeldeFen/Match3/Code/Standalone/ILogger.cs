using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Standalone {
    /// <summary>
    /// Records why tokens are locked and unlocked (M3Core.MarkAsMoving and ClearMovingMark).
    /// </summary>
    public interface ILogger {
        void LogMarkAsMoving(AbstractToken token, string msg);

        void LogClearMovingMark(AbstractToken token, string msg);
    }
}
