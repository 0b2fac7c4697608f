using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using FullInspector;
using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// Clicking any child in the Scene view selects this object instead of the child.
	/// </summary>
	[SelectionBase]
	public abstract class BaseBubble : MonoBehaviour, IBubble, IPoolable, IHandleOnOffScreen, IGridCell, ISaveable
	{
		/// <summary>
		/// Both interface views return the GameObject this component sits on, so IBubble and
		/// IPoolable callers see the same object.
		/// </summary>
		GameObject IBubble.gameObject
		{
			get
			{
				return gameObject;
			}
		}

		GameObject IPoolable.gameObject
		{
			get
			{
				return gameObject;
			}
		}

		#region Events
		/// <summary>
		/// Occurs when the bubble pops.
		/// </summary>
		public event System.Action<IBubble> PopEvent;

		/// <summary>
		/// Occurs when the bubble pop is scheduled.
		/// </summary>
		public event System.Action<IBubble> PopScheduledEvent;

		/// <summary>
		/// Occurs when the bubble locks the board.
		/// </summary>
		public event System.Action<IBubble> LockEvent;

		/// <summary>
		/// Occurs when the bubble unlocks the board.
		/// </summary>
		public event System.Action<IBubble> UnlockEvent;

		/// <summary>
		/// Occurs when the bubble drops.
		/// </summary>
		public event System.Action<IBubble> DropEvent;

		/// <summary>
		/// Occurs when the bubble has finished its pop sequence.
		/// </summary>
		public event System.Action<IBubble> PopEndEvent;

		/// <summary>
		/// Occurs when the bubble has finished its drop sequence.
		/// </summary>
		public event System.Action<IBubble> DropEndEvent;

		/// <summary>
		/// Occurs when the bubble is about to activate
		/// </summary>
		public event System.Action<IBubble> ActivateEvent;

		/// <summary>
		/// Occurs just before bubble pops by super.
		/// </summary>
		public event System.Action<IBubble> AboutToPopBySuperEvent;

		/// <summary>
		/// Dispatches the pop.
		/// </summary>
		protected void DispatchPopEvent()
		{
			if (PopEvent != null)
				PopEvent(this);
		}

		/// <summary>
		/// Dispatches the pop end.
		/// </summary>
		protected void DispatchPopEndEvent()
		{
			if (PopEndEvent != null)
				PopEndEvent(this);
		}

		/// <summary>
		/// Dispatches the drop end.
		/// </summary>
		protected void DispatchDropEndEvent()
		{
			if (DropEndEvent != null)
				DropEndEvent(this);
		}
		#endregion

		#region IBubble props.
		/// <summary>
		/// Gets the bubble's unique ID
		/// </summary>
		/// <value>The identifier.</value>
		public int id { get; protected set; } // unique ID for each individual bubble in the scene.

		/// <summary>
		/// Gets or sets the board's row this bubble is on.
		/// </summary>
		/// <value>The row.</value>
		public int row { get; set; }

		/// <summary>
		/// Gets or sets the board's column this bubble is on.
		/// </summary>
		/// <value>The col.</value>
		public int col { get; set; }

		/// <summary>
		/// Rebuilt from col and row on every read, so it reflects (-1, -1) until the bubble is
		/// placed on the board.
		/// </summary>
		public VectorHex Position
		{
			get
			{
				return VectorHex.FromColumnRowCoordinates(col, row);
			}
		}

		/// <summary>
		/// Gets or sets the layer this bubble is on.
		/// </summary>
		/// <value>The layer.</value>
		public virtual int layer
		{
			get
			{
				return m_layer;
			}

			protected set
			{
				m_layer = value;
			}
		}
		#endregion

		#region IBubble func.
		/// <summary>
		/// Schedules the pop with a delay.
		/// </summary>
		/// <param name="delay">Delay.</param>
		/// <param name="activateUponPop">If set to <c>true</c> activate upon pop.</param>
		public void SchedulePop(float delay, bool activateUponPop = false)
		{
			// A bubble that is already scheduled, popped or dropped ignores the call, so a second
			// call never restarts the countdown or raises PopScheduledEvent twice.
			if (isScheduledToPop || isPopped || isDropped)
				return;

			// The flag is set before the coroutine starts; clearing it later through the setter
			// stops timerCoroutine.
			isScheduledToPop = true;
			timerCoroutine = StartCoroutine(PopCountdownSequence(delay, activateUponPop));

			if (PopScheduledEvent != null)
				PopScheduledEvent(this);
		}

		/// <summary>
		/// AboutToPopBySuperEvent is raised here at scheduling time and again by PopBySuper when
		/// the countdown ends, so a listener can see it twice for one bubble.
		/// </summary>
		public void SchedulePopBySuper(float delay, bool activateUponPop, int whichSuper, bool isMagicBubbleTrigger)
		{
			if (isScheduledToPop || isPopped || isDropped)
				return;

			if (AboutToPopBySuperEvent != null)
				AboutToPopBySuperEvent(this);

			isScheduledToPop = true;
			timerCoroutine = StartCoroutine(PopBySuperCountdownSequence(delay, activateUponPop, whichSuper, isMagicBubbleTrigger));

			if (PopScheduledEvent != null)
				PopScheduledEvent(this);
		}

		/// <summary>
		/// Pop this bubble.
		/// </summary>
		public virtual void Pop()
		{
			// Popping is one-shot: once popped or dropped, further calls return early.
			if (isPopped || isDropped)
				return;
			
			// Clearing the flag stops any pending countdown coroutine through the property setter.
			isScheduledToPop = false;
			isPopped = true;
		
			// Order: listeners get PopEvent before the pop animation starts and before
			// MissionService is told.
			DispatchPopEvent();
			PopSequence();

			if (popSfx)
				AudioManager.instance.PlaySoundEffect(popSfx);
			
			MissionService.instance.BubblePopped(this);
		}
		/// <summary>
		/// The base version raises AboutToPopBySuperEvent and then runs the normal Pop; subclasses
		/// override it for super-specific behaviour.
		/// </summary>
		public virtual void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
		{
			if (!isPopped && !isDropped)
			{
				if (AboutToPopBySuperEvent != null)
					AboutToPopBySuperEvent(this);

				Pop();
			}
		}

		/// <summary>
		/// Drop the bubble off screen, away from the main play field
		/// </summary>
		public virtual void Drop()
		{
			// Unlike Pop, Drop has no early return, so each call raises DropEvent and reports to
			// MissionService.
			isScheduledToPop = false;

			isDropped = true;

			if (DropEvent != null)
				DropEvent(this);

			// If the object is inactive in the hierarchy, no drop animation runs and DropEndEvent
			// is not raised.
			DropSequence();

			//Mission Progress
			MissionService.instance.BubbleDropped(this);
		}

		/// <summary>
		/// Activate the super powers of this bubble. In case of a power-up bubble.
		/// </summary>
		public virtual void Activate()
		{
			// The mission is reported before ActivateEvent listeners run.
			MissionService.instance.PowerupActivated(this);
			RaiseActivateEvent();
		}

		/// <summary>
		/// Raises the activate event.
		/// </summary>
		protected void RaiseActivateEvent()
		{
			if (ActivateEvent != null)
				ActivateEvent(this);
		}

		/// <summary>
		/// Writes one JSON entry per key in KeyAndPropertyNameMapping, read from the named
		/// property; a bubble at col 3, row 5 saves keys "col" = 3 and "row" = 5.
		/// </summary>
		public virtual string ToSaveString()
		{
			Dictionary<string, object> output = new Dictionary<string, object>();
			Dictionary<string, string> keyAndPropertyNameMapping = KeyAndPropertyNameMapping();
			foreach (var kvp in keyAndPropertyNameMapping)
			{
				string key = kvp.Key;
				if (!keyAndPropertyNameMapping.ContainsKey(key))
				{
					Debug.LogWarning("Cannot find key: " + key);
					continue;
				}
				string propertyName = kvp.Value;
				object propertyValue = PropertyHelper.GetPropertyValue(this, propertyName);
				output.Add(key, propertyValue);
			}
			return SerializationHelpers.SerializeToContent<Dictionary<string, object>, JsonNetSerializer>(output);
		}

		/// <summary>
		/// Keys missing from KeyAndPropertyNameMapping are skipped, so extra data in the string is
		/// ignored rather than rejected.
		/// </summary>
		public virtual void Load(string serializedString)
		{
			var data = SerializationHelpers.DeserializeFromContent<Dictionary<string, object>, JsonNetSerializer>(serializedString);
			var keyAndPropertyNameMapping = KeyAndPropertyNameMapping();
			foreach (var kvp in data)
			{
				string key = kvp.Key;
				object value = kvp.Value;
				if (!keyAndPropertyNameMapping.ContainsKey(key))
					continue;
				string propertyName = keyAndPropertyNameMapping[key];
				PropertyInfo propertyInfo = GetType().GetProperty(propertyName);
				// The target type comes from the property's current runtime value, so that value
				// must not be null when Load runs.
				Type propertyType = propertyInfo.GetValue(this, null).GetType();
				if (propertyType.IsEnum)
				{
					// Enum.ToObject is needed because Convert.ChangeType cannot convert a number
					// into an enum type.
					object convertedValue = Enum.ToObject(propertyType, value);
					propertyInfo.SetValue(this, convertedValue, null);
				}
				else
				{
					// Convert.ChangeType narrows the deserialized number to the property type, for
					// example a 64-bit JSON integer into an int column.
					propertyInfo.SetValue(this, Convert.ChangeType(value, propertyType), null);
				}
			}
		}
		#endregion

		#region Misc.
		/// <summary>
		/// Instructs the board, via lock board event, to block off all player input events.
		/// </summary>
		protected void LockBoard()
		{
			if (LockEvent != null)
				LockEvent(this);
		}

		/// <summary>
		/// Instructs the board, via unlock board event, to enable player input events
		/// </summary>
		protected void UnlockBoard()
		{
			// When nothing is subscribed to UnlockEvent, BubbleShooter.ForceBubbleUnlock is called
			// instead, so an unlock request is not silently lost.
			if (UnlockEvent != null) { UnlockEvent(this); }
			else { BubbleShooter.ForceBubbleUnlock(this); }
		}

		/// <summary>
		/// isPoppable stays false while m_lockCount is above zero, so each AddLock needs a matching
		/// RemoveLock.
		/// </summary>
		public void AddLock() { m_lockCount++; }

		public void RemoveLock(bool removeAll = false)
		{
			if (removeAll) { m_lockCount = 0; }
			else
			{
				// An extra RemoveLock is clamped back to 0, so a later single AddLock still locks
				// the bubble.
				m_lockCount--;
				if (m_lockCount < 0)
				{
					Debug.LogWarning("m_lock = " + m_lockCount + ". That doesn't seem right.");
					m_lockCount = 0;
				}
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// get the key and property name mapping
		/// </summary>
		/// <returns>The and property name mapping.</returns>
		protected virtual Dictionary<string, string> KeyAndPropertyNameMapping()
		{
			// Keys are the names used in the save string; values are property names taken from
			// expressions. Subclasses extend this map to save more properties.
			Dictionary<string, string> output = new Dictionary<string, string>
				{
					{ "col", PropertyHelper<BaseBubble>.GetProperty<int>(x => x.col).Name },
					{ "row", PropertyHelper<BaseBubble>.GetProperty<int>(x => x.row).Name },
				};
			return output;
		}
		#endregion

		/// <summary>
		/// Pop sequence that will occur a fixed amount of time from now.
		/// </summary>
		/// <param name="delay">Delay.</param>
		/// <param name="activateUponPop">Determines whether to trigger any bubble features after popping</param>
		IEnumerator PopCountdownSequence(float delay, bool activateUponPop)
		{
			// do/while waits at least one frame even when delay is 0 or negative, so the pop never
			// happens inside the SchedulePop call. Time.deltaTime is scaled, so a time scale of 0
			// stalls the countdown.
			float elapsedTime = 0f;

			do
			{
				elapsedTime += Time.deltaTime;
				yield return null;
			} while (elapsedTime < delay);

			// State is re-checked after the wait because the bubble may have been popped or
			// dropped meanwhile.
			if (!isPopped && !isDropped)
			{
				if (activateUponPop)
					Activate();

				// Activate can pop the bubble itself, so isPopped is checked again before calling
				// Pop.
				if (!isPopped)
					Pop();
			}
		}

		/// <summary>
		/// Same countdown as PopCountdownSequence, but it ends in PopBySuper so the super arguments
		/// reach overrides.
		/// </summary>
		IEnumerator PopBySuperCountdownSequence(float delay, bool activateUponPop, int whichSuper, bool isMagicBubbleTrigger)
		{
			float elapsedTime = 0f;

			do
			{
				elapsedTime += Time.deltaTime;
				yield return null;
			} while (elapsedTime < delay);

			if (!isPopped && !isDropped)
			{
				if (activateUponPop)
					Activate();

				if (!isPopped)
					PopBySuper(whichSuper, isMagicBubbleTrigger);
			}
		}

		/// <summary>
		/// Commence drop sequence for the bubble
		/// </summary>
		void DropSequence()
		{
			// StartCoroutine cannot run on an inactive object, hence the guard.
			if (gameObject.activeInHierarchy)
				StartCoroutine(DropSequenceRoutine());
		}

		void PopSequence()
		{
			StartCoroutine(PopSequenceRoutine());
		}

		/// <summary>
		/// While this reads true, a dropping bubble keeps falling and its pop waits. The base
		/// version always reads false and ignores writes.
		/// </summary>
		public virtual bool PopAfterDropConditionOverride { get { return false; } set { } }

		/// <summary>
		/// Execute drop sequence.
		/// </summary>
		protected virtual IEnumerator DropSequenceRoutine()
		{
			this.gameObject.layer = 10;
			var bubbleRigidbody = this.gameObject.GetComponent<Rigidbody2D>();
			// An existing Rigidbody2D is reused, otherwise one is added; either way it is
			// destroyed once the fall ends.
			if (bubbleRigidbody == null)
				bubbleRigidbody = this.gameObject.AddComponent<Rigidbody2D>();
			if (bubbleRigidbody != null)
			{
				bubbleRigidbody.isKinematic = false;
				bubbleRigidbody.gravityScale = 1f;
				// With the default ranges, the push is between -100 and 100 sideways and between
				// -50 and 50 vertically, applied once.
				bubbleRigidbody.AddForce(Vector2.right * UnityEngine.Random.Range(minHorizontalForce, maxHorizontalForce) + Vector2.up * UnityEngine.Random.Range(minVerticalForce, maxVerticalForce));
				var torqueForce = UnityEngine.Random.Range(minTorque, maxTorque);
				bubbleRigidbody.AddTorque(torqueForce);
				if (this.PopAfterDropConditionOverride)
				{
					while (this.PopAfterDropConditionOverride)
						yield return null;
				}
				else if (popOnTimer)
				{
					float elapsedTime = 0f;
					// With the defaults, min and max are both 1.5, so every timed drop lasts
					// exactly 1.5 seconds.
					float dropDuration = UnityEngine.Random.Range(minDropDuration, maxDropDuration);
					while (elapsedTime < dropDuration)
					{
						elapsedTime += Time.deltaTime;
						yield return null;
					}
				}
				else
				{
					// There is no timeout here: a bubble that never falls below popOnYPosition
					// (-3.5 by default) never reaches its pop animation or DropEndEvent.
					while (this.gameObject.transform.position.y > popOnYPosition)
					{
						yield return null;
					}
				}
				Destroy(bubbleRigidbody);
			}

			// A drop ends with the same pop effect as a pop, then raises DropEndEvent instead of
			// PopEndEvent.
			yield return StartCoroutine(PopAnimationSequence());

			DispatchDropEndEvent();
		}

		/// <summary>
		/// Execute pop sequence.
		/// </summary>
		protected virtual IEnumerator PopSequenceRoutine()
		{
			// Pop animation
			yield return StartCoroutine(PopAnimationSequence());

			DispatchPopEndEvent();
		}

		protected virtual IEnumerator PopAnimationSequence()
		{
			// Without a prefab this returns at once, and the collider and art are left as they
			// were.
			if (popEffectPrefab == null)
				yield break;

			// spawn new particle effect
			GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
			// The effect is first parented to the bubble to take its position, scale and rotation.
			// A placed, non-dropped bubble then hands it to board.bubbleContainer, so board must
			// be set whenever row and col are not -1.
			popEffect.transform.parent = this.gameObject.transform;
			popEffect.transform.localPosition = Vector3.zero;
			popEffect.transform.localScale = Vector3.one;
			popEffect.transform.localRotation = Quaternion.identity;
			if (row != -1 && col != -1 && !isDropped)
				popEffect.transform.parent = board.bubbleContainer;

			// wait until paritcles are done playing
			ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
			// The effect prefab must contain a ParticleSystem in its children; otherwise this call
			// fails on null.
			particleSystem.Play(true);
			collider2d.enabled = false;

			//Hide bubble art that would be leftover
			if (bubbleArt != null)
				bubbleArt.SetActive(false);

			// The null check covers the particle system being destroyed while waiting.
			while (particleSystem != null && particleSystem.isPlaying)
				yield return null;

			PoolManager.PoolObject(popEffect);
		}

		/// <summary>
		/// Replaces current bubble art with an instance of prefab. Will place the art object within the specified artPlacement transform.
		/// </summary>
		/// <param name="artPrefab">Prefab.</param>
		/// <param name="artPlacement">Art placement.</param>
		protected virtual void SetArt(GameObject artPrefab, Transform artPlacement)
		{
			// Remove
			if (bubbleArt)
			{
				// Old art is pooled before new art is spawned; passing a null prefab only clears
				// the art, as OnDespawn does.
				PoolManager.PoolObject(bubbleArt);
				bubbleArt = null;
			}

			// Spawn
			if (artPrefab) {
				bubbleArt = PoolManager.GetInstance(artPrefab);
				bubbleArt.gameObject.transform.SetParent(artPlacement);
				bubbleArt.gameObject.transform.localPosition = Vector3.zero;
				bubbleArt.gameObject.transform.localScale = Vector3.one;
				bubbleArt.gameObject.transform.localRotation = Quaternion.identity;
			}
		}
		#region IPoolable
		/// <summary>
		/// Callback to occur when this instance has spawned.
		/// </summary>
		public virtual void OnSpawn()
		{
			// Pooled instances are reused, so every per-life field is reset here; Awake also calls
			// this for fresh instances.
			board = null;
			isScheduledToPop = false;
			isPopped = false;
			isDropped = false;
			m_lockCount = 0;
			// -1 marks "not on the board"; PopAnimationSequence checks it before reparenting to
			// the board.
			row = -1;
			col = -1;
			
			collider2d.enabled = true;

			// The static counter is shared by all bubble types and increments on every spawn, so a
			// reused instance gets a new id.
			id = lastId++;

			renderers = null; // during editor mode, previous objects may linger around. Make it re-fetch the renderers

			animator = null;
		}

		public virtual void Launch()
		{
		}
		#endregion IPoolable

		protected static int lastId = 0; // editor mode variable for determining a serial ID, since Awake() isn't always called in editor mode

		/// <summary>
		/// Returns the 2d collider component attached to this bubble. If there isn't one, it will look for one.
		/// </summary>
		/// <value>The collider2d.</value>
		public Collider2D collider2d
		{
			get
			{
				// The component is cached after the first lookup.
				if (m_collider2d == null)
				{
					m_collider2d = GetComponent<Collider2D>();
				}
				return m_collider2d;
			}
		}

		public int MiscId
		{
			get
			{
				return m_misId;
			}
			set
			{
				m_misId = value;
			}
		}

		public GameObject bubbleArt { get; protected set; }

		public GameObject prefab { get; set; }

		/// <summary>
		/// This bubble's board.
		/// </summary>
		/// <value>The board.</value>
		public Board board { get; set; }

		/// <summary>
		/// The colors of this bubble
		/// </summary>
		[SerializeField]
		[BitMask(typeof(BubbleColorMask))]
		protected BubbleColorMask m_bubbleColorMask;

		public virtual BubbleColorMask bubbleColorMask
		{
			get
			{
				return m_bubbleColorMask;
			}

			set
			{
				m_bubbleColorMask = value;
			}
		}

		// point reward for destroying this bubble. Default is 25 points.
		[SerializeField]
		private int m_popScore = 25;

		/// <summary>
		/// Gets or sets the bubble type.
		/// </summary>
		/// <value>The type of the bubble.</value>
		public int bubbleType { get; set; }

		[SerializeField]
		protected bool m_isAnchor = false;

		/// <summary>
		/// Gets or sets whether this bubble will stick to top of board when adjacent to it
		/// </summary>
		/// <value><c>true</c> if this instance is anchor; otherwise, <c>false</c>.</value>
		public virtual bool isAnchor { get { return m_isAnchor; } set { m_isAnchor = value; } }

		public virtual bool isFloating
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Poppability depends only on the lock count.
		/// </summary>
		public virtual bool isPoppable { get { return m_lockCount <= 0; } }

		private bool m_isScheduledToPop = false;
		public bool isScheduledToPop
		{
			get { return m_isScheduledToPop; }
			// Clearing the flag also stops the countdown; setting it to true does not start one.
			protected set
			{
				m_isScheduledToPop = value;
				if (!m_isScheduledToPop && timerCoroutine != null)
				{
					StopCoroutine(timerCoroutine);
					timerCoroutine = null;
				}
			}
		}

		Coroutine timerCoroutine = null;

		public bool isPopped { get; private set; }

		public bool isDropped { get; private set; }

		public int popScore
		{
			get
			{
				return this.m_popScore;
			}
			protected set
			{
				this.m_popScore = value;
			}
		}

		public virtual int dropScore
		{
			get
			{
				return 0;
			}
		}

		public Transform artPlacement;

		public AudioClip popSfx;

		/// <summary>
		/// Awake this instance since this script inherits MonoBehaviour
		/// </summary>
		void Awake()
		{
			// Running OnSpawn here gives a freshly created bubble the same starting state as a
			// pooled one.
			OnSpawn();
		}

		/// <summary>
		/// Rigidbody2D reference
		/// </summary>
		private Rigidbody2D m_rigidbody2d;

		private Collider2D m_collider2d;

		[SerializeField]
		protected GameObject popEffectPrefab;

		[SerializeField]
		float minTorque;
		[SerializeField]
		float maxTorque;
		int m_layer;

		/// <summary>
		/// Dropping configurations
		/// </summary>
		[Header("Dropping configurations")]
		[Space(10)]
		[SerializeField]
		float minHorizontalForce = -100f;
		[SerializeField]
		float maxHorizontalForce = 100f;
		[SerializeField]
		float minVerticalForce = -50f;
		[SerializeField]
		float maxVerticalForce = 50f;

		[Space(10)]
		[SerializeField]
		bool popOnTimer = true;

		[Header("If pop on timer is true, use these options")]
		[SerializeField]
		float minDropDuration = 1.5f;
		[SerializeField]
		float maxDropDuration = 1.5f;

		[Header("If pop on timer is false, use this option")]
		[SerializeField] float popOnYPosition = -3.5f;

		protected int m_lockCount = 0;
		int m_misId;

		public virtual void OnDespawn()
		{
			// Subscribers from the previous life are dropped so they do not receive events from
			// this instance's next life.
			PopEvent = null;
			PopScheduledEvent = null;
			AboutToPopBySuperEvent = null;
			PopEndEvent = null;
			DropEvent = null;
			DropEndEvent = null;
			SetArt(null, artPlacement);
		}

		public virtual void OnLayerChange(int layer)
		{
			this.layer = layer;
		}

		#region IHandleOnOffScreen

		Renderer[] renderers; // detached children are not included
		List<Renderer> m_hiddenRenderers;
		List<Renderer> hiddenRenderers
		{
			get
			{
				if (m_hiddenRenderers == null)
					m_hiddenRenderers = new List<Renderer>();
				return m_hiddenRenderers;
			}
		}
		protected bool disableAnimatorOnHide = true;
		Animator animator;
		Animator disabledAnimator;

		/// <summary>
		/// Only renderers that HandleOnScreenExit disabled are re-enabled; ones that were already
		/// off stay off.
		/// </summary>
		public virtual void HandleOnScreenEnter()
		{
			foreach (Renderer renderer in hiddenRenderers)
			{
				if (renderer)
					renderer.enabled = true;
			}
			// The list is emptied so the next exit records a fresh set.
			hiddenRenderers.Clear();

			if (disableAnimatorOnHide)
			{
				if (disabledAnimator != null)
				{
					disabledAnimator.enabled = true;
					disabledAnimator = null;
				}
			}
		}

		public virtual void HandleOnScreenExit()
		{
			// Renderers are fetched once, including inactive children; OnSpawn clears the cache to
			// force a refetch.
			if (renderers == null)
				renderers = GetComponentsInChildren<Renderer>(true);
			if (animator == null)
				animator = GetComponentInChildren<Animator>();

			foreach (Renderer renderer in renderers)
			{
				if (!renderer)
					continue;

				// Only renderers that are currently enabled are recorded, so entering the screen
				// restores exactly what leaving it hid.
				if (renderer.enabled)
				{
					hiddenRenderers.Add(renderer);
					renderer.enabled = false;
				}
			}

			if (disableAnimatorOnHide)
			{
				if (animator != null)
				{
					// The animator is remembered so HandleOnScreenEnter re-enables the same one.
					disabledAnimator = animator;
					animator.enabled = false;
				}
			}
		}
		#endregion

		void Update()
		{
		}
	}
}
