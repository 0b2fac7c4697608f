/*
 * Exposes the manager's tutorial tick as an instance method.
 */
using UnityEngine;
using QuameVio.Emoji;

public class FTUEProgress : MonoBehaviour {

	public void FTUETic()
    {
        FTUEManager.FTUETic();
    }
}
