using Assets.Scripts.Domain;
using State;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts
{
	/// <summary>
	/// The HopOver level being played, kept across scene loads. Levels are numbered from 1 and
	/// fall into packs of LevelsInPack, one page of the levels screen each, and packs into parts
	/// of LevelsInPart. Level 23 is number 3 of pack 2, part 1; its base name is "2-3" and its
	/// name "2-3-0" for the first solution variant, the key under which the save records it.
	/// </summary>
	public class Settings : AbstractLazySingleton<Settings>
	{
		public const int LevelsInPack = 20;
		public const int LevelsInPart = 5;

		/// <summary>
		/// The designers' board: the editor's mouse handler instead of the player's.
		/// </summary>
		public bool isEditor;

		/// <summary>
		/// In the editor, LoadPuzzle opens the last level file instead of levelNumber.
		/// </summary>
		public bool loadLast;

		public int gridX;
		public int gridY;
		public int levelNumber = 1;
		public int solutionVariant;

		protected override void Setup()
		{
			DontDestroyOnLoad(gameObject);
		}

		public int GetPack()
		{
			return GetPack(levelNumber);
		}

		public int GetPackPart()
		{
			return (GetNumber() - 1) / LevelsInPart + 1;
		}

		public int GetNumber()
		{
			return GetNumber(levelNumber);
		}

		public string GetBaseLevelName()
		{
			return GetBaseLevelName(levelNumber);
		}

		public string GetLevelName()
		{
			return GetLevelNameWithVariant(solutionVariant);
		}

		public string GetLevelNameWithVariant(int variant)
		{
			return GetBaseLevelName() + "-" + variant;
		}

		/// <summary>
		/// True when no level of this pack can follow this one: it is the pack's or the game's last
		/// level, or the next one is in a part the save has not opened yet.
		/// </summary>
		public bool IsLastLevelInPack(JsonSave save)
		{
			int next = levelNumber + 1;
			return GetPack(next) != GetPack()
			       || next > StateHolder.Instance.Index.totalPuzzles
			       || !IsLevelOpen(next, save);
		}

		public static int GetPack(int number)
		{
			return (number - 1) / LevelsInPack + 1;
		}

		public static int GetNumber(int number)
		{
			return (number - 1) % LevelsInPack + 1;
		}

		public static string GetBaseLevelName(int number)
		{
			return GetPack(number) + "-" + GetNumber(number);
		}

		/// <summary>
		/// A level opens with its part, and a part opens once every level of the part before it,
		/// in the previous pack for a pack's first part, is completed in its first variant. The
		/// first part of the game is always open.
		/// </summary>
		public static bool IsLevelOpen(int number, JsonSave save)
		{
			int firstOfPart = number - (GetNumber(number) - 1) % LevelsInPart;
			for (int previous = firstOfPart - LevelsInPart; previous < firstOfPart; previous++)
			{
				if (previous >= 1 && !save.completed.ContainsKey(GetBaseLevelName(previous) + "-0"))
				{
					return false;
				}
			}
			return true;
		}
	}
}
