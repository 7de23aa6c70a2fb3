using System;
using System.Linq.Expressions;

namespace Assets.Scripts.View
{
	/// <summary>
	/// The Digger board. Each Open builds a new game; Close hides the board, which also stops the
	/// game reading input.
	/// </summary>
	public class DiggerBoardViewHandler : MyViewHandler<DiggerBoardViewHandler>
	{
		public DiggerGameController Game;

		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => DiggerBoardView.IsVisible; }
		}

		public override void Open()
		{
			base.Open();
			Game.Build();
		}

		private class DiggerBoardView
		{
			/// <summary>
			/// Only the member's name matters here; its value is never read.
			/// </summary>
			public static object IsVisible;
		}
	}
}
