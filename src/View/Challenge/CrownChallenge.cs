using System;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;

namespace View.Challenge
{
	/// <summary>
	/// The crown challenge: one starts CrownChallengeEveryDays days after the last one ended and
	/// runs for CrownChallengeDurationHours hours. This view shows the time it has left and hides
	/// the timer when it is over.
	/// </summary>
	public class CrownChallenge : AbstractMonoView<CrownChallenge>
	{
		public tk2dTextMesh TimerText;

		private DateTime _tillDate;

		/// <summary>
		/// Starts a new challenge, saves it and shows it, unless the last one ended too recently.
		/// </summary>
		public static void TryInit()
		{
			var save = AbstractLazySingleton<StateHolder>.Instance.Save;
			if (DateTime.UtcNow < save.lastCrownChallengeDate.AddDays(Constants.CrownChallengeEveryDays))
				return;
			var challenge = new JsonChallenge
			{
				Name = "CrownChallenge",
				TillDate = DateTime.UtcNow.AddHours(Constants.CrownChallengeDurationHours)
			};
			save.CurrentChallenge = challenge;
			AbstractLazySingleton<StateHolder>.Instance.SaveGame();
			Instance.Load(challenge);
		}

		public void Load(JsonChallenge challenge)
		{
			_tillDate = challenge.TillDate;
			TimerText.gameObject.SetActive(true);
			UpdateTimer();
		}

		void Update()
		{
			if (TimerText.gameObject.activeSelf)
				UpdateTimer();
		}

		private void UpdateTimer()
		{
			var secondsLeft = (int) (_tillDate - DateTime.UtcNow).TotalSeconds;
			if (secondsLeft <= 0)
			{
				TimerText.gameObject.SetActive(false);
				return;
			}
			TimerText.text = TimeFormat.Format(secondsLeft);
		}
	}
}
