/*
 * A board bubble that sets up its own art when it spawns. Its lock count is 1 once spawning ends,
 * and a super pop clears it to 0 before the base pop runs.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class CatMatBubble : BaseBubble
    {
#region Field

        [SerializeField] private GameObject artPrefab;

#endregion

#region BaseBubble Overrides

        public override void OnSpawn()
        {
            SetArt(artPrefab, artPlacement);
            base.OnSpawn();
            m_lockCount = 1;
        }

        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger){
            m_lockCount = 0;
            base.PopBySuper(whichSuper, isMagicBubbleTrigger);
        }

        #endregion

    }

}
