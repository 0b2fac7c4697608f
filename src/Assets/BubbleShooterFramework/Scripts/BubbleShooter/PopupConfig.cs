/*
 * Serializable settings for one popup: its key, its prefab and two lifetime flags.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	[Serializable]
	public class PopupConfig
	{
		public string key;
		public GameObject popupPrefab;
		public bool destroyOnHide;
		public bool cache = true;
	}
}
