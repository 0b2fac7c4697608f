/*
 * Base for bubbles tagged with a super type that changes their art and how they react when a super
 * pops them. Setting MySuperType swaps the art, with the chomp art as the fallback, and spawning
 * resets the art to the chomp art. A touch pops the bubble only when the touching bubble sits in
 * one of its six neighbor cells. PopBySuper records in IgnoreEffect whether the super's effect
 * should be skipped, then hands on to the base pop.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class SuperPowerModifierBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField]
        private GameObject artPrefabChomp;
        [SerializeField]
        private GameObject artPrefabSplit;
        [SerializeField]
        private GameObject artPrefabLine;
        [SerializeField]
        private GameObject artPrefabBounce;

        private SuperType m_mySuperType;
        private bool m_ignoreEffect;
        private bool m_pachinkoBubble = true;

        /// <summary>
        /// Reused buffer that GetNeighborIndices fills on each touch check.
        /// </summary>
        private GridPosition[] neighborIndices = new GridPosition[] {new GridPosition(), new GridPosition(),
                                                                       new GridPosition(), new GridPosition(),
                                                                       new GridPosition(), new GridPosition() };

        public SuperType MySuperType
        {
            get { return m_mySuperType; }
            set
            {
                m_mySuperType = value;
                switch (m_mySuperType)
                {
                    case SuperType.BounceChomp:
                        SetArt(artPrefabBounce, artPlacement);
                        break;
                    case SuperType.LineChomp:
                        SetArt(artPrefabLine, artPlacement);
                        break;
                    case SuperType.SplitChomp:
                        SetArt(artPrefabSplit, artPlacement);
                        break;
                    // Any type other than bounce, line or split, including chomp, uses the chomp
                    // art.
                    default:
                        SetArt(artPrefabChomp, artPlacement);
                        break;
                }
            }
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt(artPrefabChomp, artPlacement);
        }

        public override void OnDespawn()
        {
            // Cleared on despawn so a reused bubble starts without the flag.
            IgnoreEffect = false;
            base.OnDespawn();
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (isPoppable == false)
            {
                return;
            }

            bool bubbleIsInNeighbour = false;
            board.GetNeighborIndices(col, row, neighborIndices);
            foreach (GridPosition neighbour in neighborIndices)
            {
                if (bubble.col == neighbour.col && bubble.row == neighbour.row)
                {
                    bubbleIsInNeighbour = true;
                }
            }

            if (bubbleIsInNeighbour == true)
            {
                Pop();
            }
        }

        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
        {
            // Popped or dropped bubbles ignore further super pops.
            if (isPopped || isDropped)
                return;

            // IgnoreEffect is true unless the pop came from a magic bubble trigger or from a split
            // chomp or squash super. Example: a line chomp pop without the magic flag sets it to
            // true.
            bool ignoreEffect = true;

            if (isMagicBubbleTrigger)
                ignoreEffect = false;

            switch (whichSuper)
            {
                case ((int)SuperType.SplitChomp):
                case ((int)SuperType.Squash):
                    ignoreEffect = false;
                    break;
                default:
                    break;
            }

            IgnoreEffect = ignoreEffect;

            base.PopBySuper(whichSuper, isMagicBubbleTrigger);
        }

        public bool IgnoreEffect
        {
            get { return m_ignoreEffect; }
            protected set { m_ignoreEffect = value; }
        }

        /// <summary>
        /// Defaults to true and can be set from outside.
        /// </summary>
        public override bool PopAfterDropConditionOverride
        {
            get { return m_pachinkoBubble; }
            set { m_pachinkoBubble = value; }
        }
    }
}
