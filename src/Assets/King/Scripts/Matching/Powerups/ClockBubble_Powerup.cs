/*
 * Powerup bubble that, while poppable, pops when a bubble touches it after activation and
 * schedules that bubble's pop 0.1 s later. Its pop animation first raises
 * RequestFlyToPositionClock so a handler can supply a target position and a callback. It then
 * waits for the callback and spawns a fly-to effect that carries both, before running the base pop
 * animation.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class ClockBubble : BaseBubble, IPowerUp, IHandleBubbleTouchAfterActivation
    {
        public static float TIME_ADDED = 3f;

        [SerializeField]
        private GameObject artPrefab;

        [SerializeField]
        private GameObject m_flyToEffectPrefab;

        private Action m_flyToCallback;

        /// <summary>
        /// Sentinel of -1000 on every axis; it stays until a handler assigns FlyToPosition.
        /// </summary>
        private Vector3 m_flyToPosition = new Vector3(-1000f, -1000f, -1000f);

        /// <summary>
        /// Raised once at the start of each pop animation; the wait that follows ends early only
        /// when some handler has set FlyToCallback.
        /// </summary>
        public event Action<ClockBubble> RequestFlyToPositionClock;

        public override void OnSpawn()
        {
            this.SetArt(this.artPrefab, this.artPlacement);
            base.OnSpawn();
        }

        public void OnBubbleTouchAfterActivation(IBubble bubble)
        {
  			if (this.isPoppable)
 			{
 				this.Pop();
  				bubble.SchedulePop(0.1f, false);
  			}
        }

        protected override IEnumerator PopAnimationSequence()
        {
            if (this.RequestFlyToPositionClock != null)
            {
               this.RequestFlyToPositionClock(this);
            }
            
            // Waits at least one frame and at most 120 end-of-frame ticks for FlyToCallback to
            // become non-null. If none arrives, the effect is still created and initialised with
            // whatever FlyToCallback holds.
            int crashGuard = 120;
            do
            {
                yield return new WaitForEndOfFrame();
                crashGuard--;
            } while (this.FlyToCallback == null && crashGuard > 0);

            if (crashGuard < 0)
            {
                Debug.LogWarning("Crash guard has triggered.  This could be a problem.");
            }

            // The effect is instantiated rather than taken from a pool, placed at the bubble's
            // world position, and given the target and callback before the base animation starts.
            GameObject newEffect = UnityEngine.Object.Instantiate<GameObject>(this.m_flyToEffectPrefab);
            newEffect.transform.position = this.transform.position;
            ClockFlyToEffect effectAsPacFriend = newEffect.GetComponentInChildren<ClockFlyToEffect>();
            effectAsPacFriend.Init(this.FlyToPosition, this.FlyToCallback);
            yield return base.PopAnimationSequence();
            yield break;
        }

        public Vector3 FlyToPosition
        {
            get
            {
                return this.m_flyToPosition;
            }
            set
            {
                this.m_flyToPosition = value;
            }
        }

        public Action FlyToCallback
        {
            get
            {
                return this.m_flyToCallback;
            }
            set
            {
                this.m_flyToCallback = value;
            }
        }
    }
}
