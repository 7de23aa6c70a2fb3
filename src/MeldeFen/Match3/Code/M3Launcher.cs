/*
 * The designers' start of the match-three board, on the editor scene's "M3" object, whose children
 * are the board's input item "M3_BoardUIItem", the sounds "M3_SOUND" and the core "M3_CORE" (as in
 * the game's board view). Awake wires the core for the level editor: its UI, goal list, lock
 * journal and localisation, and the line-mode control when the scene holds one (the line-mode
 * editor), else classic swaps. That happens before the editor UI's Start, which uses the core's
 * control and editor tools. Start then loads the core's puzzleName, when the scene sets one.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Localization;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Standalone;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code
{
    public class M3Launcher : Singleton<M3Launcher>
    {
        /// <summary>
        /// The hero and level that the Z hotkey estimates line-mode balance for.
        /// </summary>
        public string TestHero;
        public int TestLevel;

        /// <summary>
        /// The level editor's UI; the levels list shows it when it opens a level.
        /// </summary>
        public M3UIController uiController;

        private M3Core _m3Core;

        private void Awake()
        {
            DOTween.Init(true, true, LogBehaviour.Default);
            DOTween.SetTweensCapacity(500, 312);

            _m3Core = transform.Find("M3_CORE").GetComponent<M3Core>();
            _m3Core.InitMouseHandlers(transform.Find("M3_BoardUIItem").GetComponent<tk2dUIItem>());
            _m3Core.Init(new string[0]);

            _m3Core.Logger = new CustomLogger();
            _m3Core.Pool = new Prime31Pool();
            var lineControl = LineControl.Instance;
            _m3Core.Control = lineControl != null ? (IControl) lineControl : new ClassicM3Control(_m3Core);
            _m3Core.Transform = _m3Core.transform;
            _m3Core.LocalizationProvider = new MockLocalizationProvider();
            _m3Core.UIController = uiController;
            _m3Core.UITargets = new TargetWrappedItems();
            _m3Core.SoundController = transform.Find("M3_SOUND").GetComponent<M3SoundController>();
            _m3Core.EditorUtils = new M3EditorUtils(_m3Core);
            _m3Core.Gravity = new M3Gravity(_m3Core);
            _m3Core.Scanner = new M3Scanner(_m3Core);
        }

        private void Start()
        {
            if (string.IsNullOrEmpty(_m3Core.puzzleName)) { return; }

            _m3Core.EditorUtils.LoadPuzzle(_m3Core.puzzleName);
        }
    }
}
