/*
 * Runs the editor and mock UI for a match-3 puzzle on top of the shared M3Core singleton. Start
 * wires buttons and EasyBinding views, and CreateToolbar fills the toolbar with token and cell
 * tiles. The Change* methods edit Core's puzzle state (size, colors, steps, time, targets,
 * mechanics), redraw the matching labels and end with OnChange, which shows the Save button.
 * OnLoad hides Save again, so Save is visible only once an edit has happened after a load or a
 * save. The Clipboard shows a script-free preview of one copied token or cell.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.MeldeFen.Match3
{
	/// <summary>
	/// UI for Mock
	/// </summary>
	public class M3UIController : Singleton<M3UIController>, IM3UIController
	{
		#region Public Properties 

		/// <summary>
		/// Written by SetSteps as a prefixed "current/max" text.
		/// </summary>
		public tk2dTextMesh stepsText;
		/// <summary>
		/// Written by UpdateTimeView; it is blank while Core.maxTime is 0 or less.
		/// </summary>
		public tk2dTextMesh timeText;
		/// <summary>
		/// Shown by OnWin and hidden again once the next puzzle is loaded.
		/// </summary>
		public tk2dUIItem nextButton;

		public tk2dTextMesh levelText;
		
		public tk2dTextMesh colorsText;
		public tk2dTextMesh coneText;

		/// <summary>
		/// Its text is the puzzle name that the puzzle dialog's Open button passes to LoadPuzzle;
		/// FocusOnInput gives it focus.
		/// </summary>
		public tk2dUITextInput textInput;
		public tk2dTextMesh EstPointsText;
		/// <summary>
		/// Backing field for EstPoints; set it through the property so EstPointsText stays in step.
		/// </summary>
		private int _estPoints;

		public tk2dUIItem CreateEnemiesButton;
		public tk2dUIItem ClearEnemiesButton;
		public tk2dUIItem WOFxButton;

		/// <summary>
		/// Its active state is what IsPopViewOpen reports.
		/// </summary>
		public GameObject popView;
		/// <summary>
		/// Slides along local X between 0 and -750 (ToggleEast), or back to 0 (CloseEastPanel).
		/// </summary>
		public GameObject EastPanel;

		/// <summary>
		/// Parent of at most one preview object, because each SetToClipboard destroys the existing
		/// children first.
		/// </summary>
		public Transform Clipboard;
		public global::MeldeFen.Match3.Code.Mock._2018.ToolbarTiles ToolbarTiles;

		/// <summary>
		/// May be null; Save calls UnSelect on it, and ChangeUIItem forwards to its ChangeValue.
		/// </summary>
		public global::MeldeFen.Match3.Code.Mock.SelectableUIItem SelectedUIItem;

		public GameObject PuzzleDialog;
		public GameObject SimpleDialog;

		/// <summary>
		/// Wrapped view items; each UpdateValue call pushes a new value into its view.
		/// </summary>
		private readonly ResponsiveMovesWrappedItem _responsiveMovesItem = new ResponsiveMovesWrappedItem();
		private readonly ResponsiveRainbowWrappedItem _responsiveRainbowItem = new ResponsiveRainbowWrappedItem();
		private readonly global::MeldeFen.Match3.Code.Mock.ResponsiveColorsWrappedItem _responsiveColorsItem = new global::MeldeFen.Match3.Code.Mock.ResponsiveColorsWrappedItem();
		private readonly global::MeldeFen.Match3.Code.Mock.ResponsiveWidthWrappedItem _responsiveWidthItem = new global::MeldeFen.Match3.Code.Mock.ResponsiveWidthWrappedItem();
		private readonly global::MeldeFen.Match3.Code.Mock.ResponsiveHeightWrappedItem _responsiveHeightItem = new global::MeldeFen.Match3.Code.Mock.ResponsiveHeightWrappedItem();

		/// <summary>
		/// Resolves the M3Core singleton on every access rather than caching it.
		/// </summary>
		public M3Core Core
		{
			get { return Singleton<M3Core>.Instance;  }
		}
		#endregion

		// Use this for initialization
		void Start ()
		{
			// Loads the next puzzle and hides the button until the next OnWin shows it.
			nextButton.OnClick += () =>
			{
				Singleton<M3Core>.Instance.EditorUtils.LoadNext();
				HideNextButton();
			};

			CreateEnemiesButton.OnClick += () =>
			{
				global::MeldeFen.Match3.Code.Control.LineControl.Instance.ToggleEnemies_Points();
			};

			ClearEnemiesButton.OnClick += ClearEnemies;

			WOFxButton.OnClick += WOFx;

			// Same object as EasyBinding.Instance, kept in a local for the bindings below.
			var binding = EasyBinding.Instance;

			CreateToolbar();

			EasyBinding.Instance.SetOnClick(() => M3UIView.Restart, Restart);
			EasyBinding.Instance.SetOnClick(() => M3UIView.Exit, Application.Quit);
			EasyBinding.Instance.SetOnClick(() => M3UIView.ToggleSound, ToggleSound);

			Core.Control.AddMockupUIItems();

			binding.SetOnClick(() => global::PuzzleDialog.Close, () =>
			{
				binding.Close(() => global::PuzzleDialog.IsVisible);
			});

			// Closes the dialog first, then loads the puzzle whose name is typed in textInput.
			binding.SetOnClick(() => global::PuzzleDialog.Open, () =>
			{
				binding.Close(() => global::PuzzleDialog.IsVisible);
				Core.EditorUtils.LoadPuzzle(textInput.Text);
			});

			// Save starts hidden; OnChange opens it after any edit.
			binding.Close(() => M3UIView.IsSaveVisible);
			// After saving, the selected toolbar item is deselected and Save is hidden until the
			// next edit.
			binding.SetOnClick(() => M3UIView.Save, () =>
			{
				Core.EditorUtils.SavePuzzle();
				if (SelectedUIItem != null)
				{
					SelectedUIItem.UnSelect();
				}
				binding.Close(() => M3UIView.IsSaveVisible);
			});

			binding.SetOnClick(() => M3UIView.ToggleEast,()=>
			{
				// A panel left of 0 goes to 0, otherwise to -750; e.g. at -750 the click moves it
				// to 0, and a second click sends it back to -750. DOKill stops a running slide so
				// two quick clicks don't run two tweens against each other.
				var x = EastPanel.transform.localPosition.x < 0 ? 0 : -750;
				EastPanel.transform.DOKill();
				EastPanel.transform.DOLocalMoveX(x, 0.5f);
			});

			binding.AddItem(()=>M3UIView.RightItems, new M3UIButtonViewItem
			{
				Title = "Трава +1 везде",
				OnClick = () =>
				{
					// Applies CoverCell's plus step to every visible cell, skipping cells with an
					// ArrowCell value above 0; the minus button below uses the same filter.
					foreach (var cellController in Core.Cells.Values)
					{
						if (!cellController.IsVisible || cellController["ArrowCell"] > 0)
							continue;
						cellController.GetMechanic("CoverCell").OnCtrlPlus();
					}
					// Marks the puzzle as edited so Save appears.
					OnChange();
				}
			});

			binding.AddItem(() => M3UIView.RightItems, new M3UIButtonViewItem
			{
				Title = "Трава -1 везде",
				OnClick = () =>
				{
					foreach (var cellController in Core.Cells.Values)
					{
						if (!cellController.IsVisible || cellController["ArrowCell"] > 0)
							continue;
						cellController.GetMechanic("CoverCell").OnCtrlMinus();
					}
					OnChange();
				}
			});
		}

		public void CreateToolbar()
		{
			// Calls every token maker to get one instance each, then drops EmptyToken instances so
			// no blank tile is shown.
			var prefabs = Singleton<M3Prefabs>.Instance;
			List<global::MeldeFen.Match3.Code.Token.AbstractToken> tokens = 
				prefabs.TokenMakers.Values.Select(tokenMaker =>
			{
				var tok = tokenMaker();
				return tok;
			}).Where(t => !(t is global::MeldeFen.Match3.Code.Mechanic.Token.EmptyToken)).ToList();

			var tiles = ToolbarTiles;
			// Clearing first keeps repeated calls from stacking duplicate tiles.
			tiles.Clear();

			for (var i = 0; i < tokens.Count; i++)
			{
				var tok = tokens[i];
				var tile = ToolbarTiles.AddOne();
				// The tile receives an Instantiate copy of the maker's token.
				tile.Init(GLMonoBehaviour.Instantiate(tok));
			}

			// After the plain tokens come tiles for tokens carrying one mechanic and cells with
			// one mechanic toggled on; the call order here is the toolbar order.
			AddMechOnToken("Crate");
			AddColoredCrate();
			AddMechOnToken("Ice");
			AddMechOnToken("Fixator");
			AddMechOnToken("Snow");
			AddMechOnToken("Flasher");
			AddMechOnToken("Beetle");
			AddMechOnCell("TeleportEntry");
			AddMechOnCell("TeleportExit");
			AddMechOnCell("TileCell");
			// A second TileCell tile, whose mechanic gets one more Toggle from this initializer
			// after the one AddMechOnCell already makes.
			AddMechOnCell("TileCell", mech => mech.Toggle());
			AddMechOnCell("ArrowCell");
			AddMechOnCell("TreasureCell");
			AddMechOnCell("CoverCell");
			AddMechOnCell("FixedColorCell");
			AddMechOnCell("EggExit");
			AddMechOnCell("ProductiveCell");
			AddMechOnCell("CellDividers");
		}

		/// <summary>
		/// Clones the EmptyToken prefab and sets the named mechanic's value to 1 through the token
		/// indexer, giving a tile that places just that mechanic.
		/// </summary>
		private void AddMechOnToken(string mechKey)
		{
			global::MeldeFen.Match3.Code.Mock._2018.ToolbarTile tile = ToolbarTiles.AddOne();
			var empty = Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken");
			var tok = GLMonoBehaviour.Instantiate(empty);
			tok[mechKey] = 1;
			tile.Init(tok);
		}

		/// <summary>
		/// Spawns a cell from the pool, resets its local transform, clears it with Clear(false),
		/// then toggles the named mechanic. The optional initializer runs last on that same
		/// mechanic.
		/// </summary>
		private void AddMechOnCell(string mechKey, System.Action<global::MeldeFen.Match3.Code.Mechanic.IMechanic> mechInitalizer = null)
		{
			global::MeldeFen.Match3.Code.Mock._2018.ToolbarTile tile = ToolbarTiles.AddOne();
			var cellTransform = Singleton<M3Core>.Instance.Pool.Spawn(global::MeldeFen.Match3.Code.Mechanic.Node.CellMechanicNode.Instance.Cell);
			cellTransform.ResetLocal();
			var cell = cellTransform.GetComponent<CellController>();
			cell.Clear(false);
			var mechanic = cell.GetMechanic(mechKey);
			mechanic.Toggle();
			if (mechInitalizer != null)
				mechInitalizer(mechanic);
			tile.Init(cell);
		}

		/// <summary>
		/// Like AddMechOnToken("Crate"), but the crate also gets a color from
		/// AbstractColorToken.RandomColor, picked once when the toolbar is built.
		/// </summary>
		private void AddColoredCrate()
		{
			global::MeldeFen.Match3.Code.Mock._2018.ToolbarTile tile = ToolbarTiles.AddOne();
			var empty = Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken");
			var tok = GLMonoBehaviour.Instantiate(empty);
			tok["Crate"] = 1;
			tok.GetMechanic<global::MeldeFen.Match3.Code.Mechanic.IntMechanic.CrateIntMechanic>().Color = global::MeldeFen.Match3.Code.Mechanic.Token.AbstractColorToken.RandomColor();
			tile.Init(tok);
		}

		/// <summary>
		/// When a points target exists, its args are cleared and nothing else happens; otherwise
		/// the enemies are regenerated with no args.
		/// </summary>
		private void ClearEnemies()
		{
			var points = global::MeldeFen.Match3.Code.Control.LineControl.Instance.FindPointsTarget();
			if (points != null)
			{
				points.argsList.Clear();
				return;
			}

			RegenerateEnemies();
		}

		/// <summary>
		/// Same flow as ClearEnemies, but regeneration passes the arg WOFx = 1.
		/// </summary>
		private void WOFx()
		{
			var points = global::MeldeFen.Match3.Code.Control.LineControl.Instance.FindPointsTarget();
			if (points != null)
			{
				points.argsList.Clear();
				return;
			}

			RegenerateEnemies(new Dictionary<string, int> { { "WOFx", 1 } });
		}

		/// <summary>
		/// Returns when there is no enemies target. Otherwise it toggles to points, clears the
		/// points target's args, then toggles back to enemies with the given args.
		/// </summary>
		private void RegenerateEnemies(Dictionary<string, int> args = null)
		{
			var enemies = global::MeldeFen.Match3.Code.Control.LineControl.Instance.FindEnemiesTarget();
			if (enemies == null)
				return;

			global::MeldeFen.Match3.Code.Control.LineControl.Instance.ToggleEnemies_Points();
			var points = global::MeldeFen.Match3.Code.Control.LineControl.Instance.FindPointsTarget();
			points.argsList.Clear();
			global::MeldeFen.Match3.Code.Control.LineControl.Instance.ToggleEnemies_Points(args);
		}

		/// <summary>
		/// Slides the east panel to X 0 over half a second, stopping any slide already running.
		/// </summary>
		public void CloseEastPanel()
		{
			EastPanel.transform.DOKill();
			EastPanel.transform.DOLocalMoveX(0, 0.5f);
		}

		private void ToggleSound()
		{
			// Any volume below 1 becomes 1, and exactly 1 becomes 0; e.g. 0.5 turns sound fully
			// on. The label then reports the new state.
			AudioListener.volume = AudioListener.volume < 1 ? 1 : 0;
			EasyBinding.Instance.SetText(() => M3UIView.SoundText, "Звук: " + (AudioListener.volume < 1 ? "Выкл" : "Вкл"));
		}

		/// <summary>
		/// Rebuilds the Mechanics list from Core.Mechanics on every call. Each value row has
		/// more/less buttons routed to ChangeValue, and each mechanic has a Remove action.
		/// </summary>
		public void UpdateMechanicsView()
		{
			var binding = EasyBinding.Instance;
			binding.Clear(() => M3UIView.Mechanics);
			foreach (var mechanic in Core.Mechanics)
			{
				// Copy of the loop variable for the lambdas below to capture.
				var tempMechanic = mechanic;
				var mechanicItem = binding.AddItem(() => M3UIView.Mechanics, new M3UIMechanicViewItem
				{
					Title = mechanic.Key,
					Items = mechanic.Value.Values.Select(pair => new M3UIValueItem
					{
						Title = pair.Key,
						Value = pair.Value,
						OnMore = () => ChangeValue(tempMechanic.Key, tempMechanic.Value, pair.Key, 1),
						OnLess = () => ChangeValue(tempMechanic.Key, tempMechanic.Value, pair.Key, -1)
					}).ToList(),
					Remove = () =>
					{
						// Removes the mechanic, recomputes token weights, lets it clean up through
						// OnRemove, then redraws the list and marks the puzzle as edited.
						Core.Mechanics.Remove(tempMechanic.Key);
						M3Gravity.UpdateTokenWeights();
						tempMechanic.Value.OnRemove();
						UpdateMechanicsView();
						OnChange();
					}
				});

				// Puts a 0.6-scale preview of the prefab named after the mechanic key on the row,
				// if such a prefab exists.
				SetPrettyPicture(mechanicItem.GameObject.gameObject, Singleton<M3Prefabs>.Instance.GetGOByName(mechanic.Key), 0.6f);
			}
		}

		/// <summary>
		/// Does nothing for a null prefab. Otherwise it instantiates the prefab under the item's
		/// child "Sprite", strips game scripts and BoxCollider2D components, and places it at local
		/// z -1 with the given XY scale.
		/// </summary>
		public static void SetPrettyPicture(GameObject item, GameObject prefab, float scale)
		{
			if(prefab == null)
				return;
			var sprite = item.transform.Find("Sprite");
			var picture = Instantiate(prefab);
			StripAllGameScripts(picture);

			var colliders = picture.GetComponentsInChildren<BoxCollider2D>();
			foreach (var boxCollider2D in colliders)
			{
				Destroy(boxCollider2D);
			}

			picture.transform.parent = sprite;
			picture.transform.ResetLocalPosition();
			picture.transform.SetLocalZ(-1);
			picture.transform.ResetLocalRotation();
			picture.transform.SetScaleXY(scale, scale);
		}

		public static void StripAllGameScripts(GameObject root)
		{
			var list = new List<MonoBehaviour>();
			// Behaviours implementing tk2d's ISpriteCollectionForceBuild are kept; every other
			// MonoBehaviour under the root is destroyed. Unity runs Destroy at the end of the
			// frame.
			list.AddRange(root.GetComponentsInChildren<MonoBehaviour>().Where(b => !(b is tk2dRuntime.ISpriteCollectionForceBuild)));
			foreach (var mb in list)
			{
				Destroy(mb);
			}
		}

		private void ChangeValue(string key, JsonMechanic mechanic, string valueKey, int delta)
		{
			// Adds delta to one value of a mechanic; e.g. tFreq 3 with +1 gives 4. A tFreq change
			// also recomputes token weights. The list is then redrawn, Core is notified and Save
			// is shown.
			mechanic.Values[valueKey] += delta;
			if (valueKey.Equals("tFreq"))
			{
				M3Gravity.UpdateTokenWeights();
			}
			UpdateMechanicsView();
			Core.OnMechanicChanged(key, mechanic);
			OnChange();
		}

		public void HideNextButton()
		{
			nextButton.gameObject.SetActive(false);
		}

		public void PlayOneShot(AudioClip clip, float scale, float pitchChange)
		{
			// The volume is set on the shared source before PlayOneShot, so it also applies to
			// later plays from that source.
			Core.SoundController.Source.volume = scale;
			Core.SoundController.Source.PlayOneShot(clip);
			ChangePitch(pitchChange);
		}

		/// <summary>
		/// Puzzle designer has own flow of pitching
		/// </summary>
		public void ChangePitch(float pitchChange = 0)
		{
			// Steps smaller than 0.0001 in size are ignored; others add up on the source's pitch
			// until ResetPitch sets it back to 1.
			if (System.Math.Abs(pitchChange) < 0.0001f)
			{
				return;
			}
			Core.SoundController.Source.pitch += pitchChange;
		}

		public void ResetPitch()
		{
			Core.SoundController.Source.pitch = 1;
		}

		public void OnButterflyGone()
		{
			FxUtils.ShowFloatingText("Шарик улетел, конец игры...");
		}

		public void OnBombsReady()
		{
		}

		public void OnBombsBlow()
		{
			FxUtils.ShowFloatingText("Все взорвалось, конец игры...");
		}

		#region Callbacks

		private static void Restart()
		{
			// Reloads the puzzle under Core's current puzzleName.
			Singleton<M3Core>.Instance.EditorUtils.LoadPuzzle(Singleton<M3Core>.Instance.puzzleName);
		}

		public void OnChange()
		{
			EasyBinding.Instance.Open(() => M3UIView.IsSaveVisible);
		}

		public void OnBack()
		{
			EasyBinding.Instance.Close(() => global::PuzzleDialog.IsVisible);
		}

		public void OnLoad()
		{
			// A freshly loaded puzzle has nothing to save, so Save is hidden. The labels and
			// mockup UI are then refreshed and the estimate is reset to 0 (which also updates its
			// label).
			EasyBinding.Instance.Close(() => M3UIView.IsSaveVisible);

			UpdateColorsText();
			_responsiveHeightItem.UpdateValue();
			_responsiveWidthItem.UpdateValue();
			Singleton<M3Core>.Instance.Control.OnLoadUIMockup();
			EstPoints = 0;
		}

		public void Clear()
		{
			Core.UITargets.Clear();
		}

		public void OnWin()
		{
			Core.SoundController.Play(global::MeldeFen.Match3.Code.Mechanic.Node.EditorMechanicNode.Instance.OnWin);
			FxUtils.ShowFloatingText("Victory!", Vector3.zero, global::MeldeFen.Match3.Code.Mechanic.Node.CellMechanicNode.Instance.Text);
			nextButton.gameObject.SetActive(true);
		}

		public void OnOutOfMoves()
		{
			var res = Core.maxTime > 0 ? "Закончилось время" : "Закончились ходы";
			FxUtils.ShowFloatingText(res + " :(");
		}

		public void OpenPopView()
		{
			popView.gameObject.SetActive(true);
		}

		public void OnPopComplete()
		{
			popView.gameObject.SetActive(false);
		}

		public void PopByPickaxe(RectPoint point, System.Action callback)
		{
			// Runs the callback right away, with no pickaxe effect.
			callback();
		}

		public void OnPrepareToKillTwins()
		{
		}

		public void ChangeW(int value)
		{
			// Calls SavePuzzle(true) before the width changes, then Rebuild; width is kept within
			// 1..9, so 9 + 1 stays 9.
			Core.EditorUtils.SavePuzzle(true);
			Core.width = Mathf.Clamp(Core.width + value, 1, 9);
			Core.EditorUtils.Rebuild();
			_responsiveWidthItem.UpdateValue();
			OnChange();
		}

		public void ChangeH(int value)
		{
			Core.EditorUtils.SavePuzzle(true);
			// Same flow as ChangeW, with height kept within 1..11.
			Core.height = Mathf.Clamp(Core.height + value, 1, 11);
			Core.EditorUtils.Rebuild();
			_responsiveHeightItem.UpdateValue();
			OnChange();
		}

		public void ChangeColors(int value)
		{
			// The color count ranges from 1 up to the number of entries in
			// AbstractColorToken.ColorList.
			Core.colors = Mathf.Clamp(Core.colors + value, 1, global::MeldeFen.Match3.Code.Mechanic.Token.AbstractColorToken.ColorList.Count);
			UpdateColorsText();
			OnChange();
		}

		public void ChangeSteps(int value)
		{
			// maxSteps is kept within 1..999 and the moves label is redrawn with the current step.
			Core.maxSteps = Mathf.Clamp(Core.maxSteps + value, 1, 999);
			SetSteps(Core.currentStep, Core.maxSteps);
			OnChange();
		}

		//Schlux`s egg target
		public void ChangeEggs(int value)
		{
			// Uses the existing Eggs target or makes a new one and adds it. The target is removed
			// again once its amount is 0 or less.
			var egg = Core.targets.Find(t => t.Type == PuzzleTargetType.Eggs) ?? PuzzleTargetInst.GetByType(PuzzleTargetType.Eggs);

			if (!Core.targets.Contains(egg))
				Core.targets.Add(egg);

			egg.amount += value;
			if (egg.amount <= 0)
				Core.targets.Remove(egg);

			Core.UpdateTargetsView();
			OnChange();
		}

		public void ChangeUIItem(int value)
		{
			// Does nothing when no item is selected or it has no ChangeValue handler.
			if (SelectedUIItem == null || SelectedUIItem.ChangeValue == null)
				return;
			SelectedUIItem.ChangeValue(value);
		}

		//Simple
		public void ChangeCollectableNumber(int value)
		{
			// A token that changes its own content handles the change itself. Otherwise it goes to
			// the collectable path, which ignores tokens that are neither kind.
			var tok = Core.EditorUtils.GetSelectedToken();

			//EDITOR TEXT
			var changeable = tok as global::MeldeFen.Match3.Code.Token.ICanChangeContent;
			if (changeable != null)
			{
				changeable.ChangeValue(value);
				OnChange();
				return;
			}

			//MOCKUP FONT
			var collectable = tok as global::MeldeFen.Match3.Code.Token.ICollectableMechanic;
			ChangeCollectableValue(collectable, value);
		}

		public void ChangeCollectableValue(global::MeldeFen.Match3.Code.Token.ICollectableMechanic collectable, int value)
		{
			if(collectable == null)
				return;

			// On a token that is not free, the collectable mechanic is looked up on the token
			// itself; when it finds none, the original collectable is kept.
			var collectableToken = collectable as global::MeldeFen.Match3.Code.Token.AbstractToken;
			if (collectableToken != null && !collectableToken.IsFree)
			{
				var oldColl = collectable;
				collectableToken.TryGetCollectableMechanic(out collectable);
				//FREE COLLECTABLE
				if (collectable == null)
				{
					collectable = oldColl;
				}
			}

			// Matches the first target of the same type that, for ICanFit collectables, also
			// passes FitWith.
			var target = Core.targets.Find(t =>
			{
				if (t.Type != collectable.PuzzleTargetType)
					return false;
				var fit = collectable as global::MeldeFen.Match3.Code.Token.ICanFit;
				return fit == null || fit.FitWith(t);
			});

			// With no match, a value of 0 or less is ignored; a positive value creates a target of
			// that type, lets ICanFit configure it, and adds it.
			if (target == null)
			{
				if (value <= 0)
					return;
				target = PuzzleTargetInst.GetByType(collectable.PuzzleTargetType);
				var fit = collectable as global::MeldeFen.Match3.Code.Token.ICanFit;
				if (fit != null)
				{
					fit.SetUpTarget(target);
				}
				Core.targets.Add(target);
			}

			//is ground impacted(for eggs only)
			var impactGround = collectable as global::MeldeFen.Match3.Code.Token.ICanUpdateTarget;
			// For collectables that can't change the number directly, amount is not touched: a
			// negative value removes the target, then UpdateTarget runs.
			if (impactGround != null && !impactGround.CanChangeCollectableNumber)
			{
				if (value < 0)
					Core.targets.Remove(target);
				impactGround.UpdateTarget();
			}
			else
			{
				var clampedCollectable = collectable as global::MeldeFen.Match3.Code.Token.IClampedCollectable;
				// Only increases are clamped to GetClampRange()[0]..[1]. E.g. with range [1,3],
				// amount 3 + 1 stays 3, while 3 - 5 gives -2 and the target is removed below.
				if (clampedCollectable == null || value < 0)
				{
					target.amount += value;
				}
				else
				{
					var clampRange = clampedCollectable.GetClampRange();
					target.amount = Mathf.Clamp(target.amount + value, clampRange[0], clampRange[1]);
				}
				if (target.amount <= 0)
					Core.targets.Remove(target);
			}
			Core.UpdateTargetsView();

			OnChange();
		}

		public void AddTime(int value)
		{
			// maxTime is kept at 0 or more, where 0 means no time limit for UpdateTimeView. The
			// clock is stopped before the label is redrawn.
			Core.maxTime = Mathf.Clamp(Core.maxTime + value, 0, int.MaxValue);
			Core.StopTime();
			UpdateTimeView();
			OnChange();
		}

		public void ChangeColorBonus(int value)
		{
			// The rainbow maximum is kept within 1..99.
			Core.maxRainbowValue = Mathf.Clamp(Core.maxRainbowValue + value, 1, 99);
			UpdateColorBonusText();
			OnChange();
		}
		#endregion

		#region UI Updating Methods

		public void SetSteps(int steps, int maxSteps)
		{
			// Builds "current/max", e.g. 3/20, for both the steps label and the moves item.
			var value = steps + "/" + maxSteps;

			stepsText.text = "Ходы: " + value;

			UpdateSteps(value);
		}

		public void UpdateTimeView()
		{
			if (Core.maxTime <= 0)
			{
				timeText.text = string.Empty;
				return;
			}

			// Remaining seconds are added to DateTime.MinValue and printed as mm:ss, e.g. 125
			// becomes 02:05. When the time has run past the limit the label is left as it is.
			var time = System.DateTime.MinValue;
			var seconds = Core.maxTime - Core.currentTime;
			if (seconds < 0f) return;
			time = time.AddSeconds(seconds);

			timeText.text = "Время: " + time.ToString("mm:ss");
		}

		public void SetRainbowValue(int value, int maxValue)
		{
			//mock
			_responsiveRainbowItem.UpdateValue(value + "/" + maxValue);
		}

		public Transform GetRainbowUIItem()
		{
			// Looks up the rainbow item's transform by the key "RainbowToken"; GetStepsTarget does
			// the same with "Moves".
			return _responsiveRainbowItem.GetGOByPuzzleTargetType("RainbowToken");
		}

		public Transform GetStepsTarget()
		{
			return _responsiveMovesItem.GetGOByPuzzleTargetType("Moves");
		}

		public void UpdateSteps(string textValue)
		{
			_responsiveMovesItem.UpdateValue(textValue);
		}

		public void SetTargetText(List<PuzzleTargetInst> targets, global::MeldeFen.Match3.Code.Puzzle.PuzzleValues values)
		{
			// Only the target list goes to the UI targets view.
			Core.UITargets.UpdateItems(targets);
		}

		public void UpdateColorsText()
		{
			_responsiveColorsItem.UpdateValue(Core.colors + "");
		}

		public void UpdateColorBonusText()
		{
			SetRainbowValue(Core.currentRainbowValue, Core.maxRainbowValue);
		}
		#endregion

		public bool IsPopViewOpen
		{
			get { return popView.activeSelf; }
		}

		/// <summary>
		/// Setting it also rewrites EstPointsText as "EST: " plus the value.
		/// </summary>
		public int EstPoints
		{
			get { return _estPoints; }
			set
			{
				_estPoints = value;
				EstPointsText.text = "EST: " + _estPoints;
			}
		}

		public void SetLevelText(string puzzleName)
		{
			levelText.text = puzzleName;
		}

		public void FocusOnInput()
		{
			// Focus is set half a second later through a DOTween sequence rather than at once.
			DOTween.Sequence()
				.SetDelay(0.5f)
				.AppendCallback(() => textInput.SetFocus());
		}

		public void SetToClipboard(Assets.Scripts.Json.JsonToken jsonToken)
		{
			// Clears the previous preview, spawns the named token from the pool and stops its
			// tweens if it is a bomb. It then loads the JSON args, strips scripts, and parents it
			// at local z -5.
			Clipboard.DestroyChildren();

			//clicked token
			var t = Core.Pool.Spawn(Singleton<M3Prefabs>.Instance.GetTokenByName(jsonToken.name).transform);
			var tok = t.GetComponent<global::MeldeFen.Match3.Code.Token.AbstractToken>();

			var bomb = tok as global::MeldeFen.Match3.Token.AbstractBomb;
			if (bomb != null)
				bomb.StopTweens();

			print("Load args: " + Assets.MeldeFen.Common.Utils.FileUtils_M3Core.Serialize(jsonToken));
			tok.LoadArgs(jsonToken.args);

			StripAllGameScripts(t.gameObject);

			t.SetParent(Clipboard);
			t.ResetLocal();
			t.localPosition = new Vector3(0, 0, -5);
		}

		public void SetToClipboard(Scripts.Json.NewJsonCell jsonCell)
		{
			// Same flow for a cell: spawns a pooled cell, loads its args, strips scripts and
			// places it at local z -5 under Clipboard.
			Clipboard.DestroyChildren();

			//clicked token
			var t = Core.Pool.Spawn(global::MeldeFen.Match3.Code.Mechanic.Node.CellMechanicNode.Instance.Cell.transform);
			var cell = t.GetComponent<CellController>();

			print("Load args: " + Assets.MeldeFen.Common.Utils.FileUtils_M3Core.Serialize(jsonCell));
			cell.LoadArgs(jsonCell.args);

			StripAllGameScripts(t.gameObject);

			t.SetParent(Clipboard);
			t.ResetLocal();
			t.localPosition = new Vector3(0, 0, -5);
		}

		/// <summary>
		/// Short labels for each puzzle target type; _tokenTranslations below does the same for
		/// token colors.
		/// </summary>
		private static readonly Dictionary<PuzzleTargetType, string> _translations = new Dictionary<PuzzleTargetType, string>
		{
			{PuzzleTargetType.Evdero, "Чернушки"},
			{PuzzleTargetType.Tiles, "Злт"},
			{PuzzleTargetType.Nuts, "Рубн"},
			{PuzzleTargetType.Eggs, "Яиц"},
			{PuzzleTargetType.Cones, "Шишк"},
			{PuzzleTargetType.CollectTokens, "Собр"},
			{PuzzleTargetType.Treasures, "Сокр."},
			{PuzzleTargetType.Honey, "Мёд"},
			{PuzzleTargetType.Butterfly, "Шар"},
			{PuzzleTargetType.Points, "Урон"},
			{PuzzleTargetType.CountdownTokens, "Бомб"},
			{PuzzleTargetType.Crates, "Коробк"},
		};

		private static readonly Dictionary<global::MeldeFen.Match3.Token.TokenColor, string> _tokenTranslations = new Dictionary<global::MeldeFen.Match3.Token.TokenColor, string>()
		{
			{ global::MeldeFen.Match3.Token.TokenColor.Blue, "Син"},
			{ global::MeldeFen.Match3.Token.TokenColor.Yellow, "Желт"},
			{ global::MeldeFen.Match3.Token.TokenColor.Green, "Зел"},
			{ global::MeldeFen.Match3.Token.TokenColor.Red, "Красн"},
			{ global::MeldeFen.Match3.Token.TokenColor.Purple, "Фиолет"},
			{ global::MeldeFen.Match3.Token.TokenColor.Orange, "Оранж"},
		};
	}
}
