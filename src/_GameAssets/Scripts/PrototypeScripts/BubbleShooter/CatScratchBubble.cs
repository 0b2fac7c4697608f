/*
 * A bubble that, when activated, clears its own row and the row above it. Every cell in those rows
 * plays a scratch effect after a random delay of up to one second. Each other live bubble there is
 * scheduled to pop 0.3 seconds after its cell's effect. It then schedules its own pop and runs the
 * base activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class CatScratchBubble : BaseBubble
    {
#region Fields

        [SerializeField] private GameObject artPrefab;
        [SerializeField] protected GameObject scratchEffectPrefab;

#endregion

#region IBubble Overrides

        public override void Activate()
        {
            for (int row = this.row - 1; row <= this.row; row++)
            {
                // Even rows hold colCount cells and odd rows one fewer. For example, with colCount
                // 10, row 4 has 10 columns and row 5 has 9.
                int cols = row % 2 == 0 ? board.colCount : board.colCount - 1;
                // Rows before board.firstOccupiedRow are skipped. When this.row - 1 lies before
                // it, only this bubble's own row is scratched.
                if (row >= board.firstOccupiedRow)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        float scratchDelay = Random.Range(0.0f, 1f);
                        StartCoroutine(PlayScratchEffect(scratchDelay, col, row));
                        IBubble bubble = board.GetCell(col, row, 0);
                        if (bubble != null && !bubble.isPopped && !bubble.isDropped && !bubble.isScheduledToPop && bubble != this)
                        {
                            bubble.SchedulePop(scratchDelay + 0.3f, false);
                        }
                    }
                }
            }
        
            // To prevent cleanup
            SchedulePop(0, false);
            base.Activate();
        }

        private IEnumerator PlayScratchEffect(float delay, int col, int row)
        {
            float elapsedTime = 0.0f;
            // Adds up frame time until the delay has passed, so the effect starts on the first
            // frame after the delay.
            while (elapsedTime < delay)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
            }
            
            GameObject scratchEffect = PoolManager.GetInstance(scratchEffectPrefab);
            scratchEffect.transform.parent = board.bubbleContainer;
            scratchEffect.transform.localPosition = board.GetPositionOnBoard(col, row);
            scratchEffect.transform.localScale = Vector3.one;
            scratchEffect.transform.localRotation = Quaternion.identity;

            // Sets the effect's ParticleEffectPoolable flags and then lets it go; this coroutine
            // keeps no handle to it and never pools it itself.
            var effectPoolable = scratchEffect.GetComponent<ParticleEffectPoolable>();
            effectPoolable.autoDestroy = true;
            effectPoolable.poolOnDestroy = true;

            ParticleSystem particleSystem = scratchEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt(artPrefab, artPlacement);
        }

#endregion
    }

}
