/*
 * Shows the popup used while choosing a cell for the pickaxe; the pickaxe button shows a pressed
 * sprite while it is open and the normal sprite after it closes.
 */
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Core;
using Assets.Scripts.View.Attribute;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Utils;
using UnityEngine;

namespace Assets.Scripts.View
{
	public class M3ChooseCellView
	{
		public static object IsVisible;
	}

    [BindingValue("M3ChooseCellView")]
    public class M3ChooseCellViewHandler : MyViewHandler<M3ChooseCellViewHandler>
	{
		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => M3ChooseCellView.IsVisible; }
		}

		/// <summary>
		/// The back button is swallowed, so back never closes this popup.
		/// </summary>
		public override bool OnBackButton()
		{
			// do nothing on back button
			return true;
		}

        public override int ZOrder
        {
            get { return 2; }
        }

	    public override void Open()
	    {
	        base.Open();

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBGPressed");
	    }

	    public override void Close()
	    {
	        base.Close();

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBG");
	    }
	}
}
