// Stands in for the raycast blocking of the FTUE scrim's images: while a step shows the scrim, a pointer over its dark
// pieces (outside the target, or on a target that blocks) is over UI while it touches, so the board under it takes no touch.
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrimHit : MonoBehaviour
{
    void Update()
    {
        var scrim = GetComponent<TargetingScrim>();
        Vector3 pointer = Input.mousePosition - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
        bool touching = Input.GetMouseButton(0) || Input.GetMouseButtonUp(0);
        if (touching && scrim.center.gameObject.activeSelf && (!scrim.targetArea.Contains(pointer) || scrim.center.GetComponent<CanvasGroup>().blocksRaycasts))
        {
            EventSystem.pointerOverUI = true;
        }
    }
}
