/*
 * An enemy with twice the base health and a visible color, which gets a color multiplier of 2 for
 * its own color. Init picks a random color unless one is already set or loaded, and the color is
 * saved with the args.
 */
using Assets.Scripts.Json;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.M3Line.Code
{
public class ColorWeakEnemy : EnemyController
{
	public tk2dSprite ColorSprite;
	private TokenColor _color;

	public TokenColor Color
	{
		get { return _color; }
		set
		{
			_color = value;
			ColorSprite.SetSprite(LineControl.Instance.GetSpriteNameByColor(_color));
		}
	}

	/// <summary>
	/// Phase 1 gives an estimated value of 1500*2*0.7 = 2100.
	/// </summary>
	public override float EstimateValueMultiplier
	{
		get { return 0.7f; }
	}

	public override int GetMaxHealth(int level)
	{
		var increment = base.GetMaxHealth(level);
		return increment * 2;
	}

	public override float GetColorMultiplier(TokenColor color)
	{
		return color == Color ? 2 : 1;
	}

	[UsedImplicitly]
	public void OnClick()
	{
		SetRandomColor();
		// Unlike OnClickInUI, this path also notifies the core's UI controller.
		Singleton<M3Core>.Instance.UIController.OnChange();
	}

	public override void Init(int level)
	{
		base.Init(level);
		if (Color == TokenColor.None)
		{
			SetRandomColor();
		}
	}

	private void SetRandomColor()
	{
		Color = AbstractColorToken.RandomColor();
	}

	public override void LoadArgs(JsonTargetArgs args)
	{
		base.LoadArgs(args);
		int color;
		args.ints.TryGetValue("color", out color);
		// A zero or missing color keeps the current one.
		if (color > 0)
		{
			Color = (TokenColor) color;
		}
	}

	public override JsonTargetArgs GetArgs()
	{
		var args = base.GetArgs();
		// Assigning through the indexer overwrites an existing color entry rather than throwing.
		args.ints["color"] = (int) Color;
		return args;
	}

    public override void OnClickInUI()
    {
        SetRandomColor();
    }
}
}
