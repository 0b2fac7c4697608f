/*
 * Plain bubble that loads its configured art prefab after the base spawn runs.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class UnsupportedBubble : BaseBubble
	{
		public virtual bool isLayer {
			get {
				return false;
			}
		}
		public GameObject artPrefab;

		public override void OnSpawn()
		{
			base.OnSpawn();
			SetArt(artPrefab, artPlacement);
		}
	}
}
