/*
 * Plays the flight of coins, hints or lives from a source position to a target. Sprites are taken
 * from a shared spawn pool and returned when their tweens end. The itemBinding overload finds both
 * ends by the path "Resources/<resource>/Sprite" on the item and in the shop view. The resource
 * name chooses one of three prefab sprites. An optional callback runs when the whole group of
 * flights completes.
 */
using Assets.Scripts;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Gamelogic.Extensions;
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.TK2DEasyBinding.MonoView;
using Fx;
using PathologicalGames;
using Random = UnityEngine.Random;

namespace View.MonoView
{
	public class ResourceEmitterView : AbstractMonoView<ResourceEmitterView>
	{
		public tk2dBaseSprite CoinSprite;
		public tk2dBaseSprite HintSprite;
		public tk2dBaseSprite LifeSprite;
		public AudioClip GetCoinClip;


		public void EmitResources(tk2dItemBinding itemBinding, string resource, int amount, bool isSoundOff, Action callback=null)
		{
			// Both positions come from children at the same relative path, so the item and the
			// shop view must both contain that resource's sprite node.
			EmitResources(
				itemBinding.GameObject.gameObject.transform.Find("Resources/" + resource + "/Sprite").position,
				Views.Get<ShopViewHandler>().gameObject.transform.Find("Resources/" + resource + "/Sprite").position,
				resource,
				amount,
				isSoundOff,
				true,
				callback);
		}


		public void EmitResources(Vector3 initPos, Vector3 targetPosition, string resource, int amount, bool isSoundOff, bool isInShopView, Action callback=null)
		{
			 var resourceSprites = new Dictionary<string, tk2dBaseSprite>()
			{
				{"Coins", CoinSprite},
				{"Hints", HintSprite},
				{"Lives", LifeSprite},
			 };
			 // Only "Coins", "Hints" and "Lives" exist; any other name makes the dictionary
			 // indexer throw.
			 tk2dBaseSprite prefab = resourceSprites[resource];
			CreateCoins(prefab, initPos, targetPosition, amount, isSoundOff, isInShopView, callback);
		}


		public void CreateCoins(tk2dBaseSprite prefab, Vector3 initPos, Vector3 targetPosition, int amount, bool isSoundOff, bool isInShopView, Action callback)
		{
			int delta = 100;
			SpawnPool pool = AbstractHolder<SharedPool>.Instance.Pool;
			var realAmount = amount;
			// At most 30 sprites fly, but the floating text still shows the full amount.
			amount = Mathf.Clamp(amount, 0, 30);

			Vector3 target = targetPosition;
			const float depth = -90;
			// Both ends get the same fixed depth, so the sprites stay on one z plane while flying.
			initPos.z = depth;
			target.z = depth;

			Sequence seq = DOTween.Sequence();
			if (!isSoundOff)
			{
				AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(GetCoinClip, 1f);
			}

			if (realAmount > 0)
			{
				Constants.ShowFloatingText("+" + realAmount, initPos, "FloatingText");
			}
			
			for (int i = 0; i < amount; i++)
			{
				Transform tr = pool.Spawn(prefab.transform);
				tr.transform.position = initPos;
				Constants.DOFadeTransform(tr, 1f, 0f);
				// Spreads the sprites 100 degrees apart, centred on 0. With 3 sprites the offset
				// is 150 - 50 = 100, giving angles -100, 0 and 100.
				int angle = i * delta - (amount * delta / 2 - delta / 2);
				// The burst radius is 150 plus a jitter of 10 to 40, since Random.Range over ints
				// excludes 5.
				var itemPos = new Vector3(Mathf.Sin(angle * Mathf.PI / 180) * 150 + 10 * Random.Range(1, 5),
					Mathf.Cos(angle * Mathf.PI / 180) * 150 + 10 * Random.Range(1, 5));
				itemPos += initPos;

				var tween = DOTween.Sequence();

				tween.Append(tr.DOMove(itemPos, 0.3f)
					.SetEase(Ease.OutCirc).OnComplete(() => { }));
				// Flight time to the target varies from 0.9 to 1.2 seconds per sprite.
				tween.Append(tr.DOMove(new Vector3(target.x, target.y, target.z), 0.8f + 0.1f * Random.Range(1, 5))
					.SetEase(Ease.InCubic).OnComplete(() => { }));
				if(isInShopView)
					tween.Join(gameObject.transform.DOMoveX(gameObject.transform.position.x, 0.5f)
						.OnComplete(delegate() {}));
				tween.Append(
					Constants.DOFadeTransform(tr, 0f, 0.2f)
					);

				tween.OnKill(() =>
				{
					// Setting tr to null after despawning keeps the kill and complete handlers
					// from despawning the same sprite twice.
					if (tr != null)
					{
						pool.Despawn(tr);
						tr = null;
					}
				});

				tween.OnComplete(() =>
				{
					if ( tr != null )
					{
						pool.Despawn(tr);
						tr = null;
					}
				});
				
				// All sprite sequences are joined, so the outer sequence completes when the
				// slowest flight ends.
				seq.Join(tween);
			}

			seq.OnComplete(() =>
			{
				if (callback != null)
					callback();
			});
		}
	}
}
