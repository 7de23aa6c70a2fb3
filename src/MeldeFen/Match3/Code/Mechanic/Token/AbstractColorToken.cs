/*
 * Color tokens hold one TokenColor from a fixed six-color list. Every color change ends with the
 * subclass's UpdateSpriteColor, so the sprite follows the stored value. The Color setter limits
 * values to the first Core.colors entries of ColorList and swaps anything past that for a weighted
 * random pick; SimplySetColor skips that check. Popping reports the token to the core.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Code.Token;
using Assets.Scripts.Utils;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public abstract class AbstractColorToken : AbstractToken
    {

        /// <summary>
        /// Order matters here: Core.colors counts from the front, so with colors = 4 only Blue,
        /// Green, Purple and Red are used.
        /// </summary>
        public static readonly List<TokenColor> ColorList = new List<TokenColor> {
                TokenColor.Blue,
                TokenColor.Green,
                TokenColor.Purple,
                TokenColor.Red,
                TokenColor.Yellow,
                TokenColor.Orange
        };

        #region Members

        protected TokenColor _color = TokenColor.Red;

        #endregion Members

        #region Methods
        public void SimplySetColor(TokenColor color)
        {
            _color = color;
            UpdateSpriteColor();
        }

        #endregion Methods

        #region Properties

        public override TokenColor Color
        {
            get { return _color; }
            set
            {
                // Any becomes Red; then, for example, Orange at index 5 with colors = 4 fails the
                // index check and is replaced by RandomColor.
                if (TokenColor.Any == value) value = TokenColor.Red;
                _color = value;
                if(ColorList.IndexOf(_color) >= Core.colors){
                    _color = RandomColor();
                }
                UpdateSpriteColor();
            }
        }

        #endregion Properties

        protected override void OnPop(){
            Core.OnColorTokenPopped(this);
        }

        protected abstract void UpdateSpriteColor();

        public static TokenColor RandomColor()
        {
            M3Core core = Singleton<M3Core>.Instance;
            // Weighted choice among only the active colors, with each weight taken from
            // core.GetColorWeight.
            return RandomUtils.Random(ColorList.Take(core.colors), core.GetColorWeight);
        }
    }
}
