using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using Fx;
using JetBrains.Annotations;

namespace Assets.Scripts.View
{
	/// <summary>
	/// The HopOver levels screen around the level grid: hints and coins, the shop, and the way
	/// back to the tree.
	/// </summary>
	[BindingValue("LevelsView")]
	public class LevelsViewHandler : MyViewHandler<LevelsViewHandler>
	{
		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => LevelsView.IsVisible; }
		}

		[UsedImplicitly]
		void Start()
		{
			Open();
		}

		/// <summary>
		/// Always loads TreeScene and reports the back press as handled.
		/// </summary>
		public override bool OnBackButton()
		{
			Fader.Instance.LoadScene(Constants.TreeScene);
			return true;
		}

		public override void Open()
		{
			base.Open();
			binding.SetOnClick(() => LevelsView.Back, () => OnBackButton());
			binding.SetOnClick(() => LevelsView.OpenShop, () => Views.Get<ShopViewHandler>().Open(false));
			Constants.UpdateResourcesView();
		}
	}
}
