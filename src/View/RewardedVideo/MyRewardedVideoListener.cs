/*
 * Receives rewarded-video callbacks and logs each one with a fixed prefix. Only
 * onRewardedVideoFinished acts: it tells the match-3 start view that a video was watched. Its
 * amount and name arguments are not used.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using UnityEngine;

namespace View.RewardedVideo
{
	public class MyRewardedVideoListener : SimpleSingleton<MyRewardedVideoListener>
	{
		public void onRewardedVideoLoaded()
		{
			Print("onRewardedVideoLoaded");
		}

		public void onRewardedVideoFailedToLoad()
		{
			Print("onRewardedVideoFailedToLoad");
		}

		public void onRewardedVideoShown()
		{
			Print("onRewardedVideoShown");
		}

		public void onRewardedVideoFinished(int amount, string name)
		{
			Print("onRewardedFinished");
			Views.Get<M3StartViewHandler>().OnWatchedVideo();
		}

		public void onRewardedVideoClosed()
		{
			Print("onRewardedVideoClosed");
		}

		private void Print(string text)
		{
			MonoBehaviour.print("UNITY-Evdero: " + text);
		}
	}
}
