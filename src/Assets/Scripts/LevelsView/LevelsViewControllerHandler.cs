using System.Linq;
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Bindings;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using State;
using UnityEngine;

namespace Assets.Scripts.LevelsView
{
	/// <summary>
	/// The HopOver side of the levels screen: a page a pack, its levels locked until their part
	/// opens, each with its stars, and a tap plays the level. Also draws a level's stars wherever
	/// they are shown.
	/// </summary>
	public class LevelsViewControllerHandler : MonoBehaviour, ILevelsViewControllerHandler
	{
		private const float StarsInterval = 70f;
		private const string RateUsUrl = "https://play.google.com/store/apps/details?id=APP_ID";

		public tk2dTextMesh PageTitle;
		public tk2dSprite Star;
		public tk2dSprite Crown;

		private static JsonSave save
		{
			get { return StateHolder.Instance.Save; }
		}

		private static JsonIndex index
		{
			get { return StateHolder.Instance.Index; }
		}

		/// <summary>
		/// One page a pack, and the screen opens on the pack of the level played last.
		/// </summary>
		public void Init()
		{
			var levelsViewController = GetComponent<LevelsViewController>();
			levelsViewController.TotalPages = (index.totalPuzzles + Settings.LevelsInPack - 1) / Settings.LevelsInPack;
			levelsViewController.currentPageCenter = Settings.Instance.GetPack() - 1;
		}

		/// <summary>
		/// Nothing to prepare: UpdatePage sets every level of a page.
		/// </summary>
		public void SetUpLastPage(tk2dItemsBinding binding)
		{
		}

		/// <summary>
		/// Nothing to prepare: UpdatePage locks each level by itself.
		/// </summary>
		public void SetUpLocks(GameObject page, tk2dItemsBinding binding)
		{
		}

		public bool IsLevelOpen(int pack, int levelInPack)
		{
			int number = (pack - 1) * Settings.LevelsInPack + levelInPack;
			return number <= index.totalPuzzles && Settings.IsLevelOpen(number, save);
		}

		public void OpenLevel(int levelNumber)
		{
			Settings.Instance.levelNumber = levelNumber;
			Fader.Instance.LoadScene(Constants.HopoverScene);
		}

		/// <summary>
		/// The title shows the stars won in the centred pack out of all its stars.
		/// </summary>
		public void UpdateTitle(LevelsViewController levelsViewController, int prevPage, int curPage)
		{
			int pack = curPage + 1;
			int won = save.completed.Keys.Count(key => key.StartsWith(pack + "-"));
			int total = index.packPartInfos.Values.Where(info => info.packNumber == pack)
				.Sum(info => info.star1Levels + info.star2Levels + info.star3Levels);
			PageTitle.text = won + "/" + total;
		}

		/// <summary>
		/// The page's items binding Path is its pack. Each level is locked or open, and an existing
		/// level draws its stars under the item's "Stars".
		/// </summary>
		public void UpdatePage(GameObject page)
		{
			var levelItemsBinding = page.GetComponentInChildren<tk2dItemsBinding>(true);
			int pack = int.Parse(levelItemsBinding.Path);
			for (int i = 0; i < levelItemsBinding.ItemBindings.Count; i++)
			{
				var itemBinding = levelItemsBinding.ItemBindings[i];
				var item = (LevelItemView) itemBinding.Item;
				item.IsLocked = !IsLevelOpen(pack, i + 1);
				itemBinding.SetItem(item);

				var stars = itemBinding.GameObject.transform.Find("Stars");
				int solutions;
				if (index.solutionsOnLevels.TryGetValue(((pack - 1) * Settings.LevelsInPack + i + 1).ToString(), out solutions))
				{
					DrawStars(pack, i + 1, stars, solutions, Star, Crown, true, true);
				}
				else
				{
					stars.DestroyChildren();
				}
			}
		}

		/// <summary>
		/// Replaces parent's children with the level's stars in a row: one a solution, at least one
		/// and at most three, full for the variants the save completed. Without withTotal only the
		/// full ones are drawn. Once every variant is completed a single crown stands instead.
		/// Unless noAnimation, they pop in one after another.
		/// </summary>
		public static void DrawStars(int pack, int number, Transform parent, int count, tk2dSprite star, tk2dSprite crown,
			bool withTotal, bool noAnimation)
		{
			parent.DestroyChildren();

			int total = Mathf.Clamp(count, 1, 3);
			bool[] completed = Enumerable.Range(0, total)
				.Select(variant => save.completed.ContainsKey(pack + "-" + number + "-" + variant)).ToArray();

			var sprites = completed.All(isCompleted => isCompleted)
				? new[] {Instantiate(crown)}
				: completed.Where(isCompleted => withTotal || isCompleted)
					.Select(isCompleted =>
					{
						var sprite = Instantiate(star);
						sprite.SetSprite(isCompleted ? "IconStarFull" : "IconStarHollow");
						return sprite;
					}).ToArray();

			for (int i = 0; i < sprites.Length; i++)
			{
				var tr = sprites[i].transform;
				tr.SetParent(parent, false);
				tr.localPosition = new Vector3((i - (sprites.Length - 1) / 2f) * StarsInterval, 0, -1);
				if (!noAnimation)
				{
					tr.SetScaleXYZ(0, 0, 1);
					tr.DOScale(Vector3.one, 0.3f).SetDelay(0.1f * i).SetEase(Ease.OutBack);
				}
			}
		}

		/// <summary>
		/// Opens the game's store page; the player is not asked again.
		/// </summary>
		public static void GoToRateUs()
		{
			save.dontAskRateUs = true;
			StateHolder.Instance.SaveGame();
			Application.OpenURL(RateUsUrl);
		}
	}
}
