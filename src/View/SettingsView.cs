/*
 * Declares the settings screen's binding keys as static object fields. Handlers name these fields
 * through lambda expressions to bind visibility, text, toggles and buttons.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.Common;
using MeldeFen.TK2DEasyBinding.MonoView;
using Fx;
using DG.Tweening;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Firebase.Storage;
using Firebase;
using Firebase.Auth;
using Firebase.Invites;

namespace View
{
	#region Binding View

	public class SettingsView
	{
		/// <summary>
		/// The fields' values are not read; each field's name identifies one bound element of the
		/// settings view.
		/// </summary>
		public static object
			IsVisible,
			Play,
			Back,
			PackName,
			IsSoundOff,
			IsMusicOff,
			SoundButton,
			MusicButton,
			LanguageButton,
			AchievmentsButton,
			ResetGameProgress,
			CheckAllGames,
			CloudSaveButtonText,
			CloudSaveDate,
			CloudSaveHopover,
			CloudSaveM3,
			ToggleCloudSave,
			ToggleNotifications,
			NotificationsButtonText,
			LanguageSprite,
			IsLanguageSelect,
			IsShareVisible;
	}

	#endregion
}
