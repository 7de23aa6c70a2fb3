/*
 * Plays a pickaxe strike. The Center child swings back 50 degrees, then drives 70 degrees forward
 * with an accelerating ease, for a net -20. A metal sound plays and the sprite fades out, each
 * step in order.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.View.Pickaxe
{
	public class PickaxeController : MonoBehaviour
	{
		public void Hit()
		{
			Sequence seq = DOTween.Sequence();
			seq.Append(transform.Find("Center").DOBlendableLocalRotateBy(new Vector3(0, 0, 50), 0.3f));
			seq.Append(transform.Find("Center").DOBlendableLocalRotateBy(new Vector3(0, 0, -70), 0.3f).SetEase(Ease.InExpo));
			seq.AppendCallback(
				delegate
				{
					AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(AbstractMonoView<M3BoardViewHandler>.Instance.MetalAudioClip, 1f);
				});
			seq.Append(transform.GetComponentInChildren<tk2dBaseSprite>().DOFade(0, 0.3f));
		}
	}
}
