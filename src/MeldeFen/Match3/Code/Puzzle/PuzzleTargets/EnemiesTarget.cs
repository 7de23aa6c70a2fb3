/*
 * Builds and restores the enemy goal on the line board. GetArgsList adds one argument set per
 * enemy to the base list. LoadArgs must run after the base has filled argsList. It creates enemies
 * from the "type" string of each entry, then hands each created enemy the argument set at its
 * index, then refreshes the enemy view.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class EnemiesTarget : PuzzleTargetInst
	{
		public EnemiesTarget () : base ()
		{
		}

		#region implements PuzzleTarget
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Enemies;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<LineMechanicNode>.Instance.EnemyTargetIcon;
			}
		}

		public override List<JsonTargetArgs> GetArgsList ()
		{
			List<JsonTargetArgs> ret = base.GetArgsList ();
			List<EnemyController> enemies = AbstractMonoView<LineControl>.Instance.Enemies;

			// The loop reads enemies by index, at most amount of them and no more than are left.
			for (int i = 0; i < amount && i < enemies.Count; i++) {
				if (i == 0) {
					UnityEngine.Debug.Log (enemies [0].GetArgs ().ints.Count);
				}
				ret.Add (enemies [i].GetArgs ());
			}

			return ret;
		}

		public override void LoadArgs (PuzzleTarget json)
		{
			base.LoadArgs (json);

			LineMechanicNode node = AbstractMechanicNode<LineMechanicNode>.Instance;
			LineControl control = AbstractMonoView<LineControl>.Instance;

			List<EnemyController> enemies = new List<EnemyController> ();

			// Each entry needs a "type" string that names an enemy prefab.
			foreach (JsonTargetArgs arg in argsList) {
				enemies.Add (node.GetEnemyPrefabByName (arg.strings ["type"]));
			}

			control.LoadEnemies (enemies);

			UnityEngine.Debug.Log ("LOAD " + enemies.Count);

			List<EnemyController> enemiesControl = control.Enemies;
			// Enemies and argsList are paired by index, so argsList needs at least as many entries
			// as LoadEnemies created.
			for (int i = 0; i < enemiesControl.Count; i++) {
				EnemyController enemy = enemiesControl [i];
				enemy.LoadArgs (argsList[i]);
			}

			control.UpdateEnemyView ();
		}

		public override int CountTargets ()
		{

			return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
