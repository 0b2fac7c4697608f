/*
 * Bubble whose color steps through a shuffled list, skipping colors no longer on the board. A
 * static cache of board colors is refreshed at turn start and shared by all instances. The color
 * setter drives the art's Animator and a morph sound whose id is also static. OnTurnStart advances
 * the color once on the first turn, and OnTurnEnd advances it each turn unless the bubble is
 * paused or out of play. OnSpawn resets the index and turn count but keeps any sequence already
 * shuffled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class MorphBubble : BaseBubble, IHandleTurnEnd, IHandleTurnStart
	{
		[SerializeField]
		private GameObject artPrefab;

		[SerializeField]
		private AudioClip morphSfx;

	    public override BubbleColorMask bubbleColorMask
	    {
		    get
		    {
			    return base.bubbleColorMask;
		    }
		    set
		    {
				BubbleColorMask lastBubbleColorMask = base.bubbleColorMask;
				base.bubbleColorMask = value;
				
			    if (bubbleArt)
			    {
				    Animator animator = bubbleArt.GetComponent<Animator>();
				    // Animator "Color" values: red 1, yellow 2, green 3, purple 4, blue 5, pink 6,
				    // and 0 for any other mask.
				    int colorIndex=0;
				    if (base.bubbleColorMask == BubbleColorMask.red)
				    {
					    colorIndex = 1;
				    }
				    else if (base.bubbleColorMask == BubbleColorMask.yellow)
				    {
					    colorIndex = 2;
				    }
				    else if (base.bubbleColorMask == BubbleColorMask.green)
				    {
					    colorIndex = 3;
				    }
				    else if (base.bubbleColorMask == BubbleColorMask.purple)
				    {
					    colorIndex = 4;
				    }
				    else if (base.bubbleColorMask == BubbleColorMask.blue)
				    {
					    colorIndex = 5;
				    }
				    else if (base.bubbleColorMask == BubbleColorMask.pink)
				    {
					    colorIndex = 6;
				    }
				    animator.SetInteger("Color",colorIndex);

				    if (base.bubbleColorMask != lastBubbleColorMask && morphSfx != null)
				    {
					    // The id is shared by every morph bubble, so a new sound starts only when
					    // none has played yet or the last one has finished, which keeps
					    // simultaneous morphs from stacking the clip.
					    if (morphSfxId == null)
					    {
						    morphSfxId = AudioManager.instance.PlaySoundEffect(morphSfx);
					    }
					    else if (!AudioManager.instance.IsSoundEffectPlaying(morphSfxId.Value))
					    {
						    morphSfxId = AudioManager.instance.PlaySoundEffect(morphSfx);
					    }
				    }
			    }
		    }
	    }
		private static int? morphSfxId;

	    private int currentColorIndex = 0;
	    private List<BubbleColorMask> colorSequence = null;
	    private int turnCount = 0;
	    public bool isPaused = false;

		private static int lastUpdated = -1;
	    private static BubbleColorMask[] cachedBubbleColorsOnBoard;

		public override void OnSpawn()
	    {
		    SetArt(artPrefab, artPlacement);
		    currentColorIndex = 0;
		    turnCount = 0;
			base.OnSpawn();
	    }

	    public virtual void OnTurnEnd()
	    {
		    if (isDropped || isScheduledToPop || isPopped || !isPoppable) return;
		    if (!isPaused)
		    {
			    NextColor();
		    }
	    }

	    public void OnTurnStart()
	    {
		    turnCount++;
		    // The cache refreshes when this bubble's turn count differs from the last recorded
		    // one, so bubbles on the same count reuse one board scan.
		    if(turnCount != lastUpdated)
		    {
				cachedBubbleColorsOnBoard = board.GetBubbleColorsOnBoard();
				lastUpdated = turnCount;
			}
		    if (turnCount == 1 && !isPaused)
		    {
			    NextColor();
		    }
	    }

	    private void SetSequence()
	    {
		    // Builds from the level's color list, or from the cached board colors when that list
		    // is empty, then shuffles in place; the integer Random.Range excludes its upper bound,
		    // so slot i swaps with a slot from i to the end.
		    colorSequence = new List<BubbleColorMask>(board.levelBubbleColors.Length > 0 ? board.levelBubbleColors : cachedBubbleColorsOnBoard);
		    for (int i = 0; i < colorSequence.Count; i++)
		    {
			    var temp = colorSequence[i];
			    int randomIndex = UnityEngine.Random.Range(i, colorSequence.Count);
			    colorSequence[i] = colorSequence[randomIndex];
			    colorSequence[randomIndex] = temp;
		    }
	    }

	    private BubbleColorMask GetNextColor()
	    {
		    HashSet<BubbleColorMask> levelAvailableColors = new HashSet<BubbleColorMask>(cachedBubbleColorsOnBoard);
		    if (levelAvailableColors.Count == 0) return bubbleColorMask;

		    // Steps cyclically past colors absent from the board. Example: with sequence blue,
		    // red, green at index 0 and only green present, it visits red, then green, and returns
		    // green.
		    do
		    {
			    currentColorIndex = (currentColorIndex + 1) % colorSequence.Count;
		    } while (!levelAvailableColors.Contains(colorSequence[currentColorIndex]));

		    return colorSequence[currentColorIndex];
	    }

	    private void NextColor()
	    {
		    if (colorSequence == null)
		    {
			    SetSequence();
		    }
		    bubbleColorMask = GetNextColor();
	    }
    }
}
