using System.Linq;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	/// <summary>
	/// The scene's prefabs, set in the inspector: board cells, the board pieces, the effects
	/// spawned from the pools and the star sprites.
	/// </summary>
	public class Prefabs : Singleton<Prefabs>
	{
		public CellController cell;
		public CellController hexCell;
		public Transform hexGridPart;

		public CatController cat;
		public FixedCatController fixedCat;
		public DoubleCatController doubleCat;
		public ArrowController arrow;
		public FixedArrowController fixedArrow;
		public SimpleArrowController simpleArrow;
		public SimpleGunController gun;
		public HeavyGunController heavyGun;
		public FinishController finish;
		public HintArrowController hintArrow;

		public Transform helmet;
		public Transform tutorialFinger;
		public GameObject coin;
		public GameObject nightcap;

		public tk2dSprite star;
		public tk2dSprite crown;
		public tk2dSprite solutionPin;

		/// <summary>
		/// The piece prefab whose GetName is entityName, the name level files store. Throws for a
		/// name no piece writes.
		/// </summary>
		public MapEntity GetByName(string entityName)
		{
			MapEntity[] pieces = {cat, fixedCat, doubleCat, arrow, fixedArrow, simpleArrow, gun, heavyGun, finish, hintArrow};
			return pieces.First(piece => piece.GetName().Equals(entityName));
		}
	}
}
