/*
 * Drives one match-three board from load to win or loss. LoadPuzzle builds the cell grid, the
 * screen map and the token dictionary from level JSON. After that, FixedUpdate advances gravity,
 * jumps, pops and queued activations each physics step, and starts win, rainbow and out-of-moves
 * handling only while no token is moving or waiting. A player swap goes through SwapTokens,
 * FillPopContexts and PopTokens, which chain DOTween sequences and lock tokens in movingTokens
 * until their animations finish. Reshuffle and ExtremeReshuffle rebuild a stuck board, and in the
 * editor UpdateControls routes hotkeys and mouse buttons to M3EditorUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Localization;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Mock._2018;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Code.Standalone;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Utils;

#pragma warning disable 0469

/// <summary>
/// Singleton hub that the mechanics, controls and UI reach through Instance. Init must run before
/// LoadPuzzle or Clear, because both use the arrow, teleport, treasure and honey controllers that
/// Init creates.
/// </summary>
public class M3Core : Singleton<M3Core>
{
	/// <summary>
	/// Raised only from the last callback of a PopTokens sequence whose context has byPlayer set,
	/// always with the string "VOID".
	/// </summary>
	public event M3Core.MyDelegate MoveCompletedEvent;
	/// <summary>
	/// Raised only through OnMouseScrollEvent, which passes a SomeState that listeners can mark as
	/// done.
	/// </summary>
	public event Action<int, M3Core.SomeState> MouseScrollEvent;
	public event M3Core.TokenAddedDelegate TopTokenAddedEvent;
	public event Action<string, JsonMechanic> MechanicChangedEvent;
	public event Action<AbstractToken> ColorTokenPoppedEvent;
	public event Action CellSelectedInEditor;
	public Transform Transform 
	{
		get ; 
		set ;
	}
	public string puzzleName;
	public NewPuzzleJson Puzzle
	{
		get ;
		set ;
	}
	public int width;
	public int height;
	public int colors;

	/// <summary>
	/// Threshold for currentRainbowValue: when it is reached, TryAddRainbowTokens subtracts this
	/// amount and adds one rainbow token.
	/// </summary>
	public int maxRainbowValue = 5;

	/// <summary>
	/// Move limit, used by IsOutOfActions only while maxTime is zero or negative; a positive
	/// maxTime switches the limit to seconds in currentTime.
	/// </summary>
	public int maxSteps = 10;
	public int maxTime;

	public M3EditorUtils EditorUtils
    {
        get;
        set;
    }

	public StandaloneSettings StandaloneSettings;


    public List<PuzzleTargetInst> targets = new List<PuzzleTargetInst>();
	/// <summary>
	/// Length in seconds of one swap tween; each half of the scale pulse takes half of it. Clear
	/// sets it to 0.187 outside the editor, and MarkPuzzleComplete and FastDetonations drop it to
	/// 0.15.
	/// </summary>
	public float simulationDurationPerCell = 1f;
	public bool allowLongTweens;
	public bool allowChecks;
	public bool allowMatch3;
	public bool loadColors;
	public bool showLocks;
	public Ease easeFunction;
	public Ease diagEaseFunction;
	[HideInInspector]
	public bool hideFloadingText;
	public M3Gravity Gravity
	{
		get ;
		set;
	}
	public IPool Pool
	{
		get ; 
		set ;
	}
	public TeleportController TeleportController
	{
		get;
		private set;
	}
	public TreasureController TreasureController
	{
		get;
		private set;
	}

	public HoneyController HoneyController
	{
		get ; 
		private set ;
	}

	/// <summary>
	/// Holds the same controllers as cellsDict: the grid is used for enumeration and indexing, the
	/// dictionary for lookups. Clear sets both to null, and Update and FixedUpdate treat a null
	/// cellsDict as "no board loaded".
	/// </summary>
	private RectGrid<MeldeFen.Match3.CellController> cells;
	public Dictionary<RectPoint, MeldeFen.Match3.CellController> Cells
	{
		get
		{
			return cellsDict;
		}
	}

	public RectGrid<MeldeFen.Match3.CellController> CellsRectGrid 
	{
		get
		{
			return cells;
		}
	}

	public M3Scanner Scanner 
	{
		get ; 
		set ;
	}

    public IM3UIController UIController
	{
		get;
		set;
	}

	public MyWrappedItems<PuzzleTargetInst> UITargets
	{
		get;
		set;
	}

	public ILocalizationProvider LocalizationProvider
	{
		get ; 
		set ;
	}

	public M3SoundController SoundController
	{
		get;
		set;
	}

	/// <summary>
	/// Fixed order North, East, South, West, used both for pop effects on neighbours and for
	/// counting interactive neighbours.
	/// </summary>
	public readonly RectPoint[] neighbourDirections = new RectPoint[]
	{
		RectPoint.North,
		RectPoint.East,
		RectPoint.South,
		RectPoint.West
	};

	/// <summary>
	/// Every token that is animating or locked for a pop. FixedUpdate treats the board as idle only
	/// when this set, ReadyToActivateTokens and GoingToPopAttempt are all empty, so a token that
	/// never gets its mark cleared holds up win and out-of-moves handling.
	/// </summary>
	public readonly HashSet<AbstractToken> movingTokens = new HashSet<AbstractToken>();
    
	/// <summary>
	/// Update_Jump calls Jump on each token here once per fixed step and then empties the set;
	/// RemoveFromJumping takes a token out before that happens.
	/// </summary>
	public readonly HashSet<AbstractToken> goingToJump = new HashSet<AbstractToken>();
	/// <summary>
	/// SwapTokensTween adds swapped tokens here when they were not popped by the swap. An entry
	/// also keeps FixedUpdate from counting the board as idle.
	/// </summary>
	public readonly HashSet<AbstractToken> GoingToPopAttempt = new HashSet<AbstractToken>();

	public PuzzleValues PuzzleValues
	{
		get
		{
			return puzzleValues;
		}
	}

	public bool disableWaitingForShake;

    private PuzzleValues puzzleValues = new PuzzleValues();

	private AbstractToken selected;
	
	/// <summary>
	/// Emptied by Clear on every load.
	/// </summary>
	public Dictionary<string, int> Collectables = new Dictionary<string, int>();

	/// <summary>
	/// Spawn weight per color. Clear and UpdateColorWeights reset every color to 100, and each
	/// color a DuplicatorToken on the board owns is set to 0.
	/// </summary>
	private Dictionary<MeldeFen.Match3.Token.TokenColor, int> _colorWeights = new Dictionary<MeldeFen.Match3.Token.TokenColor, int>();

	private ArrowController _arrowController;

    public PiggyBankController PiggyBankController;

	private M3StartBoosters _startBoosters;

    public int currentStep;
    public float currentTime;
    /// <summary>
    /// Earned when a non-rainbow bomb pops (its BombPrice) and spent in steps of maxRainbowValue by
    /// TryAddRainbowTokens.
    /// </summary>
    public int currentRainbowValue;

    /// <summary>
    /// True between press and release, so Update forwards the pointer to Control.OnDrag on every
    /// frame of the drag.
    /// </summary>
    private bool isDrag;

    /// <summary>
    /// Switched on by the first swap on a timed level and off by StopTime or Clear. Update advances
    /// currentTime only while it is set.
    /// </summary>
    private bool isTimeRunning;

    /// <summary>
    /// One-shot latch for the out-of-moves view. FixedUpdate clears it when the view opens, and
    /// UpdateStepsView or Clear set it again.
    /// </summary>
    public bool CanShowOutOfMovesView;

    /// <summary>
    /// Mechanics waiting to fire. TryActivateTokens activates them in insertion order, and only
    /// once no token is moving.
    /// </summary>
    public OrderedSet<IActivatableMechanic> ReadyToActivateTokens = new OrderedSet<IActivatableMechanic>();
    /// <summary>
    /// Board model keyed by cell. AddTokenToModel, RemoveTokenFromModel and SwapTokensInModel keep
    /// it in step with each cell's Token and with each token's Point.
    /// </summary>
    [NonSerialized] public Dictionary<RectPoint, AbstractToken> tokens = new Dictionary<RectPoint, AbstractToken>();
	public Dictionary<string, JsonMechanic> Mechanics = new Dictionary<string, JsonMechanic>();
	public IMap3D<RectPoint> map;
	/// <summary>
	/// Static, so token ids keep rising across puzzle loads and no two spawned tokens in a session
	/// share one.
	/// </summary>
	private static int tokenIds = 0;

	public IControl Control;
	public MeldeFen.Match3.Code.Standalone.ILogger Logger;
	/// <summary>
	/// Cell size in map units, taken from the active control. LoadPuzzle passes it to RectMap as
	/// both width and height of a cell.
	/// </summary>
	public int Side
	{
		get
		{
			return Control.Side;
		}
	}

	public int filterId = 14;

	public EditorControl EditorControl;

	private Dictionary<RectPoint, AbstractToken> dictionary = new Dictionary<RectPoint, AbstractToken>();

	public bool CanAddEgg;

	public int EggCounter
	{
		get
		{
			return _eggCounter;
		}
		set
		{
			_eggCounter = value;
		}
	}

	public IUtils TechUtils = new NotEditorUITechUtils();
	private int previousMovingTokensCount;
	private float movingTokensStaysTime;
	private bool foundBug;

	/// <summary>
	/// True from the end of LoadPuzzle until the next Clear.
	/// </summary>
	public static bool IsInGame;
	
	private RectGrid<MeldeFen.Match3.CellController> testCells;
	private Dictionary<RectPoint, MeldeFen.Match3.CellController> cellsDict;
	private bool _isControlPressed;
	private int _eggCounter;
	public bool autoPlay;

	public const long Version = 1;
	
	/// <summary>
	/// Loads a level in a fixed order: reset the board, copy limits and targets, build cells and
	/// the world map, place tokens, apply special-cell mechanics, then settle the board and refresh
	/// the visuals. Later steps read state that earlier ones create: for example, UpdateWater and
	/// UpdateCells need every cell mechanic already loaded, and the controllers need the final
	/// token layout.
	/// </summary>
	public void LoadPuzzle(string nameArg, NewPuzzleJson puzzleJson)
	{
		Puzzle = puzzleJson;
		puzzleName = nameArg;

		// Writes the incoming level to "current-load.json" before anything is reset.
		FileUtils_M3Core.SafeWriteToFile(Puzzle, "current-load.json");

		puzzleJson.Clear();
		// Despawns the previous board, resets counters and kills running tweens, so the new board
		// starts with no leftover animations.
		Clear();
        UIController.HideNextButton();
        UIController.SetLevelText(puzzleName);
		
		width = Puzzle.width;
		height = Puzzle.height;
		colors = Puzzle.colors;
		maxRainbowValue = Puzzle.maxRainbowValue;
		maxSteps = Puzzle.maxSteps;
		maxTime = Puzzle.maxTime;
		
		// Targets are rebuilt from JSON each load; Clear has already emptied the list.
		foreach (var puzzleTarget in Puzzle.targets)
		{
			targets.Add(PuzzleTargetInst.GetByJson(puzzleTarget));
		}
		
		Gravity.Clear();

		Mechanics.Clear();
		// Mechanics must be filled before UpdateTokenWeights, since GetTokenWeight reads
		// frequencies and maxOnField limits from this dictionary.
		Mechanics.AddRange(Puzzle.Mechanics);

		M3Gravity.UpdateTokenWeights();

		UpdateStepsView();
		UpdateTargetsView();
		UIController.UpdateTimeView();

		// Rectangle grid from (0,0) to (width-1,height-1); for example, width 8 and height 9 gives
		// 72 points.
		cells = RectGrid<MeldeFen.Match3.CellController>.Rectangle(width, height);
		
		cellsDict = new Dictionary<RectPoint, MeldeFen.Match3.CellController>();
        HiddenCells.Clear();
		
		// Maps grid points to local XY positions with Side-sized cells, centred in the screen
		// rectangle; map also converts world positions back to points in OnPress and OnDrag.
		map = new RectMap(new Vector2(Side, Side))
			.WithWindow(GeometryUtils.ScreenRect)
			.AlignMiddleCenter(cells)
			.To3DXY();
		tokens = new Dictionary<RectPoint, AbstractToken>();

		// SEE ME: HACK
		GameObject.Find("DepthMask").transform.SetLocalY(height * Side / 2 + 500 + transform.localPosition.y);

		Gravity.TEST_Map.Clear();
		
		// One pooled cell per grid point, placed at z 1 and named "x,y", for example "3,5". Each
		// is stored in the grid, in cellsDict and in the gravity test map.
		foreach (var point in cells)
		{
			var cell = GenerateBoardCell(Transform);
			
			var position = map[point];
			cell.transform.localPosition = new Vector3(position.x, position.y, 1f);
			cell.name = point.X + "," + point.Y;
			cell.Point = point;
			
			cells[point] = cell;
			cellsDict.Add(point, cell);
            Gravity.TEST_Map.Add(point, map[point]);
		}

		// SEE ME: 1. create tokens and special cells
		foreach (var jsonToken in Puzzle.tokens)
		{
			var pt = new RectPoint(jsonToken.x, jsonToken.y);
			if (!cells.Contains(pt))
			{
				continue;
			}
			
			var name = string.IsNullOrEmpty(jsonToken.name) ? "SimpleToken" : jsonToken.name;
			var color = jsonToken.color < 0 ? null : (MeldeFen.Match3.Token.TokenColor?) jsonToken.color;
			AddByPoint(pt, Singleton<M3Prefabs>.Instance.GetTokenByName(name), color, jsonToken.args);
		}

		// SEE ME: creating empty cells
		foreach (var jsonCell in Puzzle.emptyCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			// SEE ME: HACK
			cells[pt].IsVisible = false;
            HiddenCells.Add(pt);
		}

		// SEE ME: tiled cells
		foreach (var jsonCell in Puzzle.tiledCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			// A tile cell's tile count from JSON becomes the "level" argument of its TileCell
			// mechanic.
			cells[pt].GetMechanic("TileCell").LoadArgs(new JsonArgs("TileCell", new Dictionary<string, int>{ { "level", jsonCell.tiles } }));
		}

		// SEE ME: Teleports
		foreach (var jsonCell in Puzzle.teleportEntryCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			// Entry and exit teleports carry the same teleportNumber argument, which is how an
			// entry is tied to its exit.
			cells[pt].GetMechanic("TeleportEntry").LoadArgs(new JsonArgs("TeleportEntry", new Dictionary<string, int>{ { "level", 1 }, { "teleportNumber", jsonCell.teleportNumber } }));
		}

		foreach (var jsonCell in Puzzle.teleportExitCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			cells[pt].GetMechanic("TeleportExit").LoadArgs(new JsonArgs("TeleportExit", new Dictionary<string, int>{ { "level", 1 }, { "teleportNumber", jsonCell.teleportNumber }}));
		}

		// SEE ME: Egg exitable cells
		foreach (var jsonCell in Puzzle.eggExitCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			// Egg exits and productive cells are switched on with level 1, using the nested
			// mechArgs form rather than the two-argument JsonArgs constructor.
			cells[pt].GetMechanic("EggExit").LoadArgs(new JsonArgs{ mechArgs = new Dictionary<string, Dictionary<string, int>> { { "EggExit", new Dictionary<string, int>{{ "level", 1 }} } } });
		}

        // Borders are loaded only when the level has no generic cell records.
        if (Puzzle.cells.Count == 0)
		{
			Puzzle.LoadBorders();
		}

		foreach (var jsonCell in Puzzle.productiveCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			cells[pt].GetMechanic("ProductiveCell").LoadArgs(new JsonArgs{ mechArgs = new Dictionary<string, Dictionary<string, int>> { { "ProductiveCell", new Dictionary<string, int>{{ "level", 1 }} } } });
		}

		Puzzle.LoadArrows();
		Puzzle.LoadTreaures();
		Puzzle.LoadCovers();

		foreach (var jsonCell in Puzzle.fixedColorCells)
		{
			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			if (!cells.Contains(pt))
			{
				continue;
			}

			cells[pt].GetMechanic("FixedColorCell").LoadArgs(new JsonArgs("FixedColorCell", new Dictionary<string, int>{{ "level", 1 }}));
		}

		// Generic cell records come last: each listed mechanic is added by key before LoadArgs, so
		// the arguments find their mechanics. Null records and points outside the board are
		// skipped.
		foreach (var jsonCell in Puzzle.cells)
		{
			if (jsonCell == null) { continue; }

			var pt = new RectPoint(jsonCell.x, jsonCell.y);
			MeldeFen.Match3.CellController cellController;
			cellsDict.TryGetValue(pt, out cellController);
			if (cellController == null) { continue; }

				if (jsonCell.args.mechanics != null)
				{
					foreach (var mechanicKey in jsonCell.args.mechanics)
					{
						cellController.AddMechanicByKey(mechanicKey);
					}
				}

				cellController.LoadArgs(jsonCell.args);
		}
		
		// Dividers are recomputed only after all cell mechanics have loaded.
		CellDividersMechanicNode.UpdateDividers();

		// With removeColors true, tokens that match a duplicator's color are re-colored unless
		// their cell has a fixed color.
		UpdateColorWeights(true);
		UIController.UpdateMechanicsView();
        
		// A level with no placed tokens is filled by gravity. Otherwise existing matches are
		// removed, a valid move is ensured and waiting for a shake is set up.
		if (Puzzle.tokens.IsEmpty<JsonToken>())
		{
			Gravity.FallDownColumns();
		}
		else
		{
            Control.RemoveMatchesBy3(true);
            Control.EnsureMoveAvailable();
            Control.SetUpWaitingForShake();
		}

        UpdateVisualBordersOfTokens();
		UpdateWater();
		UpdateGoo();
		UpdateCells();
		UIController.OnLoad();
		_arrowController.UpdateChains();
		TeleportController.UpdateTeleports();
        Control.OnPuzzleLoaded();
        IsInGame = true;

		// On timed levels the clock starts on the first swap, not at load, and never after the
		// puzzle is complete.
		if (maxTime > 0)
		{
			OnSwapListeners.Add((p1, p2) =>
			{
				if (PuzzleValues.IsComplete) { return; }

				isTimeRunning = true;
            });
		}
		
		_startBoosters.AddBoosters();

		M3EditorUtils.InstantFadeOut();
		M3EditorUtils.FadeIn();
	}

	/// <summary>
	/// Points of cells marked empty in the level, rebuilt on each load.
	/// </summary>
	public readonly HashSet<RectPoint> HiddenCells = new HashSet<RectPoint>();
	/// <summary>
	/// When empty, IsAllowedPoint accepts every point; when filled, only the listed points are
	/// accepted.
	/// </summary>
	public readonly HashSet<RectPoint> AllowedPoints = new HashSet<RectPoint>();
	/// <summary>
	/// Called with both swapped points after every swap that pops; Clear empties the list on every
	/// load.
	/// </summary>
	public readonly List<Action<RectPoint, RectPoint>> OnSwapListeners = new List<Action<RectPoint, RectPoint>>();
	public readonly List<Action> OnDownListeners = new List<Action>();

	public void AddBooster(string key)
	{
		_startBoosters.AddBooster(key);
	}

	public void AddBoosterByName(string tokenName)
	{
		_startBoosters.AddBoosterByName(tokenName);
	}

	/// <summary>
	/// Resets every color weight to 100, then sets the weight of each duplicator color to 0.
	/// Example: one red duplicator gives red weight 0 and every other color 100.
	/// </summary>
	public void UpdateColorWeights(bool removeColors = false)
	{
		foreach (var color in AbstractColorToken.ColorList)
		{
			_colorWeights[color] = 100;
		}

		var duplicators = tokens.Values.Where(t => t is DuplicatorToken).ToList();
		var colors = new HashSet<MeldeFen.Match3.Token.TokenColor>();

		foreach (var token in duplicators)
		{
			var duplicatorToken = (DuplicatorToken) token;
			SetColorWeight(duplicatorToken.DuplicatorColor, 0);
			colors.Add(duplicatorToken.DuplicatorColor);
		}

		// Without removeColors only the weights change and tokens already placed keep their
		// colors.
		if (!removeColors) { return; }
		
		foreach (var token in tokens.Values)
		{
			// The FixedColorCell indexer yields that mechanic's level, so a level of 0 or below
			// means the cell does not fix the token's color.
			if (colors.Contains(token.Color) && cells[token.Point]["FixedColorCell"] <= 0)
			{
				token.InitColor();
			}
		}
	}

	/// <summary>
	/// Reads the table filled for every color in AbstractColorToken.ColorList by Clear and
	/// UpdateColorWeights.
	/// </summary>
	public int GetColorWeight(MeldeFen.Match3.Token.TokenColor color)
	{
		return _colorWeights[color];
	}

	public void SetColorWeight(MeldeFen.Match3.Token.TokenColor color, int weight) { _colorWeights[color] = weight; }

	public void UpdateVisualBordersOfTokens()
	{
		foreach (var token in tokens.Values)
		{
			token.OnVisualPositionChangedEvent(true, false);
		}
	}

	/// <summary>
	/// Refreshes water borders only on cells whose ArrowCell level is above zero.
	/// </summary>
	public void UpdateWater()
	{
		foreach (var item in cellsDict)
		{
			var cellController = item.Value;
			if (cellController["ArrowCell"] <= 0) { continue; }
			

			cellController.GetMechanic<ArrowCellIntMechanic>().UpdateWaterBorders();
		}
	}

	public void UpdateCells() {
		foreach (var cellController in Cells.Values)
		{
			cellController.UpdateCellBorders();
			cellController.UpdateDiagCells();
		}
	}

	/// <summary>
	/// Converts the pointer to a grid point. A press on a missing or hidden cell is ignored, but a
	/// release is always forwarded so the control can end a gesture that began elsewhere.
	/// </summary>
	private void OnPress(ITouchHandler control, bool isDown)
	{
		if (map == null) { return; }

		if (control == null)
		{
			return;
		}
		
		isDrag = isDown;

		var worldPosition = GetWorldPosition();
		var point = map[worldPosition];
		
		if (isDown)
		{
			if (IsNoCellOrHidden(point)) { return; }

			control.OnDown(point, worldPosition);
		}
		else
		{
			control.OnUp(point, worldPosition);
		}
	}

	/// <summary>
	/// Called every frame while isDrag is set; Transform being null means the board is not set up
	/// yet.
	/// </summary>
	public void OnDrag()
	{
		if (Transform == null) { return; }
		var worldPosition = GetWorldPosition();
		var point = map[worldPosition];

		Control.OnDrag(point);
	}

	public Vector3 GetWorldPosition()
	{
		return Assets.Scripts.Grid.GridBuilderUtils.ScreenToWorld(Transform.gameObject, Input.mousePosition);
	}

	/// <summary>
	/// A second tap on a free interactive token directly adjacent along one axis swaps the two
	/// tokens. For example, selected (2,3) and target (3,3) gives (1,0) and a swap; any other tap
	/// moves the selection to the tapped token.
	/// </summary>
	public void Select(RectPoint point)
	{
		var targetToken = GetInteractiveToken(point);
		
		if (targetToken != null && selected != null)
		{
			var shiftVector = targetToken.Point - selected.Point;
			if (shiftVector.Magnitude() == 1)
			{
				if (shiftVector.X == 0 || shiftVector.Y == 0)
				{
					SwapTokens(new List<RectPoint> { selected.Point, targetToken.Point });
					return;
				}
			}
		}

		// Tapping a cell with no free interactive token leaves the current selection as it is.
		if (targetToken != null)
		{
			ClearSelection();
			targetToken.IsSelected = true;
			selected = targetToken;
		}
	}

	private void ClearSelection()
	{
		if (selected == null)
		{
			return;
		}
		
		selected.IsSelected = false;
		selected = null;
	}

	/// <summary>
	/// Spawns a pooled cell under the board transform, resets its position and scale, and clears
	/// its mechanics so a reused cell starts empty.
	/// </summary>
	private MeldeFen.Match3.CellController GenerateBoardCell(Transform cellParent)
	{
		var cellTransform = Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.Cell);
		cellTransform.parent = cellParent;
		cellTransform.localPosition = new Vector3(0f, 0f);
		cellTransform.ResetScale();

		var cell = cellTransform.GetComponent<MeldeFen.Match3.CellController>();
		cell.Init(this);
		cell.Clear(false);
		return cell;
	}

	/// <summary>
	/// Finds the prefab by the class name of T, so the prefab must be registered under that exact
	/// type name.
	/// </summary>
	public T AddByPoint<T>(RectPoint point) where T : AbstractToken
	{
		var tokenName = typeof(T).Name;
		print("TOKEN NAME: " + tokenName);
		return (T) AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName(tokenName));
	}

	/// <summary>
	/// Returns null without side effects when the point already holds a token or the prefab is
	/// null. Otherwise a pooled token is reset, placed, given the next id and a color, and loaded
	/// with args. With skipAddToModel the token is not entered into tokens or its cell.
	/// </summary>
	public AbstractToken AddByPoint(RectPoint point, AbstractToken prefab, MeldeFen.Match3.Token.TokenColor? tokenColor = null, JsonArgs args = null, bool skipAddToModel = false) 
	{
		if (tokens.ContainsKey(point))
		{
			return null;
		}

		if (prefab == null)
		{
			return null;
		}

		var token = Pool.Spawn(prefab.transform);

		var result = token.GetComponent<MeldeFen.Match3.Code.Token.AbstractToken>();
		result.Init(this);
		result.Point = point;
		result.ResetTokenPosition();
		// Pooled instances keep state from their last use, so Clear runs before the id, color and
		// args are set.
		result.Clear();
		result.id = tokenIds++;
		result.InitColor(tokenColor);
		if (args != null)
		{
			result.LoadArgs(args);
		}

		if (!skipAddToModel)
		{
			AddTokenToModel(point, result);	
		}

		return result;
	}

	/// <summary>
	/// Does nothing when the point is empty.
	/// </summary>
	public void RemoveByPoint(RectPoint point) 
	{
		AbstractToken token;
		tokens.TryGetValue(point, out token);
		if (token == null) { return; }
		RemoveToken(point, token);
	}

	/// <summary>
	/// Takes the token out of the model before despawning it, so no cell keeps a reference to a
	/// pooled object.
	/// </summary>
	public void RemoveToken(RectPoint point, AbstractToken token)
	{
		RemoveTokenFromModel(point);
		Pool.Despawn(token.transform);	
	}

	/// <summary>
	/// Dictionary.Add throws if the point is already occupied, so callers must empty the point
	/// first; the cell for the point must exist.
	/// </summary>
	public void AddTokenToModel(RectPoint point, AbstractToken token)
	{
		tokens.Add(point, token);
		token.Point = point;
		Cells[point].Token = token;
		token.OnAddedToModel();
	}

	/// <summary>
	/// Only acts when a token was recorded at the point; it clears the cell's reference and
	/// notifies the token.
	/// </summary>
	public void RemoveTokenFromModel(RectPoint point)
	{
		if (tokens.Remove(point))
		{
			var cell = Cells[point];
			var token = cell.Token;
			cell.Token = null;
			token.OnRemovedFromModel();
		}
	}

	/// <summary>
	/// Picks the tokens at the given points that a bomb may hit: not moving, not a bomb-locked
	/// bomb, not an EmptyToken. Immunity to bombs counts only for free tokens, so an immune token
	/// that is not free is still returned.
	/// </summary>
	public HashSet<AbstractToken> GetBombReadyTokensByPoints(IEnumerable<RectPoint> points)
	{
		var result = new OrderedSet<AbstractToken>();
		foreach (var point in points)
		{
			AbstractToken token;
			tokens.TryGetValue(point, out token);
			if (token != null)
			{
				var bomb = token as AbstractBomb;
				var notBombLocked = bomb == null || !bomb.IsBombLocked;
				var isReady = !token.IsMoving && notBombLocked && !(token is EmptyToken);

				isReady = isReady && (token.IsFree && !token.IsImmuneToBombs || !token.IsFree);

				if (isReady)
				{
					result.Add(token);
				}

			}
		}
		
        return new HashSet<AbstractToken>(result);
	}

	/// <summary>
	/// Parameters for one PopTokens run: which tokens and points to pop, the token causing it, and
	/// flags that change delays, rays, bomb creation and whether the pop counts as the player's
	/// move.
	/// </summary>
	public class PopContext
    {
        public MeldeFen.Match3.Token.TokenColor Color;
        public AbstractToken host;
        public OrderedSet<RectPoint> points;
		public HashSet<AbstractToken> tokens;
		public AbstractToken collateralBomb;
		public float delay;
        public bool isLaunchRainbow;
        public bool isDoubleRainbow;
        public bool byPickaxe;
        public bool byPlayer;
        public bool byTractor;
        public bool bySmartRocket;
        public float multiplier;
        public int atk;
		/// <summary>
		/// False for bomb explosions and double rainbows, so their victims do not pass effects on
		/// to neighbours.
		/// </summary>
		public bool affectNeighbours = true;

        public bool IsHostBomb()
        {
            return host != null && host.IsBomb;
        }

        /// <summary>
        /// One shared static instance, so changing its fields affects every user of it.
        /// </summary>
        public static PopContext Empty = new PopContext();
    }

    public class SomeState
    {
        public bool isDone = false;
        public SomeState() { }
    }

    /// <summary>
    /// Builds one DOTween sequence for a pop. Plain victims pop in parallel after an optional
    /// delay; other free bombs hit by a host are not popped directly but explode through recursive
    /// PopTokens calls joined into the same sequence. A final callback unlocks a newly created
    /// bomb, adds rainbow value, marks columns for gravity and signals the end of a player move.
    /// The caller must already have locked the tokens in the context.
    /// </summary>
    public Sequence PopTokens(PopContext popContext)
    {
        // Puts EmptyToken placeholders on visible empty cells among the context's points, so an
        // explosion still reaches cells with no token.
        MakePopOnEmtyCells(popContext);
        
        // Returns null when nothing is left to pop; callers that join the result get no animation
        // from it.
        if (popContext.tokens.Count == 0) { return null; }

        var victims = popContext.tokens.ToList();
        var firstVictim = victims[0];
        var host = popContext.host;

        var neighbourSet = new HashSet<AbstractToken>();
        // Decided before the loop from the full victim list; the bomb itself is created only after
        // every victim's pop has been added.
        var createsBomb = Control.IsCreatesBomb(victims, host);
	    var restNewBombPoints = new List<AbstractToken>();
        AbstractBomb bomb = null;
        var result = DOTween.Sequence();

	    if (popContext.delay > 0f)
	    {
		    result.AppendInterval(popContext.delay);
	    }

        // SEE ME: create rainbow rays when something collapse by the rainbow itself
        if (popContext.isLaunchRainbow)
        {
            var rainbow = host as RainbowToken;
            if (rainbow != null)
            {
                result.Append(rainbow.LaunchWithRays(popContext.tokens));
            }
        }

        if (popContext.collateralBomb != null)
        {
            restNewBombPoints.Add(popContext.collateralBomb);
        }

        result.AppendCallback(() =>
        {
        });

        // SEE ME: if there is a host or a smart rocket, then other bombs should explode
        var shouldCheckBombs = host != null || popContext.bySmartRocket;

	    foreach (var token in victims)
        {
	        // The collateral bomb loses its moving mark, so GetBombReadyTokensByPoints, which
	        // skips moving tokens, can pick it up in its own explosion if its victim points cover
	        // it.
	        if (shouldCheckBombs && !token.Equals(host) && token.IsBomb && !token.IsRainbow && token.IsFree)
	        {
		        restNewBombPoints.Add(token);
		        
		        ClearMovingMark(token, "PopTokens(), Collateral");
		        continue;
	        }

	        // Under LineControl every line bomb other than the host counts as collateral, even
	        // when there is no host or it is not free.
	        if (Control is LineControl && token is AbstractLineBombToken && !token.Equals(host))
	        {
		        restNewBombPoints.Add(token);
		        
		        ClearMovingMark(token, "PopTokens(), Collateral");
		        continue;
	        }

            // Per-token delay from the control, for example so tokens farther from the host pop
            // later.
            var delay = Control.GetDelayToToken(host, token, popContext);

			// Only the first victim's pop gets the create-bomb flag, so a match that makes a bomb
			// leaves the bomb where that victim stood.
			result.Join(token.Pop(popContext, createsBomb && token.Equals(firstVictim), delay));

	        // Effects pass on to neighbours only when the token is really removed by this pop and
	        // both the context and the token allow it.
	        if (token.CanBeRemovedByThisPop && popContext.affectNeighbours && token.CanAffectNeighbours)
	        {
		        var reached = new HashSet<AbstractToken>(neighbourSet);
		        TryAffectNeighboursOnPop(token, neighbourSet);

		        foreach (var neighbourToken in neighbourSet.Except(reached))
		        {
			        neighbourToken.NeighbourDelay = delay;
		        }
	        }
        }

        // Neighbours hit by the pop are locked and start 0.1 s after the delay of the victim that
        // reached them.
        if (neighbourSet.Count > 0)
        {
            Lock(neighbourSet);

            var neighborPopSeq = DOTween.Sequence();
            foreach (var token in neighbourSet)
            {
                neighborPopSeq.Join(token.Pop(popContext, false, token.NeighbourDelay + 0.1f));
            }
            result.Join(neighborPopSeq);
        }

        if (createsBomb)
        {
            bomb = Control.CreateBomb(victims, firstVictim, restNewBombPoints);
        }

        // Each collateral bomb explodes in a nested context that does not affect neighbours and
        // reuses the multiplier and atk of this pop.
        foreach (var localBomb in restNewBombPoints)
        {
            var points = localBomb.SelectVictims();
            result.Join(PopTokens(new PopContext
            {
                host = localBomb,
                points = points,
                tokens = Lock(GetBombReadyTokensByPoints(points)),
                affectNeighbours = false,
                delay = Control.GetDelayToToken(host, localBomb, null),
                multiplier = popContext.multiplier,
                atk = popContext.atk
            }));
        }

        result.AppendCallback(() =>
        {
            if (bomb != null)
            {
                bomb.IsBombLocked = false;
            }

			// Rainbow value is earned only from bombs that are not rainbows and only before the
			// puzzle is complete.
			if (host != null && host.IsBomb && !host.IsRainbow && !PuzzleValues.IsComplete)
            {
                currentRainbowValue += host.BombPrice;
                Control.UpdateRainbowView();
            }

            // Columns are marked by X at callback time, so each mark uses the token's Point after
            // the animation.
            foreach (var token in victims)
            {
                Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
            }

            foreach (var token in neighbourSet)
            {
                Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
            }

           

            // Only the context flagged byPlayer raises the move event; SwapTokens sets this flag
            // on the first context only.
            if (popContext.byPlayer && MoveCompletedEvent != null)
            {
                MoveCompletedEvent("VOID");
            }

	        Control.StopWaitingForHint();
	        Control.ResetCheck();
        });

        return result;
    }

    /// <summary>
    /// Needs popContext.tokens to be non-null whenever points is set, because placeholders are
    /// added to it.
    /// </summary>
    private void MakePopOnEmtyCells(PopContext popContext)
    {
        if (popContext.points != null)
        {
            foreach (var rectPoint in popContext.points)
            {
	            AbstractToken token;
                tokens.TryGetValue(rectPoint, out token);

                if (token == null && Cells.ContainsKey(rectPoint) && Cells[rectPoint].IsVisible)
                {
                    token = AddByPoint(rectPoint, Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken"));
                    MarkAsMoving(token, "PopTokens(), Empty");
                    popContext.tokens.Add(token);
                }
            }
        }
    }

    /// <summary>
    /// Every lock goes through this method or ClearMovingMark, so the token flag and the
    /// movingTokens set stay in step and each change is logged with its reason.
    /// </summary>
    public void MarkAsMoving(AbstractToken token, string msg)
    {
        token.IsMoving = true;
        movingTokens.Add(token);
	    
	    Logger.LogMarkAsMoving(token, msg);
    }

    public void ClearMovingMark(AbstractToken token, string msg)
    {
        token.IsMoving = false;
        movingTokens.Remove(token);
	    Logger.LogClearMovingMark(token, msg);
    }

    public void printToken(string msg, AbstractToken token)
    {
        print(msg + token.GetType().Name + " ID: " + token.id + " GO.name: " + token.name);
    }

    /// <summary>
    /// Marks every token in the set as moving and returns the same set, so it can be used inline
    /// when building a PopContext.
    /// </summary>
    public HashSet<AbstractToken> Lock(HashSet<AbstractToken> set, string msg = "Lock")
    {
        foreach (var token in set)
        {
            MarkAsMoving(token, msg);
        }

        return set;
    }
    
    /// <summary>
    /// Checks each of the four directions that the control allows and lets the token found there
    /// react to the pop, possibly adding itself to neighbourSet.
    /// </summary>
    private void TryAffectNeighboursOnPop(AbstractToken token, HashSet<AbstractToken> neighbourSet)
    {
        for (var i = 0; i < neighbourDirections.Length; i++)
        {
	        var direction = neighbourDirections[i];
            if (!Control.CanAffectOnPop(token.Point, direction))
            {
                continue;
            }
            
			var targetPoint = token.Point + direction;
			AbstractToken target;
            tokens.TryGetValue(targetPoint, out target);

            if (target != null)
            {
                target.BaseOnNeighbourPop(token, neighbourSet);
            }
        }
    }

    /// <summary>
    /// Ignored for empty points and for moving tokens.
    /// </summary>
    public void SelectToken(RectPoint point, bool isSelected)
    {
        if (!tokens.ContainsKey(point))
        {
            return;
        }

        if (tokens[point].IsMoving)
        {
            return;
        }

        tokens[point].IsSelected = isSelected;
    }

    /// <summary>
    /// The main simulation step, run only while a board is loaded. Gravity, jumps and pops run
    /// first; activations fire once tokens settle; end-of-move checks run only when the board is
    /// idle.
    /// </summary>
    private void FixedUpdate()
    {
	    if (cellsDict == null) { return; }

	    // Every column gets a gravity update on every fixed step.
	    for (var x = 0; x < width; x++)
        {
			    Gravity.UpdateColumn(x);
        }

        Update_Jump();
        Control.Update_Pop();
        Control.OnFixedUpdate();

	    TryActivateTokens();

        // SEE ME: IsComplete AND ClearAllBombs
        if (
	        movingTokens.Count == 0 && 
	        ReadyToActivateTokens.Count == 0 && 
	        GoingToPopAttempt.Count == 0
	    )
        {
            // Reached only on an idle board: no moving tokens, no pending activations, no pending
            // pop attempts. Rainbow rewards and arrow moves happen here, so they never start in
            // the middle of a cascade.
            TryAddRainbowTokens();
            _arrowController.TryMoveByArrows();

            CanAddEgg = true;

            // Once complete, hints stop and remaining bombs are cleared. ClearBombsOnWin is called
            // on each idle step until AllBombsCleared is set.
            if (PuzzleValues.IsComplete)
            {
                Control.StopHintAnimation();
                Control.StopWaitingForHint();

                if (!PuzzleValues.AllBombsCleared)
                {
                    Control.ClearBombsOnWin();
                }
            }
            else if (IsOutOfActions() && CanShowOutOfMovesView && !PuzzleValues.IsFailed)
            {
                // The latch keeps the out-of-moves view from opening again on every idle step; a
                // failed puzzle never opens it.
                CanShowOutOfMovesView = false;
                UIController.OnOutOfMoves();
            }
        }
    }

	private void LookUpForBug()
	{
		if (foundBug) { return; }

		// SEE ME: check for bugs
		if (movingTokens.Count > 0)
		{
			if (movingTokens.Count == previousMovingTokensCount)
			{
				movingTokensStaysTime += Time.fixedDeltaTime;
				if (movingTokensStaysTime > 2f)
				{
					print("Found bug!");
					foundBug = true;
				}
			}
			else
			{
				movingTokensStaysTime = 0f;
			}
		}

		previousMovingTokensCount = movingTokens.Count;
	}

	/// <summary>
	/// Runs queued activations only on a still board. It stops early if the puzzle completes during
	/// the loop, and then drops the rest of the queue without activating it.
	/// </summary>
	private void TryActivateTokens()
	{
		if (movingTokens.Count != 0) { return; }
		if (ReadyToActivateTokens.Count == 0) { return; }
		
		foreach (var token in ReadyToActivateTokens)
		{
			if (PuzzleValues.IsComplete) { break; }
			token.Activate();
		}
		ReadyToActivateTokens.Clear();
	}

    /// <summary>
    /// Per-frame input and clock handling, skipped while no board is loaded.
    /// </summary>
    private void Update()
    {
	    if (cellsDict == null) { return; }
        UpdateControls();

		if (isTimeRunning)
		{
        	// The clock stops advancing once it passes maxTime. Example with maxTime 60:
        	// currentTime stops a little past 60, and IsOutOfActions then reports a timeout.
        	if (currentTime > maxTime) { return; }

        	currentTime += Time.deltaTime;
			UIController.UpdateTimeView();
		}

        if (isDrag)
        {
            OnDrag();
        }
    }

	public void StopTime()
	{
		isTimeRunning = false;
	}

	/// <summary>
	/// Hotkeys only work inside the Unity editor.
	/// </summary>
	public bool CanListenHotKeys
	{
		get
		{
            return Application.isEditor;
		}
	}
	
	/// <summary>
	/// Editor hotkeys, at most one command per frame. Arrow-style direction keys come first, then
	/// exactly one of the Shift, Ctrl or plain command tables depending on the modifiers held, then
	/// the right and middle mouse buttons.
	/// </summary>
	private void UpdateControls()
	{
		if (!CanListenHotKeys) { return; }

		_isControlPressed = IsControlPressed();

		foreach (var keyPair in HotKeysMapping.Directions)
		{
			if (Input.GetKeyDown(keyPair.Key))
			{
				EditorUtils.MoveSelection(keyPair.Value);
				return;
			}
		}

		// Shift takes priority over Ctrl, so holding both picks the Shift table.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			foreach (var keyCommand in HotKeysMapping.KeyShiftCommands)
			{
				if (Input.GetKeyDown(keyCommand.KeyCode))
				{
					keyCommand.Command();
					return;
				}
			}
		}
		else if (_isControlPressed)
		{
			foreach (var keyCommand in HotKeysMapping.KeyCtrlCommands)
			{
				if (Input.GetKeyDown(keyCommand.KeyCode))
				{
					keyCommand.Command();
					return;
				}
			}
		}
		else
		{
			foreach (var keyCommand in HotKeysMapping.KeyCommands)
			{
				if (Input.GetKeyDown(keyCommand.KeyCode))
				{
					keyCommand.Command();
					return;
				}
			}
		}

		if (Input.GetAxis("Mouse ScrollWheel") != 0) { OnMouseScrollEvent(Input.GetAxis("Mouse ScrollWheel") > 0 ? 1 : -1, new SomeState()); }

		// Right click repeats the last placed object while a toolbar tile is chosen, after turning
		// off cell selection.
		if (Input.GetMouseButtonDown(1))
		{
			if (ToolbarTile.Current != null)
			{
				EditorUtils.ToggleCellSelection(false);
				EditorUtils.RepeatLastObject();
			}
			return;
		}

		// Middle click presses a selectable UI item under the pointer; if there is none, it turns
		// on cell selection.
		if (Input.GetMouseButtonDown(2))
		{
			var uiItem = RaycastForUIItem(Input.mousePosition);
			if (uiItem != null && uiItem.GetComponent<SelectableUIItem>() != null)
			{
				uiItem.SimulateClick();
				return;
			}

			EditorUtils.ToggleCellSelection(true);
		}
	}

	public static bool IsControlPressed()
	{
		return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
	}

	public static bool IsShiftPressed()
	{
		return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
	}

	/// <summary>
	/// Converts the screen point into the UI camera's world space and tests it against colliders on
	/// that camera's filtered mask; returns null when nothing is hit.
	/// </summary>
	private tk2dUIItem RaycastForUIItem(Vector2 screenPos)
	{
		var cam = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		print(cam);
		var hit = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(screenPos), cam.gameObject.GetComponent<tk2dUICamera>().FilteredMask);
		if (hit != null)
		{
			return hit.GetComponent<tk2dUIItem>();
		}
		return null;
	}

	/// <summary>
	/// Runs pending jumps once and clears the set, so each token jumps at most once per request.
	/// </summary>
	private void Update_Jump()
	{
		if (goingToJump.Count > 0)
		{
			foreach (var token in goingToJump)
			{
				token.Jump();
			}
			goingToJump.Clear();
		}
	}

	/// <summary>
	/// The target text is always refreshed, but winning is checked only while allowChecks is set.
	/// </summary>
	public void UpdateTargetsView()
	{
        SetTargetsText();
	    var isWin = IsWin();

	    if (!allowChecks) { return; }

	    if (isWin)
	    {
		    MarkPuzzleComplete();
	    }
    }

    public void SetTargetsText()
    {
        UIController.SetTargetText(targets, PuzzleValues);
    }

	/// <summary>
	/// True only when every target's amount has been reached; a level with no targets never counts
	/// as won.
	/// </summary>
	private bool IsWin()
	{
		var result = !targets.IsEmpty();
        foreach (var target in targets)
        {
            var puzzleTargetType = target.Type;
            var value = target.amount;

			result = result && PuzzleValues.GetValue(puzzleTargetType, target.tokenColor) >= value;
        }
        return result;
	}

	/// <summary>
	/// Sets the complete flag, stops the clock and speeds up later swap tweens. FixedUpdate then
	/// starts clearing bombs on the next idle step.
	/// </summary>
	public void MarkPuzzleComplete()
	{
		PuzzleValues.IsComplete = true;
		StopTime();
		simulationDurationPerCell = 0.15f;
		Control.StopHintAnimation();
		Control.StopWaitingForHint();
	}

	/// <summary>
	/// Adds at most one rainbow per idle step. Example: value 7 with maximum 5 leaves 2 and adds
	/// one rainbow.
	/// </summary>
	private void TryAddRainbowTokens()
	{
		if (currentRainbowValue < maxRainbowValue || GetTokensForBonusPosition(true, true).Count == 0) { return; }

		currentRainbowValue -= maxRainbowValue;
		AddRainbowToken();
		Control.UpdateRainbowView();
	}

    /// <summary>
    /// Replaces a random free simple token next to an interactive color token with a rainbow; the
    /// candidate list must not be empty.
    /// </summary>
    private void AddRainbowToken()
    {
	    var tokens = GetTokensForBonusPosition(true, true);
        var token = tokens[UnityEngine.Random.Range(0, tokens.Count)];
	    var prefab = Singleton<M3Prefabs>.Instance.GetTokenByName("RainbowToken");
	    
        RemoveToken(token.Point, token);
        AddByPoint(token.Point, prefab);

		SoundController.Play(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.AddRainbowSound);
	}

	/// <summary>
	/// Candidates for bonus placement: free simple tokens that are not moving, optionally off
	/// fixed-color cells, and optionally next to at least one interactive color token.
	/// </summary>
	public List<AbstractToken> GetTokensForBonusPosition(bool mustHaveInteractiveNeighbours = true, bool allowFixedColorCells = true)
	{
		var result = new List<AbstractToken>();
        foreach (var token in tokens.Values)
        {
            if (!allowFixedColorCells && cellsDict[token.Point]["FixedColorCell"] > 0)
            {
                continue;
            }

            var hasInteractiveNeighbour = true;
		    if (mustHaveInteractiveNeighbours)
	        {
                var count = CountInteractiveNeighbours(token);
                hasInteractiveNeighbour = count > 0;
            }
		    if (!token.IsMoving && token is SimpleToken && token.IsFree && hasInteractiveNeighbour)
		    {
                result.Add(token);
		    }
        }
        return result;
	}

	/// <summary>
	/// Stops at the first qualifying neighbour, so the result is only ever 0 or 1.
	/// </summary>
	private int CountInteractiveNeighbours(AbstractToken t)
	{
		var count = 0;
		foreach (var direction in neighbourDirections)
		{
			AbstractToken target;
			tokens.TryGetValue(t.Point + direction, out target);
			
			if (target != null && target.IsInteractive && target is AbstractColorToken)
			{
				count++;
			}

			if (count > 0) { break; }
		}

		return count;
	}

	/// <summary>
	/// Returns the core to an unloaded state: counters, controllers and listeners are reset, cells
	/// and tokens go back to the pool, all tweens are stopped, and mechanic nodes are destroyed.
	/// LoadPuzzle relies on this before building a new board.
	/// </summary>
	public void Clear()
	{
		IsInGame = false;
		foreach (var color in AbstractColorToken.ColorList)
		{
			_colorWeights[color] = 100;
		}

		width = 0;
		height = 0;

		isTimeRunning = false;
		CanShowOutOfMovesView = true;
		EggCounter = 0;
		TeleportController.Clear();
		TreasureController.Clear();
		HoneyController.Clear();
		Collectables.Clear();
		// Editor runs keep whatever swap speed is set in the inspector.
		if (!Application.isEditor)
		{
            simulationDurationPerCell = 0.187f;
		}
		
		_arrowController.Clear();
		goingToJump.Clear();
		GoingToPopAttempt.Clear();
		AllowedPoints.Clear();
		OnSwapListeners.Clear();
        OnDownListeners.Clear();

		SimpleSingleton<FxShuffleController>.Instance.Clear();
		
		puzzleValues = new PuzzleValues();
		targets.Clear();
		UIController.SetTargetText(targets, PuzzleValues);

		// Cells are cleared before despawning, so a pooled cell does not carry mechanics into the
		// next level.
		if (cells != null)
		{
            foreach (var point in cells)
            {
                cells[point].Clear(false);
                Pool.Despawn(cells[point].transform);
            }
		    cells = null;
            cellsDict.Clear();
		    cellsDict = null;
		}

		Control.StopWaitingForHint();
		Control.StopHintAnimation();
        Control.Clear();

        // Tokens are despawned without RemoveTokenFromModel, because the whole dictionary and
        // movingTokens are cleared right after.
        foreach (var token in tokens)
        {
            Pool.Despawn(token.Value.transform);
            if (token.Value.IsMoving)
            {
                ClearMovingMark(token.Value, "Clear");
            }
        }
		
		tokens.Clear();
		movingTokens.Clear();
		
        UIController.Clear();
        UIController.OnPrepareToKillTwins();

		// Kills every DOTween and LeanTween animation, so no callback from the old board can
		// change the new one.
		DOTween.KillAll(false);
		LeanTween.cancelAll(true);

		ReadyToActivateTokens.Clear();

		currentStep = 0;
		currentTime = 0;
		currentRainbowValue = 0;
        UpdateStepsView();

		ClearNodes();
	}

	/// <summary>
	/// Destroys every mechanic behaviour under "M3/MECHANICS" right away, after emptying its
	/// recycle bins.
	/// </summary>
	private static void ClearNodes()
	{
		var nodes = GameObject.Find("M3/MECHANICS").GetComponentsInChildren<AbstractMechanicBehaviour>();
		
		foreach (var node in nodes)
		{
			node.ClearRecycleBins();
			DestroyImmediate(node.gameObject);
		}
	}

	public bool CanInteractWithToken(RectPoint point)
	{
		return GetInteractiveToken(point) != null;
	}

	/// <summary>
	/// Returns the token only when it is both interactive and free, otherwise null.
	/// </summary>
	public AbstractToken GetInteractiveToken(RectPoint point)
	{
	    AbstractToken token;
		tokens.TryGetValue(point, out token);

	    if (token == null) { return null; }
	    return token.IsInteractiveAndFree ? token : null;
	}

	/// <summary>
	/// Returns null for empty points and for moving tokens.
	/// </summary>
	public AbstractToken GetNotMovingToken(RectPoint point)
	{
	    AbstractToken token;
	    if (!tokens.TryGetValue(point, out token)) { return null; }
	    return token.IsMoving ? null : token;
	}

	/// <summary>
	/// Returns null for empty points and for tokens that are not ready for matching.
	/// </summary>
	public AbstractToken GetTokenReadyForMatching(RectPoint point)
	{
		AbstractToken token;
		if (!tokens.TryGetValue(point, out token)) { return null; }
		
		return token.IsReadyForMatching ? token : null;
	}

	/// <summary>
	/// Player swap. The model is swapped first so matches can be scanned at the new positions.
	/// Matching tokens are locked and pop contexts are built; both tokens tween, and then either
	/// the pops run or the model and the tokens swap back. Nothing happens if the first token is
	/// missing or either token is moving.
	/// </summary>
	public void SwapTokens(List<RectPoint> list)
	{
		Control.StopHintAnimation();
		Control.StopWaitingForHint();
		
		AbstractToken tokenA;
		AbstractToken tokenB;
		tokens.TryGetValue(list[0], out tokenA);
		tokens.TryGetValue(list[1], out tokenB);

		if (tokenA == null) { return; }
		if (tokenA.IsMoving) { return; }

		if (tokenB != null && tokenB.IsMoving) { return; }
		// Swapping into an empty cell uses a temporary EmptyToken of color All; the last callback
		// removes it.
		if (tokenB == null)
		{
			tokenB = AddByPoint(list[1], Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken"), MeldeFen.Match3.Token.TokenColor.All);
		}
		var tokenPair = new[] { tokenA, tokenB };
		ClearSelection();

		SwapTokensInModel(tokenA, tokenB);

		var rndSuffix = M3EditorUtils.RandomString(5);
		
        // Scans run on the swapped model; fewer than three tokens means no match on that side and
        // nothing is locked.
        var resultA = new HashSet<AbstractToken>(Scanner.ScanFor3(tokenA));
        if (resultA.Count >= 3)
		{
            Lock(resultA, "SwapTokens LockResultA #" + rndSuffix);
		}

        var resultB = new HashSet<AbstractToken>(Scanner.ScanFor3(tokenB));
        if (resultB.Count >= 3)
        {
            Lock(resultB, "SwapTokens LockResultB #" + rndSuffix);
        }
		var resultPair = new[] { resultA, resultB };
		
		var popContexts = new List<PopContext>();
		
		FillPopContexts(tokenPair, resultPair, popContexts);

		// Swapped tokens that belong to a pop stay locked when the swap tween ends, because their
		// pop will clear the mark.
		var bonusTokenSet = new HashSet<AbstractToken>();
		
		for (var i = 0; i < popContexts.Count; i++)
		{
			if (popContexts[i].tokens.Contains(tokenA))
			{
                bonusTokenSet.Add(tokenA);
			}

			if (popContexts[i].tokens.Contains(tokenB))
			{
                bonusTokenSet.Add(tokenB);
			}
		}

		var text = "forward #" + rndSuffix;

		MarkAsMoving(tokenA, "BeforeTween SwapTokensLockA " + text);
		MarkAsMoving(tokenB, "BeforeTween SwapTokensLockB " + text);

		var swapSeq = SwapTokensTween(tokenA, tokenB, bonusTokenSet, true, text);
		
		// A swap that pops uses up a move before the tween plays. A swap with no pop costs nothing
		// and plays back to the start.
		if (popContexts.Count > 0)
		{
			IncStep();

			swapSeq.AppendCallback(() =>
			{
				for (var i = 0; i < popContexts.Count; i++)
				{
					// Only the first context counts as the player's move, so MoveCompletedEvent
					// fires once even when several contexts pop.
					if (i == 0) { popContexts[i].byPlayer = true; }
					PopTokens(popContexts[i]);
				}

                CallOnSwapEvent(tokenA, tokenB);
			});
		}
		else
		{
			// Restoring the model first makes the backward tween target the original positions; it
			// is appended to the same sequence.
			SwapTokensInModel(tokenB, tokenA);
			SwapTokensTween(tokenA, tokenB, bonusTokenSet, false, "backward", swapSeq);
		}

		// Runs after both the forward and backward paths, so the temporary EmptyToken is always
		// removed and its column refilled.
		swapSeq.AppendCallback(() =>
		{
			if (tokenB is EmptyToken)
			{
				RemoveByPoint(tokenB.Point);
				Gravity.TEST_MarkedForFallDown[tokenB.Point.X] = true;
			}
		});
	}

    /// <summary>
    /// Calls a copy of the listener list, so a listener may add or remove listeners without
    /// breaking the loop.
    /// </summary>
    public void CallOnSwapEvent(AbstractToken tokenA, AbstractToken tokenB)
    {
        OnSwapListeners.ToList().ForEach(listener =>
        {
            listener(tokenA.Point, tokenB.Point);
        });
    }

    public void CallOnDownEvent()
    {
        OnDownListeners.ToList().ForEach(listener =>
        {
            listener();
        });
    }

	/// <summary>
	/// Turns a swap into pop contexts in order: two rainbows give one double-rainbow context and
	/// nothing else; then plain matches on each side; then a rainbow with a non-bomb partner, which
	/// ends the method; then normal bombs among the pair.
	/// </summary>
	private void FillPopContexts(AbstractToken[] tokenPair, HashSet<AbstractToken>[] resultPair, List<PopContext> popContexts)
	{
		var tokenA = tokenPair[0];
		var tokenB = tokenPair[1];

		// The double-rainbow victims are taken from the first token only, and both rainbows join
		// the set.
		if (tokenA.IsRainbow && tokenB.IsRainbow)
		{
			var rainbowToken = tokenA as RainbowToken;

			if (rainbowToken != null)
			{
				var points = rainbowToken.SelectDoubleRainbowVictims();
				var rainbowSet = new HashSet<AbstractToken> {tokenA, tokenB};
				rainbowSet.AddRange(GetBombReadyTokensByPoints(points));

				popContexts.Add(new PopContext
				{
					points = points,
					tokens = Lock(rainbowSet),
					affectNeighbours = false,
					isDoubleRainbow = true,
					host = tokenA
				});
			}

			return;
		}
		
        // Each side with three or more matching tokens becomes a plain context without a host.
        for (var i = 0; i < 2; i++)
		{
            var result = resultPair[i];

			if (result.Count >= 3)
            {
				// SEE ME: common pop
				popContexts.Add(new PopContext { tokens = result });
            }
		}
		
		if (tokenA.IsRainbow || tokenB.IsRainbow)
		{
            for (var i = 0; i < 2; i++)
            {
	            var rainbow = tokenPair[i];
                var other = tokenPair[(i + 1) % 2];

                if (rainbow.IsRainbow)
                {
					// A rainbow swapped with a bomb gets no rainbow context here; the bomb step
					// below still runs.
					if (other.IsBomb) { break; }

					var rainbowToken = rainbow as RainbowToken;

                    if (rainbowToken != null)
					{
						var victims = rainbowToken.SelectRainbowVictims(other);

                        if (victims == null) { break; }

						// The color comes from the second victim, so SelectRainbowVictims must
						// return at least two tokens.
						popContexts.Add(new PopContext
						{
							tokens = Lock(new HashSet<AbstractToken>(victims)), 
                            isLaunchRainbow = true,
                            Color = victims[1].Color,
                            host = rainbowToken
						});

						return;
					}
                }
            }
		}		
		
		// Each normal bomb in the pair gets its own context that does not affect neighbours.
		for (var i = 0; i < 2; i++)
		{
			var token = tokenPair[i];
			if (token.IsNormalBomb)
			{
				var points = token.SelectVictims();
				popContexts.Add(new PopContext
				{ 
					host = token, points = points, tokens = Lock(GetBombReadyTokensByPoints(points)), affectNeighbours = false
				});
			}
		}
    }

    /// <summary>
    /// Moves are not counted after a win or once actions run out, so the counter never goes past
    /// the limit through this method.
    /// </summary>
    public void IncStep()
    {
	    if (PuzzleValues.IsComplete || IsOutOfActions()) { return; }
        currentStep++;
        UpdateStepsView();

		_arrowController.IncSwaps();
	}

    /// <summary>
    /// Pushes the counter to the UI and reopens the out-of-moves latch while moves remain. Example:
    /// step 9 of 10 sets it; step 10 does not.
    /// </summary>
    public void UpdateStepsView()
    {
        UIController.SetSteps(currentStep, maxSteps);
		if (currentStep < maxSteps) { CanShowOutOfMovesView = true; }
	}

	/// <summary>
	/// Pops the given tokens as one plain context only when there are at least three; smaller sets
	/// are ignored.
	/// </summary>
	public void TryPop(OrderedSet<AbstractToken> result)
	{
        var isBomb = result.Count >= 3;
        if (isBomb)
        {
            PopTokens(new PopContext { tokens = Lock(new HashSet<AbstractToken>(result)) });
        }
	}

	/// <summary>
	/// Animates two tokens to their current model points with a scale pulse, appended to hostSeq
	/// when one is given. At the end it unlocks the tokens not in lockedTokens, queues them as pop
	/// attempts and marks both columns for gravity.
	/// </summary>
	public Sequence SwapTokensTween(AbstractToken tokenA, AbstractToken tokenB, HashSet<AbstractToken> lockedTokens, bool isForward, string text = null, Sequence hostSeq = null)
	{
		var seq = hostSeq ?? DOTween.Sequence();

		// On the backward pass both tokens are locked again, because the forward pass has just
		// unlocked them.
		seq.AppendCallback(() =>
		{
            if (!isForward)
            {
                MarkAsMoving(tokenA, "SwapTokensLockA " + text);
                MarkAsMoving(tokenB, "SwapTokensLockB " + text);
            }

			// The two tokens get different z values so they stay in a set depth order while they
			// cross.
			tokenA.transform.SetLocalZ(-1);
			tokenB.transform.SetLocalZ(0);
		});

		// Example: at 0.187 s per swap, token A grows to 1.2 and token B shrinks to 0.8 over
		// 0.0935 s, then both return to size 1 over the next 0.0935 s.
		var simulationDuration = simulationDurationPerCell;
		var halfSimulationDuration = simulationDuration / 2;

		seq.Append(tokenA.transform.DOLocalMove(map[tokenA.Point], simulationDuration));
        seq.Join(tokenB.transform.DOLocalMove(map[tokenB.Point], simulationDuration));

		var growA = DOTween.Sequence();
		growA.Append(tokenA.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), halfSimulationDuration));
		growA.Append(tokenA.transform.DOScale(new Vector3(1f, 1f, 1f), halfSimulationDuration));
		
		seq.Join(growA);

		var shrinkB = DOTween.Sequence();
		shrinkB.Append(tokenB.transform.DOScale(new Vector3(0.8f, 0.8f, 1f), halfSimulationDuration));
		shrinkB.Append(tokenB.transform.DOScale(new Vector3(1f, 1f, 1f), halfSimulationDuration));

		seq.Join(shrinkB);

		seq.AppendCallback(() =>
		{
            if (!lockedTokens.Contains(tokenA))
            {
                ClearMovingMark(tokenA, "SwapTokensTweenA " + text);
                GoingToPopAttempt.Add(tokenA);
            }

            if (!lockedTokens.Contains(tokenB))
            {
                ClearMovingMark(tokenB, "SwapTokensTweenB " + text);
                GoingToPopAttempt.Add(tokenB);
            }

            Gravity.TEST_MarkedForFallDown[tokenA.Point.X] = true;
            Gravity.TEST_MarkedForFallDown[tokenB.Point.X] = true;
		});

		seq.AppendInterval(0.0001f);

		return seq;
	}

	/// <summary>
	/// Both points are emptied before either token is added again, since AddTokenToModel throws on
	/// an occupied point.
	/// </summary>
	public void SwapTokensInModel(AbstractToken tokenA, AbstractToken tokenB)
	{
		var pointA = tokenA.Point;
		var pointB = tokenB.Point;

		RemoveTokenFromModel(tokenA.Point);
		RemoveTokenFromModel(tokenB.Point);
		
		AddTokenToModel(pointB, tokenA);
		AddTokenToModel(pointA, tokenB);

		tokenA.Point = pointB;
		tokenB.Point = pointA;
	}

	/// <summary>
	/// Rearranges free simple tokens until the control reports a good board, trying up to 20 times.
	/// With fewer than five such tokens, or if all tries fail, it falls back to ExtremeReshuffle.
	/// If even that fails in the editor, checks and matching are switched off.
	/// </summary>
	public void Reshuffle(IShuffleController controller)
	{
        print("RE-SHUFFLE");
        Control.StopWaitingForHint();
        Control.StopHintAnimation();

        if (tokens.Values.Count == 0)
		{
			return;
		}

        var freeTokens = tokens.Values.Where(t => t.IsInteractiveAndFree && t is SimpleToken).ToList();

        if (freeTokens.Count < 5)
        {
            if (ExtremeReshuffle(controller)) { return; }
			print("No free tokens, disable reshuffle and match3");
			if (Application.isEditor)
			{
				allowChecks = false;
				allowMatch3 = false;	
			}
			
			return;
        }

		controller.OnShuffleStart();

        print("Reshuffle started! " + freeTokens.Count);

		// Keeps the occupied positions, so tokens only trade places and no token lands on a new
		// cell.
		var points = freeTokens.Select(token => token.Point).ToList();

		for (var i = 0; i < freeTokens.Count; i++)
		{
			RemoveTokenFromModel(freeTokens[i].Point);
		}

		var isDone = false;

        // Each attempt shuffles the positions and reseats every token. The point is emptied first,
        // because the previous attempt left a token there.
        for (var c = 0; c < 20; c++)
        {
            points.Shuffle();

            for (var i = 0; i < freeTokens.Count; i++)
            {
                var token = freeTokens[i];
                RemoveTokenFromModel(points[i]);
                AddTokenToModel (points[i], token);
            }

            // If no color has three tokens among the free ones, three random tokens get a random
            // color from the first colors entries of the color list, so a match becomes possible.
            var noCombos = !AbstractColorToken.ColorList.Select(color => freeTokens.Count(t => t.Color == color)).Any(count => count >= 3);

            if (noCombos)
            {
                var color = AbstractColorToken.ColorList.Take(colors).RandomItem();
                for (var i = 0; i < 3; i++)
                {
                    freeTokens.RandomItem().Color = color;
                }
            }

            // Matches created by the shuffle are removed before the board is judged.
            Control.RemoveMatchesBy3(false);

            if (Control.IsGoodBoard())
            {
	            isDone = true;
                print("Good reshufle on " + c + " iteration");
                break;
            }
        }

		// After failed attempts the tokens are moved to their last positions without animation
		// before the colors-only fallback runs.
		if (!isDone) // SEE ME: restore same tokens
		{
			var restoreController = new SilentShuffleController();
			
			for (var i = 0; i < freeTokens.Count; i++)
			{
				restoreController.MoveToken(freeTokens[i]);
			}
			
			print("No GOOD reshuffle!");

            ExtremeReshuffle(controller);
        }
        else
        {
            // Only a successful shuffle animates the tokens through the given controller.
            for (var i = 0; i < freeTokens.Count; i++)
            {
                controller.MoveToken(freeTokens[i]);
            }
        }
        controller.OnShuffleComplete();
    }

    /// <summary>
    /// Forces a match: the first simple colored token that reports three match neighbours has them
    /// all re-colored to one random color, and they pop at once. Returns false when no token
    /// reports such neighbours.
    /// </summary>
    private bool CreateMatch3()
	{
        var simpleTokens = tokens.Values.Where(t => t.Color != MeldeFen.Match3.Token.TokenColor.All && t is SimpleToken).ToList();
        
		foreach (var token in simpleTokens)
		{
            var points = token.GetM3Neighbours();

            if (points != null)
			{
                var color = AbstractColorToken.ColorList.Take(colors).RandomItem();
                points.ForEach(p => tokens[p].Color = color);
                print("DONE M3 FIX: " + points[0] + ", " + points[1] + ", " + points[2]);

                var result = new OrderedSet<AbstractToken>();

				result.AddRange(points.Select((point, i) => tokens[point]));
				
                TryPop(result);
                return true;
			}
		} 

        return false;
	}

	/// <summary>
	/// Keeps every token in place and shuffles only the colors of non-All tokens, which keeps each
	/// color's count, up to 20 times. After that it tries a forced match and then a gun. Returns
	/// true once any of these works.
	/// </summary>
	private bool ExtremeReshuffle(IShuffleController controller)
    {
		print("START COLORS_ONLY RESHUFFLE");

		var colorfulTokens = tokens.Values.Where(t => !(t.Color == MeldeFen.Match3.Token.TokenColor.All)).ToList();
		var colors = colorfulTokens.Select(t => t.Color).ToList();
        
		// With fewer than five colored tokens only a gun can help.
		if (colorfulTokens.Count < 5) { return ActivateGuns(); }

		controller.OnShuffleStart();
		
		for (var c = 0; c < 20; c++)
		{
			colors.Shuffle();

			for (var i = 0; i < colorfulTokens.Count; i++)
			{
				colorfulTokens[i].Color = colors[i];
			}

			// When no color has three tokens, three random tokens take one random color from the
			// whole list.
			var noCombos = AbstractColorToken.ColorList.Any(color =>
			{
				var count = colorfulTokens.Count(t => t.Color == color);
				return count >= 3;
			});

			if (!noCombos)
			{
				var color = AbstractColorToken.ColorList.RandomItem();
				for (var i = 0; i < 3; i++)
				{
					colorfulTokens.RandomItem().Color = color;
				}
			}

			if (Control.IsGoodBoard())
			{
				print("Good reshufle on COLORS_ONLY " + c + " iteration");
                CompleteExtremeReshuffle(controller);
                return true;
			}
		}

        if (CreateMatch3())
		{
            CompleteExtremeReshuffle(controller);
            return true;
		}

        return ActivateGuns();
	}

	/// <summary>
	/// Ends the shuffle, then asks the editor utilities to pop and advances gravity by one step.
	/// </summary>
	private void CompleteExtremeReshuffle(IShuffleController controller)
    {
		controller.OnShuffleComplete();

		EditorUtils.TryPop();
        Gravity.NextSimulationStep();
	}

	/// <summary>
	/// Queues the first GunToken found; TryActivateTokens fires it once tokens stop moving. Returns
	/// false when the board has no gun.
	/// </summary>
	private bool ActivateGuns()
	{
		var gun = tokens.Values.FirstOrDefault(t => t is GunToken) as GunToken;
		if (gun == null) { return false; }
		
		ReadyToActivateTokens.Add(gun);
		return true;
	}

	/// <summary>
	/// True for points outside the board and for cells made invisible, such as empty cells from the
	/// level.
	/// </summary>
	public bool IsNoCellOrHidden(RectPoint point)
	{
		return !Cells.ContainsKey(point) || !Cells[point].IsVisible;
	}

	public void RemoveFromJumping(AbstractToken token)
	{
		goingToJump.Remove(token);
	}

	public void InitMouseHandlers(tk2dUIItem boardUIItem)
	{
		boardUIItem.OnDown += BoardUIItem_OnDown;
		boardUIItem.OnRelease += BoardUIItem_OnRelease;
	}

	private void BoardUIItem_OnRelease()
	{
		OnPress(Control, false);
	}

	private void BoardUIItem_OnDown()
	{
        CallOnDownEvent();
		OnPress(Control, true);
	}

	/// <summary>
	/// An empty allowed set means no restriction.
	/// </summary>
	public bool IsAllowedPoint(RectPoint point)
	{
		if (AllowedPoints.IsEmpty()) { return true; }
		return AllowedPoints.Contains(point);
	}

	/// <summary>
	/// Timed levels end only by time and other levels only by moves; failing counts in both.
	/// Example: maxTime 0, maxSteps 10 and currentStep 10 gives true.
	/// </summary>
	public bool IsOutOfActions()
	{
		var isTimeOut = maxTime > 0 && currentTime > maxTime;
		return (maxTime > 0 ? isTimeOut : currentStep >= maxSteps) || PuzzleValues.IsFailed;
	}

	/// <summary>
	/// Bounds check only; it does not look at hidden cells.
	/// </summary>
	public bool IsOnGrid(RectPoint point)
	{
		return point.X >= 0 && point.X < width && point.Y >= 0 && point.Y < height;
	}

	public void TestRectGrid()
	{
		
	}

	/// <summary>
	/// Turns a random free, still simple token into a BombMatch7 and fires it as if double-clicked.
	/// It does nothing while activations are queued, and it requires Control to be a
	/// ClassicM3Control.
	/// </summary>
	public void FastDetonations()
	{
		if (!ReadyToActivateTokens.IsEmpty()) { return; }

		simulationDurationPerCell = 0.15f;

		var tokens = this.tokens.Values.Where(t => t.IsFree && !t.IsMoving && t is SimpleToken).ToList();
		var token = tokens.RandomItem();
		RemoveByPoint(token.Point);
		AddByPoint(token.Point, Singleton<M3Prefabs>.Instance.GetTokenByName("BombMatch7"));
		var control = (ClassicM3Control) Control;
		control.ActivateBombByDoubleClick(token.Point);
	}

	/// <summary>
	/// Must run before LoadPuzzle: it creates the boosters and the controllers that Clear and
	/// LoadPuzzle use.
	/// </summary>
	public void Init(string[] boosters)
	{
		SetBoosters(boosters);

		_arrowController = new ArrowController(this);
		TeleportController = new TeleportController(this);
		TreasureController = new TreasureController(this);
		HoneyController = new HoneyController(this);
		EditorControl = new EditorControl(this);
	}

	public void SetBoosters(string[] boosters)
	{
		_startBoosters = new M3StartBoosters(boosters);
	}

	/// <summary>
	/// Parses the part after the first '-' of the puzzle name. Example: "level-12" gives 12, and
	/// GetLevelLabel turns that into "00012".
	/// </summary>
	public int GetLevelNumber()
	{
		return int.Parse(puzzleName.Split('-')[1]);
	}

	/// <summary>
	/// Returns 0 when either the mechanic or the value key is missing.
	/// </summary>
	public int GetMechanicValue(string key, string valueKey)
	{
		JsonMechanic mechanic;
		if (!Mechanics.TryGetValue(key, out mechanic)) { return 0; }
		int value;
		mechanic.Values.TryGetValue(valueKey, out value);
		
		return value;
	}

	public void UpdateGoo()
	{
		foreach (var token in tokens.Values.OfType<HoneyToken>())
		{
			token.UpdateGooBorders();
		}
	}
	
	public void OnTopTokenAddedEvent(string tokenName, AbstractToken newToken)
	{
		if (TopTokenAddedEvent != null)
		{
			TopTokenAddedEvent(tokenName, newToken);
		}
	}
	
	public void OnMechanicChanged(string key, JsonMechanic mechanic)
	{
		if (MechanicChangedEvent != null)
		{
			MechanicChangedEvent(key, mechanic);
		}
	}

	public void OnColorTokenPopped(AbstractToken token)
	{
		if (ColorTokenPoppedEvent != null)
		{
			ColorTokenPoppedEvent(token);
		}
	}

	public void OnCellSelectedInEditor()
	{
		if (CellSelectedInEditor != null)
		{
			CellSelectedInEditor();
		}
	}

	/// <summary>
	/// Spawn weight by token type name. SimpleToken weighs colors times 10, for example 5 colors
	/// gives 50. Other types use their "tFreq" value, or 0 when the mechanic is missing or its
	/// "maxOnField" count is already on the board.
	/// </summary>
	public int GetTokenWeight(string tokenName)
	{	
		if (tokenName.Equals("SimpleToken"))
		{
			return colors * 10;
		}
		
		JsonMechanic mechanic;
		Mechanics.TryGetValue(tokenName, out mechanic);
		if (mechanic == null) { return 0; }

		int maxTypeOnField;
		mechanic.Values.TryGetValue("maxOnField", out maxTypeOnField);

		// A maxOnField of 0 or less means no cap. Example: a cap of 2 with two tokens of that type
		// on the board gives weight 0.
		if (maxTypeOnField > 0)
		{
			var count = tokens.Values.Count(token => token.GetType().Name.Equals(tokenName));
			if (count >= maxTypeOnField) { return 0; }	
		}
		
		return mechanic.Values["tFreq"];
	}
	
	/// <summary>
	/// Only new keys are added; an existing key keeps its mechanic and triggers no refresh.
	/// </summary>
	public void AddJsonMechanic(string key, JsonMechanic mechanic)
	{
		if (!Mechanics.ContainsKey(key))
		{
			Mechanics.Add(key, mechanic);
			UIController.OnChange();
			UIController.UpdateMechanicsView();
			Assets.MeldeFen.Match3.M3Gravity.UpdateTokenWeights();
		}
	}

	protected virtual void OnMouseScrollEvent(int delta, SomeState state)
	{
		if (MouseScrollEvent != null)
		{
			MouseScrollEvent(delta, state);
		}
	}

	/// <summary>
	/// Passing TokenColor.All matches a target of the type with any color; otherwise the colors
	/// must be equal.
	/// </summary>
	public PuzzleTargetInst GetPuzzleTargetInstByType(PuzzleTargetType puzzleTargetType, MeldeFen.Match3.Token.TokenColor tokenColor = MeldeFen.Match3.Token.TokenColor.All)
	{
		return targets.FirstOrDefault(inst => inst.Type == puzzleTargetType && (tokenColor == MeldeFen.Match3.Token.TokenColor.All || inst.tokenColor == tokenColor));
	}

	public Vector3 GetFlightTarget(PuzzleTargetType puzzleTargetType, MeldeFen.Match3.Token.TokenColor tokenColor = MeldeFen.Match3.Token.TokenColor.All)
	{
		var puzzleTargetInst = GetPuzzleTargetInstByType(puzzleTargetType, tokenColor);
		return GetFlightTarget(puzzleTargetInst);
	}

	/// <summary>
	/// Returns the target's UI position moved 5 units toward negative z, or a zero vector when
	/// there is no target or no UI object for it.
	/// </summary>
	private Vector3 GetFlightTarget(PuzzleTargetInst puzzleTargetInst)
	{
		if (puzzleTargetInst == null) { return new Vector3(); }

		var targetObject = UITargets.GetGOByPuzzleTargetType(puzzleTargetInst);

		var target = new Vector3();
		if (targetObject != null)
		{
			target = targetObject.transform.position + new Vector3(0, 0, -5);
		}
		return target;
	}

	public Vector3 GetStepsTarget()
	{
		return UIController.GetStepsTarget().position;
	}

	public string GetLevelLabel()
	{
		return GetLevelNumber().ToString("D5");
	}

	public void NextMove()
	{
		Control.NextMove();
	}

    public delegate void MyDelegate(string source);

    public delegate void TokenAddedDelegate(string tokenName, AbstractToken newToken);
}

#pragma warning restore 0469
