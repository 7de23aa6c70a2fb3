using System;
using System.Linq.Expressions;

namespace Assets.Scripts.View
{
	/// <summary>
	/// The Digger board. Each Open plays a fresh copy of GamePrefab, since DiggerGameController
	/// keeps its score, cat and rows in fields that Build does not reset; Close drops that copy,
	/// which also stops it reading input.
	/// </summary>
	public class DiggerBoardViewHandler : MyViewHandler<DiggerBoardViewHandler>
	{
		public DiggerGameController GamePrefab;

		private DiggerGameController _game;

		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => DiggerBoardView.IsVisible; }
		}

		public override void Open()
		{
			base.Open();
			_game = Instantiate(GamePrefab, transform);
			_game.gameObject.SetActive(true);
			_game.Build();
		}

		public override void Close()
		{
			if (_game != null)
			{
				Destroy(_game.gameObject);
				_game = null;
			}
			base.Close();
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
