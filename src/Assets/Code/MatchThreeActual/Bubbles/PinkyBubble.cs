using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using DG.Tweening;

namespace QuameVio.Emoji {
	/// <summary>
	/// Pinkie Pie is the name of the bubble that destroy anything that is in front of her except anchors.
	/// 
	/// Required Art - Name (suffix of Left and Right):
	/// * (M_) PinkyBubble
	/// </summary>
	public class PinkyBubble : MovingSteelBubble, IHandleBubbleTouchBeforeActivation, IHandleBubblePop {
		/// <summary>
		/// The board layer these bubbles live on. UpdateAllMovingSteelBubble reads the same layer
		/// to find every moving bubble.
		/// </summary>
		const int LAYER = 2;

		GameObject m_leftArtwork;
		GameObject m_rightArtwork;

		[SerializeField]
		GameObject artPrefabLeft;

		[SerializeField]
		GameObject artPrefabRight;

		public PinkyBubble() {
		}
		
		public override int layer{
			get{
				return baseLayer;
			}
		}
		
		/// <summary>
		/// Always floating, so a Pinky never counts as an anchor in the row check of
		/// PopIfLastBubble, even in its own row.
		/// </summary>
		public override bool isFloating{
			get{
				return true;
			}
		}
		
		public override void OnSpawn() {
			base.OnSpawn();

			layer = LAYER;
			CreateBubbleArt();

			affectedBubble = null;
			
			
		}
		
		public override void OnDespawn() {
			affectedBubble = null;
			disableAnimatorOnHide = false;
			base.OnDespawn();
		}
		#region Implement ISaveable
		protected override Dictionary<string, string> KeyAndPropertyNameMapping() {
			return base.KeyAndPropertyNameMapping();
		}
		#endregion

		IBubble m_affectedBubble;
		/// <summary>
		/// Holds at most one locked bubble. The setter unlocks and unsubscribes the old one before
		/// locking the new one, and null releases it; spawn, despawn and Pop assign null for that
		/// reason.
		/// </summary>
		IBubble affectedBubble {
			get {
				return m_affectedBubble;
			}
			set {
				if(m_affectedBubble != null) {
					m_affectedBubble.PopEvent -= OnAffectedBubblePopped;
					m_affectedBubble.RemoveLock();
				}
				m_affectedBubble = value;
				if(m_affectedBubble != null) {
					m_affectedBubble.AddLock();
					m_affectedBubble.PopEvent += OnAffectedBubblePopped;
				}
			}
		}
		
		#region Implement on dropping, move with the bubble it is holding
		
		/// <summary>
		/// Never falls. Dropping pops it instead, which also frees the held bubble.
		/// </summary>
		public override void Drop() {
			Pop();
		}

		/// <summary>
		/// Pop already clears affectedBubble, so this assignment is then a no-op.
		/// </summary>
		void OnAffectedBubblePopped(IBubble bubble) {
			Pop();
			affectedBubble = null;
		}

		/// <summary>
		/// Gets or sets the direction.  
		/// 	- (false, true) -> might cause more than 1 Pinky units (of the same side) to be on the same grid cell.
		/// 
		/// 			row = 0		|| row != 0
		/// [bubble] [bubble]   	||                 [bubble]
		/// 		[bubble]		||[bubble] [bubble] 
		///							||        [bubble] row = N
		/// </summary>
		public override Direction direction {
			get {
				return base.direction;
			}
			set {
				base.direction = value;

				// Both artworks must exist before the toggle below dereferences them.
				CreateBubbleArt();

				// Resync Art
				if(direction == Direction.left) {
					m_leftArtwork.gameObject.SetActive(true);
					m_rightArtwork.gameObject.SetActive(false);
					// Copies the other side's sorting order so that switching sides keeps the same
					// draw order.
					m_leftArtwork.GetComponent<SortingOrder>().sortingOrder = m_rightArtwork.GetComponent<SortingOrder>().sortingOrder;
					bubbleArt = m_leftArtwork;
				}
				else {
					m_leftArtwork.gameObject.SetActive(false);
					m_rightArtwork.gameObject.SetActive(true);
					m_rightArtwork.GetComponent<SortingOrder>().sortingOrder = m_leftArtwork.GetComponent<SortingOrder>().sortingOrder;
					bubbleArt = m_rightArtwork;
				}
			}
		}
		
		#endregion on dropping, move with the bubble it is holding
		
		#region Implement on Turn Start Listener (Move) & Lock on top most bubble
		
		public override void OnTurnStart () {
			// Re-locks every turn onto the layer 0 bubble in its own cell; the setter releases
			// last turn's bubble first.
			affectedBubble = board.GetCell(col, row, 0);
		}
		
		#endregion Implement on Turn Start Listener
		
		#region Implement Pop
		
		public override void Pop() {
			affectedBubble = null;
			
			base.Pop();
		}
		
		public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger) {
			// Forwarded before Pop, because Pop clears affectedBubble and the held bubble would
			// otherwise be missed.
			if(affectedBubble != null) {
				affectedBubble.PopBySuper(whichSuper, isMagicBubbleTrigger);
			}
			RemoveLock(true);
			Pop();
		}
		
		#endregion Implement Pop
		#region Implement at the end of turn
		public override void OnTurnEnd() {
			base.OnTurnEnd();
			PopIfLastBubble();
		}
		
		void PopIfLastBubble() {
			// Example: a Pinky on row 7 with lastOccupiedRow 7 pops unless that row holds a
			// non-floating bubble. With lastOccupiedRow 6 it pops at once.
			if(board.lastOccupiedRow > row) { // ie does not reach the water yet
				return;
			}
			else if(board.lastOccupiedRow == row) { // ie could touch the water
				for(int i=0; i<board.colCount; i++) { // check if there are anchors blocking
					List<IBubble> cells = board.GetCells(i, row);
					if(cells != null && cells.Count > 0) {
						foreach(IBubble cell in cells) {
							if(!cell.isFloating) {
								return;
							}
						}
					}
				}
			}
			
			Pop();	
		}
		#endregion
		#region override layer 3 bubble (moving steel bubble) movements

		protected override IEnumerator Move(bool moveRight) {
			// Lerps from wherever the bubble sits to its grid cell over one second. The last step
			// stops short of t = 1, so the position is snapped afterwards.
			Vector3 startPos = gameObject.transform.localPosition;
			Vector3 endPos = board.GetPositionOnBoard(col, row);
			float duration = 0;
            const float startDuration = 1f;
			do {
				yield return new WaitForEndOfFrame();
				gameObject.transform.localPosition = Vector3.Lerp(startPos, endPos, duration/startDuration);
				duration += Time.deltaTime;
			} while(duration < startDuration);
			gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
		}

		#endregion
		
		#region Implement turn
		
		public override void Turn() {
			direction = direction == Direction.left ? Direction.right : Direction.left;
		}
		/// <summary>
		/// Badly named. It is like turn, but it turns back (facing the same grid)
		/// </summary>
		public override void Bounce() {
			// The same flip as Turn.
			direction = direction == Direction.left ? Direction.right : Direction.left;
		}
		
		#endregion Implement turn
		
		#region Implement IHandleBubbleTouchBeforeActivation
		
		/// <summary>
		/// 	[OPTIONAL] Handle bubble touch before gel is activated by anchor(s).
		/// 
		/// 	Typically, this is not needed by most bubbles unless it needs to handle the 
		/// 	untouched bubble.  Example of use cases include
		/// 	(1) [Floating] a bubble sits on top of another bubble and when the bubble is 
		/// 		tapped but it does not actually drop (because the support [bubble] below is
		/// 		not tapped), 
		/// 		it may trigger a special behavior (eg pop, spawn something, etc).
		/// 	(2) [Super Bubble] pop specific bubble(s) upon a specific bubble is being tapped.
		/// 		In this case, this loosely be handled by this too.
		/// </summary>
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble) 
		{
			if(bubble.isPopped || bubble.isScheduledToPop) {
				return;
			}
			// Exact type match, so subclasses of these types are not destroyed.
			if(object.ReferenceEquals(bubble.GetType(), typeof(PacColoredBubble)) || object.ReferenceEquals(bubble.GetType(), typeof(ColoredBubble))) {
				// Play sound, destroy bubble,
				if(PacAudioManager.PacInstance != null) {
					AudioManager.instance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("BubbleHitBad"));
				}
				bubble.Launch();
				// Launched, then popped 0.1 seconds later with activation.
				bubble.SchedulePop(0.1f, true);
			}
		}
		#endregion Implement IHandleBubbleTouchBeforeActivation
		
		
		#region Implement set art simultaneously
		
		/// <summary>
		/// Left empty: the art for both directions comes from CreateBubbleArt.
		/// </summary>
		protected override void SetArt(GameObject artPrefab, Transform artPlacement) {
			
		}
		#endregion
		#region Implement IHandleBubblePop
		public void OnBubblePopped(IBubble bubble) {
		}
		
		public void OnBubblePopEnded(IBubble bubble) {
			PopIfLastBubble();
		}
		#endregion
		
		void CreateBubbleArt() {
			// Each side is built once and kept; later calls only fill in a missing side. Both
			// sides get sorting order 100 on the "Board" sorting layer.
			if(m_leftArtwork == null) {
				m_leftArtwork = PoolManager.GetInstance(artPrefabLeft);
				m_leftArtwork.gameObject.transform.parent = artPlacement;
				m_leftArtwork.gameObject.transform.localPosition = Vector3.zero;
				m_leftArtwork.gameObject.transform.localScale = Vector3.one;
				m_leftArtwork.gameObject.transform.localRotation = Quaternion.identity;

				SortingOrder sortingOrder = m_leftArtwork.GetComponent<SortingOrder>();
				if(!sortingOrder) {
					sortingOrder = m_leftArtwork.AddComponent<SortingOrder>();
				}
				sortingOrder.sortingOrder = 100;
				
				SetSortingLayer setSortingLayer = m_leftArtwork.GetComponent<SetSortingLayer>();
				if(!setSortingLayer) {
					setSortingLayer = m_leftArtwork.AddComponent<SetSortingLayer>();
				}
				setSortingLayer.sortingLayer = "Board";
				
				bubbleArt = m_leftArtwork;
			}
			
			if(m_rightArtwork == null) {
				m_rightArtwork = PoolManager.GetInstance(artPrefabRight);
				m_rightArtwork.gameObject.transform.parent = artPlacement;
				m_rightArtwork.gameObject.transform.localPosition = Vector3.zero;
				m_rightArtwork.gameObject.transform.localScale = Vector3.one;
				m_rightArtwork.gameObject.transform.localRotation = Quaternion.identity;

				SortingOrder sortingOrder = m_rightArtwork.GetComponent<SortingOrder>();
				if(!sortingOrder) {
					sortingOrder = m_rightArtwork.AddComponent<SortingOrder>();
				}
				sortingOrder.sortingOrder = 100;

				SetSortingLayer setSortingLayer = m_rightArtwork.GetComponent<SetSortingLayer>();
				if(!setSortingLayer) {
					setSortingLayer = m_rightArtwork.AddComponent<SetSortingLayer>();
				}
				setSortingLayer.sortingLayer = "Board";

				bubbleArt = m_rightArtwork;
			}
		}

		#region Static Methods

		/// <summary>
		/// Updates all pinky bubble, including handling others on the grid.
		/// 
		/// This needs to take account of the emptiness of the board, specifically:
		/// 1. Swap positions between
		/// 	o 2 Left and Right facing
		/// 2. Bounce
		/// 	o Subject is Pinky
		/// 	o Trigger is Empty Spot
		/// 		- Drag along with Pinky
		/// </summary>
		static Dictionary<int, MovingSteelBubble> cachedMovingSteelBubbles;
		/// <summary>
		/// Static so HasEmptySpot and HasPinkyBubbleAtThisGridWithDirection can read the snapshot.
		/// Both fields are valid only during UpdateAllMovingSteelBubble and are cleared at its end.
		/// </summary>
		static Board cachedBoard;

		protected override void UpdateAllMovingSteelBubble (Board board) {
			cachedBoard = board;
			List<IBubble> layer3 = board.GetCells(LAYER);
			// Keyed by one-dimensional cell index. Two moving bubbles on one cell would make Add
			// throw.
			cachedMovingSteelBubbles = new Dictionary<int, MovingSteelBubble>();
			
			foreach(IBubble l3Bubble in layer3) {
				if((l3Bubble as MovingSteelBubble) != null) {
					cachedMovingSteelBubbles.Add(BaseGrid<IBubble>.GetOneDimensionalIndex(l3Bubble.col, l3Bubble.row, board.colCount), l3Bubble as MovingSteelBubble);
				}
			}
			
			// Analyze basic direction foreach cell
			Dictionary<MovingSteelBubble, int> moveType = new Dictionary<MovingSteelBubble, int>();
			
			foreach(KeyValuePair<int, MovingSteelBubble> cell in cachedMovingSteelBubbles) {
				MovingSteelBubble currentBubble = cell.Value;
				
				if(currentBubble == null) {
					continue;
				}
				
				if(currentBubble.direction == Direction.right) {
					// Odd rows hold one fewer usable column. Example with colCount 8: an even-row
					// bubble can step right while col < 7, an odd-row one while col < 6.
					int alignCheck = currentBubble.row % 2 == 0 ? board.colCount - 1 : board.colCount - 2;
					// a) Face Right && Not end of grid && Empty (right-bottom OR right-top) grid
					if(currentBubble.col < alignCheck) {
						if(HasEmptySpot(currentBubble.col + 1, currentBubble.row)) {
							// A bubble two cells ahead facing back would aim for the same empty
							// cell, so this one turns instead. The col + 2 bound keeps the index
							// from wrapping into the next row.
							if(currentBubble.col + 2 < board.colCount && HasPinkyBubbleAtThisGridWithDirection(currentBubble.col + 2, currentBubble.row, Direction.left)) {
								// flip back (a.i)
								currentBubble.Turn();
								moveType.Add(currentBubble, 0);
							}
							else {
								// move right (a.ii)
								moveType.Add(currentBubble, 1);
							}
						}
						else {
							// Bounce back
							currentBubble.Turn();
							moveType.Add(currentBubble, 0);
						}
					}
					else {
						// flip back (b)
						currentBubble.Turn();
						moveType.Add(currentBubble, 0);
					}
				}
				else {
					if(currentBubble.col > 0) {
						if(HasEmptySpot(currentBubble.col - 1, currentBubble.row)) {
							// col > 1 keeps col - 2 from going negative.
							if(currentBubble.col > 1 && HasPinkyBubbleAtThisGridWithDirection(currentBubble.col - 2, currentBubble.row, Direction.right)) {
								// (j.ii)
								currentBubble.Turn();
								moveType.Add(currentBubble, 0);
							}
							else {
								moveType.Add(currentBubble, 2);
							}
						}
						else {
							// bounce back
							currentBubble.Turn();
							moveType.Add(currentBubble, 0);
						}
					}
					else {
						// flip back (c)
						currentBubble.Turn();
						moveType.Add(currentBubble, 0);
					}
				}
			}
			
			// Pass 1 - Empty
			foreach(KeyValuePair<int, MovingSteelBubble> entry in cachedMovingSteelBubbles) {
				// Every moving bubble is lifted off the board first, so a bubble can move into a
				// cell that another one is leaving in this same update.
				MovingSteelBubble bubble = entry.Value;
				if(bubble == null) {
					continue;
				}
				board.RemoveCell(bubble.col, bubble.row, bubble.layer);
			}
			
			// "Pass" 2 - Move or flip (anything that specifically require moving/ not moving, but directional + empty spot check)
			foreach(KeyValuePair<int, MovingSteelBubble> entry in cachedMovingSteelBubbles) {
				MovingSteelBubble bubble = entry.Value;
				if(bubble == null) {
					continue;
				}
				int index = entry.Key;
				// The old cell comes from the cache key: colCount 10 and index 37 give col 7, row
				// 3.
				int col = index % board.colCount;
				int row = index / board.colCount;
				
				bool moveRight = moveType[bubble] == 1;
				bool moveLeft = moveType[bubble] == 2;
				bool bounce = moveType[bubble] == 3;
				
				if(moveRight) { // Slide/ (2)
					bubble.direction = Direction.right;
					board.SetCell(bubble.col + 1, bubble.row, bubble, bubble.layer);
					// Placed at the old cell so the move animates from there to the new one.
					bubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
					bubble.MoveRight();
				}
				else if (moveLeft) { // Slide/ (5)
					bubble.direction = Direction.left;
					board.SetCell(bubble.col - 1, bubble.row, bubble, bubble.layer);
					bubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
					bubble.MoveLeft();
				}
				else { // Bounce back
					bubble.direction = bubble.direction == MovingSteelBubble.Direction.right ? MovingSteelBubble.Direction.left : MovingSteelBubble.Direction.right;
					board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
					if(bounce) {
						bubble.Bounce();
					}
					else {
						bubble.Turn();
					}
				}
			}

			// Released so no board or bubble stays referenced from static fields.
			cachedBoard = null;
			cachedMovingSteelBubbles = null;
		}

		/// <summary>
		/// Only moving steel bubbles count, so a cell holding bubbles on other layers still reads
		/// as empty.
		/// </summary>
		static bool HasEmptySpot(int col, int row) {
			IBubble b = null;
			int i = BaseGrid<IBubble>.GetOneDimensionalIndex(col, row, cachedBoard.colCount);
			if(cachedMovingSteelBubbles.ContainsKey(i)) {
				b = cachedMovingSteelBubbles[i];
			}
			return b == null;
		}

		static bool HasPinkyBubbleAtThisGridWithDirection(int col, int row, Direction direction) {
			MovingSteelBubble b = null;
			int i = BaseGrid<IBubble>.GetOneDimensionalIndex(col, row, cachedBoard.colCount);
			if(cachedMovingSteelBubbles.ContainsKey(i)) {
				b = cachedMovingSteelBubbles[i];
			}
			return b != null && b.direction == direction;
		}

		#endregion
	}
}
