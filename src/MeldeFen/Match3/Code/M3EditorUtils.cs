/*
 * Edits a match-3 board for a level editor. It keeps the cell currently selected in the editor and
 * applies commands to it through M3Core: adding, replacing or removing tokens, hiding or showing
 * cells, adjusting mechanic values, and shifting whole rows or columns. After most edits it calls
 * OnChange so the UI refreshes. It loads puzzle JSON from a folder under the persistent data path,
 * falling back to Resources, and saves only to the persistent path. A one-entry buffer holds the
 * last token or cell JSON so RepeatLastObject can stamp it onto another cell. Most instance
 * commands read the selection without a null check, so a cell must be selected first; the static
 * helpers reach the core through Singleton<M3Core>.Instance instead.
 */
using Assets.MeldeFen.Match3;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Teleporter;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Token;
using UnityEngine;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Bindings;
using Random = System.Random;

namespace MeldeFen.Match3.Code
{
    public class M3EditorUtils
    {


        /// <summary>
        /// Board model that every instance command reads and writes: tokens keyed by point, Cells,
        /// HiddenCells, targets and the loaded Puzzle.
        /// </summary>
        private readonly M3Core Core;
        /// <summary>
        /// Set only by SelectCellByPoint, together with _currentCell. ClearSelection resets only
        /// _currentCell, so this point keeps its last value after deselection.
        /// </summary>
        private RectPoint _currentPoint;
        private CellController _currentCell;
        /// <summary>
        /// One generator shared by all RandomString calls.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Buffer for RepeatLastObject. SaveToBuffer leaves at most one of this field and
        /// _lastJsonCell non-null.
        /// </summary>
        private JsonToken _lastJsonToken;
        private NewJsonCell _lastJsonCell;

        public M3EditorUtils(M3Core m3Core)
        {
            Core = m3Core;
        }

        public CellController CurrentCell
        {
            get { return _currentCell; }
        }

        /// <summary>
        /// Returns null when nothing is selected. Otherwise it returns the token at the selected
        /// point, or null for an empty cell, because TryGetValue leaves the out value null.
        /// </summary>
        public AbstractToken GetSelectedToken()
        {
            if (_currentCell == null) return null;

            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);

            return token;
        }

        /// <summary>
        /// Each of the length positions independently picks one of the 36 uppercase letters and
        /// digits, so length 0 gives an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// When LoadPuzzleFile finds the puzzle nowhere it returns null, and the current board is
        /// left untouched.
        /// </summary>
        public void LoadPuzzle(string puzzleName)
        {
            NewPuzzleJson puzzleJson = LoadPuzzleFile(puzzleName);

            if(puzzleJson == null) return;

            Core.LoadPuzzle(puzzleName, puzzleJson);
        }

        /// <summary>
        /// The puzzle is looked up under Control.FolderName. For a name such as "Level-5", the
        /// persistent copy is read from FolderName + "/Level-5.json", and the Resources asset from
        /// FolderName + "/Level-5".
        /// </summary>
        public static NewPuzzleJson LoadPuzzleFile(string puzzleName)
        {
            // Resources paths take no extension. A level saved under the persistent data path
            // comes before the one in Resources.
            var path = Singleton<M3Core>.Instance.Control.FolderName + "/" + puzzleName;
            // Yields null when no file exists at the persistent path, which triggers the Resources
            // fallback below.
            NewPuzzleJson puzzleJson = LoadAndDeserializeFromDropbox<NewPuzzleJson>(path + ".json");

            if (puzzleJson == null)
            {
                if (Application.isEditor)
                {
                    MonoBehaviour.print("Loading " + puzzleName + " from /Resources...");
                }

                // Resources.Load returns null when no asset exists at that path, and the null
                // check below skips deserialization.
                var file = Resources.Load<TextAsset>(path);
                if (file != null)
                {   
                    puzzleJson = FileUtils_M3Core.LoadAndDeserializeFromAsset<NewPuzzleJson>(file);
                }
            }

            // Also reached when a file or asset was found but deserialized to null.
            if (puzzleJson == null)
            {
                MonoBehaviour.print("No such puzzle: " + puzzleName);
                return null;
            }

            return puzzleJson;
        }

        /// <summary>
        /// Resolves the path relative to GetPuzzlesPersistentDataPath and deserializes the file's
        /// whole text as JSON. A missing file yields default(T). An IOException while reading is
        /// logged and also yields default(T). Any other exception, for example one thrown by
        /// Deserialize, propagates to the caller.
        /// </summary>
        public static T LoadAndDeserializeFromDropbox<T>(string path)
        {
            var result = default(T);

            try
            {
                var filePath = GetPuzzlesPersistentDataPath() + "/" + path;

                if (File.Exists(filePath))
                {
                    using (var sr = new StreamReader(filePath))
                    {
                        result = FileUtils_M3Core.Deserialize<T>(sr.ReadToEnd());
                    }
                }

                return result;
            }
            catch (IOException e)
            {
                Debug.LogError(e.StackTrace);
            }

            return default(T);
        }

        /// <summary>
        /// StandaloneSettings, when set, replaces Application.persistentDataPath as the root for
        /// both loading and saving.
        /// </summary>
        public static string GetPuzzlesPersistentDataPath()
        {
            var path = Singleton<M3Core>.Instance.StandaloneSettings == null ? Application.persistentDataPath : Singleton<M3Core>.Instance.StandaloneSettings.PuzzlesPersistentDataPath;
            
            return path;
        }

        public void LoadNext()
        {
            LoadPuzzle(GetNextName());
        }

        /// <summary>
        /// Expects names shaped "prefix-number": "Level-7" splits into "Level" and "7" and yields
        /// "Level-8". A name without '-' throws on parts[1], and a non-numeric second part throws
        /// in int.Parse. Any parts after the second are dropped, so "A-3-x" gives "A-4".
        /// </summary>
        public string GetNextName()
        {
            var parts = Core.puzzleName.Split('-');
            var number = int.Parse(parts[1]) + 1;
            return parts[0] + "-" + number;
        }

        /// <summary>
        /// Starts from the same increment, then keeps counting while a saved file with that name
        /// exists. If Level-8 and Level-9 exist, "Level-7" yields "Level-10". Only the persistent
        /// folder is checked, not Resources.
        /// </summary>
        public string GetNextNewName()
        {
            var parts = Core.puzzleName.Split('-');
            var number = int.Parse(parts[1]) + 1;
            var result = parts[0] + "-" + number;
            while (File.Exists(GetPuzzlesPersistentDataPath() +"/"+ Singleton<M3Core>.Instance.Control.FolderName +"/"+ result + ".json"))
            {
                number++;
                result = parts[0] + "-" + number;
            }
            return result;
        }

        /// <summary>
        /// Parses the name the same way as GetNextName but subtracts one, so "Level-1" asks for
        /// "Level-0".
        /// </summary>
        public void LoadPrev()
        {
            var parts = Core.puzzleName.Split('-');
            var number = int.Parse(parts[1]) - 1;
            LoadPuzzle(parts[0] + "-" + number);
        }

        /// <summary>
        /// Acts only on a cell flagged as editor-selected, and assumes _currentCell is not null.
        /// Hiding goes through RemoveCell, which records the point in HiddenCells; showing takes
        /// the point back out of that set.
        /// </summary>
        public void ToggleCell()
        {
            if (_currentCell.IsInEditorSelected == false)
            {
                return;
            }
            if (_currentCell.IsVisible)
            {
                RemoveCell();
            }
            else
            {
                _currentCell.IsVisible = true;
                Core.HiddenCells.Remove(_currentCell.Point);
            }
            // Targets are recounted after the visibility change, then the cells and UI refresh.
            _currentCell.UpdateTargetOnToggle();
            Core.UpdateCells();
            OnChange();
        }

        /// <summary>
        /// Triggers a special token for testing. The first free normal bomb that is not a GunToken
        /// is detonated through ClassicM3Control; under any other control type nothing happens.
        /// With no such bomb, a rainbow token is swapped with the first neighbour it can match. If
        /// no neighbour matches, the rainbow is launched directly.
        /// </summary>
        public void FinalDetonate()
        {
            var token = Core.tokens.Values.FirstOrDefault(t => t.IsNormalBomb && t.IsFree && (t is GunToken) == false);
            if (token != null)
            {
                var ctrl = Core.Control as ClassicM3Control;
                if (ctrl != null)
                {
                    ctrl.ActivateBombByDoubleClick(token.Point);    
                }
            }
            else
            {
                var rainbow = Core.tokens.Values.FirstOrDefault(value => value.IsRainbow) as RainbowToken;
                if (rainbow != null)
                {
                    var found = false;
                    foreach (var direction in M3Common.NeighbourDirections)
                    {
                        var point = rainbow.Point + direction;
                        AbstractToken neighbor;
                        Core.tokens.TryGetValue(point, out neighbor);
                        if (neighbor == null || RainbowToken.CanMatchWith(neighbor) == false)
                            continue;

                        Core.SwapTokens(new List<RectPoint> {rainbow.Point, point});
                        found = true;
                        break;
                    }

                    if (found == false)
                    {
                        // A random SimpleToken on the board becomes the target that decides which
                        // victims the rainbow selects.
                        var to = Core.tokens.Values.Where(t => t is SimpleToken).RandomItem();
                        var rainbowVictims = rainbow.SelectRainbowVictims(to);
                        // The victims are locked under the tag "Lock" before popping. The pop
                        // colour is read from index 1 of the victim list, so the list needs at
                        // least two entries.
                        if (found = (rainbowVictims != null))
                        {
                            var popCtx = new M3Core.PopContext
                            {
                                tokens = Core.Lock(new HashSet<AbstractToken>(rainbowVictims), "Lock"),
                                isLaunchRainbow = true,
                                Color = rainbowVictims[1].Color
                            };

                            Core.PopTokens(popCtx);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Hints are stopped before the board changes. A buffered token is checked before a
        /// buffered cell, though SaveToBuffer keeps only one of them.
        /// </summary>
        public void RepeatLastObject()
        {
            StopAllHints();
            if (_lastJsonToken != null)
            {
                RepeatLastToken();
            }
            else if (_lastJsonCell != null)
            {
                RepeatLastCell();
            }
        }

        /// <summary>
        /// A buffered "EmptyToken" does not replace anything: its args are loaded onto the token
        /// already in the selected cell. Any other name removes the token at the selected point and
        /// builds a fresh one from the prefab with that name, passing the buffered args.
        /// </summary>
        private void RepeatLastToken()
        {
            var replace = _lastJsonToken.name.Equals("EmptyToken") == false;
            if (replace) RemoveTokenByPoint(_currentPoint);

            // Removing "color" changes the buffered JsonToken itself. The repeated token therefore
            // does not inherit the colour, and later repeats lack the key too.
            if(_lastJsonToken.args != null) _lastJsonToken.args.ints.Remove("color");
            var tokenName = _lastJsonToken.name;
            var addToken = replace ? Core.AddByPoint(_currentPoint, Singleton<M3Prefabs>.Instance.GetTokenByName(tokenName), args: _lastJsonToken.args) : CurrentCell.Token;
            if (replace == false)
            {
                addToken.LoadArgs(_lastJsonToken.args);
            }
            var targetUpdater = addToken as ICanUpdateTarget;
            if (targetUpdater != null) targetUpdater.UpdateTarget();
            OnChange();
        }

        /// <summary>
        /// Loads the buffered cell args onto the selected cell; does nothing when no cell is
        /// selected.
        /// </summary>
        private void RepeatLastCell()
        {
            if (CurrentCell == null) return;

            var jsonCell = _lastJsonCell;
            CurrentCell.LoadArgs(jsonCell.args);
            CurrentCell.UpdateTargetOnToggle();
            OnChange();
        }

        private void StopAllHints()
        {
            Core.Control.StopHintAnimation();
            Core.Control.StopWaitingForHint();
        }

        public void ToggleTokenColorDown()
        {
            ChangeColor(-1);
            OnChange();
        }

        public void ToggleTokenColorUp()
        {
            ChangeColor(+1);
            OnChange();
        }

        /// <summary>
        /// For a token with a Crate mechanic, the mechanic's colour is cycled instead of the
        /// token's own colour. Stepping down from Blue goes to TokenColor.All rather than through
        /// ShiftColorBy. Assumes the selected cell holds a token.
        /// </summary>
        private void ChangeColor(int value)
        {
            if (CurrentCell.Token.ContainsMechanic("Crate"))
            {
                var mechanic = CurrentCell.Token.GetMechanic<CrateIntMechanic>();
                if (mechanic.Color == TokenColor.Blue && value < 0)
                {
                    mechanic.Color = TokenColor.All;
                    return;
                }
                mechanic.Color = M3Common.ShiftColorBy(mechanic.Color, value);
            }
            else
            {
                CurrentCell.Token.Color = M3Common.ShiftColorBy(CurrentCell.Token.Color, value);
            }
        }

        /// <summary>
        /// Core.map converts the world position from Core.GetWorldPosition into a grid point.
        /// Clicking the already selected cell deselects it, unless canDeselect is false. Otherwise
        /// the cell is selected and debug details are printed.
        /// </summary>
        public void ToggleCellSelection(bool canDeselect = true)
        {
            var point = Core.map[Core.GetWorldPosition()];

            if (canDeselect && point == _currentPoint && _currentCell != null)
            {
                ClearSelection();
                return;
            }

            SelectCellByPoint(point);

            AbstractToken token;
            Core.tokens.TryGetValue(point, out token);

            if (token == null)
            {
                MonoBehaviour.print(point + ": Null token");
                return;
            }
            // Selection has already happened at this point; this check and the null-token check
            // above only cut the debug printing short.
            if (Core.Cells.ContainsKey(point) == false) return;

            var cell = Core.Cells[point];

            MonoBehaviour.print(point + ": " + token.GetType().Name +" Mask: "+cell.BorderMask + "Color: " + token.Color);

            if (cell["TeleportEntry"] > 0 || cell["TeleportExit"] > 0)
            {
                // A teleport cell finds its entry/exit pair by using its TeleportNumber as the key
                // into Teleporters.
                var node = Core.TeleportController.Teleporters[cell.GetMechanic<TeleportCellIntMechanic>().TeleportNumber];
                MonoBehaviour.print("In:" + (node.In != null ? node.In.Point.ToString() : "null"));
                MonoBehaviour.print("Out:" + (node.Out != null ? node.Out.Point.ToString() : "null"));
            }
        }

        public void ClearSelection()
        {
            if (_currentCell == null) return;
            _currentCell.IsInEditorSelected = false;
            _currentCell = null;
        }

        /// <summary>
        /// A point with no cell is ignored and the previous selection stays, which is what keeps
        /// MoveSelection on the board. Every cell's flag is reset before the new one is set, so
        /// only one cell stays flagged.
        /// </summary>
        private void SelectCellByPoint(RectPoint point)
        {
            if (Core.Cells.ContainsKey(point) == false) return;

            _currentCell = Core.Cells[point];
            _currentPoint = point;
            
            Core.OnCellSelectedInEditor();

            foreach (var cellController in Core.Cells.Values)
            {
                cellController.IsInEditorSelected = false;
            }

            CurrentCell.IsInEditorSelected = true;
        }

        /// <summary>
        /// Snapshots the live board into a new NewPuzzleJson and stores it as Core.Puzzle. With
        /// onlyUpdate the method stops there without writing. A null name falls back to the current
        /// puzzle name. The file is written under the persistent data path, which LoadPuzzleFile
        /// checks before Resources.
        /// </summary>
        public void SavePuzzle(bool onlyUpdate = false, string puzzleName = null)
        {   
            puzzleName = puzzleName ?? Core.puzzleName;

            var puzzle = new NewPuzzleJson
            {
                width = Core.CellsRectGrid.Width,
                height = Core.CellsRectGrid.Height,
                maxSteps = Core.maxSteps,
                maxTime = Core.maxTime,
                colors = Core.colors,
                maxRainbowValue = Core.maxRainbowValue,
                targets = Core.targets.Select(pt => pt.ToPuzzleTarget()).ToList(),
                cells = Core.Cells.Select(pair => pair.Value.ToJson()).ToList(),
                tokens = Core.tokens.Select(pair => pair.Value.ToJson()).ToList()
            };

            // Mechanics is filled after construction: Core.Mechanics is appended to whatever list
            // the new object already holds.
            puzzle.Mechanics.AddRange(Core.Mechanics);
            Core.Puzzle = puzzle;

            if (onlyUpdate) return;

            SavePuzzleToPath(puzzle, Singleton<M3Core>.Instance.Control.FolderName + "/" + puzzleName + ".json");
        }

        /// <summary>
        /// Copies Core.width and Core.height into the stored Puzzle, drops tokens whose x or y
        /// falls outside them, and reloads. Shrinking the width from 9 to 8 drops every token at x
        /// = 8. The reload reads Core.Puzzle, so edits not yet captured by SavePuzzle are not part
        /// of it.
        /// </summary>
        public void Rebuild()
        {
            Core.Puzzle.width = Core.width;
            Core.Puzzle.height = Core.height;
            Core.Puzzle.tokens.RemoveAllBut(t => t.x < Core.width && t.y < Core.height);
            Core.LoadPuzzle(Core.puzzleName, Core.Puzzle);
        }

        public static void SavePuzzleToPath<T>(T puzzle, string path)
        {
            SafeWriteToFileToDropbox(puzzle, path);
        }

        /// <summary>
        /// The path is relative; it is joined to the persistent data root before the serialized
        /// JSON is written.
        /// </summary>
        public static void SafeWriteToFileToDropbox<T>(T obj, string path)
        {
            var jsonText = FileUtils_M3Core.Serialize(obj);
            FileUtils_M3Core.SafeWrite<T>(GetPuzzlesPersistentDataPath()+"/"+path, jsonText);
        }

        /// <summary>
        /// Passes every colour token to the scanner's three-in-a-row search and lets the core pop
        /// whatever it finds.
        /// </summary>
        public void TryPop()
        {
            var dict = Core.tokens;
            var tokens = dict.Values.OfType<AbstractColorToken>().Select(token => token as AbstractToken).ToList();
            Core.TryPop(Core.Scanner.ScanFor3(tokens));
        }

        /// <summary>
        /// The offset is added to the selected point; a destination with no cell leaves the
        /// selection unchanged.
        /// </summary>
        public void MoveSelection(RectPoint value)
        {
            SelectCellByPoint(_currentPoint + value);
        }

        /// <summary>
        /// Recounts a single target type. An existing target of that type is reused; otherwise a
        /// new instance comes from GetByType. A new target joins core.targets only when its count
        /// is above zero and allowAddNew is true. For example, the first tile cell placed adds a
        /// Tiles target with amount 1. The UI target text is refreshed after the amount is set.
        /// </summary>
        public static void UpdateTarget(PuzzleTargetType type, bool allowAddNew = true, bool allowRemove = true)
        {
            if (allowRemove) RemoveEmptyTargets();

            var core = Singleton<M3Core>.Instance;
            var target = core.targets.Find(t=>t.Type == type) ?? PuzzleTargetInst.GetByType(type);
            var targetCount = target.CountTargets();

            if (core.targets.Contains(target) == false && targetCount > 0)
            {
                if (allowAddNew == false) return;
                core.targets.Add(target);
            }
            target.amount = targetCount;
            core.UIController.SetTargetText(core.targets, core.PuzzleValues);
        }

        /// <summary>
        /// Collects first and removes afterwards, because removing from a List while iterating over
        /// it throws. Every target counting zero or less is dropped.
        /// </summary>
        private static void RemoveEmptyTargets()
        {
            var core = Singleton<M3Core>.Instance;

            var toRemove = new List<PuzzleTargetInst>();
            foreach (var target in core.targets)
            {
                int count = target.CountTargets();
                if (count <= 0) toRemove.Add(target);
            }

            foreach (var t in toRemove)
            {
                core.targets.Remove(t);
            }

            core.UIController.SetTargetText(core.targets, core.PuzzleValues);
        }

        /// <summary>
        /// On a SnowToken the blackie flag flips and the view updates. Any other cell content is
        /// replaced by a new SnowToken that has the blackie set and, when its Snow mechanic is an
        /// IIntMechanic, a snow value of 1. The Evdero target is recounted afterwards.
        /// </summary>
        public void ToggleBlackie()
        {
            AbstractToken t = CurrentCell.Token;
            if (t is SnowToken)
            {
                var snowToken = t as SnowToken;
                snowToken.HasBlackie = !snowToken.HasBlackie;
                snowToken.UpdateSnowView();
            }
            else
            {
                AddToken(Singleton<M3Prefabs>.Instance.GetTokenByName("SnowToken"));
                var snowToken = (SnowToken) CurrentCell.Token;
                snowToken.HasBlackie = true;
                var mechanic = snowToken.GetMechanic("Snow") as IIntMechanic;
                if (mechanic != null)
                    mechanic.IntValue = 1;
            }
            UpdateTarget(PuzzleTargetType.Evdero);
            OnChange();
        }

        public void OnChange()
        {
            Core.UIController.OnChange();
        }

        
        /// <summary>
        /// Removal escalates step by step. A token is removed first. With no token, a visible cell
        /// that has more than one mechanic is cleared, and a visible cell with only one is hidden.
        /// An already hidden cell is shown again through ToggleCell. Cells and dividers are
        /// refreshed afterwards.
        /// </summary>
        public void Remove()
        {
            StopAllHints();
            AbstractToken token; 
            Core.tokens.TryGetValue(_currentPoint, out token);
            if (token != null)
            {
                RemoveTokenByPoint(token.Point);
            }
            else if (_currentCell.IsVisible)
            {
                if (_currentCell.HasMoreThanOneMechanic)
                {
                    _currentCell.Clear(true);
                }
                else RemoveCell();
            }
            else 
            {
                ToggleCell();
            }

            OnChange();
            Core.UpdateCells();

            CellDividersMechanicNode.UpdateDividers();
        }

        /// <summary>
        /// The cell is hidden rather than deleted, and its point is recorded in HiddenCells.
        /// </summary>
        private void RemoveCell()
        {
            _currentCell.HideInEditor();
            Core.HiddenCells.Add(_currentPoint);
            _currentCell.UpdateTargetOnToggle();
        }

        /// <summary>
        /// The token is captured before removal so its target updater can recount once the token is
        /// gone.
        /// </summary>
        private void RemoveTokenByPoint(RectPoint point)
        {
            AbstractToken token;
            Core.tokens.TryGetValue(point, out token);
            Core.RemoveByPoint(point);
            var targetUpdater = token as ICanUpdateTarget;
            if (targetUpdater != null) targetUpdater.UpdateTarget();
            OnChange();
        }

        /// <summary>
        /// In the editor, allowChecks and allowMatch3 are switched off first and stay off
        /// afterwards. The keys are copied to a list because RemoveByPoint changes the dictionary
        /// being iterated.
        /// </summary>
        public void RemoveTokens()
        {
            StopAllHints();
            if (Application.isEditor)
            {
                Core.allowChecks = false;
                Core.allowMatch3 = false;
            }
            var points = Core.tokens.Keys.ToList();
            foreach (var point in points)
            {
                Core.RemoveByPoint(point);
            }

            OnChange();
        }


        /// <summary>
        /// Every token is removed, then every cell is cleared with Clear(false); the cells
        /// themselves remain in Cells.
        /// </summary>
        public void RemoveAll()
        {
            RemoveTokens();
            foreach (var point in Core.Cells.Keys)
            {
                Core.Cells[point].Clear(false);
            }
        }

        public void TestTreasure()
        {
            Core.TreasureController.RevealTreasure(null);
        }

        /// <summary>
        /// An empty cell first gets a new SnowToken, then the token's Snow mechanic is toggled.
        /// </summary>
        public void ToggleTokenSnow()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            if (token == null)
            {
                token = Core.AddByPoint(_currentPoint, Singleton<M3Prefabs>.Instance.GetTokenByName("SnowToken"));
            }
            token.GetMechanic("Snow").Toggle();
        }

        /// <summary>
        /// A NutToken's level goes up by one, clamped to 0–3, so at 3 it stays 3. Any token that is
        /// not a SimpleToken also gets OnShiftPlus, so a nut receives both. Empty cells and simple
        /// tokens pass the command to the cell.
        /// </summary>
        public void ShiftPlus()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            var nutToken = token as NutToken;
            if (token != null && nutToken != null)
            {
                nutToken.NutLevel = Mathf.Clamp(nutToken.NutLevel + 1, 0, 3);
                OnChange();
            }
            if (token != null && (token is SimpleToken) == false)
            {
                token.OnShiftPlus();
            }
            else
            {
                _currentCell.OnShiftPlus();
            }
            OnChange();
        }

        /// <summary>
        /// Mirrors ShiftPlus: the nut level goes down with the same 0–3 clamp, and the same split
        /// between token and cell applies.
        /// </summary>
        public void ShiftMinus()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            var nutToken = token as NutToken;
            if (token != null && nutToken != null)
            {
                nutToken.NutLevel = Mathf.Clamp(nutToken.NutLevel - 1, 0, 3);
                OnChange();
            }
            if (token != null && (token is SimpleToken) == false)
            {
                token.OnShiftMinus();
            }
            else
            {
                _currentCell.OnShiftMinus();
            }
            OnChange();
        }

        public void Plus()
        {
            CurrentCell.GetMechanic("TileCell").Toggle();
        }

        /// <summary>
        /// Cycles the TileCell value downward with wraparound: 2 → 1 → 0 → 2. A value above 2 is
        /// clamped, so 5 becomes clamp(4, 0, 2) = 2.
        /// </summary>
        public void Minus()
        {
            var value = _currentCell["TileCell"];
            _currentCell["TileCell"] = value == 0 ? 2 : Mathf.Clamp(value - 1, 0, 2);
            UpdateTarget(PuzzleTargetType.Tiles);
            OnChange();
        }

        /// <summary>
        /// A token that implements IRotatable rotates instead of the cell. Otherwise the cell
        /// rotates and the dividers are recomputed, since they depend on cell orientation.
        /// </summary>
        public void Rotate()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            var iRotatable = token as IRotatable;
            if (iRotatable != null)
            {
                iRotatable.Rotate();
                OnChange();
                return;
            }
            CellController cell = Core.Cells[_currentPoint];
            cell.Rotate();
            CellDividersMechanicNode.UpdateDividers();
            OnChange();
        }

        /// <summary>
        /// Index of the list entry that matched the existing token the last time the chooser
        /// opened. ChooseToken adds one to it to pick the next token.
        /// </summary>
        private int _selectedToken = 0;

        /// <summary>
        /// The first call opens the chooser level with the selected row and fills it with one item
        /// per token maker. Calling again while it is open places the token at (_selectedToken + 1)
        /// % count, closes the view and reopens it by recursion, so repeated presses cycle through
        /// the tokens. With 5 makers and index 4 selected, the next press places entry 0. Each call
        /// invokes every maker to rebuild the list.
        /// </summary>
        public void ChooseToken()
        {
            var prefab = Singleton<M3Prefabs>.Instance.ChooseTokenView;
            var tokens = Singleton<M3Prefabs>.Instance.TokenMakers.Values.Select(tokenMaker => tokenMaker()).ToList();

            if (prefab.activeSelf)
            {
                AddToken(tokens[(_selectedToken + 1) % tokens.Count]);
                prefab.SetActive(false);
                ChooseToken();
                return;
            }

            AbstractToken existToken;
            Core.tokens.TryGetValue(_currentPoint, out existToken);

            prefab.SetActive(true);
            prefab.transform.SetLocalY(Core.map[_currentPoint].y);

            var holder = GameObject.Find("M3/CHOOSE_TOKEN_VIEW/" + "Items");
            var itemsBinding = holder.GetComponent<tk2dItemsBinding>();
            itemsBinding.Clear();

            
            for (int i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];

                // An item is marked selected by comparing the placed token's runtime type name
                // with the prefab's object name.
                var isSelected = existToken != null &&
                                 existToken.GetType().Name.Equals(t.name);

                if (isSelected)
                {
                    _selectedToken = i;
                }

                var itemBinding = itemsBinding.InsertItem(itemsBinding.ItemBindings.Count, new TokenViewItem { IsSelected = isSelected, 
                    OnClick = () =>
                    {
                        prefab.SetActive(false);
                        AddToken(t);
                    }
                });

                // A preview instance of the token is parented to the item's "Item" child at z =
                // -1.
                var token = UnityEngine.Object.Instantiate(t);

                token.transform.parent = itemBinding.GameObject.transform.Find("Item");
                token.transform.ResetScale();
                token.transform.SetLocalXYZ(0, 0, -1);
            }
        }

        /// <summary>
        /// On an empty cell the prefab is added and its own ICanUpdateTarget recounts. On an
        /// occupied cell the prefab's updater is preferred, falling back to the old token's. The
        /// old token is removed, and the new one is saved to the buffer for RepeatLastObject; only
        /// this branch buffers.
        /// </summary>
        public void AddToken(AbstractToken prefab)
        {
            StopAllHints();
            var targetUpdater = prefab as ICanUpdateTarget;
            if (Core.tokens.ContainsKey(_currentPoint) == false)
            {
                Core.AddByPoint(_currentPoint, prefab);
                if (targetUpdater != null) targetUpdater.UpdateTarget();
            }
            else
            {
                targetUpdater = targetUpdater ?? Core.tokens[_currentPoint] as ICanUpdateTarget;
                RemoveTokenByPoint(_currentPoint);
                var token = Core.AddByPoint(_currentPoint, prefab);
                SaveToBuffer(token);
                if (targetUpdater != null) targetUpdater.UpdateTarget();
            }
            OnChange();
        }

        /// <summary>
        /// Defaults to the selected token; with nothing selected, token is null and ToJson is
        /// called on null.
        /// </summary>
        public void SaveToBuffer(AbstractToken token = null)
        {
            token = token != null ? token : GetSelectedToken();  
            SaveToBuffer(token.ToJson());
        }

        /// <summary>
        /// Both buffers are cleared first, then whichever type matches is kept. An object of any
        /// other type leaves the buffer empty.
        /// </summary>
        public void SaveToBuffer(object jsonToken)
        {
            _lastJsonToken = null;
            _lastJsonCell = null;

            var asToken = jsonToken as JsonToken;
            if (asToken != null)
            {
                _lastJsonToken = asToken;
            }

            var asCell = jsonToken as NewJsonCell;
            if (asCell != null)
            {
                _lastJsonCell = asCell;
            }
        }

        /// <summary>
        /// Esc first closes an open token chooser; only when it is already closed does it remove
        /// from the selection.
        /// </summary>
        public void OnEsc()
        {
            var prefab = Singleton<M3Prefabs>.Instance.ChooseTokenView;
            if (prefab.activeSelf)
            {
                prefab.SetActive(false);
                return;
            }
            Remove();
        }

        /// <summary>
        /// Raises the selected cell's CoverCell mechanic; assumes the selected point has a cell.
        /// </summary>
        public void CtrlPlus()
        {
            var cell = Core.Cells[_currentPoint];
            cell.GetMechanic("CoverCell").OnCtrlPlus();
            OnChange();
        }

        public void CtrlMinus()
        {
            var cell = Core.Cells[_currentPoint];
            cell.GetMechanic("CoverCell").OnCtrlMinus();
            OnChange();
        }


        public static void InstantFadeOut()
        {
        }

        public static void FadeIn()
        {
        }

        public static void FadeOut()
        {
        }

        private static void Fade(float target, float duration, float baseDelay = -1f)
        {
            var core = Singleton<M3Core>.Instance;
            var sequence = DOTween.Sequence();
            foreach (var point in core.Cells.Keys)
            {
                var delay = baseDelay < 0 ? 0 : (baseDelay + 0.075f * (target >= 1 ? core.height - point.Y : point.Y));
                core.Cells[point].Fade(target, duration, delay);
                AbstractToken token;
                core.tokens.TryGetValue(point, out token);
                if (token != null)
                {
                    token.Fade(target, duration, delay);
                }
            }
        }

        /// <summary>
        /// Deletes the selected row. Tokens along it are removed from x = 0 rightward via
        /// RightCell. Each row above then moves one step south, rows in ascending y, so every
        /// destination was emptied just before it is filled. With height 9 and y = 3, rows 4–8 land
        /// on rows 3–7, and the cells of row 8 end up cleared and hidden. Height then drops by one,
        /// and Tiles is recounted without adding or removing targets.
        /// </summary>
        public void RemoveHorLine()
        {
            var y = CurrentCell.Point.Y;
            var dir = RectPoint.South;
            var firstCell = Core.Cells[new RectPoint(0, y)];
            CellController cell = firstCell;
            do
            {
                Core.RemoveByPoint(cell.Point);
                cell = cell.RightCell;
            } while (cell != null);

            for (int startY = y + 1; startY < Core.height; startY++)
            {
                for (int x = 0; x < Core.width; x++)
                {
                    MoveTokenAndCell(x, startY, dir);
                }
            }
            Core.UpdateCells();
            Singleton<M3UIController>.Instance.ChangeH(-1);
            UpdateTarget(PuzzleTargetType.Tiles, false, false);
        }

        /// <summary>
        /// Deletes the selected column in the same way: tokens are removed upward from y = 0, and
        /// each column to the right moves one step west. The width then drops by one.
        /// </summary>
        public void RemoveVertLine()
        {
            var x = CurrentCell.Point.X;
            var dir = RectPoint.West;
            var firstCell = Core.Cells[new RectPoint(x, 0)];
            CellController cell = firstCell;
            do
            {
                Core.RemoveByPoint(cell.Point);
                cell = cell.UpperCell;
            } while (cell != null);

            for (int startX = x + 1; startX < Core.width; startX++)
            {
                for (int y = 0; y < Core.height; y++)
                {
                    MoveTokenAndCell(startX, y, dir);
                }
            }
            Core.UpdateCells();
            Singleton<M3UIController>.Instance.ChangeW(-1);
            UpdateTarget(PuzzleTargetType.Tiles, false, false);
        }

        /// <summary>
        /// The token is moved before the cell contents; every point passed in must have a cell.
        /// </summary>
        private void MoveTokenAndCell(int x, int y, RectPoint direction)
        {
            AbstractToken token;
            var point = new RectPoint(x, y);
            Core.tokens.TryGetValue(point, out token);
            if (token != null)
            {
                MoveToken(token, direction);
            }
            MoveCell(Core.Cells[point], direction);
        }

        /// <summary>
        /// Copies the cell's args onto the neighbour in the given direction, clearing that
        /// neighbour first. The source is then cleared and hidden. A null ToJson leaves the
        /// destination simply cleared.
        /// </summary>
        private void MoveCell(CellController cell, RectPoint direction)
        {
            var jsonCell = cell.ToJson();
            var to = Core.Cells[cell.Point + direction];
            to.Clear(false);
            if(jsonCell != null) to.LoadArgs(jsonCell.args);
            cell.Clear(false);
            cell.IsVisible = false;
        }

        /// <summary>
        /// The token is re-keyed in the model under its new point, then its view is snapped to that
        /// point.
        /// </summary>
        private void MoveToken(AbstractToken token, RectPoint direction)
        {
            Core.RemoveTokenFromModel(token.Point);
            Core.AddTokenToModel(token.Point + direction, token);
            token.ResetTokenPosition();
        }

    }
}
