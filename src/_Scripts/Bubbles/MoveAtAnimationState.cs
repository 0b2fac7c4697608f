/*
 * Displaces the target at start, then, once the animator's base layer reaches a named state, eases
 * it back to its resting position and removes this component.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

public class MoveAtAnimationState : MonoBehaviour 
{

    public Animator anim;
    public Transform target;
    public Vector3 offsetFrom;
    bool active;
	
    public string targetStateName = "Ready";
    public float rate = 1;
    
	void Awake () 
    {
        target.localPosition += offsetFrom;
        // offsetFrom now holds the resting position; e.g. start (0,0,0) with offset (0,2,0) moves
        // the target to (0,2,0) and stores (0,0,0).
        offsetFrom = (target.localPosition - offsetFrom);
	}
	
	void FixedUpdate () 
    {
        if (anim.GetCurrentAnimatorStateInfo(0).IsName(targetStateName) && !active)
        {
            active = true;
        }
	}

    void Update()
    {
        if (active)
        {
            target.localPosition = Vector3.Lerp(target.localPosition, offsetFrom, rate * Time.deltaTime);
            if ((target.localPosition - offsetFrom).magnitude < rate * Time.deltaTime)
            {
                // Removes only this script, leaving the target within one step of home, not
                // snapped onto it.
                Destroy(this);
            }
        }
    }
}
