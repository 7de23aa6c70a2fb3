/*
 * A hero's converter in the line mode. It cannot start a line, but a line of its colour may pass
 * through it: LineControl then has it recolour the colour tokens within Level cells around it to
 * the line's colour, so the line can go on through them, and has it put their old colours back if
 * the line is drawn back off it.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class LineConverterToken : AbstractLineBonus
    {
        /// <summary>
        /// The tokens recoloured by the last ConvertAround, with their colours from before it.
        /// </summary>
        private readonly Dictionary<AbstractColorToken, TokenColor> _oldColors = new Dictionary<AbstractColorToken, TokenColor>();

        /// <summary>
        /// Still colour tokens around it take color; each keeps its first old colour for
        /// UnConvertAround.
        /// </summary>
        public void ConvertAround(TokenColor color)
        {
            for (var dx = -Level; dx <= Level; dx++)
            {
                for (var dy = -Level; dy <= Level; dy++)
                {
                    var token = Core.GetNotMovingToken(Point + new RectPoint(dx, dy)) as AbstractColorToken;
                    if (token == null || token == this)
                    {
                        continue;
                    }
                    if (!_oldColors.ContainsKey(token))
                    {
                        _oldColors.Add(token, token.Color);
                    }
                    token.SimplySetColor(color);
                }
            }
        }

        public void UnConvertAround()
        {
            foreach (var pair in _oldColors)
            {
                pair.Key.SimplySetColor(pair.Value);
            }
            _oldColors.Clear();
        }

        public override void Clear()
        {
            base.Clear();
            _oldColors.Clear();
        }
    }
}
