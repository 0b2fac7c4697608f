/*
 * Drives the frenzy meter. The fill rises slowly each frame and on matches, and reaching full
 * starts frenzy mode. The fill then drains each frame until empty ends it, so a direction sign
 * switches the meter between filling and draining. All changes go through the FillRate setter,
 * which clamps to 0–1, updates the bar, moves the spark particles and raises the on/off events.
 * While paused, the setter ignores every change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FrenzyMeter : MonoBehaviour
{
    public event Action FrenzyModeTriggeredOnEvent;
    public event Action FrenzyModeTriggeredOffEvent;

    [SerializeField] private Image m_slider;
    [SerializeField] private ParticleSystem m_popupSystem;
    [SerializeField] private Animator m_uiGlow;
    private const string UI_GLOW_BOOL = "UIGlowON";
    [SerializeField] private float m_sparksXRange;
    /// <summary>
    /// Spark x bounds, mirrored around zero from the serialized range.
    /// </summary>
    private float m_startX, m_endX;
    private bool m_iPaused;
    private float m_fillRate;
    /// <summary>
    /// +1 while filling toward frenzy and -1 while frenzy drains; only the setter flips it.
    /// </summary>
    private int m_direction = 1;


    private const float ADDED_TO_TIMER_FROM_MATCH = 0.04f;
    private const float TIMER_AUTO_FILL_PER_SECOND = 0.02f;
    /// <summary>
    /// Per-second rates scaled by frame time: filling from empty by time alone takes 50 seconds,
    /// and draining from full takes 10.
    /// </summary>
    private const float TIMER_AUTO_DRAIN_PER_SECOND = 0.1f;

    private void Start()
    {
        m_endX = m_sparksXRange;
        m_startX = m_endX * -1;
        FillRate = 0f;
    }

    public void FillBarOnMatch()
    {
        if (m_direction > 0)
        {
            FillRate += ADDED_TO_TIMER_FROM_MATCH;
        }
    }

    public bool IsPaused { get { return m_iPaused; } set { m_iPaused = value; } }

    public float FillRate
    {
        get
        {
            return m_fillRate;
        }

        set
        {
            if (IsPaused == false)
            {
                m_fillRate = Mathf.Clamp01(value);

                m_slider.fillAmount = m_fillRate;

                if (m_fillRate >= 1f && m_direction > 0)
                {
                    QuameVio.Emoji.FTUEManager.FrenzyFull();
                    m_popupSystem.Clear();
                    m_popupSystem.Play();
                    m_uiGlow.SetBool(UI_GLOW_BOOL, true);

                    if (FrenzyModeTriggeredOnEvent != null)
                    {
                        // Counted only when something listens for the on event.
                        LevelStats.frenzyUsedAmount++;
                        FrenzyModeTriggeredOnEvent();
                    }

                    m_direction = -1;
                }
                if (m_fillRate <= 0f && m_direction < 0)
                {
                    m_uiGlow.SetBool(UI_GLOW_BOOL, false);
                    m_popupSystem.Stop();

                    if (FrenzyModeTriggeredOffEvent != null)
                    {
                        FrenzyModeTriggeredOffEvent();
                    }

                    m_direction = 1;
                }
                Vector3 tempPosit = m_popupSystem.transform.localPosition;
                // Linear map from fill to spark x; with a range of 200, a fill of 0.25 gives -200
                // + 400 × 0.25 = -100.
                tempPosit.x = m_startX + ((m_endX - m_startX) * m_fillRate);
                m_popupSystem.transform.localPosition = tempPosit;
                if (m_fillRate >= 0.5f)
                {
                    // Called on every accepted change at or above half, whether filling or
                    // draining.
                    QuameVio.Emoji.FTUEManager.FrenzyHalfFull();
                }
            }
        }

    }

    public void ForceModeOff()
    {
        // Pausing freezes the fill at its current value, since the setter ignores changes while
        // paused; the direction isn't reset here.
        IsPaused = true;
        if (FrenzyModeTriggeredOffEvent != null)
        {
            FrenzyModeTriggeredOffEvent();
        }
        m_popupSystem.Stop();
    }

    private void Update()
    {
        if (m_direction > 0)
        {
            FillRate += TIMER_AUTO_FILL_PER_SECOND * Time.deltaTime;
        }
        else
        {
            FillRate -= TIMER_AUTO_DRAIN_PER_SECOND * Time.deltaTime;
        }
    }
}
