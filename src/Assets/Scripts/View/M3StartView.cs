/*
 * Declares static fields that serve only as binding keys for the level-start pop-up. No logic is
 * attached to them here, and their values are never read in this code.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using Analytics;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using State;
using UnityEngine;
using Assets.Scripts.View.Handler;
using Assets.Scripts;
using Gamelogic.Extensions;
using UI;
using View.M3.Items;
using Assets.Scripts.Domain;

namespace Assets.Scripts.View {
    public class M3StartView {
        public static object IsVisible, Click, ClickText, Click1, Click1Text, Back, Text, HasPriceText, HasTextAndPrice, ClickColor, Has2Buttons, LevelName, Targets, AddLives, RestoreLife, Boosters, OpenDSLView;
    }
}
