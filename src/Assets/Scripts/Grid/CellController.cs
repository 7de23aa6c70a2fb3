/*
 * A single board cell, placed by GridBuilder, which sets `point` before the cell is used. The Has*
 * properties ask EntitiesController about this point on each read, nothing is cached, and each one
 * checks one layer (Bg, Top or Fin) for one controller type. The highlight objects are toggled
 * directly, and Clear resets them and removes the cell's entities so pooled cells can be reused.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Input;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class CellController : MonoBehaviour
	{
		public RectPoint point;
		public GameObject highlight;
		public GameObject possibleHighlight;
		public GameObject solutionHighlight;

		public ParticleSystem dust;
		
		/// <summary>
		/// Shows only the main highlight; the possible and solution highlights are read nowhere
		/// here.
		/// </summary>
		public bool IsHighlighted { get { return highlight.activeSelf; } }

		public bool HasArrow
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Bg) is ArrowController;
			}
		}
		
		public bool HasFinish
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Fin) is FinishController;
			}
		}
		
		public bool HasSimpleArrow
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Bg) is SimpleArrowController;
			}
		}
		
		public bool HasFixedCat
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top) is FixedCatController;
			}
		}
		
		public bool HasGun
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top) is GunController;
			}
		}

		public bool HasCat
		{
			get
			{
				return SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top) is CatController;
			}
		}

		public bool HasObstacle
		{
			get
			{
				var entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top);
				// An empty Top layer counts as no obstacle.
				return entity != null ? entity.IsObstacle : false;
			}
		}
		
		public void AttachFinish()
		{
			CreateMapEntity(Singleton<Prefabs>.Instance.finish);
		}

		public void EnableHighlight(bool isEnabled)
		{
			highlight.SetActive(isEnabled);
		}
		
		public void EnableSolutionHighlight(bool isEnabled)
		{
			solutionHighlight.SetActive(isEnabled);
		}
		
		public void EnablePossibleHighlight(bool isEnabled)
		{
			possibleHighlight.SetActive(isEnabled);
		}

		public void ClearHint()
		{
			SimpleSingleton<EntitiesController>.Instance.DestroyByPoint(point, MapLayer.HintOverlay);
		}

		public void Clear()
		{
			EnableHighlight(false);
			EnablePossibleHighlight(false);
			EnableSolutionHighlight(false);	
			
			ClearHint();

			// Clears Bg, Top and Fin but not HintOverlay, which ClearHint above has already
			// handled.
			SimpleSingleton<EntitiesController>.Instance.DestroyAllByPoint(point, MapLayer.Bg);
			SimpleSingleton<EntitiesController>.Instance.DestroyAllByPoint(point, MapLayer.Top);
			SimpleSingleton<EntitiesController>.Instance.DestroyAllByPoint(point, MapLayer.Fin);
		}

		public void CreateMapEntity(MapEntity prefab, JsonPuzzleCell cell = null)
		{
			SimpleSingleton<EntitiesController>.Instance.CreateMapEntity(point, prefab, cell);
		}

		public void Rotate()
		{
			// Looks across all layers for the first rotatable entity. A cell without one is left
			// as it is.
			var entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Any, e => e.IsRotatable);
			
			if (entity == null)
			{
				return;
			}
			
			entity.Rotate();
		}

		public RectPoint GetArrowVector()
		{
			// Has no null check, unlike Rotate: this is only valid on cells that hold a rotatable
			// entity.
			var entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Any, e => e.IsRotatable);
			return entity.GetArrowVector();
		}

		public void ShowDust()
		{
			dust.Play();
		}
	}
}
