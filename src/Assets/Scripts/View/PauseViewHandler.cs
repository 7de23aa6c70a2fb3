/*
 * The pause menu handler. It takes a pluggable IPauseViewBehaviour for the Levels and Restart
 * buttons, and uses HopOverPauseViewBehaviour by default. Opening fades in a dark background and
 * fans the buttons out downward from the resume button. Closing fades the background out and
 * collapses the buttons back before the base close runs.
 */
using System;
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using View.PauseViewBahaviour;

namespace Assets.Scripts.View
{
	#region Binding View

	public class PauseView
	{
		public static object
			IsVisible,
			Resume,
			Levels,
			Restart;
	}

	#endregion

	#region Binding Handler

	[BindingValue("PauseView")]
	public class PauseViewHandler : MyViewHandler<PauseViewHandler>
	{
		public Transform[] Buttons;
		public tk2dCameraAnchor Anchor;

		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => PauseView.IsVisible; }
		}

		void Start()
		{
			// Anchors the menu to the main camera, which is looked up once at start.
			Anchor.AnchorCamera = Camera.main;
		}

		public override bool OnBackButton()
		{
			Close();
			return true;
		}

		public override int ZOrder
		{
			get { return 1; }
		}

		public override void Open()
		{
			Open(SimpleSingleton<HopOverPauseViewBehaviour>.Instance);
		}
		
		public void Open(IPauseViewBehaviour behaviour)
		{
			// Returns before anything is bound or animated when in-game actions are blocked.
			if (!InGameMouseHandler.canDoActions)
				return;
			OpenSelf();
			Constants.SetupSoundButtonsBinding();
			Constants.UpdateSoundButtonsView();
			binding.SetOnClick(() => PauseView.Resume, Close);
			binding.SetOnClick(() => PauseView.Levels, behaviour.OpenLevelsView);
			binding.SetOnClick(() => PauseView.Restart, behaviour.Restart);
			
			Transform tr = gameObject.transform.Find("BlackBG");
			// Forces the background fully transparent, so the fade to 0.25 always starts from
			// zero.
			Constants.DOFadeTransform(tr, 0f, 0f);
			Constants.DOFadeTransform(tr, 0.25f, 0.3f);
			Vector3 pos = gameObject.transform.Find("UpperLeft/ResumeButton").localPosition;
			// The stacking point sits one unit further in z than the resume button.
			pos.z += 1;
			for (int i = 0; i < Buttons.Length; i++)
			{
				Buttons[i].transform.localPosition = pos;	
			}
			
			for (int i = 0; i < Buttons.Length; i++)
			{
				Vector3 delta = pos;
				// Each button drops 250 more units than the one before it: the first lands 250
				// below, the third 750 below.
				delta.y -= (i + 1) * 250;
				
				Buttons[i].DOLocalMove(delta, 0.3f);
			}
		}
		
		public void CloseNoAnimation()
		{
			// Skips the collapse animation, for callers that need the menu gone at once.
			base.Close();
		}

		public override void Close()
		{
			Transform tr = gameObject.transform.Find("BlackBG");
			Constants.DOFadeTransform(tr, 0f, 0.3f);
			Sequence seq = DOTween.Sequence();
			Vector3 pos = gameObject.transform.Find("UpperLeft/ResumeButton").localPosition;
			pos.z += 1;
			for (int i = 0; i < Buttons.Length; i++)
			{
				seq.Join(Buttons[i].DOLocalMove(pos, 0.3f));	
			}
			// The base close waits until every button has reached the resume position.
			seq.OnComplete(
				delegate
				{
					base.Close();
				}
			);
		}
	}

	#endregion
}
