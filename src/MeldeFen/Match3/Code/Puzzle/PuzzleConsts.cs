/*
 * Icon lookup for goal kinds. Each entry is a delegate that fetches the icon object from the
 * matching mechanic node singleton only when it is called. The table covers 16 kinds; kinds such
 * as Beetles, Bugs or IceCubes have no entry, so indexing with them throws KeyNotFoundException,
 * while TryGetValue returns false.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Puzzle.PuzzleTargets;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle
{
    public static class PuzzleConsts
    {
        /// <summary>
        /// The field is public and not readonly, so any caller can replace or edit the table. The
        /// Crates entry reads element 0 of the Crates array, which must hold at least one item when
        /// that icon is fetched.
        /// </summary>
        public static Dictionary<PuzzleTargetType, Func<object>> GOs = new Dictionary<PuzzleTargetType, Func<object>>
        {
            {PuzzleTargetType.Treasures, () => AbstractMechanicNode<TreasureMechanicNode>.Instance.SmallIdol},
            {PuzzleTargetType.Nuts, () => AbstractMechanicNode<NutMechanicNode>.Instance.Token.gameObject},
            {PuzzleTargetType.Honey, () => AbstractMechanicNode<GooMechanicNode>.Instance.Goo},
            {PuzzleTargetType.Butterfly, () => AbstractMechanicNode<ButterflyMechanicNode>.Instance.Ballons},
            {PuzzleTargetType.CountdownTokens, () => AbstractMechanicNode<CountdownMechanicNode>.Instance.Token.gameObject},
            {PuzzleTargetType.Cones, () => AbstractMechanicNode<ConeMechanicNode>.Instance.Token.gameObject},
            {PuzzleTargetType.Eggs, () => AbstractMechanicNode<EggMechanicNode>.Instance.Token.gameObject},
            {PuzzleTargetType.CollectTokens, () => AbstractMechanicNode<CellMechanicNode>.Instance.SimpleToken},
            {PuzzleTargetType.Evdero, () => AbstractMechanicNode<SnowMechanicNode>.Instance.ItemInSnow.gameObject},
            {PuzzleTargetType.Tiles, () => AbstractMechanicNode<TileMechanicNode>.Instance.Tile.gameObject},
            {PuzzleTargetType.Points, () => AbstractMechanicNode<StoneMechanicNode>.Instance.Token.gameObject},
            {PuzzleTargetType.Crates, () => AbstractMechanicNode<CrateMechanicNode>.Instance.Crates[0].gameObject},
            {PuzzleTargetType.BombsMatch4, () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch4},
            {PuzzleTargetType.BombsMatch5, () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch5},
            {PuzzleTargetType.BombsMatch6, () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch6},
            {PuzzleTargetType.BombsMatch7, () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch7}, 
        }; 
    }
}
