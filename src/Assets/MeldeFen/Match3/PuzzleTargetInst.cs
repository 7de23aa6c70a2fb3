/*
 * Base for runtime puzzle goals, with one subclass per goal kind. GetByJson turns a serialized
 * PuzzleTarget into a goal: GetByType picks the subclass, then LoadArgs copies the amount, color
 * and arguments. ToPuzzleTarget goes the other way and takes the arguments from GetArgsList.
 * Subclasses answer CountTargets, as BeetlesTarget does through GetFromCoreTargets, and may list
 * board cells through GetTargetPoints. Each instance looks up the core singleton on first use and
 * caches it.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Puzzle.PuzzleTargets;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using JetBrains.Annotations;
using Assets.Scripts.Json;

namespace Assets.MeldeFen.Match3
{
    public abstract class PuzzleTargetInst
    {
        public abstract PuzzleTargetType Type { get; }
        public int amount;
        public TokenColor tokenColor;
        public List<JsonTargetArgs> argsList = new List<JsonTargetArgs>();
        /// <summary>
        /// Returns a factory rather than the object, so the icon source is resolved only when the
        /// delegate is invoked.
        /// </summary>
        public abstract Func<object> IconGO { get; }

        private M3Core _core;
        /// <summary>
        /// Every instance shares this list as the default GetTargetPoints result, so nothing may
        /// add to it, or the change would show up for all goals.
        /// </summary>
        private static readonly List<RectPoint> EmptyList = new List<RectPoint>();

        protected PuzzleTargetInst()
        {
        }

        public virtual IEnumerable<RectPoint> GetTargetPoints()
        {
            return EmptyList;
        }

        protected M3Core Core
        {
            // The null-coalescing assignment caches the singleton on the first read, so later
            // reads skip the lookup.
            get { return _core ?? (_core = Singleton<M3Core>.Instance); }
        }

        /// <summary>
        /// Each goal kind maps to a fresh subclass instance with default fields; LoadArgs fills in
        /// the amount and arguments afterwards.
        /// </summary>
        public static PuzzleTargetInst GetByType(PuzzleTargetType targetType)
        {
            switch (targetType)
            {
                case PuzzleTargetType.Evdero:
                    return new EvderoTarget();
                case PuzzleTargetType.Tiles:
                    return new TilesTarget();
                case PuzzleTargetType.Nuts:
                    return new NutsTarget();
                case PuzzleTargetType.Eggs:
                    return new EggsTarget();
                case PuzzleTargetType.CollectTokens:
                    return new CollectTokensTarget();
                case PuzzleTargetType.Cones:
                    return new ConesTarget();
                case PuzzleTargetType.Treasures:
                    return new TreasuresTarget();
                case PuzzleTargetType.Honey:
                    return new HoneyTarget();
                case PuzzleTargetType.Butterfly:
                    return new ButterflyTarget();
                case PuzzleTargetType.CountdownTokens:
                    return new CountdownTokensTarget();
                case PuzzleTargetType.Crates:
                    return new CratesTarget();
                case PuzzleTargetType.BombsMatch4:
                    return new BombsMatch4Target();
                case PuzzleTargetType.BombsMatch5:
                    return new BombsMatch5Target();
                case PuzzleTargetType.BombsMatch6:
                    return new BombsMatch6Target();
                case PuzzleTargetType.BombsMatch7:
                    return new BombsMatch7Target();
                case PuzzleTargetType.Points:
                    return new PointsTarget();
                case PuzzleTargetType.Bugs:
                    return new BugsTarget();
                case PuzzleTargetType.JamJar:
                    return new JamJarTarget();
                case PuzzleTargetType.SmartRockets:
                    return new SmartRocketsTarget();
                case PuzzleTargetType.MysterySacks:
                    return new MysterySacksTarget();
                case PuzzleTargetType.Enemies:
                    return new EnemiesTarget();
                case PuzzleTargetType.ColorMatch:
                    return new ColorMatchTarget();
                case PuzzleTargetType.TrayItems:
                    return new TrayItemsTarget();
                case PuzzleTargetType.Beetles:
                    return new BeetlesTarget();
                case PuzzleTargetType.IceCubes:
                    return new IceCubeTarget();
            }
            throw new ArgumentOutOfRangeException("targetType");
        }

        public abstract int CountTargets();

        /// <summary>
        /// Returns the amount of the first entry of the given kind in the core's target list, or 0
        /// when the list has no entry of that kind.
        /// </summary>
        protected int GetFromCoreTargets(PuzzleTargetType type)
        {
            var target = Core.targets.Find((t) => t.Type == type);
            return target == null ? 0 : target.amount;
        }

        /// <summary>
        /// The arguments come from GetArgsList, not from the argsList field, so a subclass that
        /// does not override GetArgsList writes an empty list even when argsList holds loaded
        /// values.
        /// </summary>
        public PuzzleTarget ToPuzzleTarget()
        {
            return new PuzzleTarget
            {
                type = Type,
                amount = amount,
                tokenColor = tokenColor,
                argsList = GetArgsList()
            };
        }

        public virtual List<JsonTargetArgs> GetArgsList()
        {
            return new List<JsonTargetArgs>();
        }

        /// <summary>
        /// The type must be one that GetByType handles; otherwise its ArgumentOutOfRangeException
        /// propagates before any field is loaded.
        /// </summary>
        public static PuzzleTargetInst GetByJson(PuzzleTarget json)
        {
            var target = GetByType(json.type);
            target.LoadArgs(json);
            return target;
        }

        public virtual void LoadArgs(PuzzleTarget json)
        {
            amount = json.amount;
            tokenColor = json.tokenColor;
            // Copies into a new list, so adding to or removing from this goal's list leaves the
            // serialized list untouched; the argument objects themselves stay shared.
            argsList = new List<JsonTargetArgs>(json.argsList);
        }
    }
}
