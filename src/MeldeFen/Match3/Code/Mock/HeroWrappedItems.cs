/*
 * Lists heroes bound at Control.M3LineView.Heroes, showing each hero's bonus object and bonus
 * progress text; a hero without a bonus gets empty text and a null object. The bonus is given the
 * hero's color and bonus level before it is returned, and pictures are placed through
 * M3UIController.SetPrettyPicture.
 */
using System;
using System.Linq.Expressions;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Mock;
using Gamelogic.Extensions;
using UnityEngine;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Mock
{
    public class HeroWrappedItems : MyWrappedItems<HeroController>
    {
        private readonly Expression<Func<object>> _pathExpression = () => Control.M3LineView.Heroes;

        protected override Expression<Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override string GetTextByTarget(HeroController key)
        {
            return key.Bonus == null ? string.Empty : key.GetBonusProgressText();
        }

        protected override GameObject GetGOByTarget(HeroController key)
        {
            if (key.Bonus == null) return null;
            var bonus = key.Bonus;
            // The hero's own bonus object is changed in place each time it is fetched.
            bonus.SimplySetColor(key.Color);
            bonus.Level = key.HeroData.GetBonusLevel();
            return bonus.gameObject;

        }

        protected override void SetPicture(Assets.TK2DEasyBinding.Bindings.tk2dItemBinding item, GameObject go)
        {
            M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 1f);
        }
    }
}
