/*
 * A finish cell on the Fin layer. Init hides all three star children, then shows the one chosen by
 * Settings.solutionVariant.
 */
using Assets.Scripts.Domain;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class FinishController : MapEntity
	{
		public override MapLayer Layer
		{
			get { return MapLayer.Fin; }
		}

		public override void Init()
		{
			Transform starsGroup = transform.Find("Stars");
			
			int stars = Settings.Instance.solutionVariant + 1;
			
			Transform[] starArray = new[]
			                        {
					                        starsGroup.Find("1")
					                        , starsGroup.Find("2")
					                        , starsGroup.Find("3")
			                        };

			for (int i = 0; i < starArray.Length; i++)
			{
				starArray[i].gameObject.SetActive(false);

			}
			
			// solutionVariant 0 shows child "1" and 2 shows child "3". The value must be 0 to 2 to
			// index the array.
			starArray[stars-1].gameObject.SetActive(true);
		}
	}
}
