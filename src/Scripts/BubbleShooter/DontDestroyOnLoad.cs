/*
 * Keeps this GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		private void Awake()
		{
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
	}
}
