// Stands in for the raycast that finds a Button covering the whole screen: a tap anywhere (the pointer released) clicks it.
using UnityEngine;
using UnityEngine.UI;

public class ScreenButton : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
