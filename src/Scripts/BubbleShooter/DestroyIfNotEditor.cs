using UnityEngine;

public class DestroyIfNotEditor : MonoBehaviour
{
	void Awake ()
	{
		Destroy(gameObject);
	}
}
