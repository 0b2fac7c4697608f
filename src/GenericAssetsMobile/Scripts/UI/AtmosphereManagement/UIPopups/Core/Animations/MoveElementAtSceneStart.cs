/*
 * Slides an object into its scene-placed position at scene start, then removes this component.
 */
using QuameVio.Emoji;
using UnityEngine;

/// <summary>
/// A pixel offset element,that moves the object when the scene loads to its natural position.
/// </summary>
public class MoveElementAtSceneStart : MonoBehaviour
{
    Vector3 endPos;
    public Vector3 startingOffset = Vector3.zero;
    public float time = 3;
    public FoodBubbleShooter shooter;
    private float transition;
    private void Awake()
    {
        endPos = transform.localPosition;
        // startingOffset is used as the absolute local position, not added to the end position.
        transform.localPosition = startingOffset;
    }
    private void Start()
    {

    }

    void Update()
    {
        if (shooter != null && shooter.introScroll != null)
        {
            // While the shooter's intro scroll exists, progress is its eased timer, so the slide
            // stays in step with the scroll.
            transition = Interpolate.EaseInOutSine(0f, 1f, shooter.introScroll.m_timer, shooter.introScroll.m_duration);
        }
        else
        {
            // Linear fallback: with time 3 the transition gains a third per second and reaches 1
            // after 3 seconds.
            transition += Time.deltaTime / time;
        }

        transform.localPosition = Vector3.Lerp(startingOffset, endPos, transition);

        // Destroying only this component leaves the object at its final position.
        if (transition >= 1f)
        {
            Destroy(this);
        }

    }
}
