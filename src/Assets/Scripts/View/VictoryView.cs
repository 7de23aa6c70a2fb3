/*
 * Static binding keys for the victory view; only the field identities matter, since expressions
 * referencing them name bindable elements.
 */
using Assets.Scripts.View.VictoryViewBehaviour;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace Assets.Scripts.View
{
	public class VictoryView
	{
		public static object IsVisible;

		public static object Click;
		
		public static object ClickMoreStars;
		
		public static object Back;
		
		public static object HasMoreSolutions;
		
		public static object Coins;
	}
}
