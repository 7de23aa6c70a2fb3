/*
 * A tutorial finger. Its Sprite child moves 50 units down and back in 7 yoyo loops of 0.7s, after
 * a 0.5s delay, then fades out. When the sequence with id "TutorialAnimation" is killed, it
 * destroys its GameObject.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class DownFingerController : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{

			Sequence seq = DOTween.Sequence();

			Transform target = transform.Find("Sprite");

			var animatePos = target.DOLocalMove(target.localPosition + Vector3.down * 50, 0.7f)
			                     .SetEase(Ease.Linear)
			                     .SetLoops(7, LoopType.Yoyo)
			                     .SetDelay(.5f);

			seq.Append(animatePos);

			var anim = Constants.DOFadeTransform(target, 0, .5f, 0).SetDelay(.5f);
			seq.Append(anim);
			seq.SetId("TutorialAnimation");
			seq.OnKill(() => { Destroy(gameObject); });
		}
	}
}
