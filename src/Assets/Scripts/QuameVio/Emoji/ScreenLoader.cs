/*
 * Swaps one screen prefab for another behind a loading popup. LoadScreen records the outgoing
 * screen's type, raises LoadStartEvent and starts a coroutine. The coroutine turns the popup on
 * and waits until its transition in ends. It then stops and destroys the old screen and
 * instantiates the prefab loaded from Resources. Next it lets the caller initialize the new
 * controller, turns the popup off, and raises LoadEndEvent once the transition out has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using Utils;

namespace QuameVio.Emoji
{
	public class ScreenLoader : MonoBehaviour
	{

		public event Action LoadStartEvent;
		public event Action<IScreenController> LoadEndEvent;
		public Type prevScreenType;

		[SerializeField]
		private AnimatorPopup m_loadingAnimation;
        
		public void LoadScreen<T>(string newScreenResourcePath,
			IScreenController oldScreen,
			Action<T> screenInitializerDelegate = null)
			where T : class, IScreenController
		{
            prevScreenType = oldScreen != null ? oldScreen.GetType() : null;

			if (LoadStartEvent != null)
			{
				LoadStartEvent();
			}

			StartCoroutine(LoadCoroutine(newScreenResourcePath, oldScreen, screenInitializerDelegate));
		}

		private IEnumerator LoadCoroutine<T>(string newScreenResourcePath,
			IScreenController oldScreen,
			Action<T> screenInitializerDelegate = null) where T : class, IScreenController
		{
			// Block/covers the screen
			m_loadingAnimation.isOn = true;
			// One frame passes after switching the popup on before isTransitioningIn is polled.
			yield return null;
			// While we're doing this, wait for the popup to load.
			while (m_loadingAnimation.isTransitioningIn)
			{
				yield return null;
			}

			if (oldScreen != null)
			{
				oldScreen.StopController();

				var gameObject = (oldScreen as MonoBehaviour).gameObject;
				Destroy(gameObject);
			}

			var prefab = Resources.Load<GameObject>(newScreenResourcePath);
			var instance = Instantiate(prefab);

			// The controller may sit on a child object. The delegate receives it cast with as, so
			// it gets null when that controller is not a T.
			var newScreenController = instance.GetComponentInChildren<IScreenController>();

			if (screenInitializerDelegate != null)
			{
				screenInitializerDelegate(newScreenController as T);
			}

			m_loadingAnimation.isOn = false;
			yield return null;

			while (m_loadingAnimation.isTransitioningOut)
			{
				yield return null;
			}

			if (LoadEndEvent != null)
			{
				LoadEndEvent(newScreenController);
			}
		}
	}
}
