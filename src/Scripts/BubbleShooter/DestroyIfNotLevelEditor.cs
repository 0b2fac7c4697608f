/*
 * Destroys its GameObject at Start unless the active scene is named LevelEditor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DestroyIfNotLevelEditor : MonoBehaviour
{
	void Start()
	{
		if (SceneManager.GetActiveScene().name != "LevelEditor")
		{
			Destroy(gameObject);
			return;
		}
	}
}
