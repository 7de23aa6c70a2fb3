/*
 * A rotatable entity on the background layer. Init finds an optional "Sprite/AuxArrows" child and
 * hides it. EnableAuxArrows later shows or hides that child, and does nothing if it was not found.
 */
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class ArrowController : MapEntity
	{
		private Transform auxArrows;

		public override MapLayer Layer
		{
			get { return MapLayer.Bg; }
		}

		public override bool IsRotatable
		{
			get { return true; }
		}

		public override void Init()
		{
			base.Init();

			auxArrows = transform.Find("Sprite/AuxArrows");
			EnableAuxArrows(false);
		}

		public void EnableAuxArrows(bool isEnable)
		{
			if (auxArrows == null) return;

			auxArrows.gameObject.SetActive(isEnable);
		}
	}
}
