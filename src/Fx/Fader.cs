/*
 * A singleton that survives scene loads and owns a full-screen black sprite, kept hidden at rest.
 * FadeInOut resets the sprite to transparent, fades it to opaque, runs the action, and fades back
 * unless skipOut is set. LoadScene fades to black, runs the callback, loads the scene
 * asynchronously and then fades out. Because the sprite is shown and hidden on tween kill, a
 * FadeIn must be followed by FadeOut, or the screen stays black.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fx
{
	public class Fader : MonoBehaviour
	{
		private const float LongDuration = 5f;
		private const float ShortDuration = 0.2f;
		private Transform _blackSpriteTransform;
		private static Fader _instance;

		public static Fader Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (FindObjectOfType(typeof(Fader)) as Fader) ??
					            new GameObject("[Fader]").AddComponent<Fader>();
				}

				return _instance;
			}
		}

		private void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
			else if (_instance != this)
			{
				// Removes only the duplicate component; its game object stays.
				Destroy(this);
				return;
			}

			Setup();
		}

		private void Setup()
		{
			if (_blackSpriteTransform == null)
			{
				_blackSpriteTransform = transform.Find("BlackView");
			}

			if (_blackSpriteTransform == null)
			{
				var view = (GameObject) Instantiate(Resources.Load("Core/BlackView"));
				view.name = "BlackView";
				_blackSpriteTransform = view.transform;
				view.transform.parent = transform;
			}

			// Starts hidden; only FadeInOut turns the sprite on.
			_blackSpriteTransform.gameObject.SetActive(false);

			DontDestroyOnLoad(gameObject);
		}

		public void FadeIn(Action action)
		{
			FadeInOut(action, ShortDuration, true);
		}

		public void FadeOut()
		{
			var blackSprite = _blackSpriteTransform.GetComponent<tk2dBaseSprite>();
			var fadeOutTween = DOTween.Sequence();
			
			// Waits 0.1 s after the call before fading the black sprite out over ShortDuration.
			fadeOutTween.SetDelay(0.1f);
			fadeOutTween.Append(blackSprite.DOFade(0, ShortDuration));
			fadeOutTween.OnKill(() => { _blackSpriteTransform.gameObject.SetActive(false); });
		}

		public void FadeInOut(Action action, float duration = ShortDuration, bool skipOut = false)
		{
			var fadeInTween = DOTween.Sequence();

			_blackSpriteTransform.gameObject.SetActive(true);

			var blackSprite = _blackSpriteTransform.GetComponent<tk2dBaseSprite>();
			var color = blackSprite.color;
			// Starts from fully transparent, so every fade-in takes the full duration whatever
			// state it was left in.
			color.a = 0;
			blackSprite.color = color;
			
			fadeInTween.Append(blackSprite.DOFade(1, duration).OnComplete(() =>
			{
				if (action != null)
				{
					action();
				}
			}));

			if (!skipOut)
			{
				fadeInTween.Append(blackSprite.DOFade(0, duration));
			}

			// With skipOut, the sprite stays active and black after the tween ends; only FadeOut
			// hides it.
			fadeInTween.OnKill(() =>
			{
				if (!skipOut)
				{
					_blackSpriteTransform.gameObject.SetActive(false);
				}
			});
		}

		public void LoadScene(string sceneName, Action callback = null)
		{
			FadeIn(() =>
			{
				if (callback != null)
				{
					callback();
				}
				
				// Scene loading starts only once the screen is fully black, after the callback has
				// run.
				StartCoroutine(LoadSceneCoroutine(sceneName));
			});
		}
		
		private IEnumerator LoadSceneCoroutine(string sceneName)
		{
			var loading = SceneManager.LoadSceneAsync(sceneName);
 
			// Polls the load every frame and starts FadeOut only when loading is done.
			while (!loading.isDone)
			{ 
				yield return null;
			}

			FadeOut();
		}

	}
}
