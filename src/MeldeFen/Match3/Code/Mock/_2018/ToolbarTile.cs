/*
 * An editor toolbar tile that shows a token or cell preview. Init parents the object under the
 * Item child, snapshots its JSON and strips its game scripts; clicking a tile unmarks the previous
 * Current, marks this one and saves its JSON to the editor buffer.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock._2018
{
	public class ToolbarTile : ItemController
	{
		public tk2dUIItem UIItem;
		public GameObject Selection;
		private object _json;
		public static tk2dTextMesh TextMesh;

		private void Start()
		{
			Selection.SetActive(false);
		}

		private void OnEnable()
		{
			UIItem.OnClick += OnClick;
			UIItem.OnHoverOver += OnHoverOver;
			UIItem.OnHoverOut += OnHoverOut;
		}

		private void OnHoverOver()
		{
		}

		private void OnHoverOut()
		{
		}

		private void OnDisable()
		{
			UIItem.OnClick -= OnClick;
			UIItem.OnHoverOver -= OnHoverOver;
			UIItem.OnHoverOut -= OnHoverOut;
		}

		private void OnClick()
		{
			if (Current != null)
			{
				Current.Selection.SetActive(false);
			}
			Selection.SetActive(true);
			Current = this;
			M3Core.Instance.EditorUtils.SaveToBuffer(_json);
		}

		public void Init(AbstractToken token)
		{
			token.transform.SetParent(transform.Find("Item"));
	        var snowToken = token as SnowToken;
		    if (snowToken != null)
		    {
		        // Snow tokens get one snow layer and a Blackie before the snapshot, so the saved
		        // JSON carries them.
		        snowToken["Snow"] = 1;
		        snowToken.HasBlackie = true;
		    }
			_json = token.ToJson();
			
			M3UIController.StripAllGameScripts(token.gameObject);
			
			token.transform.ResetScale();
			token.transform.SetLocalXYZ(0, 0, -1f);
		}
		public void Init(CellController cell)
		{
			cell.transform.SetParent(transform.Find("Item"));
			cell.transform.ResetScale();
			cell.transform.SetLocalXYZ(0, 0, -1f);
			cell.OnUpdateForToolbarTileViewEvent();
			// Both Init overloads take the JSON before StripAllGameScripts runs.
			_json = cell.ToJson();

			M3UIController.StripAllGameScripts(cell.gameObject);
        }

		/// <summary>
		/// Shared by all tiles, so after a click only one tile's Selection is active.
		/// </summary>
		public static ToolbarTile Current = null;

	}
}
