/*
 * Computes mock balance figures from fixed tables keyed by level. GetPhase maps a level to a phase
 * by summing PhasesLength, and GetPerLevelChest turns that phase into a per-level card count.
 * GetMockHeroByLevel sums a hero's share of those cards from its arrival level onward, and
 * GetLevelOfCard turns the sum into a card level through CardUpgradeCosts. GetHeroesByLevel
 * instantiates the heroes present at a level and attaches that data to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using Object = UnityEngine.Object;

public class GameBalance : SimpleSingleton<GameBalance>
{
	private const int BaseChest = 5;

    public static readonly int[] CardUpgradeCosts = new[]
    {
        1, 2, 4, 10, 20, 
        50, 75, 100, 150, 200,
        300, 400, 600, 800, 900,
		1000, 1500, 2000, 2500, 5000, 7500, 10000, 15000, 20000
    };

    public static readonly int[] PhasesLength = new[]
    {
		20, 30, 30, 30, 50,
		50, 50, 75, 75, 75,
		75, 100, 100, 100, 100,
		100
    };

	public static Dictionary<int, string> heroesArrival = new Dictionary<int, string>
	{
		{ 1, "Hero1" },
		{ 5, "Hero2" },
		{ 10, "Hero3" },
		{ 15, "Hero4" },
		{ 20, "Hero5" },
		{ 32, "Hero6" },
		{ 48, "Hero7" },
		{ 75, "Hero8" },
		{ 96, "Hero9" },
		{ 120, "Hero10" },
		{ 150, "Hero11" },
		{ 180, "Hero12" },
		{ 210, "Hero13" },
		{ 240, "Hero14" },
		{ 280, "Hero15" },
	};

    /// <summary>
    /// Subtracts the costs in order and returns the index of the first cost that can't be paid. For
    /// example, 3 cards pay 1 and 2, then fail on 4, giving 2. Zero cards give 0, and covering
    /// every cost returns 24.
    /// </summary>
    public int GetLevelOfCard(float heroCards)
    {
        for (int i = 0; i < CardUpgradeCosts.Length; i++)
        {
            var cost = CardUpgradeCosts[i];
            heroCards -= cost;
            if (heroCards < 0)
            {
                return i;
            }
        }
        return CardUpgradeCosts.Length;
    }

    public void SetupEnemyForLevel(EnemyController enemy, int level)
	{
        var phase = GetPhase(level);
    }

	/// <summary>
	/// Each test runs before that phase's length is added, so the first phase is 1. Level 10 fails
	/// 10&lt;0, then passes 10&lt;20 and gives 1; level 20 gives 2; a negative level gives 0.
	/// </summary>
	public int GetPhase(int level)
	{
		int currentLvl = 0;
		for (int i = 0; i < PhasesLength.Length; i++)
		{
			if (level < currentLvl)
			{
				return i;
			}

			currentLvl += PhasesLength[i];
		}
		return PhasesLength.Length;
	}

	public int GetTotalCardsNumberOnLevel(int level)
	{
		var phase = GetPhase(level);
		var perLevelChest = GetPerLevelChest(phase);
		// Level 10 is in phase 1, so its chest is 9 and the total is 90.
		return perLevelChest * level;
	}

	/// <summary>
	/// Counts the entries passed before the first key above level. With the entries in listed
	/// order, level 5 passes keys 1 and 5 and returns 2.
	/// </summary>
	public int GetNumberOfHeroesOnLevel(int level)
	{
		int i = 0;
		foreach (var item in heroesArrival)
		{
			if (level < item.Key)
			{
				return i; 
			}

			i++;
		}

		return i;
	}

	public HeroData GetMockHeroByLevel(string hero, int level)
	{
		// First throws InvalidOperationException when no entry carries this hero name.
		var item = heroesArrival.First(pair => pair.Value.Equals(hero));

		float totalCardsTaked = 0;
		for (int i = 1; i <= level; i++)
		{
			if (i < item.Key)
			{
				continue;
			}

			// The count is at least 1 here, because i has reached this hero's arrival key.
			var heroesCount = GetNumberOfHeroesOnLevel(i);
			var totalCards = GetPerLevelChest(GetPhase(i));
			
			// Each level from arrival through level adds an even share of that level's chest
			// among the heroes present on it.
			totalCardsTaked += ((float)totalCards) / heroesCount;
		}

		// Hero2 at level 5 gets 9/2 = 4.5 cards, which pays costs 1 and 2 but not 4, so its card
		// level is 2.
		var cardLevel = GetLevelOfCard(totalCardsTaked);
		UnityEngine.MonoBehaviour.print(hero + ": lvl" + level + " cards: " + totalCardsTaked + " CARD-LEVEL: " + cardLevel);
		return new HeroData{ cardLevel = cardLevel };
	}

	private int GetPerLevelChest(int phase)
	{
		int currentChest = BaseChest+phase;
		// The result is truncated: phase 1 gives 6*1.5 = 9, and phase 2 gives 10.5, stored as 10.
		return (int)(currentChest * 1.5f);
	}

	public IEnumerable<HeroController> GetHeroesByLevel(int level)
	{
		// Heroes are filtered by the prefab's ArrivesAtLevel field, while their mock data is
		// matched by prefab name in heroesArrival.
		var prefabs = LineMechanicNode.Instance.Heroes
			.Where(h => h.ArrivesAtLevel <= level).ToList();
		var heroes = new List<HeroController>();
		UnityEngine.Debug.Log("### HEROES ON LEVEL " + level + " ###");
		foreach (var prefab in prefabs)
		{
			// Every call creates new scene instances, which are handed to the caller in the
			// returned list.
			var hero = Object.Instantiate(prefab);
			hero.HeroData = GetMockHeroByLevel(prefab.name, level);
			heroes.Add(hero);

			UnityEngine.Debug.Log("    * " + hero.name + 
				"(lvl" + hero.HeroData.cardLevel + 
				" ATK: " + hero.GetAttack() + ") " + 
				hero.Bonus.GetType().Name + "-" + 
				LineControl.Instance.GetSpriteNameByColor(hero.Bonus.Color) + "-" + 
				hero.Bonus.Level);
		}
		return heroes;
	}
}
