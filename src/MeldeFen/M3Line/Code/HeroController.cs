/*
 * Fills a bonus counter; on every 16th increment it resets the counter and turns one of the
 * top-most board candidates into the hero's line bonus. The bonus is colored to match the hero and
 * given a level from the hero's card level. GetAttack raises the base attack with card level, in
 * steps taken from AttackIncrements.
 */
using System.Linq;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.M3Line.Code
{
public class HeroController : MonoBehaviour
{
	private const int BonusLimit = 16;

	public TokenColor Color;
	public AbstractLineBonus Bonus;
	public int ArrivesAtLevel;
	public int BaseAttack;
	public int[] AttackIncrements;

	private int _bonusPorgress;
	public HeroData HeroData;

	public string GetBonusProgressText()
	{
		return _bonusPorgress + "/" + BonusLimit;
	}
	
	public void IncBonusPorgress()
	{
		_bonusPorgress++;
		if (_bonusPorgress >= BonusLimit)
		{
			_bonusPorgress = 0;
			AddLineBomb();
		}
		// Runs on every increment, not only when a bomb is placed.
		LineControl.Instance.UpdateHeroes();
	}

	private void AddLineBomb()
	{
		var m3Core = Singleton<M3Core>.Instance;
		var tokensForBonusPosition = m3Core.GetTokensForBonusPosition(true, true);
		
		// Sorts by Y in descending order and keeps up to five, so the bomb lands among the
		// top-most candidates.
		tokensForBonusPosition.Sort((t1, t2) => t2.Point.Y - t1.Point.Y);
		tokensForBonusPosition = tokensForBonusPosition.Take(5).ToList();
		if (tokensForBonusPosition.Count == 0)
		{
			return;
		}

		var randomToken = tokensForBonusPosition[Random.Range(0, tokensForBonusPosition.Count)];
		m3Core.RemoveToken(randomToken.Point,randomToken);
        m3Core.SoundController.Play(LineMechanicNode.Instance.AddBonusSound, 1f);
        var lineBonusToken = (AbstractLineBonus)m3Core.AddByPoint(randomToken.Point, Bonus);
		lineBonusToken.Color = Color;
        lineBonusToken.Level = HeroData.GetBonusLevel();
	}

	public void Clear()
	{
		_bonusPorgress = 0;
	}

    public int GetAttack()
    {
        int attack = BaseAttack;
        if (HeroData == null)
        {
            return attack;
        }

        // Card level 6 adds AttackIncrements[0] for i = 1, 2 and 3, then AttackIncrements[1] for i
        // = 4 and 5. Card levels 0 and 1 add nothing.
        for (int i = 1; i < HeroData.cardLevel; i++)
        {
            attack += AttackIncrements[i / 4];
        }
        return attack;
    }
}
}
