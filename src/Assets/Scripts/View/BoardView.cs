/*
 * Declares static object members without initial values. In this program, members like these are
 * picked out through expression lambdas, as BoardResourcesView's are, so these act as binding keys
 * for the board's visibility, hint, pause, text, restart and undo elements.
 */
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using DG.Tweening;
using Gamelogic.Extensions;
using Assets.Scripts.Domain;
using State;
using Assets.Scripts.Input;
using Assets.Scripts.Grid;
using Assets.Scripts.Undo;
using UnityEngine;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View
{
    public class BoardView
    {
        public static object IsVisible;
        public static object Hint;
        public static object Pause;
        public static object HintsText;
        public static object LevelNameText;
        public static object HintsStatusText;
        public static object IsHintsUsed;
        public static object IsRestartHighlighted;
        public static object Undo;
        public static object IsUndoVisible;
        public static object UndoRelease;
    }
}
