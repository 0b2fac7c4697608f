/*
 * Each Update copies the color of the last color key in the linked LineRenderer's gradient onto
 * this object's SpriteRenderer, so the sprite matches the line's end.
 */
using UnityEngine;

public class MatchLineGradientEnd : MonoBehaviour
{
    public LineRenderer line;
    SpriteRenderer sprite;
    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        sprite.color = line.colorGradient.colorKeys[line.colorGradient.colorKeys.Length-1].color;
    }
}
