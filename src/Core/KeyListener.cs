/*
 * A singleton that survives scene loads and handles the Escape key. Handlers of EscapeButtonEvent
 * come first: any handler that adds an object to the shared list consumes the key. Otherwise,
 * views with a non-empty Path are asked, highest ZOrder first, until one OnBackButton call returns
 * true. In the editor, pressing K kills all tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace Core
{
	public class KeyListener : MonoBehaviour
	{
		private static KeyListener _instance;

		public static KeyListener Instance
		{
			get
			{
				if (_instance == null)
				{
					// Creates a host object when no listener exists in the scene, so reading
					// Instance never gives null.
					_instance = FindObjectOfType(typeof(KeyListener)) as KeyListener ??
					            new GameObject("[KeyListener]").AddComponent<KeyListener>();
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


		public void Setup()
		{
			DontDestroyOnLoad(gameObject);
		}

		public event Action<List<object>> EscapeButtonEvent;

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				print("ESC");
				var handlers = new List<object>();
				if (EscapeButtonEvent != null)
				{
					EscapeButtonEvent(handlers);
				}

				if (handlers.Count > 0)
				{
					return;
				}

				var views = FindObjectsOfType(typeof(MonoAchetype)).Where(o => !string.IsNullOrEmpty(((MonoAchetype) o).Path)).ToList();
				if (views.IsEmpty())
				{
					return;
				}

				// Views are asked from the highest ZOrder down, so the topmost view gets the back
				// press first.
				var sortedByDesc = views.OrderByDescending(view => ((MonoAchetype)view).ZOrder).ToList();

				foreach (var o in sortedByDesc)
				{
					var monoAchetype = (MonoAchetype) o;

					if (monoAchetype.OnBackButton())
					{
						break;
					}
				}
			}


			if (Application.isEditor && Input.GetKeyDown(KeyCode.K))
			{
				DOTween.KillAll();
			}
		}
	}
}
