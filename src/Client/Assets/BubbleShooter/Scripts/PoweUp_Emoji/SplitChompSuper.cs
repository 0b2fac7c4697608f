/*
 * Runs a chomp super that spreads sideways from its own cell in waves, one column further out each
 * wave, across as many rows as the character's super level. Activate starts
 * SplitPopAnimationSequence, which shows an effect chosen by level and builds a position list for
 * each column distance. For each target it starts SpawnEffectThenPopBubbleAt, which shows a side
 * effect and pops that cell after m_popDelay. When all waves are done, the sequence returns its
 * effect to the pool, pops this bubble and dispatches the pop-end event.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.Emoji
{
	public class SplitChompSuper : BaseBubble, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField] private GameObject artPrefab;
		
		[SerializeField]
		private GameObject m_leftPopEffect;
		
		[SerializeField]
		private GameObject m_rightPopEffect;

		[SerializeField]
		private GameObject m_splitPopEffectPrefab;

		[SerializeField]
		private GameObject m_splitPopEffectPrefabLv2;

		[SerializeField]
		private GameObject m_splitPopEffectPrefabLv3;

		[SerializeField]
		private float m_startDelay = 0.1f;

		[SerializeField]
		private float m_intervalDelay = 0.1f;
		
		[SerializeField]
		private float m_popDelay = 0.5f;
		
		[SerializeField]
		private float m_popDelayPart2 = 0.5f;
		
		
		public override void Activate ()
		{
			if (isPoppable)
			{
				// The 100 s delay is far longer than the sequence, which calls Pop itself at its
				// end.
				SchedulePop(100f, false);
			}
			
			isAnchor = true;
			
			StartCoroutine(SplitPopAnimationSequence());
			
			// MUST PREDATE ANYTHING AFTER WE CALL ACTIVATE
			RaiseActivateEvent ();
			base.Activate ();
		}
		
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble)
		{
			if (!isPoppable) return;
			
			Activate();
		}
		
		private IEnumerator SplitPopAnimationSequence()
		{
			// The super level picks the effect prefab (2 or 3 select the Lv2 or Lv3 prefab, any
			// other value the default) and also sets chompSize, the number of rows covered.
			int chompSize = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel();
			
			GameObject popEffect = null;
			
			if(chompSize == 2)
			{
				popEffect = PoolManager.GetInstance(m_splitPopEffectPrefabLv2);

			}else if(chompSize == 3)
			{
				popEffect = PoolManager.GetInstance(m_splitPopEffectPrefabLv3);
				
			}else{
				popEffect = PoolManager.GetInstance(m_splitPopEffectPrefab);
			}
			
			popEffect.transform.parent = this.gameObject.transform;
			popEffect.transform.localPosition = Vector3.zero;
			popEffect.transform.localScale = Vector3.one;
			popEffect.transform.localRotation = Quaternion.identity;
			
			
			bubbleArt.gameObject.SetActive (false);
			
			// The effect moves under the board's bubble container only while this bubble sits on a
			// grid cell and has not dropped; otherwise it stays parented to the bubble.
			if (row != -1 && col != -1 && !isDropped)
			{
				popEffect.transform.parent = board.bubbleContainer;
			}
			
			ParticleSystem[] particleSystems = popEffect.GetComponentsInChildren<ParticleSystem>();
			
			if(particleSystems.Length > 0)
			{
				foreach(ParticleSystem ps in particleSystems)
				{
					ps.Play(true);
				}
			}

			//disable collider so we can't be popped while looping
			collider2d.enabled = false;

			yield return new WaitForSeconds(m_startDelay);
		
			// Keys are column distances from this bubble, and key 0 is always an empty list. For
			// chompSize 2 at col 4, row 5, key 1 holds (5,5), (3,5), (5,4), (3,4) and the
			// own-column cell (4,4); key 2 holds (6,5), (2,5), (6,4), (2,4). Out-of-range columns
			// are dropped, and a chompSize of 0 or less leaves every list empty.
			Dictionary<int, List<GridPosition>> popSequence = new Dictionary<int, List<GridPosition>>();

			for(int c = 0; c < board.colCount; c++)
			{
				List<GridPosition> list = new List<GridPosition>();
				for(int i = row; i > row - chompSize; i--)
				{
					if(c != 0)
					{
						if(this.col + c < board.colCount){
							list.Add(new GridPosition(col + c, i));
						}
					
						if(this.col - c >= 0){
							list.Add(new GridPosition(col - c, i));
						}
					
						if(c==1 && i != row){
							list.Add(new GridPosition(col, i));
						}
					}
				}

				popSequence.Add(c, new List<GridPosition>(list));
			}

			// The loop runs to colCount inclusive, but the last key is colCount-1, so the final
			// pass finds no key and adds no wait. Every present key, empty or not, costs one
			// m_intervalDelay, so the waves take colCount intervals in all.
			for(int d = 0; d < board.colCount + 1; d++)
			{
				if(popSequence.ContainsKey(d))
				{
					if(popSequence[d].Count > 0)
					{
						
						for(int a = 0; a < popSequence[d].Count; a++)
						{
							StartCoroutine( SpawnEffectThenPopBubbleAt(popSequence[d][a]) );
						}
					}
					
					yield return new WaitForSeconds(m_intervalDelay);
				}
			}
			// Targets from the last wave pop m_popDelay after they start; with a positive
			// m_intervalDelay, this wait of interval plus m_popDelay lets them finish before this
			// bubble pops.
			yield return new WaitForSeconds(m_popDelay);

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			PoolManager.PoolObject(popEffect);
            Pop();

            DispatchPopEndEvent();
		}

		private IEnumerator SpawnEffectThenPopBubbleAt (GridPosition position)
		{
			GameObject popEffect = null;
			
			// Targets in higher columns use m_leftPopEffect; targets in the same or lower columns
			// use m_rightPopEffect.
			if(this.col < position.col){
				popEffect = PoolManager.GetInstance(m_leftPopEffect);
			}else{
				popEffect = PoolManager.GetInstance(m_rightPopEffect);
			}
			
			popEffect.transform.SetParent(this.gameObject.transform, true);
			popEffect.transform.localScale = Vector3.one;
			popEffect.transform.localRotation = Quaternion.identity;
			
			// The offset between the target's board position and this bubble's own cell places the
			// child effect over the target cell.
			popEffect.transform.localPosition = board.GetPositionOnBoard(position) - board.GetPositionOnBoard(new GridPosition(col, row));

			ParticleSystem[] particleSystems = popEffect.GetComponentsInChildren<ParticleSystem>();
			
			if(particleSystems.Length > 0)
			{
				foreach(ParticleSystem ps in particleSystems)
				{
					ps.Play(true);
				}
			}

			yield return new WaitForSeconds(m_popDelay);

			List<IBubble> bubbles = board.GetCells(position);
			if(bubbles != null && bubbles.Count > 0)
			{
				foreach(IBubble bubble in bubbles)
				{
					// Every bubble in the cell is popped with super id -2, not only the top one.
					bubble.PopBySuper(-2, false);
				}
			}

			PoolManager.PoolObject(popEffect);
		}
		
		
		#region inherited methods
		
		public override void OnSpawn()
		{
			base.OnSpawn();
			SetArt();
		}

		public override void OnDespawn ()
		{
			base.OnDespawn ();
		}

		private void SetArt()
		{
			SetArt(artPrefab, artPlacement);
		}	
		#endregion
	}
}
