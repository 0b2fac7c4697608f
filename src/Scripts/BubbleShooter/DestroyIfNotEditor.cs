/*
 * Destroys its GameObject in Awake unless running inside the Unity editor.
 */
using UnityEngine;

public class DestroyIfNotEditor : MonoBehaviour
{
	void Awake ()
	{
		if (!Application.isEditor)
			Destroy(gameObject);
	}
}
