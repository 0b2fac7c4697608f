/*
 * Runs a blast bubble that flies to a touch point and clears hexagonal rings around the cell under
 * that point. LateUpdate checks for arrival at EndPosition's height, then raises the activate
 * event and sets isDone. Activate pops the origin cell at once and collects each ring out to
 * radius-1 into its own set. It schedules each ring further out to pop later, then schedules this
 * bubble's own pop.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
	public class SuperBlastBubble : BaseBubble, IFlyToTouchLocation, IDontLandOnBoard
	{
		[SerializeField] private GameObject artPrefab;

		[SerializeField]
		private int m_radius;
		/// <summary>
		/// Setting the radius re-applies the art.
		/// </summary>
		public int radius
		{
			get
			{
				return m_radius;
			}
			set
			{
				m_radius = value;
				SetArt();
			}
		}

		[SerializeField]
		private float m_startDelay = 0.25f;
		
		[SerializeField]
		private float m_intervalDelay = 0.25f;

		/// <summary>
		/// Target used until EndPosition is assigned.
		/// </summary>
		private Vector3 m_endPosition = new Vector3(0f, 100f, 0f);

		private bool m_isDone;

		#region Inherited methods

		public override void OnSpawn ()
		{
			base.OnSpawn ();

			SetArt ();
		}

		private void SetArt ()
		{
			SetArt (artPrefab, artPlacement);
		}

		public override void Activate ()
		{
			// Clear Art
			bubbleArt.transform.localScale = new Vector3 (0f, 0f, 0f);

			// Create empty sets of levels
			Dictionary<int, HashSet<IBubble>> activationByLevel = new Dictionary<int, HashSet<IBubble>> ();

			// Keys run from 0 to radius-1. Key 0 stays empty because the origin cell is handled
			// directly below with no delay, and a radius of 0 or 1 leaves only the origin.
			for (int i = 0; i < radius; i++)
			{
				activationByLevel.Add (i, new HashSet<IBubble> ());
			}

			// Level 0
			GridPosition originPosition = board.GetIndexFromWorldPoint (new Vector2 (EndPosition.x, EndPosition.y));

			List<IBubble> originCell = board.GetCells(originPosition);
			if (originCell != null && originCell.Count > 0)
			{
				for (int i = 0; i < originCell.Count; i++)
				{
                    var ghost = originCell[i] as ChampionshipModeGhost;
                    if (ghost != null)
				    {
				        // Ghosts are force-popped only when outside their house and vulnerable;
				        // every other bubble gets a super pop with id 3.
				        if (!ghost.IsInHouse && ghost.IsVulnerable)
				        {
                            ghost.ForcePop();
				        }
				    }
				    else
                    {
                        originCell[i].SchedulePopBySuper(0f, false, 3, false);
					}
				}
			}

			HexDirection[] ringDirections = new HexDirection[] {
				HexDirection.topLeft,
				HexDirection.left,
				HexDirection.bottomLeft,
				HexDirection.bottomRight,
				HexDirection.right,
				HexDirection.topRight
			};

			// Now do our surrounding levels, walking each ring around the origin
			for (int level = 1; level < radius; level++)
			{
				HashSet<IBubble> levelSet = activationByLevel[level];

				// The ring walk starts level steps to the right of the origin, then takes level
				// steps in each of the six directions. It visits 6·level cells and ends back at
				// the start, so level 2 covers 12 cells.
				GridPosition ringStart = Board.GetNeighborIndex (originPosition.col, originPosition.row, HexDirection.right, level);
				GridPosition current = ringStart;

				foreach (HexDirection direction in ringDirections)
				{
					for (int step = 0; step < level; step++)
					{
						current = Board.GetNeighborIndex (current, direction, 1);

						int maxCol = row % 2 == 0 ? board.colCount : board.colCount - 1;
						if (current.col > maxCol)
						{
							continue;
						}

						List<IBubble> cell = board.GetCells (current.col, current.row);

						if (cell != null && cell.Count > 0)
						{
							foreach (IBubble bubble in cell)
							{
								// Ghosts are added before the state checks, so they stay even when
								// already popped, pending or dropped; the HashSet keeps any bubble
								// from being added twice.
								if (bubble as ChampionshipModeGhost != null)
								{
									levelSet.Add (bubble);
								}

								if (bubble == null || bubble.isScheduledToPop || bubble.isPopped || bubble.isDropped)
								{
									continue;
								}

								levelSet.Add (bubble);
							}
						}
					}
				}
			}

			// And on to booms...
			foreach (KeyValuePair<int, HashSet<IBubble>> pair in activationByLevel)
			{
				int activationLevel = pair.Key;
				HashSet<IBubble> levelSet = pair.Value;

				foreach (IBubble bubble in levelSet)
				{
                    var ghost = bubble as ChampionshipModeGhost;
                    if (ghost != null)
				    {
				        if (!ghost.IsInHouse && ghost.IsVulnerable)
				        {
				            ghost.ForcePop();
				        }
				    }
                    else
                    {
                        // The delay grows by ring: with the defaults, ring 1 goes at 0.5 s and
                        // ring 2 at 0.75 s.
                        bubble.SchedulePopBySuper(m_intervalDelay * activationLevel + m_startDelay, false, 3, false);
					}
				}
			}

			SchedulePop (0f, false);
			
			base.Activate ();
		}
		#endregion

		#region IFlyToTouchLocation implementation

		public Vector3 EndPosition
		{
			get { return m_endPosition; }
			set { m_endPosition = new Vector3(value.x, value.y, value.z); }
		}
		#endregion

		private void LateUpdate ()
		{
			// Arrival is judged on height alone, within 0.01 units; the event is raised and isDone
			// set on each frame this holds.
			if (Mathf.Abs(transform.position.y - EndPosition.y) <= 0.01f)
			{
				RaiseActivateEvent ();

				isDone = true;
			}
		}

		#region IDontLandOnBoard implementation

		public bool isDone
		{
			get { return m_isDone; }
			set { m_isDone = value; }
		}

		#endregion
	}
}
