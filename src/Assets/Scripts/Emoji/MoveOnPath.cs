/*
 * Moves an object along a Bezier curve one precomputed point per physics step, turning it to face
 * its direction of travel and raising OnPathEnd when the last point is reached. Init must run
 * first to set the curve and reset the step counter.
 */
using UnityEngine;
using System;

using QuameVio.Emoji;

namespace QuameVio.Emoji
{
public class MoveOnPath : MonoBehaviour {

    protected BezierCurve m_curve;

    [System.NonSerialized]
    public float time;

    private float atan2;

    public event Action<MoveOnPath> OnPathEnd;

    private float m_moveSpeed = 3f;

    private bool m_canMove;

    [SerializeField]
    private bool m_allowFlip;

    private bool isPacman;
    private Vector3 vec;


    [HideInInspector]
    public int counter;

    [HideInInspector]
    public int maxCount;

    public float MoveSpeed
    {
        get
        {
            return m_moveSpeed;
        }
        set
        {
            m_moveSpeed = value;
        }
    }

    public bool canMove
    {
        get
        {
            return m_canMove;
        }
        set
        {
            m_canMove = value;
        }
    }

    public bool AllowFlip
    {
        get
        {
            return m_allowFlip;
        }

        set
        {
            m_allowFlip = value;
        }
    }

    public virtual void Init(BezierCurve path)
    {
        time = 0;
        atan2 = 0;
        counter = 0;
        m_curve = path;
        canMove = true;
        maxCount = m_curve.GetMaxLengthPositonsList();
    }

    public virtual void FixedUpdate()
    {

        // Any time scale below 1, including a paused game, freezes movement.
        if (Time.timeScale < 1f)
        {
            return;
        }

        if (canMove)
        {
            vec = m_curve.GetPointFromList((counter));

            // Heading is measured from the current position before the object is moved onto the
            // point.
            Vector3 v = (vec - transform.position);

            // With flipping allowed, leftward motion mirrors x so the angle stays within ±90°: a
            // step of (-1, 1) gives 45° instead of 135°.
            if (AllowFlip && v.x < 0)
            {
                atan2 = Mathf.Atan2((v.y), -(v.x));
            }
            else
            {
                atan2 = Mathf.Atan2((v.y), (v.x));
            }
            transform.rotation = Quaternion.Euler(0, 0, atan2 * Mathf.Rad2Deg);
            transform.position = vec;
            counter++;

            // OnPathEnd fires once, since canMove stays false until Init runs again.
            if (counter >= maxCount)
            {
                canMove = false;
                if (OnPathEnd != null)
                {
                    OnPathEnd(this);
                }
            }
        }
    }
}
}
