/*
 * Pops a strip of bubbles running upward from this bubble's cell, one row per layer, with each
 * layer's effect and pop delayed a little more than the layer below. Activate collects the cells
 * into the layers map, keyed by layer index. PopBubbles then walks that map, starting an effect
 * coroutine for each cell and scheduling a super pop on the bubbles found there. The map is
 * created in OnSpawn and nulled in OnDespawn, so Activate needs the bubble to have been spawned
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter {
	/// <summary>
	/// 	A super bubble type described in PSD: Row Bubble (Including integration with PlayMaker).
	/// 	Click on a Bubble will trigger
	/// 	IHandleBubbleTouchBeforeActivation.OnBubbleTouchBeforeActivation (IBubble).
	/// </summary>
	public class PacPopVerticalStrikeBubble : BaseBubble, IHandleBubbleTouchBeforeActivation {
		
		#region Public Variables (Serialized in the Inspector)
		
		/// <summary>
		/// An input for power [l: <0 (close lines) 1 (2x1) 2 (2x2)>]
		/// </summary>
		public int power = 1;

		/// <summary>
		/// Art to represent bubble
		/// </summary>
		[SerializeField]
		GameObject artPrefab;

		/// <summary>
		/// The effect prefab.
		/// </summary>
		[SerializeField]
		GameObject effectPrefab;
		
		/// <summary>
		/// Time to wait after playing a particle effect
		/// </summary>
		[SerializeField]
		float popDelayUponPlayingEffect = 0.25f;


		/// <summary>
		/// interval between pop of bubbles
		/// </summary>
		[SerializeField]
		float intervalBetweenPop = 0.1f;

		#endregion
		
		#region IBubble Fields

		/// <summary>
		/// Maps a layer index to its cells; layer 0 is this bubble's own row and layer n is n rows
		/// above it.
		/// </summary>
		Dictionary<int, List<GridPosition>> layers;
		bool m_isMagicBubbleTriggered;

		#endregion

		public override void Activate() {
			//Get Affected Bubbles
			List<int> validCols = new List<int>();
			// Columns used on odd layers are power*2 cells, shifted left on even rows and right on
			// odd rows to follow the hex offset. With power 1 and col 5 this gives 4,5 on an even
			// row and 5,6 on an odd row.
			if(row%2 == 0) {
				for(int i=col-power; i < (col-power) + power*2; i++) {
					validCols.Add(i);
				}
			}
			else {
				for(int i=col-(power-1); i < (col-(power-1)) + power*2; i++) {
					validCols.Add(i);
				}
			}

			bool shouldStop = false;
			int layer = 0;
			// Climbs one row per layer until a cell would sit above board.maxY in world space, or
			// until a layer comes out empty. That last layer is still added, even when it is empty
			// or cut short.
			while(!shouldStop) {
				int currentRow = row - layer;
				List<GridPosition> coordinates = new List<GridPosition> ();
				// Even layers span col-(power-1) to col+power-1, which is 2*power-1 cells centred
				// on col; with power 1 this is col alone. The height test here uses col for every
				// j.
				if(layer%2 == 0) {
					for(int j=col-(power-1); j <= (col+power-1); j++) {
						if(board.GetPositionOnBoard(col, currentRow).y + board.bubbleContainer.position.y > board.maxY) {
							shouldStop = true;
							break;
						}
						coordinates.Add(new GridPosition(j, currentRow));
					}
				}
				else {
					for(int j=0; j<validCols.Count; j++) {
						int currentCol = validCols[j];
						if(board.GetPositionOnBoard(currentCol, currentRow).y + board.bubbleContainer.position.y > board.maxY) {
							shouldStop = true;
							break;
						}
						coordinates.Add(new GridPosition(currentCol, currentRow));
					}
				}
				if(coordinates.Count == 0) {
					shouldStop = true;
				}
				// Dictionary.Add throws on an existing key, so the map must start empty; OnSpawn
				// supplies a fresh one.
				layers.Add(layer, coordinates);
				layer++;
			}

			PopBubbles(layers);
			base.Activate();
		}

		/// <summary>
		/// Iterates the layers field; the pattern argument is not read.
		/// </summary>
		protected virtual void PopBubbles(Dictionary<int, List<GridPosition>> pattern) {
			foreach(KeyValuePair<int, List<GridPosition>> entry in layers) {
				int layer = entry.Key;
				List<GridPosition> entryCoordinates = entry.Value;
				foreach(GridPosition entryCoordinate in entryCoordinates) {
					// Schedule visual effect on cell
					StartCoroutine(ScheduleEffect(layer * intervalBetweenPop, entryCoordinate.col, entryCoordinate.row));

					// Schedule pop bubbles
					List<IBubble> allLayers = board.GetCells(entryCoordinate.col, entryCoordinate.row);
					if(allLayers != null) {
						foreach(IBubble cell in allLayers) {

							// HACK for testing
							Emoji.MultiHitWildcardBubble wcBubble = cell as Emoji.MultiHitWildcardBubble;
							if(wcBubble != null) {
								wcBubble.BlockAnchorHack = true;
							}

							if(cell != null && !cell.isScheduledToPop && !cell.isPopped && !cell.isDropped) {
								// Schedules only bubbles not already scheduled, popped or dropped.
								// The delay is popDelayUponPlayingEffect plus the layer offset:
								// with 0.25 and 0.1, layer 3 effects start at 0.3 s and its pops
								// land at 0.55 s.
								cell.SchedulePopBySuper(popDelayUponPlayingEffect + (layer * intervalBetweenPop), false, -4, IsMagicBubbleTriggered);
							}
						}
					}
				}
			}
		}
		
		#region Properties from IBubble

		public bool IsMagicBubbleTriggered {
			get {
				return m_isMagicBubbleTriggered;
			}
			set {
				m_isMagicBubbleTriggered = value;
			}
		}

		#endregion
		
		/// <summary>
		/// Waits by summing frame times, so the effect starts on the first frame at or past delay.
		/// Without an effect prefab nothing is shown, but the pops are still scheduled.
		/// </summary>
		IEnumerator ScheduleEffect(float delay, int col, int row) {
			if(effectPrefab == null) {
				yield break;
			}

			float elapsedTime = 0;
			while(elapsedTime < delay) {
				yield return null;
				elapsedTime += Time.deltaTime;
			}

			// Places the pooled instance under the bubble container at the cell's local position.
			// The ParticleEffectPoolable flags are set so that component destroys the instance and
			// returns it to the pool.
			GameObject scratchEffect = PoolManager.GetInstance(effectPrefab);
			scratchEffect.transform.parent = board.bubbleContainer;
			scratchEffect.transform.localPosition = board.GetPositionOnBoard(col, row);
			scratchEffect.transform.localScale = Vector3.one;
			scratchEffect.transform.localRotation = Quaternion.identity;

			ParticleEffectPoolable effectPoolable = scratchEffect.GetComponent<ParticleEffectPoolable>();
			effectPoolable.autoDestroy = true;
			effectPoolable.poolOnDestroy = true;
			ParticleSystem particleSystem = scratchEffect.GetComponentInChildren<ParticleSystem>();
			particleSystem.Play(true);
		}
		
		#region Implement IHandleBubbleTouchBeforeActivation
		
		/// <summary>
		/// Ignores the touched bubble; the strike fires from this bubble only while isPoppable
		/// holds.
		/// </summary>
		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble) {
			if(!isPoppable) {
				return;
			}
			Activate();
		}
		
		#endregion Implement IHandleBubbleTouchBeforeActivation
		
		
		#region Implement IPoolable
		
		public override void OnSpawn() {
			base.OnSpawn();

			layers = new Dictionary<int, List<GridPosition>> ();

			SetArt(artPrefab, artPlacement);
		}
		
		/// <summary>
		/// Resets per-spawn state so a pooled instance starts its next use with no layers and the
		/// magic flag cleared.
		/// </summary>
		public override void OnDespawn() {
			layers = null;
			IsMagicBubbleTriggered = false;
			base.OnDespawn();
		}
		#endregion Implement IPoolable
	}
}
