/*
 * A popup that sells one walkthrough step for one hint. Its click handler hands a callback to
 * TrySpendHints. That callback closes the popup, raises the level's walkthrough counter and
 * highlights the next solution step. Close scales the popup down before the base close runs.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.View
{
	#region Binding View

	/// <summary>
	/// The static fields are binding keys, named through lambda expressions; their values are not
	/// read here.
	/// </summary>
	public class OneMoreView
	{
		public static object
			IsVisible,
			Click,
			Back;
	}

	#endregion

	#region Binding Handler

	[BindingValue("OneMoreView")]
	public class OneMoreViewHandler : MyViewHandler<OneMoreViewHandler>
	{
		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => OneMoreView.IsVisible; }
		}

		public override bool OnBackButton()
		{
			Close();
			return true;
		}

		public override int ZOrder
		{
			get { return 1; }
		}

		public override void Open()
		{
			base.Open();
			Constants.ShakeScale(1f, gameObject.transform);
			binding.SetOnClick(() => OneMoreView.Back, Close);
			binding.SetOnClick(() => OneMoreView.Click, () =>
			{
				save.TrySpendHints(1, () =>
				{
					Close();
					AddOneWalkthroughStep();
					ShowWalkthrough();
				});
			});
		}

		public override void Close()
		{
			// Close can be reached after the object is destroyed, so a missing gameObject returns
			// at once.
			if ( gameObject == null )
				return;
			Singleton<InputController>.Instance.showingSolution = false;
			Transform tr = gameObject.transform;
			// The base close runs only after the 0.3-second shrink to 0.1 scale finishes.
			tr.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f).OnComplete(
				delegate
				{
					base.Close();
				}
			);
		}
	}

	#endregion
}
