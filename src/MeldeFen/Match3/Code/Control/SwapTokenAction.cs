/*
 * Swaps the tokens at two grid points in the core model and resets both to their positions. Undo
 * swaps them back and also reorders the shared token set.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Control
{
    public class SwapTokenAction : ITokenAction
    {
        private readonly RectPoint _p1;
        private readonly RectPoint _p2;
        private readonly OrderedSet<AbstractToken> _tokens;

        public SwapTokenAction(RectPoint p1, RectPoint p2, OrderedSet<AbstractToken> tokens)
        {
            _p1 = p1;
            _p2 = p2;
            _tokens = tokens;
        }

        public void Do()
        {
            Swap(_p1, _p2);
        }

        public void Undo()
        {
            // The set must hold at least two tokens. Its last two are popped before swapping back
            // and re-appended afterwards, tok1 first, so tok2 ends up last.
            var tok1 = _tokens.Last();
            _tokens.Remove(tok1);
            var tok2 = _tokens.Last();
            _tokens.Remove(tok2);

            Swap(_p2, _p1);

            _tokens.Add(tok1);
            _tokens.Add(tok2);
            LineControl.PutUp(tok1);
        }

        /// <summary>
        /// Both points must hold tokens; the two are fetched before the model swap.
        /// </summary>
        private static void Swap(RectPoint p1, RectPoint p2)
        {
            var core = Singleton<M3Core>.Instance;
            var tok1 = core.tokens[p1];
            var tok2 = core.tokens[p2];

            core.SwapTokensInModel(tok1, tok2);
            tok1.ResetTokenPosition();
            tok2.ResetTokenPosition();
        }
    }
}
