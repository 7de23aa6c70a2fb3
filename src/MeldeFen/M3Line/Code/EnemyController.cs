/*
 * Models an enemy whose maximum health grows with the level's phase and whose health text is
 * updated on every change. Damage lowers health and, once it reaches zero, passes the enemy and
 * any overflow to LineControl. Subclasses override max health, the value multiplier, the color
 * multiplier and how arguments are loaded and saved. Init only sets MaxHealth; Clear copies it
 * into Health and hides the object.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.M3Line.Code
{
public class EnemyController : MonoBehaviour
{
	public tk2dTextMesh HealthText;
	public int MaxHealth;

	private int _health;
	private int _points;


	protected static readonly int[] BaseMaxHealthIncrements = new[] {
		6, 10, 40, 30, 30, 25, 25, 40, 40
	};

	public virtual float EstimateValueMultiplier
	{
		get { return 1; }
	}

	public float GetEstimatedPointsValue(int level)
	{
		return GetMaxHealth(level) * EstimateValueMultiplier;
	}

	/// <summary>
	/// Starts at 1500 and adds entries 1 through phase-1. Phase 1 gives 1500, and phase 3 gives
	/// 1500+10+40 = 1550. The phase must not exceed 9, the array length.
	/// </summary>
	public virtual int GetMaxHealth(int level)
	{
		var phase = GameBalance.Instance.GetPhase(level);
		var health = 1500;
		for (int i = 1; i < phase; i++)
		{
			health += BaseMaxHealthIncrements[i];
		}
		return health;
	}

    public virtual void Init(int level)
    {
        MaxHealth = GetMaxHealth(level);
    }

	public int Health
	{
		get { return _health; }
		set
		{
			_health = value;
			HealthText.text = _health.ToString();
		}
	}

	public int Points
	{
		get { return _points; }
	}

    public void Damage(int dmg)
	{
        // Overflow is measured before health is lowered. At 100 health, 130 damage gives an
        // overDamage of 30 and health of -30. Damage equal to health gives no overflow but still
        // kills.
        var overDamage = 0;
        if (dmg>Health)
        {
            overDamage = dmg - Health;
        }
		Health -= dmg;
        if (Health<=0)
        {
            FxUtils.ShowFloatingText("Monster dead",transform.position);
            LineControl.Instance.KillEnemy(this, overDamage);
		}
	}

	public void Clear()
	{
	    Health = MaxHealth;
		gameObject.SetActive(false);
	}

    public virtual float GetColorMultiplier(TokenColor color)
    {
        return 1;
    }

	public virtual void LoadArgs(JsonTargetArgs args)
	{
		int points;
		// A missing key leaves points at 0, and only a positive value replaces the stored points.
		args.ints.TryGetValue("points", out points);
		if (points > 0)
		{
			_points = points;
		}
	}

	public virtual JsonTargetArgs GetArgs()
	{
		var args = new JsonTargetArgs();
		// Records the runtime class name, so each subclass saves its own type.
		args.strings.Add ("type", GetType().Name);
		if (Points > 0)
		{
			args.ints.Add("points", Points);
			print("ADD points");
		}
		return args;
	}

    public virtual void OnClickInUI()
    {

    }

    public void SetPoints(int points)
    {
        _points = points;
        print("points = " + points);
    }
}
}
