/*
 * Writes token lock and unlock events into each token's own journal. It does this only in the
 * Unity editor, so builds record nothing.
 */
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Standalone {
    public class CustomLogger : ILogger {
        public void LogMarkAsMoving(AbstractToken token, string msg) {
            if (Application.isEditor) {
                // Each entry reads "lock:" followed by the token id and the caller's message.
                token.Journal.Add("lock: " + token.id + " " + msg);
            }
        }

        public void LogClearMovingMark(AbstractToken token, string msg) {
            if (Application.isEditor) {
                token.Journal.Add("unlock: " + token.id + " " + msg);
            }
        }
    }
}
