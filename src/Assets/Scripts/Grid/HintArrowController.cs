/*
 * A hint arrow on the HintOverlay layer. Its Sprite child moves between local y 182 and 90 without
 * end: one second easing down, then one second easing back up.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.Grid
{
	public class HintArrowController: MapEntity
	{
		 void Start()
		{
			Sequence seq = DOTween.Sequence();
			
			Transform target = transform.Find("Sprite");
			
			int fromY = 142;
			int toY = 50;
			int delta = 40;
			
			fromY += delta;
			toY += delta;
			
			target.SetLocalY(fromY);

			var moveDown = target.DOLocalMoveY (toY, 1).SetEase(Ease.InExpo);
			var moveUp = target.DOLocalMoveY (fromY, 1).SetEase(Ease.OutExpo);
			seq.Append(moveDown).Append(moveUp).SetLoops(-1);
		}
		public override MapLayer Layer
		{
			get { return MapLayer.HintOverlay;  }
		}
	}
}
