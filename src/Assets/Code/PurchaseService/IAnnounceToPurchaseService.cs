/*
 * Empty component whose Start and Update contain no code.
 */
using UnityEngine;

public class IAnnounceToPurchaseService : MonoBehaviour
{
	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
