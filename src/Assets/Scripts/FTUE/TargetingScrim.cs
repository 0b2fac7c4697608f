/*
 * Builds a spotlight-style overlay from five images: a center piece sized to a target rectangle
 * and four strips that fill the rest of area around it. Target lays out the pieces, picks the
 * center sprite and decides whether the center blocks raycasts; Cover does the same for a full
 * cover. lastBlock and lastType persist between calls. FTUEManager reads lastBlock and targetArea
 * to decide which taps reach the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetingScrim : MonoBehaviour {

    public Image top;
    public Image left;
    public Image bottom;
    public Image right;
    public Image center;

    public Sprite clear;
    public Sprite cover;
    public Sprite circle;
    public Sprite rect;

    /// <summary>
    /// area is the whole region the strips fill and targetArea is the hole, both in the local
    /// coordinates the pieces are placed in.
    /// </summary>
    public Rect area;
    public Rect targetArea;

    public bool lastBlock = false;
    public TargetingScrimType lastType = TargetingScrimType.Clear;

    public void Target(Rect target, TargetingScrimType scrimType, bool blockTarget = false)
    {
        targetArea = target;
        PostionPieces();

        switch (scrimType)
        {
            case TargetingScrimType.Clear:
                // Clear and Cover override the blockTarget argument and always block the center,
                // so nothing under the hole can be tapped.
                blockTarget = true;
                break;
            case TargetingScrimType.Cover:
                blockTarget = true;
                break;
            case TargetingScrimType.Circle:
                // Circle stretches the whole sprite over the target, while Rect draws it
                // nine-sliced so its border keeps its size.
                center.type = Image.Type.Simple;
                break;
            case TargetingScrimType.Rect:
                center.type = Image.Type.Sliced;
                break;
        }

        ShowScrim(scrimType);
        // Read by FTUEManager's input filter, which lets presses outside targetArea through when
        // this is true.
        lastBlock = blockTarget;

        center.GetComponent<CanvasGroup>().blocksRaycasts = blockTarget;
    }

    /// <summary>
    /// Reuses the current targetArea and leaves lastBlock and the center image type as they were.
    /// </summary>
    public void Cover()
    {
        PostionPieces();
        ShowScrim(TargetingScrimType.Cover);
        center.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    [ContextMenu("Test Postions")]
    public void PostionPieces()
    {
        center.transform.GetComponent<RectTransform>().sizeDelta = targetArea.size;
        center.transform.localPosition = new Vector3(targetArea.min.x, targetArea.min.y, -60) + ((Vector3)center.transform.GetComponent<RectTransform>().sizeDelta * 0.5f);

        top.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(area.width, targetArea.min.y - area.min.y);
        top.transform.localPosition = new Vector3(area.min.x, area.min.y, -60) + ((Vector3)top.transform.GetComponent<RectTransform>().sizeDelta * 0.5f);

        bottom.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(area.width, area.max.y - targetArea.max.y);
        bottom.transform.localPosition = new Vector3(area.min.x, center.transform.localPosition.y + center.transform.GetComponent<RectTransform>().sizeDelta.y * 0.5f, -60) + ((Vector3)bottom.transform.GetComponent<RectTransform>().sizeDelta * 0.5f);

        // Left and right only take the target's height, because top and bottom already span the
        // full width.
        left.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(center.transform.localPosition.x - area.min.x - center.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f, targetArea.height);
        left.transform.localPosition = new Vector3(area.min.x, targetArea.min.y, -60) + (Vector3)left.transform.GetComponent<RectTransform>().sizeDelta * 0.5f;

        right.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(area.max.x - center.transform.localPosition.x - center.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f, targetArea.height);
        right.transform.localPosition = new Vector3(center.transform.localPosition.x + center.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f, targetArea.min.y, -60) + (Vector3)right.transform.GetComponent<RectTransform>().sizeDelta * 0.5f;
    }

    public void HideScrim()
    {
        top.gameObject.SetActive(false);
        left.gameObject.SetActive(false);
        bottom.gameObject.SetActive(false);
        right.gameObject.SetActive(false);
        center.gameObject.SetActive(false);
    }

    private void ShowScrim(TargetingScrimType typeOfTarget)
    {
        // Outer strips go back to cover when they have no sprite yet or when leaving Clear.
        // Between Cover, Circle and Rect they keep what they had.
        if (top.sprite == null || (lastType == TargetingScrimType.Clear && typeOfTarget != lastType))
        {
            top.sprite = cover;
            left.sprite = cover;
            bottom.sprite = cover;
            right.sprite = cover;
        }

        lastType = typeOfTarget;

        if (typeOfTarget == TargetingScrimType.Clear)
        {
            top.sprite = clear;
            left.sprite = clear;
            bottom.sprite = clear;
            right.sprite = clear;
        }            

        switch (typeOfTarget)
        {
            case TargetingScrimType.Clear:
                center.sprite = clear;
                break;
            case TargetingScrimType.Cover:
                center.sprite = cover;
                break;
            case TargetingScrimType.Circle:
                center.sprite = circle;
                break;
            case TargetingScrimType.Rect:
                center.sprite = rect;
                break;
        }


        // All five pieces are reactivated because HideScrim turns them off.
        top.gameObject.SetActive(true);
        left.gameObject.SetActive(true);
        bottom.gameObject.SetActive(true);
        right.gameObject.SetActive(true);
        center.gameObject.SetActive(true);
    }
}
