/*
 * Runs a hop-over puzzle board. Pointer presses on the board and per-frame key and undo-button
 * polling go to a mouse handler. Puzzles are loaded from JSON files chosen by Settings.levelNumber
 * and rebuilt on the grid, and moves are tracked for undo and for replaying a stored solution one
 * hinted step at a time. The same class can also search for solutions by depth-first search and
 * save them. Shared state is the loaded puzzle in StateHolder.Instance.HopoverPuzzle, the level
 * and variant in Settings, and the step counters and flags below. SetUpMouseHandler must run
 * before any pointer input or LoadPuzzle, because mouseHandler is used without a null check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.Fx;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Assets.Scripts.Undo;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;
using State;
using UnityEngine;

[UsedImplicitly]
public class InputController : Singleton<InputController>
{
    /// <summary>
    /// Assigned only in SetUpMouseHandler; OnDown, OnUp, Update, LoadPuzzle and DoArrowHightlight
    /// all dereference it directly.
    /// </summary>
    private IMouseHandler mouseHandler;
    /// <summary>
    /// Index into HopoverPuzzle.solution of the next hint step; advanced by OnStepDone when the
    /// player's move matches the hint, decremented by Undo, reset to 0 by LoadPuzzle and
    /// FindSolutions.
    /// </summary>
    public int stepAlongSolutionNumber;

    /// <summary>
    /// Counts moves made on the current board; OnStepDone raises it, and Undo lowers it but never
    /// below zero.
    /// </summary>
    public int stepInPuzzle;
    /// <summary>
    /// Working solution built by FindSolutions; SaveSolution copies it into the loaded puzzle, so
    /// it uses the same entries as HopoverPuzzle.solution: indices 0-1 are the source cell and 2-3
    /// the target cell.
    /// </summary>
    public List<int[]> solution = new List<int[]>();
    /// <summary>
    /// True right after a load. Cleared as soon as a move is made while no hint is shown or a move
    /// differs from the hint; HighlightSolutionStep then reloads the level before hinting.
    /// </summary>
    public bool playingAlongSoulution;
    public bool showingSolution;

    private int puzzlesCount;

    public IFxController fxController;
    /// <summary>
    /// Moves made so far, undone last-first by Undo; an empty list also means the game has not
    /// started, which AddSleepy checks.
    /// </summary>
    public List<JumpStep> steps = new List<JumpStep>();

    public JsonBuildValues buildValues;

    public bool canLookUp;


    private tk2dUIItem undoButton;
    private tk2dUIItem boardUIItem;

    /// <summary>
    /// The fields from here to depthLimit are search state for FindSolutions and LookUp; passes and
    /// depthLimit are static, so they are shared by every instance.
    /// </summary>
    private Node rootNode;
    private List<Node> wins = new List<Node>();
    private bool winOnFinish;
    private static int passes;
    private static int depthLimit;
    private int totalPuzzles;
    /// <summary>
    /// Number of solutions clamped to 0..3, set by LoadPuzzle; together with currentStar (the
    /// solution variant) it drives which variant TestSolution checks next.
    /// </summary>
    public int totalStars;
    public int currentStar;
    private Dictionary<int, System.Action> stepActions = new Dictionary<int, System.Action>();

    public int PuzzlesCount
    {
        get { return puzzlesCount; }
    }
    private void Start()
    {
        // Start counts the puzzle files once, schedules Every5Sec every 5 seconds after a 5-second
        // delay, and finds the undo button and the board hit area through their binding keys.
        puzzlesCount = GetTotalPuzzlesCount();
        InvokeRepeating("Every5Sec", 5, 5);

        undoButton = EasySingleton<Assets.TK2DEasyBinding.Core.EasyBinding>.Instance.bindings.Get("BoardView.Undo").GetComponent<tk2dUIItem>();
        boardUIItem = EasySingleton<Assets.TK2DEasyBinding.Core.EasyBinding>.Instance.bindings.Get("BoardView.IsVisible").transform.Find("BoardUIItem").GetComponent<tk2dUIItem>();
        // Board presses arrive through these UI events rather than through Update, so they only
        // fire when the board item itself is hit.
        boardUIItem.OnDown += OnDown;
        boardUIItem.OnUp += OnUp;
    }

    public void SetUpMouseHandler()
    {
        mouseHandler = AbstractLazySingleton<Settings>.Instance.isEditor ? (IMouseHandler)new EditorMouseHandler() : new InGameMouseHandler();
    }

    void OnDown()
    {
        // Before the grid is built there is no root to convert screen coordinates against, so the
        // press is dropped. Unlike OnUp, presses are forwarded even while canDoActions is false.
        if (GridBuilder.root == null)
            return;
        Vector3 world = GridBuilderUtils.ScreenToWorld(GridBuilder.root, UnityEngine.Input.mousePosition);
        mouseHandler.OnMouseDown(world);
        
    }
    void OnUp()
    {

        // Releases are ignored while actions are blocked, for example right after Undo sets
        // canDoActions to false.
        if (!InGameMouseHandler.canDoActions)
            return;
        if (GridBuilder.root == null)
            return;
        Vector3 world = GridBuilderUtils.ScreenToWorld(GridBuilder.root, UnityEngine.Input.mousePosition);
        mouseHandler.OnMouseUp(world);
        
    }

    private void Update()
    {
        // Per-frame input is handled only while the board is visible and neither a message nor the
        // pause view covers it.
        if (Views.Get<MessageViewHandler>().IsVisible)
            return;
        if (Views.Get<PauseViewHandler>().IsVisible)
            return;
        if (!Views.Get<BoardViewHandler>().IsVisible)
            return;

        if (GridBuilder.root == null)
            return;

        Vector3 world = GridBuilderUtils.ScreenToWorld(GridBuilder.root, UnityEngine.Input.mousePosition);

        if (undoButton.IsPressed)
        {
            // The undo hold time grows before the canDoActions check, so it keeps counting even
            // while actions are blocked.
            InGameMouseHandler.undoButtonTimer += Time.deltaTime;
        }

        if (!InGameMouseHandler.canDoActions)
            return;

        if (UnityEngine.Input.GetMouseButton(0))
        {
            mouseHandler.OnMouseMove(world);
        }

        // Debug keys: N and B switch to the next or previous level and end the frame, Q reloads
        // the current level, and T runs TestSolution.
        if (UnityEngine.Input.GetKeyDown(KeyCode.N)) //test - shows next level
        {
            LoadNextPuzzle();
            return;
        }
        else if (UnityEngine.Input.GetKeyDown(KeyCode.B))
        {
            LoadPrevPuzzle();
            return;
        }
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Q))
        {
            LoadPuzzle();
        }
        if (UnityEngine.Input.GetKeyDown(KeyCode.T))
        {
            TestSolution();
        }
        else if (UnityEngine.Input.GetKey(KeyCode.Backspace) || UnityEngine.Input.GetKey(KeyCode.Backspace))
        {
            // GetKey is true on every frame the key is held, so holding Backspace calls Undo each
            // frame that actions are allowed.
            Undo();
        }
        // Holding the on-screen undo button longer than 0.27 s calls Undo. This method never
        // resets the timer, and Undo sets canDoActions to false, so a repeat comes only on a later
        // frame where canDoActions is true again.
        if (undoButton.IsPressed && InGameMouseHandler.undoButtonTimer > 0.27f)
        {
            Undo();
        }

        if (GridBuilder.grid == null)
            return;

        // The handler's own per-frame update runs only once a grid exists.
        mouseHandler.Update();
    }

    public static JsonSave save
    {
        // Shortcut to the persisted save data held by StateHolder; every read goes through the
        // singleton.
        get { return AbstractLazySingleton<StateHolder>.Instance.Save; }
    }

    public void Undo()
    {
        if (steps.IsEmpty())
            return;
        // Input is blocked before the last JumpStep is reverted and removed; both counters stay at
        // zero or above.
        InGameMouseHandler.canDoActions = false;
        var lastStep = steps.Last();
        lastStep.Undo();
        steps.Remove(lastStep);
        if(stepInPuzzle > 0)
            stepInPuzzle--;
        if (playingAlongSoulution && stepAlongSolutionNumber > 0)
            stepAlongSolutionNumber--;
        // If a hint is on screen, every highlight and hint arrow is cleared, all cats are
        // deselected and the one-more view is closed, because the hint no longer matches the
        // board.
        if (showingSolution)
        {
            print("UNDO: Hide solution's stuff");
            GridBuilder.grid.Apply(c =>
            {
                c.EnableHighlight(false);
                c.EnablePossibleHighlight(false);
                c.EnableSolutionHighlight(false);
            });
            SimpleSingleton<EntitiesController>.Instance.DeselectAllCats();
            GridBuilder.grid.Apply(c => c.ClearHint());
            Views.Get<OneMoreViewHandler>().Close();
            showingSolution = false;
        }
        // With no moves left there is nothing to undo, so the undo button is hidden.
        if(steps.IsEmpty())
            Views.Get<BoardViewHandler>().SetUndoVisible(false);

    }

    public void AddSleepy()
    {
        // Picks one random cat that plays no part in the stored solution and hands its point to
        // the effects controller. This works only before the first move.
        print("Add sleepy");
        if (!steps.IsEmpty())
        {
            Debug.LogWarning("Can't add sleepy, game already started");
            return;
        }
        var notJumping = GetNotJumpingMapEntities();
        List<JsonMapEntity> sleepCandidates = new List<JsonMapEntity>();
        foreach (var entity in notJumping)
        {
            var gridPoint = entity.GetPoint();
            var mapEntity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(gridPoint, MapLayer.Top);
            // Cells whose top entity is already a FixedCatController are skipped, so repeated
            // calls move on to other candidates until none are left.
            if (mapEntity is FixedCatController)
                continue;
            sleepCandidates.Add(entity);
        }
        if (sleepCandidates.IsEmpty())
        {
            Debug.LogWarning("no more sleeping candidates");
            return;
        }
        sleepCandidates.Shuffle();
        var stepMapEntity = sleepCandidates[0];
        var point = stepMapEntity.GetPoint();
        fxController.AddSleepy(point);
    }
    
    public List<JsonMapEntity> GetNotJumpingMapEntities()
    {
        // Works from the loaded JSON puzzle, not from the live board. A cat is jumping if some
        // solution step starts at its position (indices 0 and 1).
        var solution = StateHolder.Instance.HopoverPuzzle.solution;
        List<JsonMapEntity> jumping = new List<JsonMapEntity>();
        for (int i = 0; i < solution.Count; i++)
        {
            var step = solution[i];
            var found =
                StateHolder.Instance.HopoverPuzzle.mapEntities.Find(
                    entity =>
                        entity.position[0].Equals(step[0]) && entity.position[1].Equals(step[1]) &&
                        entity.name.Contains("Cat"));
            if (found != null)
                jumping.Add(found);
        }
        // The result is the entities whose name contains "Cat", minus FixedCat and DoubleCat,
        // minus jumping ones, minus any that share a cell with an "Arrow" entity. For example, 5
        // plain cats of which 3 start solution moves and none sit on arrows gives 2.
        var notJumping =
            StateHolder.Instance.HopoverPuzzle.mapEntities.Where(
                entity =>
                    entity.name.Contains("Cat") && !entity.name.Equals("FixedCat") &&
                    !entity.name.Equals("DoubleCat")
                    && !jumping.Contains(entity)
                    && StateHolder.Instance.HopoverPuzzle.GetByPoint(entity.position, "Arrow") == null).ToList();
        return notJumping;
    }

    private void Every5Sec()
    {
        // Idle eye animation for the game only. The Any check guarantees at least one unwatched
        // cat, so RandomItem has a candidate to cast and use.
        if (AbstractLazySingleton<Settings>.Instance.isEditor)
            return;

        var entities = SimpleSingleton<EntitiesController>.Instance.Entities;
        if (!entities.Any(entity => entity is CatController && !InGameMouseHandler.watching.Contains((CatController)entity)))
            return;

        IEnumerable<MapEntity> items = entities.Where(entity => entity is CatController && !InGameMouseHandler.watching.Contains((CatController)entity));
        var catEntity = items.RandomItem() as CatController;
        catEntity.EyesMotion();

    }

    public void SaveSolution()
    {
        if (StateHolder.Instance.HopoverPuzzle == null)
        {
            Debug.LogWarning("Puzzle is not loaded!");
            return;
        }
        // A new list is stored, so a later Clear of the working solution does not empty the saved
        // one; the int arrays themselves are shared.
        StateHolder.Instance.HopoverPuzzle.solution = new List<int[]>(solution);
        // The file name comes from the current Settings.levelNumber, for example level 12 gives
        // "v1-puzzle-12.json".
        SavePuzzleWithPath(GetFilePath("v1-"));

    }

    public void SavePuzzle()
    {
        SavePuzzleV1();
    }

    public void SavePuzzleV1()
    {
        Settings settings = AbstractLazySingleton<Settings>.Instance;
        var path = GetFilePath("v1-");
        // Overwrites the puzzle with the current board: grid size from Settings and one JSON entry
        // per live entity.
        StateHolder.Instance.HopoverPuzzle.gridX = settings.gridX;
        StateHolder.Instance.HopoverPuzzle.gridY = settings.gridY;
        var mapEntities = SimpleSingleton<EntitiesController>.Instance.Entities;
        StateHolder.Instance.HopoverPuzzle.mapEntities =
            mapEntities.Select(e => e.ToJson()).ToList();
        // Any stored solutions are dropped, so the file has none until FindSolutions runs again;
        // the count is refreshed afterwards because a new file may have been added.
        StateHolder.Instance.HopoverPuzzle.solutions.Clear();
        StateHolder.Instance.HopoverPuzzle.solution = new List<int[]>();
        SavePuzzleWithPath(path);
        puzzlesCount = GetTotalPuzzlesCount();
    }

    private void SavePuzzleWithPath(string path)
    {
        // The same object is written twice under Puzzles/: once to the writable file location and
        // once into resources.
        FileUtils_Evdero.SafeWriteToFile(StateHolder.Instance.HopoverPuzzle, "Puzzles/" + path);
        FileUtils_Evdero.SaveToResources(StateHolder.Instance.HopoverPuzzle, "Puzzles/" + path);
    }

    public static void UpdateIndex()
    {
        // Builds the level index: puzzle counts, floor sizes, per sub-pack star counts and the
        // number of solutions for each level.
        JsonIndex index = new JsonIndex()
        {
            totalPuzzles = GetTotalPuzzlesCount(),
            totalM3Puzzles = Constants.GetTotalM3PuzzlesCount()
        };
        foreach (var floor in RoomHanlder.FLOORS)
        {
            var objects = RoomHanlder.BadFactory[floor]().Find("Objects");
            var sprites = objects.GetComponentsInChildren<tk2dSprite>().ToDictionary(sprite => sprite.CurrentSprite.name);
            // Counts consecutively numbered sprites "1_Bad", "2_Bad", and so on. With sprites 1 to
            // 3 present the loop stops at 4, so 3 is stored. ToDictionary throws if two sprites
            // share a name.
            int floorSize = 1;
            while (sprites.ContainsKey(floorSize + "_Bad"))
            {
                floorSize++;
            }
            index.floorSizes[floor] = floorSize - 1;
        }
        Settings settings = AbstractLazySingleton<Settings>.Instance;
        for (int i = 0; i < index.totalPuzzles; i++)
        {
            var number = i + 1;
            // The loop sets Settings.levelNumber as a side effect so that DeserializePuzzle,
            // GetPack and GetPackPart read each level in turn; afterwards it is left at the last
            // level number.
            settings.levelNumber = number;
            JsonPuzzle level = InputController.DeserializePuzzle();
            if (level == null)
            {
                // A missing level only prints its number and is left out of every count.
                print(number);
                continue;
            }
            
            int packNumber = settings.GetPack();
            int subpackNumber = settings.GetPackPart();
            var subpack = packNumber + "-" + subpackNumber;
            if (!index.packPartInfos.ContainsKey(subpack))
            {
                index.packPartInfos.Add(subpack, new JsonPackPartInfo());
            }

            var subpackInfo = index.packPartInfos[subpack];
            // Each level counts toward one star, toward two only with more than one solution, and
            // toward three only with more than two. A level with 2 solutions therefore raises
            // star1Levels and star2Levels.
            subpackInfo.star1Levels++;
            subpackInfo.star2Levels = level.solutions.Count > 1 ? subpackInfo.star2Levels + 1 : subpackInfo.star2Levels;
            subpackInfo.star3Levels = level.solutions.Count > 2 ? subpackInfo.star3Levels + 1 : subpackInfo.star3Levels;
            subpackInfo.packNumber = packNumber;
            subpackInfo.packPart = subpackNumber;
            index.solutionsOnLevels.Add(number.ToString(), level.solutions.Count);
        }
        //Сохранение индекса
        FileUtils_Evdero.SafeWriteToFile(index, "index.json");

        FileUtils_Evdero.SaveToResources(index, "index.json");
    }

    public static int GetTotalPuzzlesCount()
    {
        string path = FileUtils_Evdero.GetPersistentDataPath();
        var isEditor = UnityEngine.Application.isEditor;
        // Counts files matching v1-puzzle*json in the persistent data folder (its Puzzles
        // subfolder in the editor). Callers treat this count as the highest level number, so
        // levels are assumed to be numbered 1..count.
        var count = Directory.GetFiles(path + (isEditor ? "/Puzzles" : string.Empty), "v1-puzzle*json", SearchOption.TopDirectoryOnly).Length;

        return count;
    }

    public void LoadPuzzle(bool keepVariant=false)
    {
        // Closing the victory view, the ad requests and the new effects controller all happen
        // before the file is read, so they take effect even when the level turns out to be
        // missing.
        Views.Get<VictoryViewHandler>().Close();
        SimpleSingleton<AdMob>.Instance.RequestInterstitial();
        SimpleSingleton<AdMob>.Instance.ShowBanner();
        fxController = new FxController();
        Settings settings = AbstractLazySingleton<Settings>.Instance;
        if (UnityEngine.Application.isEditor && settings.loadLast)
        {
            // In the editor with loadLast set, the level number becomes the file count, that is
            // the newest level.
            settings.levelNumber = GetTotalPuzzlesCount();
        }
        int levelNumber = settings.levelNumber;
        StateHolder.Instance.HopoverPuzzle = InputController.DeserializePuzzle();
        if (StateHolder.Instance.HopoverPuzzle == null)
        {
            Debug.LogWarning("There is no puzzle with number: " + levelNumber);
            return;
        }
        // TestSolution passes keepVariant so the variant it is stepping through is not recomputed
        // from save progress.
        if(!keepVariant)
            UpdateSolutionVariant(settings);
        GATracker.Instance.LogScreen("HOP_" + settings.levelNumber.ToString("D5"));
        settings.gridX = StateHolder.Instance.HopoverPuzzle.gridX;
        settings.gridY = StateHolder.Instance.HopoverPuzzle.gridY;
        GridBuilder.Build();
        
        // Solutions are filtered and ordered first, because both the Finish placement and the
        // active solution are chosen by index from this order.
        StateHolder.Instance.HopoverPuzzle.FilterSolutions();
        var orders = StateHolder.Instance.HopoverPuzzle.OrderSolutions();
        foreach (var jsonMapEntity in StateHolder.Instance.HopoverPuzzle.mapEntities)
        {
            var point = new RectPoint(jsonMapEntity.position[0], jsonMapEntity.position[1]);
            // The Finish entity is not placed at its stored position but at the win point of the
            // selected variant, parsed from keys such as "3,5". Other entities keep their stored
            // positions. solutionVariant must be below orders.Count.
            if (jsonMapEntity.name.Equals("Finish")
                && orders.Count > 0
                )
            {
                var solutionpair = orders[settings.solutionVariant];
                var key = solutionpair.Key;
                string[] parts = key.Split(',');
                point = new RectPoint(int.Parse(parts[0]), int.Parse(parts[1]));
            }
            var cell = GridBuilder.grid[point];
            cell.CreateMapEntity(Prefabs.Instance.GetByName(jsonMapEntity.name), new JsonPuzzleCell()
            {arrowAngle = jsonMapEntity.arrowAngle});
        }
        if (orders.Count > 0)
        {
            StateHolder.Instance.HopoverPuzzle.solution = orders[AbstractLazySingleton<Settings>.Instance.solutionVariant].Value.value;
        }

        Constants.UpdateLevelNameText();
        Constants.UpdateHintsText();
        playingAlongSoulution = true;
        showingSolution = false;
        stepAlongSolutionNumber = 0;
        stepInPuzzle = 0;
        // Resets every per-attempt counter and flag and clears the undo history, so a load always
        // starts a fresh attempt following the solution.
        steps.Clear();

        var levelName = settings.GetLevelName();
        // Points saved for this level as sleepy are turned into fixed cats again, so cats already
        // revealed stay revealed after a reload.
        if (save.sleepyLists.ContainsKey(levelName))
        {
            SleepyList sleepyList = save.sleepyLists[levelName];
            if(!sleepyList.list.IsEmpty())
            foreach (var point in sleepyList.list)
            {
                var p = new RectPoint(point[0], point[1]);
                SimpleSingleton<EntitiesController>.Instance.ReplaceWithFixed(p);
            }

        }
        var viewHandler = Views.Get<BoardViewHandler>();
        viewHandler.UpdateStarsOnLevelTitle();
        viewHandler.HideRestartHighlight();
        viewHandler.ShowTopPanel();
        viewHandler.ShowLevelTitle();
        viewHandler.ShowTutorial();
        viewHandler.SetUndoVisible(false);

        SimpleSingleton<EntitiesController>.Instance.UpdateAuxArrows();


        mouseHandler.Clear();
        InGameMouseHandler.canDoActions = true;
        // Stars are capped at three, in line with the variant cap in UpdateSolutionVariant;
        // currentStar is the variant being played.
        totalStars = Mathf.Clamp(StateHolder.Instance.HopoverPuzzle.solutions.Count, 0, 3);
        currentStar = settings.solutionVariant;
        viewHandler.SetUpFirework();
        Views.Get<BoardViewHandler>().SetBoardTexture(StateHolder.Instance.HopoverTexture);
        AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, StateHolder.Instance.HopoverSounscape ?? AbstractMonoView<BoardViewHandler>.Instance.DefaultSoundscape);    
    }

    private void UpdateSolutionVariant(Settings settings)
    {
        // Starts at variant 0 and moves up while the level name is in the completed list, a
        // further solution exists, and the variant is below 2. If the name stays completed, three
        // solutions take the variant through 0, 1, 2, and two solutions stop it at 1.
        settings.solutionVariant = 0;
        while (save.completed.ContainsKey(settings.GetLevelName()))
        {
            if (StateHolder.Instance.HopoverPuzzle.solutions.Count > settings.solutionVariant+1 &&
                settings.solutionVariant < 2)
                settings.solutionVariant++;
            else break;
        }
    }

    public static JsonPuzzle DeserializePuzzle()
    {
        var fileName = GetFilePath("v1-");
        JsonPuzzle puzzle;

        // In the editor the puzzle is read as a file under Puzzles/. In a build it is loaded as a
        // TextAsset from Resources, whose paths have no extension, hence the removed ".json".
        if (UnityEngine.Application.isEditor)
        {
            puzzle = FileUtils_Evdero.LoadAndDeserialize<JsonPuzzle>("Puzzles/" + fileName);
        }
        else
        {
            puzzle =
                FileUtils_Evdero.LoadAndDeserializeFromAsset<JsonPuzzle>(
                    Resources.Load<TextAsset>("Puzzles/" + fileName.Replace(".json", string.Empty)));
        }
        return puzzle;
    }

    public T DeserializeFile<T> (string fileName)
    {
        // Same editor-versus-build split as DeserializePuzzle, but for any type and a path given
        // by the caller.
        T result;

        if (UnityEngine.Application.isEditor)
        {
            result = FileUtils_Evdero.LoadAndDeserialize<T>(fileName);
        }
        else
        {
            result =
                FileUtils_Evdero.LoadAndDeserializeFromAsset<T>(
                    Resources.Load<TextAsset>(fileName.Replace(".json", string.Empty)));
        }
        return result;
    }

    private static string GetFilePath(string prefix="")
    {
        // Built from the current Settings.levelNumber, so callers must set the level before
        // reading or writing.
        return prefix+"puzzle-" + AbstractLazySingleton<Settings>.Instance.levelNumber + ".json";
    }

    public void LoadNextPuzzle()
    {
        save.playedGames++;
        // An interstitial is shown once every InterstitialInterval games, and only after at least
        // 8 levels have been completed.
        if (save.playedGames%Constants.InterstitialInterval == 0 && save.completed.Count >= 8)
        {
            SimpleSingleton<AdMob>.Instance.ShowInterstitial();
        }
        AbstractLazySingleton<Settings>.Instance.levelNumber++;
        // LoadPuzzle then recomputes the variant from save progress anyway, since keepVariant is
        // false here.
        AbstractLazySingleton<Settings>.Instance.solutionVariant = 0;

        LoadPuzzle();
    }

    public void LoadPrevPuzzle()
    {
        // There is no lower bound; going below the first level makes LoadPuzzle find no file and
        // only log a warning.
        AbstractLazySingleton<Settings>.Instance.levelNumber--;
        LoadPuzzle();
    }

    public void HighlightSolutionStep()
    {
        var notJumping = GetNotJumpingMapEntities();
        // save.solutionOnLevels holds a per-level count that covers revealed sleepy cats first.
        // For example, with a stored count of 2 and 2 non-jumping cats, this call reveals another
        // sleepy cat instead of showing a move.
        if (notJumping.Count >= save.solutionOnLevels[AbstractLazySingleton<Settings>.Instance.GetLevelName()])
        {
            print("add sleepy instead");
            AddSleepy();
            return;
        }

        // Set before the fork check; LoadPuzzle clears it and restores playingAlongSoulution, so
        // the single recursive call after a reload sets it again and goes on to hint the first
        // step.
        showingSolution = true;
        if (!playingAlongSoulution)
        {
            Debug.LogWarning("Your play forked from solution, have to restart");
            LoadPuzzle();
            HighlightSolutionStep();
            return;
        }

        if (stepAlongSolutionNumber >= StateHolder.Instance.HopoverPuzzle.solution.Count)
        {
            Debug.LogWarning("No more steps in solution");
            return;
        }

        //highlight
        HideSolutionHighlight();
        // The next step's source cell gets the solution highlight and its target gets a hint
        // arrow.
        var stepPoints = StateHolder.Instance.HopoverPuzzle.solution[stepAlongSolutionNumber];
        var cell1 = GridBuilder.grid[new RectPoint(stepPoints[0], stepPoints[1])];
        var cell2 = GridBuilder.grid[new RectPoint(stepPoints[2], stepPoints[3])];
        
        DoArrowHightlight(cell1,cell2);
    }

    private void HideSolutionHighlight()
    {
        GridBuilder.grid.Apply(c => 
            {
                c.EnableHighlight(false);
            });
    }

    private void DoArrowHightlight(CellController cell1, CellController cell2)
    {
        // Besides marking the cells, the cat on the source cell is selected and the handler's
        // state cleared, so the hinted cat is the active one.
        cell1.EnableSolutionHighlight(true);
        cell2.CreateMapEntity(Prefabs.Instance.hintArrow);
        SimpleSingleton<EntitiesController>.Instance.DeselectAllCats();
        mouseHandler.Clear();
        SimpleSingleton<EntitiesController>.Instance.SelectThisCat(cell1.point);
    }

    public void Clear()
    {
        solution.Clear();
    }

    public void OnStepDone(RectPoint onDownPoint, RectPoint onUpPoint, bool isWin)
    {
        // Counts the move before anything else; opening a new move dismisses the one-more view and
        // with it the hint mode.
        stepInPuzzle++;
        if (Views.Get<OneMoreViewHandler>().IsVisible)
        {
            Views.Get<OneMoreViewHandler>().Close();
            showingSolution = false;
        }
        //highlight
        if (!showingSolution)
        {
            playingAlongSoulution = false;
            return;
        }

        if (StateHolder.Instance.HopoverPuzzle.solution.IsEmpty())
        {
            //puzzle without solution
            return;
        }

        var stepPoints = StateHolder.Instance.HopoverPuzzle.solution[stepAlongSolutionNumber];
        var cell1 = new RectPoint(stepPoints[0], stepPoints[1]);
        var cell2 = new RectPoint(stepPoints[2], stepPoints[3]);

        HideSolutionHighlight();

        // A winning move clears the hint highlight but does not advance the step index.
        if (isWin)
            return;
        // Only a move from exactly the hinted source to the hinted target advances the hint.
        // Anything else leaves both solution-following and hint mode.
        if (cell1.Equals(onDownPoint) && cell2.Equals(onUpPoint))
        {
            stepAlongSolutionNumber++;

            var notJumping = GetNotJumpingMapEntities();
            // Open steps are the level's purchased count minus the non-jumping cats. For example,
            // a count of 5 with 2 non-jumping cats gives 3: after the third matched step, if the
            // solution is longer than 3, the one-more view opens instead of a fourth hint.
            var openedSteps = save.solutionOnLevels[AbstractLazySingleton<Settings>.Instance.GetLevelName()] - notJumping.Count;
            if(openedSteps <= stepAlongSolutionNumber && openedSteps < StateHolder.Instance.HopoverPuzzle.solution.Count)
            {
                print("no more opened steps");
                if (!Views.Get<OneMoreViewHandler>().IsVisible)
                    Views.Get<OneMoreViewHandler>().Open();
                return;
            }//если шагов у нас больше, чем открыто
            print("did as in solution");
            if (playingAlongSoulution)
            {
                HighlightSolutionStep();
            }
        }
        else
        {
            playingAlongSoulution = false;
            showingSolution = false;
        }
    }

    public void FindSolutions()
    {
        // The search only runs from a freshly loaded board, so the root snapshot is the puzzle's
        // start.
        if (!playingAlongSoulution || stepAlongSolutionNumber > 0)
        {
            print("It's not the initial state of puzzle!");
            return;
        }
        // Simulated moves use the null effects controller, and the real one is restored at the
        // end.
        fxController = new NullFxController();
        rootNode = new Node()
        {
            mapEntities =
                SimpleSingleton<EntitiesController>.Instance.Entities.Select(e => e.ToJson()).ToList()
        };
        wins = new List<Node>();
        winOnFinish = false;
        passes = 0;
        // Depth limit is the number of CatController entities plus DoubleCatController entities
        // minus one, raised to the stored solution length if that is longer. For example, 6 cats
        // and no stored solution give 5.
        depthLimit = SimpleSingleton<EntitiesController>.Instance.Entities.Count(e => e is CatController) +
                     SimpleSingleton<EntitiesController>.Instance.Entities.Count(e => e is DoubleCatController) - 1;
        if (StateHolder.Instance.HopoverPuzzle.solution != null)
        {
            depthLimit = Mathf.Max(depthLimit, StateHolder.Instance.HopoverPuzzle.solution.Count);
        }
        LookUp(rootNode);
        print("Done looking up:");
        
        print("Root children: " + rootNode.children.Count);
        print("Wins: " + wins.Count);
        foreach (var node in wins)
        {
            node.Print();
        }
        // The search leaves the board in whatever state the last branch reached, so the root
        // snapshot is rebuilt before anything is saved.
        RevertTo(rootNode.mapEntities);
        
        if (!wins.IsEmpty())
        {
            // The shortest win becomes the working solution. Then, for each distinct win cell, its
            // shortest win is stored under an "x,y" key, the format LoadPuzzle parses to place
            // Finish.
            solution = wins.MinBy(node => node.depth).ToSolution();
            var winPoints = wins.Select(node => node.winPoint).ToList();
            winPoints = winPoints.Distinct().ToList();
            StateHolder.Instance.HopoverPuzzle.solutions.Clear();
            foreach (var winPoint in winPoints)
            {
                var shortest = wins.Where(node => node.winPoint == winPoint).MinBy(node => node.depth).ToSolution();
                StateHolder.Instance.HopoverPuzzle.solutions.Add(winPoint.X+","+winPoint.Y, new JsonSolution{value = shortest});
            }
            SaveSolution();
        }
        else
        {
            print("Couldn't find any solution");
        }
        fxController = new FxController();
        stepAlongSolutionNumber = 0;
    }

    /// <summary>
    /// Depth-first search in random move order, capped at 15000 tried moves, or 500 once a win on a
    /// finish cell was found.
    /// </summary>
    public void LookUp(Node parentNode)
    {
        // passes counts tried moves across the whole recursion, so these limits bound the entire
        // search, not one level of it.
        if(passes > 500 && wins.Count > 0 && winOnFinish)
        {
            print("more than 500 passes, quit");
            return;
        }
        if (passes > 15000)//чтобы не тормозило
        {
            print("more than 15.000 passes, quit");
            return;
        }
        var possibleMoves = FindPossibleMoves();
        possibleMoves.Shuffle();
        Node node = null;
        // Snapshot of the parent's board; each move is tried from this state because the previous
        // sibling's subtree changed the board.
        var mapEntities = SimpleSingleton<EntitiesController>.Instance.Entities.Select(entity => entity.ToJson()).ToList();
        foreach (var move in possibleMoves)
        { 
            passes++;
            RevertTo(mapEntities);
            Node n = new Node() {moveAction = move, parent = parentNode, depth = parentNode.depth + 1};
            // A move is skipped when an equal node is already among the parent's children.
            if (parentNode.children.Contains(n)) continue;
           
            node = n;
            parentNode.AddChild(node);
            // The node is added before this check, and all siblings share one depth, so the first
            // child over the limit ends the whole loop.
            if (node.depth > depthLimit)
            {
                return;
            }
            
            // Falls back to a fresh InGameMouseHandler when the active handler is the editor one,
            // so the game's move rules are still applied.
            var inGameMouseHandler = this.mouseHandler as InGameMouseHandler ?? new InGameMouseHandler();
            inGameMouseHandler.MoveTo(node.moveAction.point1, node.moveAction.point2, null, false, () => {});
            var finish = inGameMouseHandler.CheckWin(true, false);
            node.mapEntities =
                SimpleSingleton<EntitiesController>.Instance.Entities.Select(e => e.ToJson()).ToList();
            var isWin = finish != null;
            node.isWin = isWin;
            if (isWin)
            {
                node.winPoint = finish.point;
                var cellController = GridBuilder.grid[finish.point];
                // winOnFinish reflects only the most recent win, and it is what allows the
                // 500-pass early stop.
                winOnFinish = cellController.HasFinish;
                wins.Add(node);
            }
            // The search continues below winning nodes too, so deeper wins ending on other cells
            // can still be found.
            LookUp(node);
        }
        if(parentNode.parent == null)
        {
            print("root return");
        }
    }

    public void TestSolutions()
    {
        // totalPuzzles is set only here, so TestSolution started directly (key T) checks the
        // current level's variants and then stops.
        totalPuzzles = GetTotalPuzzlesCount();
        AbstractLazySingleton<Settings>.Instance.solutionVariant = 0;
        TestSolution();
    }

    public void TestSolution()
    {
        LoadPuzzle(true);
        print("start testing " + AbstractLazySingleton<Settings>.Instance.GetLevelName());
        fxController = new NullFxController();
        var inGameMouseHandler = this.mouseHandler as InGameMouseHandler ?? new InGameMouseHandler();
        // Reveals one sleepy cat per non-jumping cat, which matches the state after all hints have
        // been bought.
        var toOpenCount = GetNotJumpingMapEntities().Count;
        for (int i = 0; i < toOpenCount; i++)
        {
            AddSleepy();
        }
        for (int i = 0; i < StateHolder.Instance.HopoverPuzzle.solution.Count; i++)
        {
            var point = StateHolder.Instance.HopoverPuzzle.solution[i];
            var topEntity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(new RectPoint(point[0], point[1]), MapLayer.Top);
            // A solution move starting on a fixed cat cannot be played, so the test stops with an
            // error.
            if(topEntity is FixedCatController)
            {
                Debug.LogError("Wrong fixed cat!");
                return;
            }
            // Each stored move is replayed through the game's move logic with no effects, and the
            // final board is then checked for a win.
            inGameMouseHandler.MoveTo(new RectPoint(point[0], point[1]), new RectPoint(point[2], point[3]), null, false, ()=> {});
        }
        var finish = inGameMouseHandler.CheckWin(true, false);
        fxController = new FxController();
        var isWin = finish != null;
        print("test result: "+isWin);
        if (!isWin)
        {
            Debug.LogError("Wrong solution!");
            return;
        }
        // On success the next check is scheduled after 1 second: the next variant while
        // currentStar is below totalStars - 1, otherwise variant 0 of the next level. For example,
        // with 3 stars, variants 0, 1 and 2 are checked before the level advances.
        if (currentStar < totalStars - 1)
        {
            AbstractLazySingleton<Settings>.Instance.solutionVariant += 1;
             Timer.Instance.DoAfterTime(1, TestSolution);
        }else if (AbstractLazySingleton<Settings>.Instance.levelNumber < totalPuzzles)
        {
            AbstractLazySingleton<Settings>.Instance.levelNumber++;
            AbstractLazySingleton<Settings>.Instance.solutionVariant = 0;
            Timer.Instance.DoAfterTime(1, TestSolution);
        }
    }

    void RevertTo(IEnumerable<JsonMapEntity> mapEntities)
    {
        // Every cell is cleared and the entities are recreated from the snapshot. Unlike
        // LoadPuzzle, Finish is placed at its stored position.
        GridBuilder.grid.Apply(controller => controller.Clear());
        foreach (var jsonMapEntity in mapEntities)
        {
            var point = new RectPoint(jsonMapEntity.position[0], jsonMapEntity.position[1]);
            var cell = GridBuilder.grid[point];
            cell.CreateMapEntity(Prefabs.Instance.GetByName(jsonMapEntity.name), new JsonPuzzleCell(){arrowAngle = jsonMapEntity.arrowAngle});
        }
    }

    public List<MoveAction> FindPossibleMoves()
    {
        var possibleMoves = new List<MoveAction>();
        // Each entity appends its own legal moves on the current grid to the shared list.
        foreach (var cell in SimpleSingleton<EntitiesController>.Instance.Entities)
        {
            cell.FillPossibleMoves(GridBuilder.grid, possibleMoves);
        }
        return possibleMoves;
    }

    private static JsonSave LoadGame()
    {
        try
        {
            // Picks the best of the available save.json copies, ranked by GetValue, with a null
            // copy ranked -1. An IOException is logged and null is returned.
            return NewFileUtils.GetBestPersistentFile<JsonSave>("save.json", s => s == null ? -1 : s.GetValue());
        }
        catch (IOException ex)
        {
            Debug.LogError(ex.StackTrace);
        }
        return null;
    }
}
