/*
 * Runs the line-drawing match-3 mode and its hero-versus-enemy layer. OnDown starts a line on the
 * pressed token, OnDrag extends it through adjacent same-coloured tokens or drops the last one
 * when the drag moves back, and OnUp pops the line if it holds three or more tokens or rolls every
 * change back otherwise. While a line is open, _tokens holds it in drag order, and parallel stacks
 * record each swap and bomb rotation so they can be reversed. Rays, fading and bomb-victim markers
 * are redrawn as the line changes, and the shown attack is recomputed each time. On load, a Points
 * target and a generated enemy queue are converted into each other, and an idle timer either
 * reshuffles a board with no long-enough line or shakes the longest line as a hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.M3Line.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Control
{
    public class LineControl : AbstractMonoView<LineControl>, IControl, ITouchHandler
    {
        /// <summary>
        /// Pitch step for the connect sound on each added token, undone on each removed one; it is
        /// also the base of the per-token pop delay in GetDelayToToken.
        /// </summary>
        private const float PinchDelta = 0.05f;
        public AudioClip ConnectClip;
        private const string NodesFolderName = "M3LineMechanics";

        private M3Core _m3Core;
        private bool _doneScanForLineCheck;
        private LineMechanicNode _node;
        private Sequence _waitingForShakeSeq;
        private Sequence _shakingSeq;

        public LineControlMockUI MockUI;

        #region Token makers

        /// <summary>
        /// The open line in drag order: index 0 fixes the line's colour and attack, and the last
        /// entry is the end the drag extends from.
        /// </summary>
        private readonly OrderedSet<AbstractToken> _tokens = new OrderedSet<AbstractToken>();
        /// <summary>
        /// Pooled markers for cells that bombs in the line will hit; _selectedPoints holds the same
        /// cells so each is marked once.
        /// </summary>
        private readonly List<Transform> _selections = new List<Transform>();
        private readonly HashSet<RectPoint> _selectedPoints = new HashSet<RectPoint>();
        /// <summary>
        /// One pooled ray per link between consecutive line tokens; UndoLastToken despawns the
        /// newest, and OnUp despawns them all.
        /// </summary>
        private readonly List<Transform> _rays = new List<Transform>();
        /// <summary>
        /// Tokens dimmed by the latest FadeOthers call, so UnFadeOthers can restore exactly those.
        /// </summary>
        private readonly List<AbstractToken> _fadeList = new List<AbstractToken>();
        /// <summary>
        /// Filled by token.Shake during the hint, so StopHintAnimation can reset each shaken
        /// token's position.
        /// </summary>
        private readonly List<AbstractToken> _shakingList = new List<AbstractToken>();

        #endregion


        #region Heroes and Enemies

        private List<HeroController> _heroes = new List<HeroController>();
        private readonly List<EnemyController> _enemies = new List<EnemyController>();

        // MP
        public const float BombMp = 2f;

        #endregion

        /// <summary>
        /// One entry per token added after the first, either a real swap or a NullAction, so
        /// UndoOneSwap always pops the entry belonging to the token being removed.
        /// </summary>
        private Stack<ITokenAction> _swaps = new Stack<ITokenAction>();
        /// <summary>
        /// Bomb rotations made while marking chained bomb victims; UnSelectAll undoes them unless
        /// told to keep them.
        /// </summary>
        private Stack<ITokenAction> _rotations = new Stack<ITokenAction>();

        #region IControl implementation

        public string FolderName { get { return "M3LinePuzzles"; } }

        /// <summary>
        /// Each lambda reads the LineMechanicNode singleton when called, not when the dictionary is
        /// built.
        /// </summary>
        private readonly Dictionary<string, Func<AbstractToken>> _tokenMakers =
            new Dictionary<string, Func<AbstractToken>> { 
                { "HorLineBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.HorLineBombToken }, 
                { "VertLineBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.VertLineBombToken }, 
                { "XLineBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.XLineBombToken }, 
                { "CrossLineBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.CrossLineBombToken }, 
                { "LineConverterToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.LineConverterToken }, 
                { "AreaLineBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.AreaLineBombToken }, 
                { "BigBombToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.BigBombToken }, 
                { "CoinsBarrelToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.CoinsBarrelToken }, 
                { "CrystalTreasureToken", () => AbstractMechanicNode<LineMechanicNode>.Instance.CrystalTreasureToken }, 
            };
        public IEnumerable<KeyValuePair<string, Func<AbstractToken>>> TokenMakers { get { return _tokenMakers; } }

        public string NodesFolder
        {
            get { return NodesFolderName; }
        }

        public int Side { get { return 150; } }

        /// <summary>
        /// Caches the node, registers a "Points" mechanic at amount 0, converts the loaded targets
        /// with enemy conversion disallowed, then fills the hero slots.
        /// </summary>
        public void OnPuzzleLoaded()
        {
            _node = AbstractMechanicNode<LineMechanicNode>.Instance;
            var m3Core = Singleton<M3Core>.Instance;
            m3Core.AddJsonMechanic("Points", new JsonMechanic
            {
                Values = new Dictionary<string, int>
                {
                    { "amount", 0 },
                }
            });

            ToggleEnemies_Points(new Dictionary<string, int> { { "allowConvertEnemies", 0 } });

            LoadHeroes();
        }

        public void LoadEnemies(IEnumerable<EnemyController> list)
        {
            foreach (var prefab in list)
            {
                AddEnemy(prefab);
            }
        }

        /// <summary>
        /// Swaps a Points target and an Enemies target. A missing or zero Points target is replaced
        /// by a Points target valued from the front enemy, but only when an Enemies target exists
        /// and conversion is allowed. A nonzero Points target is replaced by an Enemies target,
        /// generating enemies worth its amount when it carries no argument list.
        /// </summary>
        public void ToggleEnemies_Points(Dictionary<string, int> args = null)
        {
            if (args == null) args = new Dictionary<string, int>();
            bool isAllowedToConverEnemies = args == null || !args.ContainsKey("allowConvertEnemies") ||
                                            args["allowConvertEnemies"] > 0;

            var points = FindPointsTarget();
            var lineControl = Instance;
            if (points == null || points.amount == 0)
            {
                var enemiesTarget = FindEnemiesTarget();

                // With conversion disallowed, an existing Enemies target is left as it is.
                if (!isAllowedToConverEnemies && enemiesTarget != null) return;

                if (enemiesTarget == null)
                {
                    if (!isAllowedToConverEnemies)
                    {
                        lineControl.ClearEnemies();

                        // With neither target present, enemies are still generated without a
                        // target, from a budget of 1000 per allowed step; for example, 20 max
                        // steps give 20000 points.
                        var steps = Core.Puzzle.maxSteps;
                        var pointsBudget = steps * 1000;
                        var enemies = CreateEnemyPrefabList(pointsBudget, Instance.Level, new EnemyGeneratorSettings { noTarget = true });
                        lineControl.LoadEnemies(enemies);
                        lineControl.UpdateEnemyView();
                    }
                    return;
                }
                // The Enemies target is removed here and a Points target takes its place below.
                Core.targets.Remove(enemiesTarget);
                Core.UITargets.UpdateItems(Core.targets);

                // Needs at least one enemy in the queue; the Points amount is taken from the front
                // enemy, or from the level as loaded once a kill has taken the front enemy's.
                var firstEnemyPoints = lineControl.Enemies[0].Points;
                var loaded = Core.Puzzle.targets.FirstOrDefault(t => t.type == PuzzleTargetType.Points);
                if (firstEnemyPoints == 0 && loaded != null) firstEnemyPoints = loaded.amount;
                var puzzleTargetInst = PuzzleTargetInst.GetByType(PuzzleTargetType.Points);
                puzzleTargetInst.amount = firstEnemyPoints;
                puzzleTargetInst.argsList = enemiesTarget.GetArgsList();
                Core.targets.Add(puzzleTargetInst);
                Core.Mechanics["Points"].Values["amount"] = firstEnemyPoints;
                Core.UIController.UpdateMechanicsView();
                // Enemies are cleared only after the front enemy's points were read above.
                lineControl.ClearEnemies();
                Core.UpdateTargetsView();
                lineControl.UpdateEnemyView();
                Core.UIController.OnChange();
            }
            else
            {
                var pointsAmount = points.amount;
                var level = lineControl.Level;
                lineControl.ClearEnemies();

                var enemiesTarget = PuzzleTargetInst.GetByType(PuzzleTargetType.Enemies);
                if (points.argsList.IsEmpty())
                {
                    var enemies =
                        CreateEnemyPrefabList(pointsAmount,
                            level, new EnemyGeneratorSettings { args = args });
                    // The Enemies target counts one kill per generated enemy.
                    enemiesTarget.amount = enemies.Count;
                    lineControl.LoadEnemies(enemies);
                    lineControl.UpdateEnemyView();
                }
                else
                {
                    enemiesTarget.LoadArgs(new PuzzleTarget
                    {
                        amount = points.argsList.Count,
                        argsList = points.argsList
                    });
                    print("HERE");
                }
                Core.targets.Remove(points);
                Core.UITargets.UpdateItems(Core.targets);
                Core.targets.Add(enemiesTarget);
                Core.UpdateTargetsView();

                // The whole Points amount is handed to the front enemy of the queue.
                lineControl.Enemies[0].SetPoints(points.amount);
                Core.UIController.OnChange();
            }
        }


        public PuzzleTargetInst FindEnemiesTarget()
        {
            return Core.targets.FirstOrDefault(inst => inst.Type == PuzzleTargetType.Enemies);
        }

        public PuzzleTargetInst FindPointsTarget()
        {
            return Core.targets.FirstOrDefault(inst => inst.Type == PuzzleTargetType.Points);
        }

        public class EnemyGeneratorSettings
        {
            public bool noTarget;
            public Dictionary<string, int> args = new Dictionary<string, int>();
        }

        /// <summary>
        /// Filters the enemy prefabs by level and settings, then walks the filtered list in order,
        /// adding each prefab and subtracting its estimated value. The first prefab that costs more
        /// than what is left restarts the walk, and the second such prefab ends it. For example,
        /// with A worth 300, B worth 500 and 1000 points, the first pass adds A and B and leaves
        /// 200; A is too dear twice, so the result is [A, B].
        /// </summary>
        private static List<EnemyController> CreateEnemyPrefabList(int points, int level, EnemyGeneratorSettings settings = null)
        {
            if (settings == null) settings = new EnemyGeneratorSettings();
            var prefabs = AbstractMechanicNode<LineMechanicNode>.Instance.Enemies;
            var result = new List<EnemyController>();
            // Below level 12 only regular, large and colour-weak enemies are used.
            if (level < 12)
            {
                prefabs = prefabs.Where(ec => ec is RegularEnemy || ec is LargeEnemy || ec is ColorWeakEnemy).ToList();
            }

            // Untargeted enemy lists past level 1 use only regular and large enemies.
            if (settings.noTarget && level > 1)
            {
                prefabs = prefabs.Where(ec => ec is RegularEnemy || ec is LargeEnemy).ToList();
            }

            // A "WOFx" key in the arguments applies the same restriction as levels below 12.
            if (settings.args.ContainsKey("WOFx"))
            {
                print("WOFX");
                prefabs = prefabs.Where(ec => ec is RegularEnemy || ec is LargeEnemy || ec is ColorWeakEnemy).ToList();
            }

            var overflow = 0;
            while (points > 0)
            {
                foreach (var prefab in prefabs)
                {
                    var estimatedPointsValue = prefab.GetEstimatedPointsValue(level);
                    if (estimatedPointsValue > points)
                    {
                        if (overflow < 1)
                        {
                            overflow++;
                        }
                        else
                        {
                            points = 0;
                        }
                        break;
                    }
                    result.Add(prefab);
                    points -= (int)estimatedPointsValue;
                }
            }

            // The most valuable enemy is taken out, the rest are shuffled, and it is put back
            // last, so the queue, fought from index 0, ends on it.
            var max = result.MaxBy(c => c.GetEstimatedPointsValue(level));
            result.Remove(max);
            result.Shuffle();
            result.Add(max);
            return result;
        }

        public void UpdateEnemyView()
        {
            M3LineUIController.Instance.UpdateEnemyView(Enemies, 0);
            if (MockUI != null)
            {
                MockUI.UpdateEnemiesDetailsView(Enemies);
            }
        }

        /// <summary>
        /// Fills exactly five slots in colour order, so Heroes[i] is the hero for colour value i +
        /// 1, as GetHeroByColor expects; a colour with no hero at this level gets a fresh copy of
        /// the node's empty hero.
        /// </summary>
        private void LoadHeroes()
        {
            Heroes.Clear();
            var gameBalance = GameBalance.Instance;
            var heroes = gameBalance.GetHeroesByLevel(Level).ToList();
            for (var colorInt = 0; colorInt < 5; colorInt++)
            {
                var controller = heroes.FirstOrDefault(hero => (int)hero.Color == colorInt + 1);
                Heroes.Add(controller
                    ?? (Instantiate(_node.EmptyHeroController)));
            }
            _heroWrappedItems.Clear();
            _heroWrappedItems.UpdateItems(Heroes);
        }

        /// <summary>
        /// Parses the second '-'-separated part of the puzzle name; "Line-12" gives 12. A name
        /// without a dash or without a number there throws.
        /// </summary>
        public int Level
        {
            get
            {
                var parts = Core.puzzleName.Split('-');
                var level = int.Parse(parts[1]);
                return level;
            }
        }

        /// <summary>
        /// Each enemy is a new instance, initialised for the current level and appended to the back
        /// of the queue.
        /// </summary>
        private void AddEnemy(EnemyController prefab)
        {
            var addedEnemy = Instantiate(prefab);
            addedEnemy.Init(Level);
            addedEnemy.Clear();
            Enemies.Add(addedEnemy);
        }

        /// <summary>
        /// Only the front enemy takes damage; an empty queue ignores the hit.
        /// </summary>
        public void DamageEnemy(int dmg)
        {
            if (Enemies.IsEmpty()) return;
            Enemies[0].Damage(dmg);
        }

        /// <summary>
        /// Passes the damage left over from the killing blow to the enemy view, and counts one
        /// toward the Enemies target.
        /// </summary>
        public void KillEnemy(EnemyController enemy, int leftDmg)
        {
            Enemies.Remove(enemy);
            Destroy(enemy.gameObject);
            M3LineUIController.Instance.UpdateEnemyView(Enemies, leftDmg);
            Core.PuzzleValues.IncTarget(PuzzleTargetType.Enemies, TokenColor.All, 1);
        }

        public void ClearEnemies()
        {
            foreach (var enemy in Enemies)
            {
                Destroy(enemy.gameObject);
            }
            Enemies.Clear();
        }

        #endregion


        public void OnTokenSelected(RectPoint point, bool value)
        {
        }

        public void ClearBombsOnWin()
        {
            _m3Core.PuzzleValues.AllBombsCleared = true;
            _m3Core.UIController.OnWin();
        }

        public void EnsureMoveAvailable()
        {
        }

        public void AddMockupUIItems()
        {
        }


        /// <summary>
        /// Pop effects do not cross a cell divider between the cell and its neighbour in that
        /// direction.
        /// </summary>
        public bool CanAffectOnPop(RectPoint point, RectPoint direction)
        {
            return !CellDividersMechanicNode.IsThereBorderBetweenWith(point, direction); 
        }

        public void OnLoadUIMockup()
        {
        }

        public void UpdateRainbowView()
        {
        }

        public NewPuzzleJson CreateEmptyPuzzle()
        {
            return new NewPuzzleJson { width = 7, height = 7 };
        }

        /// <summary>
        /// Indexed by colour value minus one, so colour value 1 maps to "Blue" in both GetSpriteIds
        /// and GetSpriteNameByColor.
        /// </summary>
        private readonly string[] _spriteNames = { "Blue", "Green", "White", "Pink", "Yellow", "Purple" };

        public int[] GetSpriteIds(tk2dBaseSprite sprite)
        {
            var spritesIds = new int[_spriteNames.Length];
            for (var spriteNameId = 0; spriteNameId < _spriteNames.Length; spriteNameId++)
            {
                spritesIds[spriteNameId] = sprite.GetSpriteIdByName(_spriteNames[spriteNameId]);
            }
            return spritesIds;
        }

        public string[] GetTileNames()
        {
            return new[] { "Chocolate2", "ChocolateGold_2" };
        }

        public void NextMove()
        {
        }

        public string GetSpriteNameByColor(TokenColor color)
        {
            return _spriteNames[(int)color - 1];
        }

        /// <summary>
        /// Resolves the M3Core singleton on first use and caches it in _m3Core.
        /// </summary>
        private M3Core Core
        {
            get
            {
                return _m3Core ?? (_m3Core = Singleton<M3Core>.Instance);
            }
        }

        public List<HeroController> Heroes { get { return _heroes; } }
        public List<EnemyController> Enemies { get { return _enemies; } }

        /// <summary>
        /// Ignores the drag while the pointer is outside a circle of half a cell side around the
        /// cell's centre, when no actions are left, when the puzzle is complete, or when the cell
        /// is empty.
        /// </summary>
        public void OnDrag(RectPoint point)
        {
            if (!IsInsideCircle(point)) return;
            if (_m3Core.IsOutOfActions()) return;
            if (_m3Core.PuzzleValues.IsComplete) return;

            AbstractToken token;
            Core.tokens.TryGetValue(point, out token);
            if (token == null) return;

            // Cells that are not adjacent to the line's end are ignored.
            if (_tokens.Count > 0 && IsDistanceShortEnough(point)) return;

            // Dragging back onto the second-to-last token removes the last one instead of adding
            // anything.
            if (_tokens.Count > 1 && token.Equals(_tokens[_tokens.Count - 2]))
            {
                UndoLastToken();
                return;
            }

            if (!_tokens.Contains(Core.tokens[point]))
            {
                AddPoint(point);
            }
        }

        /// <summary>
        /// Returns true when the cell is more than one step from the line's end on either axis,
        /// which means it is not adjacent even diagonally. For example, an end at (2,2) and a cell
        /// at (4,3) differ by (-2,-1), so the result is true.
        /// </summary>
        private bool IsDistanceShortEnough(RectPoint point)
        {
            var rectPoint = _tokens.Last().Point.Subtract(point);
            return Mathf.Abs(rectPoint.X) > 1 ||
                   Mathf.Abs(rectPoint.Y) > 1;
        }

        /// <summary>
        /// Reverses the latest AddPoint step by step: it removes the newest ray, undoes that
        /// token's swap entry, removes and deselects the token, refreshes the attack and lowers the
        /// pitch. A converter reverts its conversion and the fade is redone for the line's colour.
        /// Bomb markers are then rebuilt from the bombs still in the line, which also undoes every
        /// rotation.
        /// </summary>
        private void UndoLastToken()
        {
            var ray = _rays.Last();
            _rays.RemoveAt(_rays.Count - 1);
            Core.Pool.Despawn(ray);
            UndoOneSwap();

            var tokenToUndo = _tokens.Last();
            tokenToUndo.IsSelected = false;
            _tokens.Remove(tokenToUndo);
            UpdateDamage();
            Core.UIController.ChangePitch(-PinchDelta);

            var insidious = tokenToUndo as LineConverterToken;
            if (insidious != null)
            {
                insidious.UnConvertAround();
                FadeOthers(_tokens[0].Color);
            }

            UnSelectAll();
            ProcessBombsInLine(SelectToken);
        }


        private void UndoOneSwap()
        {
            if (_swaps.Count == 0) return;
            _swaps.Pop().Undo();
        }

        /// <summary>
        /// With three or more tokens the line is locked and popped. Rotations are kept
        /// (UnSelectAll(true)), and the multiplier and attack are passed along and one step is
        /// counted. A shorter line is rolled back instead: swaps and rotations are undone, and
        /// tokens are deselected and unconverted. In both cases all drag state is reset afterwards.
        /// </summary>
        public void OnUp(RectPoint point, Vector3 position)
        {
            UnFadeOthers();

            if (_tokens.Count >= 3)
            {
                // Multiplier and attack depend on _tokens, so they are read before the line is
                // cleared below.
                float mp = GetMp();
                int atk = GetAttack();
                UnSelectAll(true);
                Core.PopTokens(new M3Core.PopContext
                {
                    tokens = Core.Lock(new HashSet<AbstractToken>(_tokens), "Lock"),
                    byPlayer = true,
                    multiplier = mp,
                    atk = atk
                });
                Core.IncStep();
            }
            else
            {
                UnSelectAll();
                // Swaps are undone newest first, which restores the cells in reverse order of the
                // moves.
                while (_swaps.Count > 0)
                    _swaps.Pop().Undo();

                foreach (var token in _tokens)
                {
                    token.OnLostSelection();
                    token.IsSelected = false;
                    (token as LineConverterToken)?.UnConvertAround();
                }
            }
            _tokens.Clear();
            M3LineUIController.Instance.ClearDamageText();
            _swaps.Clear();
            _rotations.Clear();
            foreach (var ray in _rays)
            {
                Core.Pool.Despawn(ray);
            }
            _rays.Clear();
            Core.UIController.ResetPitch();
        }

        /// <summary>
        /// For each line bomb in drag order, passes each of its victim cells that lies inside the
        /// cells grid to the callback.
        /// </summary>
        private void ProcessBombsInLine(Action<RectPoint, AbstractToken, AbstractLineBombToken> callback)
        {
            foreach (var token in _tokens)
            {
                var abstractLineBombToken = token as AbstractLineBombToken;
                if (abstractLineBombToken != null)
                {
                    DoBombs(callback, (AbstractLineBombToken)abstractLineBombToken);
                }
            }
        }

        private void DoBombs(Action<RectPoint, AbstractToken, AbstractLineBombToken> callback, AbstractLineBombToken bombToken)
        {
            var selectedBomb = bombToken;
            if (selectedBomb == null) return;
            var victims = selectedBomb.SelectVictims();
            foreach (var victim in victims)
            {
                var neighbor = Core.GetNotMovingToken(victim);
                // Victim cells outside the cells grid are skipped.
                if (!Singleton<M3Core>.Instance.CellsRectGrid.Contains(victim)) continue;
                callback(victim, neighbor, selectedBomb);
            }
        }

        /// <summary>
        /// The step scales PinchDelta by the per-cell simulation time relative to 0.187; at exactly
        /// 0.187 it is 0.05. Without a source token, a line token waits its index times the step,
        /// so the third token waits 0.1, and other tokens wait 0. With a source token, the wait is
        /// twice their distance times the step.
        /// </summary>
        public float GetDelayToToken(AbstractToken t1, AbstractToken t2, M3Core.PopContext popContext)
        {
            var step = PinchDelta * (Core.simulationDurationPerCell / 0.187f);
            if (t1 == null)
            {
                if (_tokens.Contains(t2))
                {
                    return _tokens.IndexOf(t2) * step;
                }
                return 0;
            }
            return t1.Point.DistanceFrom(t2.Point) * step * 2;
        }

        /// <summary>
        /// Marks a victim cell once; the _selectedPoints check also stops chains that loop back. A
        /// victim that is another bomb outside the line is rotated first if this bomb allows it,
        /// then its own victims are marked recursively.
        /// </summary>
        private void SelectToken(RectPoint point, AbstractToken nextToken, AbstractLineBombToken thisBomb)
        {
            if (_selectedPoints.Contains(point)) return;
            var position = Core.map[point] + Core.transform.localPosition;
            position.z = -10;
            var selection = Core.Pool.Spawn(_node.Selection);
            selection.position = position;
            _selections.Add(selection);
            _selectedPoints.Add(point);

            if (nextToken == thisBomb) return;

            var abstractLineBombToken = nextToken as AbstractLineBombToken;
            if (abstractLineBombToken != null && !_tokens.Contains(abstractLineBombToken))
            {
                if (thisBomb.CanRotate(abstractLineBombToken))
                {
                    var action = new RotateBombAction(point);
                    action.Do();
                    _rotations.Push(action);
                    // The rotation leaves a different token at the cell, so it is fetched again.
                    abstractLineBombToken = Core.GetNotMovingToken(point) as AbstractLineBombToken;
                }
                DoBombs(SelectToken, abstractLineBombToken);
            }

            UpdateDamage();
        }

        /// <summary>
        /// Despawns all victim markers and clears the marked cells, then refreshes the attack.
        /// Rotations are undone unless skipRotations is true, as in OnUp before popping.
        /// </summary>
        private void UnSelectAll(bool skipRotations = false)
        {
            foreach (var selection in _selections)
            {
                Core.Pool.Despawn(selection);
            }

            if (!skipRotations)
            {
                while (_rotations.Count > 0)
                {
                    _rotations.Pop().Undo();
                }
            }
            
            _selections.Clear();
            _selectedPoints.Clear();
            UpdateDamage();
        }


        /// <summary>
        /// Any pending hint is cancelled before the checks, then the line restarts from the pressed
        /// token.
        /// </summary>
        public void OnDown(RectPoint point, Vector3 position)
        {
            StopWaitingForHint();
            StopHintAnimation();

            if (_m3Core.IsOutOfActions()) return;
            if (_m3Core.PuzzleValues.IsComplete) return;

            _tokens.Clear();
            AddPoint(point);
        }

        /// <summary>
        /// If no line long enough exists, the board is reshuffled at once. Otherwise, when nothing
        /// is moving and no timer is pending, ScanForPossibleMoves is scheduled one second later.
        /// The check flag is set on either path that gets this far.
        /// </summary>
        public void SetUpWaitingForShake()
        {
            var success = Core.Scanner.ScanForLineLongEnough(null);

            if (!success)
            {
                Core.Reshuffle(SimpleSingleton<FxShuffleController>.Instance);
                _doneScanForLineCheck = true;
                return;
            }
            if (_m3Core.movingTokens.Count > 0) return;
            if (_waitingForShakeSeq != null) return;

            _waitingForShakeSeq = DOTween.Sequence();
            _waitingForShakeSeq.AppendInterval(1f);
            _waitingForShakeSeq.AppendCallback(() =>
            {
                _waitingForShakeSeq = null;
                ScanForPossibleMoves();
            });
            _doneScanForLineCheck = true;
        }

        /// <summary>
        /// When checks are allowed and nothing is moving, waits four more seconds and then shakes
        /// the longest line, unless tokens started moving meanwhile.
        /// </summary>
        public void ScanForPossibleMoves()
        {
            if (!_m3Core.allowChecks) return;
            if (_m3Core.movingTokens.Count > 0) return;
            var set = _m3Core.Scanner.ScanForLongestLine();
            if (set != null)
            {
                _waitingForShakeSeq = DOTween.Sequence();
                _waitingForShakeSeq.AppendInterval(4);
                _waitingForShakeSeq.AppendCallback(
                    () =>
                    {
                        _waitingForShakeSeq = null;
                        if (_m3Core.movingTokens.Count > 0) return;
                        ShowHintAnimation(set.list);
                    });
            }
        }

        /// <summary>
        /// Loops forever: each token's shake gets its own index and runs joined with the others,
        /// followed by a 1.5-second pause. Killing the sequence clears _shakingSeq.
        /// </summary>
        private void ShowHintAnimation(IEnumerable<AbstractToken> list)
        {
            StopHintAnimation();
            _shakingSeq = DOTween.Sequence();
            _shakingSeq.SetLoops(-1);
            _shakingSeq.OnKill(() =>
            {
                _shakingSeq = null;
            });
            var i = 0;
            foreach (var token in list)
            {
                _shakingSeq.Join(token.Shake(_shakingList, i++));
            }
            _shakingSeq.AppendInterval(1.5f);
        }

        /// <summary>
        /// Killing the loop stops the shakes mid-way, so every shaken token's position is reset.
        /// </summary>
        public void StopHintAnimation()
        {
            if (_shakingSeq == null) return;
            _shakingSeq.Kill(false);
            for (var i = 0; i < _shakingList.Count; i++)
            {
                _shakingList[i].ResetTokenPosition();
            }
            _shakingList.Clear();
        }

        public void StopWaitingForHint()
        {
            if (_waitingForShakeSeq == null) return;
            _waitingForShakeSeq.Kill(false);
            _waitingForShakeSeq = null;
        }

        /// <summary>
        /// The idle timer starts only when no timer or hint is running, nothing moves, the puzzle
        /// is open and no line is being drawn.
        /// </summary>
        public void OnFixedUpdate()
        {
            if (!Core.disableWaitingForShake && _waitingForShakeSeq == null && _shakingSeq == null &&
                Core.movingTokens.Count == 0 && !Core.PuzzleValues.IsComplete &&
                _tokens.IsEmpty())
            {
                SetUpWaitingForShake();
            }
        }

        /// <summary>
        /// Lines never create bombs in this mode; IsCreatesBomb below agrees by returning false.
        /// </summary>
        public AbstractBomb CreateBomb(List<AbstractToken> list, AbstractToken host,
            List<AbstractToken> collateralBombs)
        {
            return null;
        }

        public bool IsCreatesBomb(List<AbstractToken> list, AbstractToken host)
        {
            return false;
        }

        public void RemoveMatchesBy3(bool keepFixedColors)
        {
        }

        /// <summary>
        /// A board counts as good when at least one line long enough exists.
        /// </summary>
        public bool IsGoodBoard()
        {
            return Core.Scanner.ScanForLineLongEnough(null);
        }

        public void Update_Pop()
        {
            Core.GoingToPopAttempt.Clear();
        }

        /// <summary>
        /// Restores faded tokens, lets the line check run again, moves the core to y = -410, and
        /// destroys every hero and enemy.
        /// </summary>
        public void Clear()
        {
            UnFadeOthers();
            ResetCheck();
            M3Core.Instance.transform.SetY(-410);
            foreach (var hero in _heroes)
            {
                hero.Clear();
                Destroy(hero.gameObject);
            }
            _heroes.Clear();

            foreach (var enemy in Enemies)
            {
                enemy.Clear();
                Destroy(enemy.gameObject);
            }
            Enemies.Clear();

            if (MockUI != null) MockUI.Clear();
        }

        public void ResetCheck()
        {
            _doneScanForLineCheck = false;
        }

        /// <summary>
        /// The first token must be interactive, coloured and not a converter. Each later token must
        /// be ready for matching, share the last token's colour and have no divider between it and
        /// the last token. The swap or NullAction pushed for it keeps _swaps aligned with _tokens.
        /// </summary>
        private void AddPoint(RectPoint point)
        {
            var token = _tokens.IsEmpty()
                ? Core.GetInteractiveToken(point)
                : Core.GetTokenReadyForMatching(point);

            if (token == null) return;
            if (token.Color == TokenColor.None) return;

            var tokenInsidious = token as LineConverterToken;

            if (tokenInsidious != null && _tokens.IsEmpty()) return;

            if (!_tokens.IsEmpty())
            {
                var lastToken = _tokens.Last();
                if (lastToken.Color != token.Color) return;
                if (CellDividersMechanicNode.IsThereBorderBetweenDiagAndOrthCases(lastToken.Point, token.Point)) return;
                UnSelectAll();

                token = Core.GetTokenReadyForMatching(point);

                // A line bomb is carried along: the bomb and the new token swap cells, the plain
                // token takes the bomb's place in the line, and the bomb is re-added at the end
                // below.
                if (lastToken is AbstractLineBombToken && !(token is AbstractLineBombToken))
                {
                    _tokens.Remove(lastToken);
                    var pushTokenAction = new SwapTokenAction(lastToken.Point, token.Point, _tokens);
                    pushTokenAction.Do();
                    _swaps.Push(pushTokenAction);
                    _tokens.Add(token);
                    token = lastToken;
                }
                else
                {
                    _swaps.Push(new NullAction());
                }
            }
            else
            {
                UnSelectAll();
            }


            Core.SelectToken(point, true);

            if (!_tokens.IsEmpty())
            {
                // The ray runs from the current end of the line to the token about to be appended.
                DrawPlasmaLine(_tokens.Last(), token, _rays);
                Core.UIController.PlayOneShot(ConnectClip, 0.3f, PinchDelta);
            }
            else
            {
                FadeOthers(token.Color);
            }

            _tokens.Add(token);
            UpdateDamage();

            // A converter recolours its surroundings to the line's colour, so the fade is rebuilt
            // for the changed tokens.
            if (tokenInsidious != null)
            {
                var color = _tokens[0].Color;
                tokenInsidious.ConvertAround(color);
                UnFadeOthers();
                FadeOthers(color);
            }
            ProcessBombsInLine(SelectToken);
        }

        /// <summary>
        /// Each line token adds colour attack times the length multiplier, truncated, with bombs
        /// counting double. Each marked victim outside the line adds a bomb-weighted hit. For
        /// example, attack 10, 7 tokens including one bomb, and multiplier 1.2 give 6 × 12 + 24 =
        /// 96; two victims at 24 each bring the total to 144, shown as "144 x1.2".
        /// </summary>
        private void UpdateDamage()
        {
            var lineLength = _tokens.Count;
            var mp = GetMp();
            var selections = _selectedPoints
                .Select(point =>
                {
                    AbstractToken selectedToken;
                    Singleton<M3Core>.Instance.tokens.TryGetValue(point, out selectedToken);
                    if (selectedToken != null && !_tokens.Contains(selectedToken))
                    {
                        return selectedToken;
                    }
                    return null;
                })
                .Where(t => t != null)
                .ToList();
            var atkLineSum = 0;
            var colorAtk = GetAttack();
            foreach (var token in _tokens)
            {
                atkLineSum += (int)(GetAtkByToken(token, colorAtk) * mp);
            }

            for (var i = 0; i < selections.Count; i++)
            {
                atkLineSum += (int)(colorAtk * mp * BombMp);
            }

            // The multiplier is shown only above 1, and the colour multiplier only when it differs
            // from 1.
            var s = atkLineSum + (mp <= 1 ? string.Empty : (" x" + mp));
            if (lineLength > 0)
            {

                var colorMultiplier = GetColorMultiplier(_tokens[0].Color);
                if (Math.Abs(colorMultiplier - 1f) > 0.0001)
                {
                    s += "Color mp: " + colorMultiplier;
                }
            }
            M3LineUIController.Instance.SetText(s);
        }

        private int GetAtkByToken(AbstractToken token, int colorAtk)
        {
            var abstractLineBombToken = token as AbstractLineBombToken;
            if (abstractLineBombToken != null)
            {
                return (int)(colorAtk * BombMp);
            }
            return colorAtk;
        }

        /// <summary>
        /// The hero of the line's first colour sets the attack, scaled by the front enemy's
        /// multiplier for that colour and truncated; an empty line has attack 0.
        /// </summary>
        private int GetAttack()
        {
            if (_tokens.IsEmpty()) return 0;
            var color = _tokens[0].Color;
            var colorMultiplier = GetColorMultiplier(color);
            return (int)(GetHeroByColor(color).GetAttack() * colorMultiplier);
        }

        private float GetColorMultiplier(TokenColor color)
        {
            return CurrentEnemy == null ? 1f : CurrentEnemy.GetColorMultiplier(color);
        }

        private EnemyController CurrentEnemy
        {
            get
            {
                if (Enemies.IsEmpty()) return null;
                return Enemies[0];
            }
        }

        /// <summary>
        /// Up to 5 tokens give 1, 6–9 give 1.2, 10–14 give 1.5, and 15 or more give BombMp (2).
        /// </summary>
        private float GetMp()
        {
            var count = _tokens.Count;
            return (count <= 5) ? 1f : (count <= 9) ? 1.2f : (count <= 14) ? 1.5f : BombMp;
        }

        /// <summary>
        /// Dims every coloured token of another colour to alpha 0.75. The list is reset first, so
        /// UnFadeOthers restores only tokens dimmed by the latest call.
        /// </summary>
        private void FadeOthers(TokenColor color)
        {
            _fadeList.Clear();

            foreach (var token in _m3Core.tokens.Values)
            {
                if (token.Color == TokenColor.None) continue;
                if (token.Color == color) continue;
                token.sprite.SetAlpha(0.75f);
                _fadeList.Add(token);
            }
        }

        private void UnFadeOthers()
        {
            foreach (var token in _fadeList)
            {
                token.sprite.SetAlpha(1);
            }
            _fadeList.Clear();
        }

        /// <summary>
        /// Spawns a ray at token A and lifts both tokens to z = -5. The rotation comes from the
        /// arcsine of the direction's x part: pointing right gives 0 degrees and pointing up gives
        /// 90. The ray starts with zero width and is named after the whole-number distance;
        /// TweenPlasmaLine is handed that distance and the sprite.
        /// </summary>
        private static void DrawPlasmaLine(
            AbstractToken tokenA, AbstractToken tokenB, List<Transform> list)
        {
            var m3Core = Singleton<M3Core>.Instance;
            var ray = m3Core.Pool.Spawn(AbstractMechanicNode<LineMechanicNode>.Instance.Plasma);
            PutUp(tokenA);
            PutUp(tokenB);

            var vectorA = tokenA.transform.localPosition;
            var vectorB = tokenB.transform.localPosition;
            var distance = Vector3.Distance(vectorA, vectorB);
            var dir = vectorB - vectorA;
            vectorA.z -= 0.1f;
            vectorB.z += 0.01f;
            float side = 256;
            ray.localPosition = vectorA;
            var sprite = ray.GetComponentInChildren<tk2dTiledSprite>();
            sprite.dimensions = new Vector2(0 / sprite.scale.x, side);
            var x = dir.x / distance;
            var asin = Mathf.Asin(x) * Mathf.Rad2Deg;
            var rotZ = dir.y > 0 ? 90 - asin : asin - 90;
            ray.localEulerAngles = new Vector3(0, 0, rotZ);
            ray.name = ((int)distance).ToString();
            list.Add(ray);
            RainbowToken.TweenPlasmaLine(distance, sprite, 0.025f);
        }

        /// <summary>
        /// Compares the squared distance from the core's world position to the cell's map position
        /// against the square of half the core's cell side.
        /// </summary>
        private bool IsInsideCircle(RectPoint point)
        {
            var worldPosition = Core.GetWorldPosition();
            var worldPositionXY = new Vector3(worldPosition.x, worldPosition.y);
            var vector3dTilePos = Core.map[point];

            var posx = vector3dTilePos.x;
            var posy = vector3dTilePos.y;
            var isInsideCircle = Math.Pow(worldPositionXY.x - posx, 2) +
                     Math.Pow(worldPositionXY.y - posy, 2) <
                     Math.Pow(Core.Side / 2f, 2);
            return isInsideCircle;
            
        }

        public static void PutUp(AbstractToken tokenA)
        {
            tokenA.transform.SetLocalZ(-5);
        }

        public void UpdateHeroes()
        {
            _heroWrappedItems.UpdateItems(_heroes);
        }

        /// <summary>
        /// Colour values from 1 to Heroes.Count map to Heroes[value - 1]; any other value returns
        /// the node's empty hero template.
        /// </summary>
        public HeroController GetHeroByColor(TokenColor color)
        {
            var colorInt = (int)color - 1;
            if (colorInt >= Heroes.Count || colorInt < 0) return _node.EmptyHeroController;
            return Heroes[colorInt];
        }

        #region WrappedItems

        /// <summary>
        /// Refreshed from Heroes by LoadHeroes and UpdateHeroes.
        /// </summary>
        private readonly HeroWrappedItems _heroWrappedItems = new HeroWrappedItems();

        #endregion
    }
}
