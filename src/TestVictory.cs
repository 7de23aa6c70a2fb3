/*
 * Scene harness for exercising the victory view alone. Start hides the banner, dismisses any open
 * victory view and saves. The button then opens the view with three stars and a forced crown,
 * backed by a no-op behaviour, and Escape quits the application.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using Assets.Scripts.View;
using Assets.Scripts.View.VictoryViewBehaviour;
using Assets.Scripts.Ads;
using State;
using UnityEngine;
using Assets.MeldeFen.Common.Utils;

public class TestVictory : MonoBehaviour
{
	[TestButton("Generate world", "Test", 1, isActiveInEditor = false)] public tk2dUIItem btn;

	void Test()
	{
		print ("test");
	}

	void Start()
	{
		SimpleSingleton<AdMob>.Instance.HideBanner ();
		AbstractMonoView<VictoryViewHandler>.Instance.OnBackButton ();
		StateHolder.Instance.SaveGame ();

		btn.OnClick += delegate {
			AbstractMonoView<VictoryViewHandler>.Instance.Open (new VictoryViewArgs {
				amount = 3, currentStar = 3, forceCrown = true
			}, new DummyVictoryBehaviour ());
		};
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.Quit ();
		}
	}
}

/// <summary>
/// Victory behaviour whose callbacks do nothing, so the view can be shown without game side
/// effects.
/// </summary>
public class DummyVictoryBehaviour : IVictoryViewBehavior
{
	public void OnClickNext()
	{
	}

	public void PlayCrownSound()
	{
	}

	public void TryToShowRateUsPrompt()
	{
	}

	public void Init()
	{
	}
}
