using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instance based manager that can block any touch input
/// during a Swrve In-App Message by toggling a blocker Image.
/// </summary>
public class IAMBlocker : MonoBehaviour {
	[SerializeField] Image blockerImage;
	static IAMBlocker instance;

	/// <summary>
	/// Only the first instance becomes the target, but every copy still survives scene loads.
	/// </summary>
	void Awake() {
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Enable and Disable only log and return when no instance or blocker image is set.
	/// </summary>
	public static void Enable() {
		if (instance == null) {
			LogIt.Error("InputBlocker", "Enable null instance");
			return;
		}

		if (instance.blockerImage == null) {
			LogIt.Error("InputBlocker", "Enable null blockerImage");
			return;
		}

		instance.blockerImage.enabled = true;
	}

	public static void Disable() {
		if (instance == null) {
			LogIt.Error("InputBlocker", "Disable null instance");
			return;
		}

		if (instance.blockerImage == null) {
			LogIt.Error("InputBlocker", "Disable null blockerImage");
			return;
		}

		instance.blockerImage.enabled = false;
	}
}
