/*
 * Each frame, the whole regen periods elapsed since heartTimerStart are credited as hearts, the
 * start moves forward by exactly those periods, and the seconds left until the next heart are
 * published in timeLeftInSecs. Moving the start keeps the leftover part of a period counting
 * toward the next heart.
 */
using System;
using UnityEngine;

namespace QuameVio.Emoji
{
    // Gives back one heart every heart-regen period (A/B value, 600 s by default) up to the refill limit.
    public class HeartReplenishTimer : MonoBehaviour
    {
        public PlayerData playerData
        {
            get { return SaveService.Instance.playerData; }
        }

        public int timeLeftInSecs { get; private set; }

        private void Update()
        {
            PlayerData data = playerData;
            int regenTime = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartRegenTime);
            // At or above the limit nothing is credited, heartTimerStart is left unchanged, and
            // the countdown shows one full period.
            if (data.hearts >= data.heartsRefillLimit)
            {
                timeLeftInSecs = regenTime;
                return;
            }
            double elapsed = (DateTimeOffset.Now - data.heartTimerStart).TotalSeconds;
            int earned = (int)(elapsed / regenTime);
            if (earned > 0)
            {
                data.hearts = Mathf.Min(data.hearts + earned, data.heartsRefillLimit);
                // Example with a 600 s period and 1500 s elapsed: 2 hearts are earned, the start
                // moves 1200 s later, 300 s remain, and the countdown shows 300. The start
                // advances by every earned period even when the heart count was capped.
                data.heartTimerStart = data.heartTimerStart.AddSeconds(earned * regenTime);
                elapsed -= earned * regenTime;
                SaveService.Instance.Save(false);
            }
            timeLeftInSecs = Mathf.CeilToInt(regenTime - (float)elapsed);
        }
    }
}
