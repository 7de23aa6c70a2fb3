/*
 * Maps level-editor keys to board-editing actions. Three public lists pair a KeyCode with a
 * delegate, one each for plain, Shift and Ctrl presses, so a caller can pick a list by modifier
 * and invoke the matching Command. Directions maps the arrow keys to grid steps. Every delegate
 * reaches the editor through the Utils property at press time, so it acts on whichever cell is
 * current then. A key may appear in several lists with different meanings.
 */
using UnityEngine;
using Gamelogic.Grids;
using System.Collections.Generic;
using Gamelogic.Extensions.Algorithms;
using System;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code;
using Assets.Scripts.Json;
using Assets.MeldeFen.Match3;
using Assets.TK2DEasyBinding.Core;
using Gamelogic.Extensions;
using MeldeFen.Match3.Code.Token;
using Assets.MeldeFen.Common.Utils;

namespace MeldeFen.Match3.Code
{
    /// <summary>
    /// Pairs one key with the delegate to run for it; the public fields let the lists below build
    /// entries with object initializers.
    /// </summary>
    public class KeyCommand
    {
        public KeyCode KeyCode;
        public Action Command;
    }

    public class HotKeysMapping
    {
        /// <summary>
        /// Returns the current cell's token. If the cell has none, an EmptyToken prefab is first
        /// added at the cell's point through AddByPoint and that new token is returned, so token
        /// mechanics can be toggled on an empty cell.
        /// </summary>
        private static AbstractToken CurrentTokenOrEmpty()
        {
            var token = Utils.CurrentCell.Token;
            if(token == null)
            {
                token = Singleton<M3Core>
                    .Instance.AddByPoint(
                        Utils.CurrentCell.Point, Singleton<M3Prefabs>
                            .Instance.GetTokenByName("EmptyToken"));
            }

            return token;
        }

        /// <summary>
        /// Looked up on every access rather than cached, so the static lists, built when the class
        /// is first used, reach whatever EditorUtils M3Core holds when a key is pressed.
        /// </summary>
        static M3EditorUtils Utils
        {
            get { return Singleton<M3Core>.Instance.EditorUtils; }
        }

        /// <summary>
        /// Arrow keys mapped to the four unit steps of the rectangular grid, for example DownArrow
        /// to RectPoint.South.
        /// </summary>
        public static Dictionary<KeyCode, RectPoint> Directions = new Dictionary<KeyCode, RectPoint>
        {
            {KeyCode.DownArrow, RectPoint.South},
            {KeyCode.UpArrow, RectPoint.North},
            {KeyCode.LeftArrow, RectPoint.West},
            {KeyCode.RightArrow, RectPoint.East},
        };

        /// <summary>
        /// Bindings for keys pressed with no modifier. Keys 4, 6, 7 and 0 reach the cell's token,
        /// or an EmptyToken put on a cell with none, through
        /// CurrentTokenOrEmpty. Q reloads the puzzle named by M3Core.puzzleName. The keypad
        /// plus/minus keys and the bracket keys both call Plus and Minus.
        /// </summary>
        public static List<KeyCommand> KeyCommands = new List<KeyCommand>
        {
            new KeyCommand
            {
                // Delete calls Remove. The C key means RepeatLastObject here but SaveToBuffer in
                // the Shift list, so a key's meaning depends on which list is consulted.
                KeyCode = KeyCode.Delete,
                Command = () => Utils.Remove()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.C,
                Command = () => Utils.RepeatLastObject()
            },

            new KeyCommand
            {
                KeyCode = KeyCode.Space,
                Command = () =>
                    {
                        // Advances the gravity simulation by one step before OnChange, so the
                        // editor is notified of the board after the step.
                        Singleton<M3Core>.Instance.Gravity.NextSimulationStep();

                        Utils.OnChange();
                    }
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Return,
                Command = () =>
                    {
                        // TryPop runs before OnChange, so the notification follows any pop.
                        Utils.TryPop();
                        Utils.OnChange();
                    }
            },
            new KeyCommand
            {
                KeyCode = KeyCode.N,
                Command = () => Utils.LoadNext()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.B,
                Command = () => Utils.LoadPrev()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Q,
                Command = () => Utils.LoadPuzzle(Singleton<M3Core>.Instance.puzzleName)
            },
            new KeyCommand
            {
                KeyCode = KeyCode.R,
                Command = () => Utils.Rotate()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha1,
                Command = () => Utils.ChooseToken()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha2,
                Command = () => Utils.ToggleCell()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha3,
                Command = () => Utils.ToggleBlackie()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha4,
                Command = () => CurrentTokenOrEmpty().GetMechanic("Fixator").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha5,
                Command = () => Utils.CurrentCell.GetMechanic("ProductiveCell").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.I,
                Command = () => Utils.CurrentCell.GetMechanic("TeleportEntry").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.O,
                Command = () => Utils.CurrentCell.GetMechanic("TeleportExit").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.E,
                Command = () => Utils.CurrentCell.GetMechanic("EggExit").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.M,
                Command = () => Utils.CurrentCell.GetMechanic("ArrowCell").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.L,
                Command = () => Utils.CurrentCell.GetMechanic("TreasureCell").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.H,
                Command = () => Utils.TestTreasure()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.F,
                Command = () => Utils.CurrentCell.GetMechanic("FixedColorCell").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Z,
                Command = () => GameBalance.Instance.GetMockHeroByLevel(Singleton<M3Launcher>.Instance.TestHero, Singleton<M3Launcher>.Instance.TestLevel)
            },

            new KeyCommand
            {
                KeyCode = KeyCode.Alpha6,
                Command = () => CurrentTokenOrEmpty().GetMechanic("Crate").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha7,
                Command = () => CurrentTokenOrEmpty().GetMechanic("Ice").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha8,
                Command = () => Utils.ToggleTokenSnow()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha9,
                Command = () => Utils.CurrentCell.GetMechanic("CellDividers").Toggle()
            },

            new KeyCommand
            {
                KeyCode = KeyCode.Alpha0,
                // Toggle Flasher
                Command = () => CurrentTokenOrEmpty().GetMechanic("Flasher").Toggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadPlus,
                Command = () => Utils.Plus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadMinus,
                Command = () => Utils.Minus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.RightBracket,
                Command = () => Utils.Plus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.LeftBracket,
                Command = () => Utils.Minus()
            },
            new KeyCommand{KeyCode = KeyCode.Escape, Command = () => Utils.OnEsc()},
            new KeyCommand{KeyCode = KeyCode.PageDown, Command = () => Utils.ToggleTokenColorDown()},
            new KeyCommand{KeyCode = KeyCode.PageUp, Command = () => Utils.ToggleTokenColorUp()},
            new KeyCommand{KeyCode = KeyCode.T, Command = () => Singleton<M3Core>.Instance.FastDetonations()},
            new KeyCommand{KeyCode = KeyCode.K, Command = () => { } },
            new KeyCommand{ KeyCode = KeyCode.U, Command = () =>
            {
                // Refreshes the visuals of token borders, cells, water and goo through the core.
                Singleton<M3Core>.Instance.UpdateVisualBordersOfTokens();
            
                Singleton<M3Core>.Instance.UpdateCells();
                Singleton<M3Core>.Instance.UpdateWater();
                Singleton<M3Core>.Instance.UpdateGoo();
                } }
        };

        /// <summary>
        /// Bindings for keys pressed with Shift. The keypad plus/minus keys and the bracket keys
        /// map to ShiftPlus and ShiftMinus, and Alpha9 calls ShiftToggle on CellDividers where the
        /// plain list calls Toggle.
        /// </summary>
        public static List<KeyCommand> KeyShiftCommands = new List<KeyCommand>
        {
            new KeyCommand
            {
                KeyCode = KeyCode.Alpha9,
                Command = () => Utils.CurrentCell.GetMechanic("CellDividers").ShiftToggle()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadPlus,
                Command = () => Utils.ShiftPlus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadMinus,
                Command = () => Utils.ShiftMinus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.RightBracket,
                Command = () => Utils.ShiftPlus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.LeftBracket,
                Command = () => Utils.ShiftMinus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.D,
                Command = () => Utils.RemoveTokens()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.C,
                Command = () => Utils.SaveToBuffer()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.A,
                Command = () => Utils.RemoveAll()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.O,
                Command = () =>
                {
                    // Opens the dialog bound to PuzzleDialog.IsVisible through EasyBinding, then
                    // asks the UI controller to focus the input.
                    EasySingleton<EasyBinding>.Instance.Open(() => PuzzleDialog.IsVisible);
                    Singleton<M3UIController>.Instance.FocusOnInput();
                }
            },
            new KeyCommand
            {
                KeyCode = KeyCode.H,
                Command = () => Utils.RemoveHorLine()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.V,
                Command = () => Utils.RemoveVertLine()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.N,
                Command = () =>
                {
                    // Creates a level under the name from GetNextNewName and writes an empty
                    // puzzle to FolderName/name.json. It then shows the name as floating text and
                    // loads it. The file is written before LoadPuzzle is called with that name.
                    var instance = Singleton<M3Core>.Instance;
                    var name = instance.EditorUtils.GetNextNewName();
                    M3EditorUtils.SavePuzzleToPath(instance.Control.CreateEmptyPuzzle(), instance.Control.FolderName + "/" + name + ".json");
                    FxUtils.ShowFloatingText("Cоздан новый уровень:\n" + name);
                    instance.EditorUtils.LoadPuzzle(name);
                }
            },
            new KeyCommand
            {
                KeyCode = KeyCode.S,
                Command = () =>
                {
                    // Saves first and only then reports the current puzzleName.
                    Utils.SavePuzzle();
                    FxUtils.ShowFloatingText("Saved in " + Singleton<M3Core>.Instance.puzzleName);
                }
            },
            new KeyCommand
            {
                KeyCode = KeyCode.T,
                Command = () =>
                {
                    MonoBehaviour.print("Puzzles found");
                    MonoBehaviour.print("********************************************");

                    // Loads the puzzles named set-1 through set-43 in turn and reads each one's
                    // ConeToken tFreq value into coneFrequency.
                    for(var i = 1; i <= 43; ++i)
                    {
                        var puzzle = "set-" + i;
                        var puzzleJson = M3EditorUtils.LoadPuzzleFile(puzzle);
                        var coneFrequency = 0;

                        JsonMechanic coneMechanic;
                        // TryGetValue leaves coneMechanic null when there is no ConeToken, so coneFrequency stays 0.
                        // A ConeToken entry without a tFreq key would throw from the indexer.
                        puzzleJson.Mechanics.TryGetValue("ConeToken", out coneMechanic);
                        if(coneMechanic != null)
                        {
                            coneFrequency = coneMechanic.Values["tFreq"];
                        }

                        foreach(var token in puzzleJson.tokens)
                        {
                        }
                    }
                }
            }
        };

        /// <summary>
        /// Bindings for keys pressed with Ctrl: the bracket keys and the keypad plus/minus keys
        /// call CtrlPlus and CtrlMinus. readonly stops the field from being reassigned, but the
        /// entries can still be changed.
        /// </summary>
        public static readonly List<KeyCommand> KeyCtrlCommands = new List<KeyCommand>
        {
            new KeyCommand
            {
                KeyCode = KeyCode.RightBracket,
                Command = () => Utils.CtrlPlus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.LeftBracket,
                Command = () => Utils.CtrlMinus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadPlus,
                Command = () => Utils.CtrlPlus()
            },
            new KeyCommand
            {
                KeyCode = KeyCode.KeypadMinus,
                Command = () => Utils.CtrlMinus()
            }
        };
    }
}
