/*
 * Hands callers an int callback bound to the ChangeH method of the M3UIController singleton, which
 * is looked up on each request.
 */
using System;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI
{
    public class HeightResponsiveUIElement : MonoBehaviour, IResponsiveUIElement
    {
        /// <summary>
        /// The singleton is resolved here, so the delegate keeps that controller instance even if
        /// it is replaced later.
        /// </summary>
        public Action<int> GetChangeValueAction()
        {
            return Singleton<M3UIController>.Instance.ChangeH;
        }
    }
}
