/*
 * A hero's bonus in the line mode: a colour token that joins lines of its colour and has a level,
 * which HeroController sets from the hero's card level (1 and up) and which widens what the bonus
 * reaches. It shows the plain token art of its colour; the prefab's own children show what kind
 * of bonus it is. Colour and level are saved in the args, so a token rebuilt from them, as a
 * rotated line bomb is, keeps both.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public abstract class AbstractLineBonus : AbstractColorToken
    {
        private const string ColorKey = "color";
        private const string LevelKey = "level";
        private const int InitLevel = 1;

        private int _level = InitLevel;

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        protected override void UpdateSpriteColor()
        {
            sprite.SetSprite(SimpleToken.GetSpriteId(sprite, _color));
        }

        /// <summary>
        /// Takes the level's colour when one is given, else a random allowed one.
        /// </summary>
        public override void InitColor(TokenColor? tokenColor = null)
        {
            Color = tokenColor.HasValue ? tokenColor.Value : RandomColor();
        }

        public override void Clear()
        {
            base.Clear();
            Level = InitLevel;
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null)
            {
                return;
            }
            int value;
            if (args.ints.TryGetValue(ColorKey, out value))
            {
                Color = (TokenColor) value;
            }
            if (args.ints.TryGetValue(LevelKey, out value))
            {
                Level = value;
            }
        }

        public override JsonArgs GetArgs()
        {
            var args = base.GetArgs();
            args.ints.Add(ColorKey, (int) Color);
            args.ints.Add(LevelKey, Level);
            return args;
        }
    }
}
