/*
 * Lists enemies in the UI, bound at M3UIView.Enemies, with each entry showing the enemy's max
 * health and its Sprite1 child. Clicking a color-weak enemy lets it react, repaints the entry's
 * color sprite to the enemy's color and notifies the UI controller.
 */
using System;
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.M3Line.Code;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

public class EnemyWrappedItems : MyWrappedItems<EnemyController>
{
    private Expression<Func<object>> _pathExpression = () => M3UIView.Enemies;

    protected override Expression<Func<object>> PathExpression
    {
        get
        {
            return _pathExpression;
        }
    }

    protected override string GetTextByTarget(EnemyController key)
    {
        return key.MaxHealth.ToString();
    }

    protected override GameObject GetGOByTarget(EnemyController key)
    {
        return key.transform.Find("Sprite1").gameObject;
    }

    protected override void OnClick(Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding binding, GameObject go, EnemyController key)
    {
        var colorEnemy = key as ColorWeakEnemy;
        // Enemies of any other kind ignore clicks.
        if (colorEnemy == null)
            return;
        colorEnemy.OnClickInUI();
        // The color is read after OnClickInUI, so the sprite shows the enemy's color as it stands
        // after the click.
        binding.gameObject.transform.Find("Sprite1(Clone)/ColorSprite").
           GetComponent<tk2dBaseSprite>().
           SetSprite(MeldeFen.TK2DEasyBinding.MonoView.AbstractMonoView<LineControl>.Instance.GetSpriteNameByColor(colorEnemy.Color));
        M3Core.Instance.UIController.OnChange();
    }
}
