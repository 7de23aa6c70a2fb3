/*
 * Binding keys for the out-of-lives screen: its visibility flag and click and back actions.
 */
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using State;
using UnityEngine;

namespace View.M3
{
    public class M3OutOfLivesView
    {
        public static object IsVisible;
        public static object Click;
        public static object Back;
    }
}
