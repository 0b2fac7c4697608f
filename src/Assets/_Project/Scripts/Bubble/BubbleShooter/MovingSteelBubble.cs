/*
 * Steel piece on layer 2 that rides over normal bubbles, locks the layer-0 bubble beneath it, and
 * pops when that bubble pops. At each turn end, the first instance to run in a frame moves every
 * moving steel piece at once. It plans each move from the starting positions, lifts all the pieces
 * off the board, then places each one in its target cell and starts the matching animation. Static
 * caches hold the board and the pieces only during that update.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace QuameVio.BubbleShooter
{
	public class MovingSteelBubble : BaseBubble, IHandleTurnStart, IHandleTurnEnd
	{
		public enum Direction
		{
			left,
			right
		}

		[SerializeField]
		private GameObject artPrefab;

		private const int LAYER = 2;
		public override int layer { get { return LAYER; } }
		protected int baseLayer { get { return base.layer; } }

	    public override void OnSpawn()
	    {
		    base.OnSpawn();
			SetArt(artPrefab, artPlacement);
		    affectedBubble = null;
		    movingSteelAnimator = GetComponentInChildren<Animator>();
		    // The animator is set to face left with pending turn and move triggers cleared, so
		    // triggers left from earlier play are not fired.
		    if (movingSteelAnimator != null)
		    {
				movingSteelAnimator = GetComponentInChildren<Animator>();
				movingSteelAnimator.SetBool("IsFacingRight", false);
				movingSteelAnimator.ResetTrigger("TurnAround");
				movingSteelAnimator.ResetTrigger("Move");
				movingSteelAnimator.SetTrigger("Reset");
			}
		}

	    public override void OnDespawn()
	    {
		    affectedBubble = null;
		    disableAnimatorOnHide = false;
		    base.OnDespawn();
	    }

	    protected override Dictionary<string, string> KeyAndPropertyNameMapping()
	    {
		    Dictionary<string, string> propertyDictionary = base.KeyAndPropertyNameMapping();
		    // Adds a "direction" key resolved to this property's name, alongside the base
		    // mappings.
		    propertyDictionary.Add("direction", PropertyHelper<MovingSteelBubble>.GetProperty(x => x.direction).Name);
		    return propertyDictionary;
	    }

	    [SerializeField]
		private Transform arrow;

		public Animator movingSteelAnimator;

		/// <summary>
		/// A new value first releases the old bubble (unsubscribe, unlock), then locks and
		/// subscribes the new one, so at most one bubble is held; null only releases.
		/// </summary>
		private IBubble affectedBubble
		{
			get
			{
				return m_affectedBubble;
			}
			set
			{
				if (m_affectedBubble != null)
				{
					m_affectedBubble.PopEvent -= OnAffectedBubblePopped;
					m_affectedBubble.RemoveLock(false);
				}

				m_affectedBubble = value;

				if (m_affectedBubble != null)
				{
					m_affectedBubble.AddLock();
					m_affectedBubble.PopEvent += OnAffectedBubblePopped;
	            }
	        }
		}
        private IBubble m_affectedBubble;

		public override void Drop()
		{
			base.Drop();
		}

		/// <summary>
		/// The steel pops along with the bubble it sits on, then releases it.
		/// </summary>
		private void OnAffectedBubblePopped(IBubble bubble)
		{
			Pop();
			affectedBubble = null;
		}

	    private int turnCount;
		public virtual Direction direction {
			get {
				return m_direction;
			}
		    set {
			    m_direction = value;
		    }
		}
		private Direction m_direction = Direction.right;

	    private static Board cachedBoard;
		private static int lastUpdated = -1;
	    private static Dictionary<int, MovingSteelBubble> cachedMovingSteelBubbles;

		public virtual void OnTurnStart() {
			// Binds to the layer-0 bubble in the same cell, releasing whatever the previous turn
			// held.
			affectedBubble = board.GetCell(col, row, 0);
		}

		public virtual void OnTurnEnd() {
		    if (isPopped || isDropped) return;

		    turnCount++;

		    // The frame-number guard means only the first steel piece reaching turn end in a frame
		    // runs the shared update.
		    if (Time.frameCount != lastUpdated)
		    {
				UpdateAllMovingSteelBubble(board);
				lastUpdated = Time.frameCount;
			}			
		}

		protected virtual void UpdateAllMovingSteelBubble(Board board)
		{
			cachedBoard = board;
			List<IBubble> movableBubbleList = board.GetCells(2);

		    cachedMovingSteelBubbles = new Dictionary<int, MovingSteelBubble>();
			foreach (IBubble bubble in movableBubbleList)
			{
				if (bubble as MovingSteelBubble != null)
				{
					cachedMovingSteelBubbles.Add(BaseGrid<IBubble>.GetOneDimensionalIndex(bubble.col, bubble.row, board.colCount), bubble as MovingSteelBubble);
				}
			}

		    // Move codes: 0 turn in place, 1 step right, 2 step left, 3 bounce. All codes are
		    // decided before any piece moves, so dictionary order does not change the result.
		    Dictionary<MovingSteelBubble, int> moveDirectionDictionary = new Dictionary<MovingSteelBubble, int>();
		    foreach(KeyValuePair<int, MovingSteelBubble> pair in cachedMovingSteelBubbles)
			{
				MovingSteelBubble bubble = pair.Value;

				if (bubble.direction == Direction.right)
				{
					if (HasEmptySpot(bubble.col + 1, bubble.row))
					{
						// Two pieces facing each other across one cell would claim the same cell,
						// so both bounce. Example: one at column 3 facing right and one at column
						// 5 facing left, with a normal bubble at column 4, both get code 3.
						if (HasMovingSteelAtThisGridWithDirection(bubble.col+2,bubble.row,Direction.left))
						{
							moveDirectionDictionary.Add(bubble, 3);
						}
						else
						{
							moveDirectionDictionary.Add(bubble, 1);
						}
					}
					else
					{
						moveDirectionDictionary.Add(bubble, 0);
					}
				}
				else
				{
					if (HasEmptySpot(bubble.col - 1, bubble.row))
					{
						if (HasMovingSteelAtThisGridWithDirection(bubble.col-2,bubble.row,Direction.right))
						{
							moveDirectionDictionary.Add(bubble, 3);
						}
						else
						{
							moveDirectionDictionary.Add(bubble, 2);
						}
					}
					else
					{
						moveDirectionDictionary.Add(bubble, 0);
					}
				}
			}

		    // Every piece is lifted first, so SetCell below never meets a steel piece that is
		    // itself about to leave its cell.
		    foreach (KeyValuePair<int, MovingSteelBubble> pair in cachedMovingSteelBubbles)
		    {
			    MovingSteelBubble bubble = pair.Value;
			    board.RemoveCell(bubble.col, bubble.row, bubble.layer);
		    }

		    foreach (KeyValuePair<int, MovingSteelBubble> pair in cachedMovingSteelBubbles)
		    {
			    MovingSteelBubble bubble = pair.Value;
			    int index = pair.Key;
			    // The key encodes the starting cell; with 10 columns, key 23 decodes to column 3,
			    // row 2.
			    int col = index % board.colCount;
			    int row = index / board.colCount;

				bool isRight = moveDirectionDictionary[bubble] == 1;
			    bool onlyMoveLeft = moveDirectionDictionary[bubble] == 2;
			    bool bounce = moveDirectionDictionary[bubble] == 3;

				if (isRight)
				{					
					bubble.direction = Direction.right;
					board.SetCell(bubble.col + 1, bubble.row, bubble, bubble.layer);

					// The view is pinned to the starting cell so the Move coroutine slides it
					// toward the new one.
					bubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
					bubble.MoveRight();
				}
				else if(onlyMoveLeft)
				{
					bubble.direction = Direction.left;
					board.SetCell(bubble.col - 1, bubble.row, bubble, bubble.layer);

					bubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
					bubble.MoveLeft();
				}
				else
				{
					// Codes 0 and 3 flip the heading and put the piece back in its own cell.
					bubble.direction = bubble.direction == Direction.right ? Direction.left : Direction.right;
					board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
					if(bounce)
					{
						bubble.Bounce();
					}
					else
					{
						bubble.Turn();
					}					
				}
			}

			cachedBoard = null;
			cachedMovingSteelBubbles = null;
		}

		/// <summary>
		/// True only when the cell holds a normal-type bubble that is not dropped, popped or
		/// scheduled, and no moving steel piece sits at that index, so steel only steps onto live
		/// normal bubbles.
		/// </summary>
		private static bool HasEmptySpot(int col, int row)
		{
			IBubble bubble = cachedBoard.GetCell(col, row);
			IBubble movingSteelBubble = null;
			int index = BaseGrid<IBubble>.GetOneDimensionalIndex(col,row,cachedBoard.colCount);
			if(cachedMovingSteelBubbles.ContainsKey(index))
			{
				movingSteelBubble = cachedMovingSteelBubbles[index];
			}
			return bubble != null && bubble.bubbleType == BubbleType.normal && !bubble.isDropped && !bubble.isPopped && !bubble.isScheduledToPop && movingSteelBubble == null;
		}

		private static bool HasMovingSteelAtThisGridWithDirection(int col, int row, Direction direction)
		{
			MovingSteelBubble movingSteelBubble = null;
			int index = BaseGrid<IBubble>.GetOneDimensionalIndex(col,row,cachedBoard.colCount);
			if(cachedMovingSteelBubbles.ContainsKey(index))
			{
				movingSteelBubble = cachedMovingSteelBubbles[index];
			}
			return movingSteelBubble != null && movingSteelBubble.direction == direction;
		}

		public void MoveRight()
		{
			if (movingSteelAnimator != null)
			{
				movingSteelAnimator.SetBool("IsFacingRight", true);
				movingSteelAnimator.SetTrigger("Move");
			}
			StartCoroutine(Move(true));
		}

		public void MoveLeft()
		{
			if (movingSteelAnimator != null)
			{
				movingSteelAnimator.SetBool("IsFacingRight", false);
				movingSteelAnimator.SetTrigger("Move");
			}
			StartCoroutine(Move(false));
		}

		/// <summary>
		/// Without an animator the piece snaps to its cell. Otherwise, after each frame it records
		/// the first animator state seen and a speed of one cell width (two radii) over that
		/// state's length, signed by direction. It slides along world x until the state changes,
		/// then snaps to the cell. Example: radius 0.5 and a 0.25 s state give 4 units per second.
		/// </summary>
		protected virtual IEnumerator Move(bool moveRight)
		{
			float? speed = null;
			int? stateHash = null;
			AnimatorStateInfo currentState;

			if (movingSteelAnimator == null)
			{
				gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
				yield break;
			}

			do
			{
				yield return null;

				currentState = movingSteelAnimator.GetCurrentAnimatorStateInfo(0);
				if (stateHash == null)
				{
					stateHash = currentState.fullPathHash;
				}

				if (speed == null)
				{
					speed = (board.cellRadius * 2f / currentState.length) * (moveRight ? 1f : -1f);
				}

				gameObject.transform.position += Vector3.right * speed.Value * Time.deltaTime;
			} while (currentState.fullPathHash == stateHash.Value);

			gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
		}

		public virtual void Turn()
		{
			if (movingSteelAnimator != null)
			{
				// Facing follows the direction the update has already flipped.
				movingSteelAnimator.SetBool("IsFacingRight", direction == Direction.right ? true : false);
				movingSteelAnimator.SetTrigger("TurnAround");
			}
		}

		public virtual void Bounce()
		{
			if (movingSteelAnimator != null)
			{
				movingSteelAnimator.SetBool("IsFacingRight", direction == Direction.right ? true : false);
				movingSteelAnimator.SetTrigger("Bounce");
			}
		}
	}
}
