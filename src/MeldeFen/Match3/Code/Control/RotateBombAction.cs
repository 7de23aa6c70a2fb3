/*
 * Replaces the line bomb at one grid point with the prefab named by its InvertedTokenName, and
 * copies the old token's args onto the new token. Do and Undo both run the same toggle.
 */
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Control
{
    public class RotateBombAction : ITokenAction
    {
        private readonly RectPoint _point;

        public RotateBombAction(RectPoint point)
        {
            _point = point;
        }

        public void Do()
        {
            ToggleLineBomb();
        }

        public void Undo()
        {
            ToggleLineBomb();
        }

        private void ToggleLineBomb()
        {
            var lineBomb = Singleton<M3Core>.Instance.tokens[_point] as AbstractLineBombToken;
            // Tokens that are not line bombs, or that have an empty inverted name, are left as
            // they are.
            if (lineBomb != null && !string.IsNullOrEmpty(lineBomb.InvertedTokenName))
            {
                Singleton<M3Core>.Instance.RemoveByPoint(lineBomb.Point);
                var t = Singleton<M3Core>.Instance.AddByPoint(lineBomb.Point,
                    Singleton<Assets.MeldeFen.Match3.M3Prefabs>.Instance.GetTokenByName(
                        lineBomb.InvertedTokenName));
                // The removed bomb is still referenced here, so its serialized args carry its
                // state onto the replacement.
                t.LoadArgs(lineBomb.ToJson().args);
            }
        }
    }
}
