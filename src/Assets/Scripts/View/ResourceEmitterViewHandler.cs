/*
 * Binding handler for the resource emitter overlay. It is drawn at z-order 1 and gives false for
 * the back button.
 */
using System;
using System.Linq.Expressions;
using DG.Tweening;
using UnityEngine;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View
{ 
	#region Binding View

	public class ResourceEmitterBindingView
	{
		public static object
			IsVisible;
	}

	#endregion

	#region Binding Handler

	[BindingValue("ResourceEmitterView")]
	public class ResourceEmitterViewHandler : MyViewHandler<ResourceEmitterViewHandler>
	{
		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => ResourceEmitterBindingView.IsVisible; }
		}

		/// <summary>
		/// Returns false for the back button without closing anything.
		/// </summary>
		public override bool OnBackButton()
		{
			return false;
		}

		public override int ZOrder
		{
			get { return 1; }
		}
	}

	#endregion
}
