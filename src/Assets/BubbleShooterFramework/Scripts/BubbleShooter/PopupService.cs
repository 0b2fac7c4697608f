using UnityEngine;
using System.Collections.Generic;
using System;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class PopupService : MonoBehaviour
	{
		/// <summary>
		/// These are static, so they are shared by every PopupService and survive scene loads. Only
		/// the first instance to wake builds the manager and the cached popups.
		/// </summary>
		private static PopupManager s_popupManager;
		private static Dictionary<string, IPopup> s_keyPopupTable;
		private static Dictionary<IPopup, string> s_popupKeyTable;
		private static IPopup s_dimPopup;

		public Transform attachPoint;

		[SerializeField]
		private GameObject dimPopupPrefab;

		// Add all popups that you want this class to take care of here.
		// Feel free to add new popups, remove existing ones as long as all names are unique and the popup is not referenced anywhere else.
		[SerializeField]
		private List<PopupConfig> popupConfigList;
		private Dictionary<string, PopupConfig> m_popupConfigTable;

		/// <summary>
		/// Built lazily per instance from its own list. A duplicate key makes Dictionary.Add throw.
		/// Every key in the shared keyPopupTable must also be listed here, or the indexer lookups
		/// below throw.
		/// </summary>
		private Dictionary<string, PopupConfig> popupConfigTable
		{
			get
			{
				if (m_popupConfigTable == null)
				{
					m_popupConfigTable = new Dictionary<string, PopupConfig>();
					foreach (PopupConfig config in popupConfigList)
					{
						if (!string.IsNullOrEmpty(config.key) && config.popupPrefab != null)
						{
							m_popupConfigTable.Add(config.key, config);
						}
					}
				}
				return m_popupConfigTable;
			}
		}

		#region singleton-like state

		private Dictionary<string, IPopup> keyPopupTable
		{
			get
			{
				if (s_keyPopupTable == null)
				{
					s_keyPopupTable = new Dictionary<string, IPopup>();
				}
				return s_keyPopupTable;
			}
		}
		private Dictionary<IPopup, string> popupKeyTable
		{
			get
			{
				if (s_popupKeyTable == null)
				{
					s_popupKeyTable = new Dictionary<IPopup, string>();
				}
				return s_popupKeyTable;
			}
		}

		/// <summary>
		/// These read the shared manager, so they throw until some PopupService has run Awake.
		/// </summary>
		public IPopup activePopup
		{
			get
			{
				return s_popupManager.activePopup;
			}
		}

		public bool isTransitioningIn
		{
			get
			{
				return s_popupManager.isTransitioningIn;
			}
		}

		public bool isTransitioningOut
		{
			get
			{
				return s_popupManager.isTransitioningOut;
			}
		}

		public bool isTransitioning
		{
			get
			{
				return s_popupManager.isTransitioning;
			}
		}

		#endregion

		/// <summary>
		/// Only the first instance creates the manager. Every instance then moves the existing
		/// popups under its own attachPoint and subscribes. Bind must come after InitPopupManager
		/// because it dereferences s_popupManager.
		/// </summary>
		private void Awake()
		{
			if (s_popupManager == null)
			{
				InitPopupManager();
			}
			AttachPopupsToAttachPoint();

			Bind();
		}

		private void InitPopupManager()
		{
			GameObject popupContainer = new GameObject("PopupContainer");
			s_popupManager = popupContainer.AddComponent<PopupManager>();
			// The container persists across loads, so popups moved under it persist too.
			DontDestroyOnLoad(popupContainer);

			CachePopups();
		}

		private void OnDestroy()
		{
			Unbind();
		}

		/// <summary>
		/// Runs before a level loads. Popups are moved under the persistent container so they are
		/// not destroyed with the old scene's attachPoint. destroyOnHide popups are destroyed
		/// instead.
		/// </summary>
		private void OnPreLevelLoad()
		{
			s_popupManager.Reset();
			if (s_dimPopup != null)
			{
				(s_dimPopup as MonoBehaviour).transform.SetParent(s_popupManager.gameObject.transform);
				s_dimPopup.isOn = false;
			}

			// Iterates a copy because DestroyPopup removes entries from keyPopupTable.
			foreach (KeyValuePair<string, IPopup> items in new List<KeyValuePair<string, IPopup>>(keyPopupTable))
			{
				string key = items.Key;
				IPopup popup = items.Value;
				PopupConfig config = popupConfigTable[key];
				if (config.destroyOnHide)
				{
					DestroyPopup(key);
				}
				else
				{
					(popup as MonoBehaviour).transform.SetParent(s_popupManager.gameObject.transform);
					popup.isOn = false;
				}
			}
		}

		private void Bind()
		{
			s_popupManager.PopupIntroStartEvent += OnPopupIntroStarted;
			s_popupManager.PopupOutroStartEvent += OnPopupOutroStarted;
			s_popupManager.PopupOutroEndEvent += OnPopupOutroEnded;
			LoadingScreen.PreLoadLevelEvent += OnPreLevelLoad;
		}

		/// <summary>
		/// LoadingScreen's event is static. Unsubscribing here keeps a destroyed instance from
		/// receiving level-load callbacks.
		/// </summary>
		private void Unbind()
		{
			s_popupManager.PopupIntroStartEvent -= OnPopupIntroStarted;
			s_popupManager.PopupOutroStartEvent -= OnPopupOutroStarted;
			s_popupManager.PopupOutroEndEvent -= OnPopupOutroEnded;
			LoadingScreen.PreLoadLevelEvent -= OnPreLevelLoad;
		}

		/// <summary>
		/// Every intro turns on the dim popup and all Blur effects in the scene, but only when a
		/// dim popup exists.
		/// </summary>
		private void OnPopupIntroStarted(IPopup popup)
		{
			if (s_dimPopup != null)
			{
				s_dimPopup.isOn = true;

				var imageEffectList = GameObject.FindObjectsOfType(typeof(UnityStandardAssets.ImageEffects.Blur)) as UnityStandardAssets.ImageEffects.Blur[];
				for (int i = 0; i < imageEffectList.Length; i++)
				{
					imageEffectList[i].enabled = true;
				}
			}
		}

		private void OnPopupOutroStarted(IPopup popup)
		{
			// Dim and blur are turned off only when the manager reports no active popup.
			if (s_dimPopup != null && s_popupManager.activePopup == null)
			{
				s_dimPopup.isOn = false;

				var imageEffectList = GameObject.FindObjectsOfType(typeof(UnityStandardAssets.ImageEffects.Blur)) as UnityStandardAssets.ImageEffects.Blur[];
				for (int i = 0; i < imageEffectList.Length; i++)
				{
					imageEffectList[i].enabled = false;
				}
			}
		}

		private void OnPopupOutroEnded(IPopup popup)
		{
			// Popups not created by this service, such as the dim popup, are ignored here.
			if (!popupKeyTable.ContainsKey(popup))
			{
				return;
			}

			string key = popupKeyTable[popup];
			PopupConfig config = popupConfigTable[key];
			// Popups without destroyOnHide stay instantiated and keep their table entries for
			// reuse.
			if (config.destroyOnHide)
			{
				DestroyPopup(key);
				return;
			}
		}

		private void CachePopups()
		{
			foreach (KeyValuePair<string, PopupConfig> items in popupConfigTable)
			{
				string key = items.Key;
				PopupConfig config = items.Value;
				if (config.cache)
				{
					CreatePopup(key);
				}
			}

			// Create dimPopup
			if (dimPopupPrefab)
			{
				GameObject dimPopupGO = (GameObject)Instantiate(dimPopupPrefab);
				s_dimPopup = dimPopupGO.GetComponent<IPopup>();
				dimPopupGO.transform.SetParent(attachPoint);
				dimPopupGO.transform.localPosition = Vector3.zero;
				// Sibling index 0 draws the dim layer behind the popups sharing the attach point.
				dimPopupGO.transform.SetSiblingIndex(0);
			}
		}

		private void AttachPopupsToAttachPoint()
		{
			foreach (KeyValuePair<string, IPopup> items in keyPopupTable)
			{
				string key = items.Key;
				IPopup popup = items.Value;
				(popup as MonoBehaviour).transform.SetParent(attachPoint);
				(popup as MonoBehaviour).transform.localPosition = Vector3.zero;
			}

			if (s_dimPopup != null)
			{
				(s_dimPopup as MonoBehaviour).transform.SetParent(attachPoint);
				(s_dimPopup as MonoBehaviour).transform.localPosition = Vector3.zero;
				(s_dimPopup as MonoBehaviour).transform.SetSiblingIndex(0);
			}
		}

		private void CreatePopup(string key)
		{
			PopupConfig config = popupConfigTable[key];
			GameObject popupPrefab = config.popupPrefab;

			GameObject popupGO = (GameObject)Instantiate(popupPrefab);
			IPopup popup = popupGO.GetComponent<IPopup>();
			if (popup == null)
			{
				Debug.LogError(popupGO.name + " is not an IPopup.");
			}
			keyPopupTable.Add(key, popup);
			popupKeyTable.Add(popup, key);

			// A near-zero scale keeps the new instance effectively invisible where it is parented.
			popupGO.transform.localScale = new Vector3(.00001f, .00001f, .00001f);
			popupGO.transform.SetParent(attachPoint);
			popupGO.transform.localPosition = Vector3.zero;
		}

		private void DestroyPopup(string key)
		{
			IPopup popup = keyPopupTable[key];
			keyPopupTable.Remove(key);
			popupKeyTable.Remove(popup);

			Destroy((popup as MonoBehaviour).gameObject);
		}

		/// <summary>
		/// Gets the registered popup as T.
		/// </summary>
		/// <returns>The popup.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">Type of the popup</typeparam>
		public T GetPopup<T>(string key) where T : class, IPopup
		{
			// Uncached keys are created on first request. The result is null when the key is
			// unknown or the popup is not a T.
			if (keyPopupTable.ContainsKey(key))
			{
				return keyPopupTable[key] as T;
			}
			if (!popupConfigTable.ContainsKey(key))
			{
				Debug.LogError("key " + key + " cannot be found.");
				return null;
			}

			// If the popup has not been created, attempt to create it
			CreatePopup(key);
			return keyPopupTable[key] as T;
		}

		/// <summary>
		/// Attempts to open the popup now. If is already transitioning, or there is another 
		/// popup opened, this will fail.
		/// </summary>
		/// <param name="popup">Popup.</param>
		public void OpenPopup(IPopup popup)
		{
			s_popupManager.OpenPopup(popup);
		}

		/// <summary>
		/// Queues a popup to be played later. If the popup manager is idle, the popup will be openedd 
		/// right away.
		/// </summary>
		/// <param name="popup">Popup.</param>
		public void QueuePopup(IPopup popup)
		{
			s_popupManager.QueuePopup(popup);
		}

		/// <summary>
		/// Closes the popup. If the popup not opened, this will fail.
		/// </summary>
		/// <param name="popup">Popup.</param>
		public void ClosePopup(IPopup popup)
		{
			s_popupManager.ClosePopup(popup);
		}

		/// <summary>
		/// Gets the keys of registered popups
		/// </summary>
		/// <returns>The registered popup's key</returns>
		public string[] GetKeys()
		{
			// Lists only popups created so far, not every configured key.
			string[] keys = new string[keyPopupTable.Keys.Count];
			keyPopupTable.Keys.CopyTo(keys, 0);
			return keys;
		}

		/// <summary>
		/// Gets the count of registered popup
		/// </summary>
		/// <returns>The total number of registered popup(either constructed or not)</returns>
		public int GetCount()
		{
			// Counts the entries in keyPopupTable, which holds created popups only.
			return keyPopupTable.Keys.Count;
		}

		public int GetQueuedPopupCount
		{
			get
			{
				return s_popupManager.GetQueuedPopupCount;
			}
		}
	}
}
