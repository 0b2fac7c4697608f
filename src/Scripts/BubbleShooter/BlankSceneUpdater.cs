using UnityEngine;

namespace QuameVio.BubbleShooter
{
	// In the Blank scene: steps the loader's cleanup, one stage a frame, until it loads the next scene.
	public class BlankSceneUpdater : MonoBehaviour
	{
		void Update()
		{
			LoadingScreen.CallUpdateFromBlankScene();
		}
	}
}
