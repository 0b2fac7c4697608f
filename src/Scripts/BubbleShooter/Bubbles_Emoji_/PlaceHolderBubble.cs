/*
 * Holds a grid cell for a bubble that is built only when first needed. While active, nearly every
 * interaction it receives (touch, screen entry, a landing or pop nearby, pop, activation, drop)
 * calls GivePlace. GivePlace takes the real bubble from the pool, copies board, type and saved
 * state into it, may pick a random colour, and returns it so the call can be forwarded. It also
 * clears the active flag, so only the first trigger spawns a bubble. SwapSlots then puts the new
 * bubble into this cell a frame later and returns the placeholder to the pool. bubblePrefab,
 * bubbleTypeOther, bubbleDataString and colorRandomizers must be set before any trigger arrives.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System.Reflection;
using System;
using FullInspector;
using System.Linq;
using QuameVio.BubbleShooter;

/// <summary>
/// PlaceHolder for playmaker generators to spawn bubbles that needs access to the grid when required.
/// 
/// Requirements:
/// * The game objects have access to the column and row. Which means it needs to be in the grid when game is running.
/// * The game objects work with swapping game objects, as it needs to swap this generator with the required bubble.
/// </summary>
public class PlaceHolderBubble : MonoBehaviour, IBubble, IPoolable, IHandleOnOffScreen, IHandleBubbleTouchBeforeActivation, ISchedulableActivation, IHandleBubbleLanded, IHandleBubblePop, IGridCell, ISaveable
{
    #region Events

    public event Action<IBubble> PopEvent;

    public event Action<IBubble> PopScheduledEvent;

    public event Action<IBubble> LockEvent;

    public event Action<IBubble> UnlockEvent;

    public event Action<IBubble> DropEvent;

    public event Action<IBubble> PopEndEvent;

	public event Action<IBubble> DropEndEvent;

    public event Action<IBubble> ActivateEvent;
    #endregion

    #region IBubble Fields

    // Collider
    int m_layer;
    Collider2D m_collider2d;

    #endregion

    #region Ignored

    /// <summary>
    /// the bubble type to spawn, to replace the current game object.
    /// </summary>
	public int bubbleTypeOther;

    /// <summary>
    /// <see cref="ColorRandomizer"/> of the random types
    /// </summary>
    [NonSerialized]
    public Dictionary<RandomType, ColorRandomizer> colorRandomizers;

    /// <summary>
    /// The actual bubble to spawn
    /// </summary>
    [NonSerialized]
    public GameObject bubblePrefab;

    /// <summary>
    /// The state of the bubble to spawn.
    /// </summary>
    [NonSerialized]
    public string bubbleDataString;

    #endregion

    #region Public Methods

    /// <summary>
    /// Used by playmaker / other placeholders 
    /// </summary>
    /// <returns></returns>
    [ContextMenu ("Swap Me Out")]
    public IBubble GivePlace()
    {
        // Cleared first so that calls reaching this placeholder after the swap has begun do not
        // spawn a second bubble.
        m_active = false;

        GameObject bubble = PoolManager.GetInstance(bubblePrefab);
        // Copies the world position so the new bubble appears exactly over the placeholder.
        bubble.transform.position = transform.position;

        IBubble iBubble = bubble.GetComponent<IBubble>();
		iBubble.board = board;
		iBubble.bubbleType = bubbleTypeOther;
		// Passes the string kept by this placeholder's own Load, so the spawned bubble restores
		// the state saved for this cell.
		iBubble.Load (bubbleDataString);

		ColoredBubble coloredBubble = iBubble as ColoredBubble;
		// Randomizes only bubbles that allow it and whose random type has an entry in the map;
		// others are left as loaded.
		if(coloredBubble != null && coloredBubble.isRandomizable && colorRandomizers.ContainsKey(coloredBubble.randomType)) {
			coloredBubble.colorRandomizer = colorRandomizers[coloredBubble.randomType];
            coloredBubble.Randomize();
        }
		StartCoroutine(SwapSlots(iBubble));

        return iBubble;
    }

    #endregion

    #region Public Methods - hack

    /// <summary>
    /// Runs one frame after GivePlace, so for the rest of the triggering frame the grid still holds
    /// the placeholder at this cell. It then removes and pools whatever occupies the cell on this
    /// layer and sets the new bubble there. A failed set is logged before the placeholder itself is
    /// pooled.
    /// </summary>
    public IEnumerator SwapSlots(IBubble bubble)
    {
        yield return null;
        if (board.GetCell(col, row, layer) != null)
        {
            IBubble otherBubble = board.GetCell(col, row, layer);
            board.RemoveCell(col, row, layer);
            PoolManager.PoolObject(otherBubble.gameObject);
        }
        board.SetCell(col, row, bubble, layer);
        if (board.GetCell(col, row, layer) != bubble)
        {
            LogIt.Tom("Failed to set cell (" + col + ", " + row + ")");
        }
        PoolManager.PoolObject(gameObject);
    }

	#endregion

	//Ordering: Interface, Properties, Methods That are similar to each other are placed together
	#region Implement IBubble

	#region Properties from IBubble

	public virtual int layer{
		get{
			// Reports the layer of the bubble it will become, so it occupies that bubble's layer
			// slot; m_layer is used only when no prefab is set.
			return bubblePrefab != null ? bubblePrefab.GetComponent<IBubble>().layer : m_layer;
		}
		protected set {
			m_layer = value;
		}
	}

	public int row { get; set; }

	public int col { get; set; }

	public int id { get; protected set; }

	public Collider2D collider2d{
		get{
			if(m_collider2d == null) {
				m_collider2d = GetComponent<Collider2D>();
			}
			return m_collider2d;
		}
	}
	
	public GameObject bubbleArt { get; protected set; }
	
	public VectorHex Position { get {return VectorHex.FromColumnRowCoordinates(col, row);} }

	public Board board { get; set; }
	
	public int bubbleType {get; set;}

    public virtual BubbleColorMask bubbleColorMask
    {
        get;
        set;
    }

    public virtual bool isAnchor { get; set; }
	
	public virtual bool isFloating{ get; set; }
	
	public virtual bool isPoppable{ get; set; }
	
	public bool isScheduledToPop{ get; set; }

    public bool isPopped { get; private set; }

    public bool isDropped { get; private set; }

    public int popScore { get; set;}

	public virtual int dropScore { get; set;}
	
	public int MiscId { get; set; }
	
	public GameObject prefab { get; set; }

	#endregion

	#region Methods from IBubble

	#region Save/ Load
	#region Implement ISaveable
	public virtual void Load (string serializedString) {
		bubbleDataString = serializedString;

		// Maps saved keys to property names and applies them by reflection. Keys missing from the
		// mapping are skipped, so only col and row are restored here.
		Dictionary<string, object> map = SerializationHelpers.DeserializeFromContent<Dictionary<string, object>, JsonNetSerializer>(serializedString);
		Dictionary<string, string> nameTranslation = KeyAndPropertyNameMapping();
		foreach(KeyValuePair<string, object> entry in map) {
			string key = entry.Key;
			object value = entry.Value;
			
			if(!nameTranslation.ContainsKey(key)) {
				continue;
			}
			string propertyName = nameTranslation[key];
			PropertyInfo propertyInfo = GetType().GetProperty(propertyName);
			Type propertyType = propertyInfo.GetValue(this, null).GetType();
			// Takes the target type from the property's current value. Enums go through
			// Enum.ToObject and everything else through Convert.ChangeType, which turns, for
			// example, a number read back as long into the int that col and row need.
			if(propertyType.IsEnum) {
				object enumValue = Enum.ToObject(propertyType, value);
				propertyInfo.SetValue(this, enumValue, null);
			}
			else {
				propertyInfo.SetValue(this, System.Convert.ChangeType(value, propertyType), null);
			}
		}
	}
	
	protected virtual Dictionary<string, string> KeyAndPropertyNameMapping() {
		
		return new Dictionary<string, string> () {
			{"col", PropertyHelper<BaseBubble>.GetProperty<int>(x => x.col).Name},
			{"row", PropertyHelper<BaseBubble>.GetProperty<int>(x => x.row).Name},
		};
	}
	
	/// <summary>
	/// Returns an empty string, so this placeholder writes no state of its own.
	/// </summary>
	public virtual string ToSaveString () {
		return string.Empty;
	}
	
	#endregion Implement ISaveable
	#endregion save/ Load
	
	#endregion Methods from IBubble
	
	#endregion Implement IBubble
	#region Implement IPoolable

	public virtual void OnSpawn() {
		m_active = true;
	}

	public virtual void OnDespawn () {
		m_active = false;
	}

	/// <summary>
	/// Used so that other object are able to stop the callback chain if this returns false.
	/// </summary>
	bool m_active;
	/// <summary>
	/// Lets other objects end the forwarding chain: afterwards every guarded callback does nothing
	/// and no bubble is spawned.
	/// </summary>
	public void ForceMeOff() {
		m_active = false;
	}
	#endregion Implement IPoolable
	
	#region Implement IHandleOnOffScreen
	
	public virtual void HandleOnScreenEnter () {
		if(m_active) {
			// Tells the spawned bubble about the screen entry only if it handles it; the swap
			// happens either way.
			IHandleOnOffScreen iHandleOnOffScreenOther = GivePlace () as IHandleOnOffScreen;
			if(iHandleOnOffScreenOther != null) {
				iHandleOnOffScreenOther.HandleOnScreenEnter();
			}
		}
	}
	
	public virtual void HandleOnScreenExit () {
		
	}
	
	#endregion
	
	#region Duh

	public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
	{
		if(m_active) {
			IHandleBubbleTouchBeforeActivation iBubble = GivePlace () as IHandleBubbleTouchBeforeActivation;
			if(iBubble != null) {
				iBubble.OnBubbleTouchBeforeActivation(bubble);
			}
		}
	}

	/// <summary>
	/// Schedules the activation.
	/// </summary>
	/// <param name="howMuchTime">The amount the of time to schedule the activation after.</param>
	public void ScheduleActivate(float howMuchTime) {
		if(m_active) {
			ISchedulableActivation iBubble = GivePlace () as ISchedulableActivation;
			if(iBubble != null) {
				iBubble.ScheduleActivate(howMuchTime);
			}
		}
	}
	
	#endregion
	#region Implement IHandleBubbleLanded

    /// <summary>
    /// Hex distance from this cell within which a landed or popped bubble triggers the swap. With
    /// 4, a bubble three cells away triggers it and one five cells away does not.
    /// </summary>
    public int bufferRange = 4; //p4: First Check: (By Using the Placeholder's hexagonal distance) (no spawn tile match with row, col)
	public virtual void OnBubbleLanded (IBubble bubble) {
		if(m_active) {
			if(Position.Distance(bubble.Position) <= bufferRange) {
				IHandleBubbleLanded iBubble = GivePlace () as IHandleBubbleLanded;
				if(iBubble != null) {
					iBubble.OnBubbleLanded(bubble);
				}
			}
		}
	}
	
	#endregion Implement IHandleBubbleLanded
	
	
	#region Implement IHandleBubblePop
	public virtual void OnBubblePopped (IBubble bubble) {
		if(m_active) {
			if(Position.Distance(bubble.Position) <= bufferRange) {
				IHandleBubblePop iBubble = GivePlace () as IHandleBubblePop;
				if(iBubble != null) {
					iBubble.OnBubblePopped(bubble);
				}
			}
		}
	}

    public virtual void OnBubblePopEnded(IBubble bubble) { }

    #endregion
    #region Implement IBubble
    #region Implement pop 

    /// <summary>
    /// Calls pop and activation through IBubble directly, so every spawned bubble receives them
    /// without a type check.
    /// </summary>
    public void SchedulePop(float delay, bool activateUponPop) {
		if(m_active) {
			GivePlace().SchedulePop(delay, activateUponPop);
		}
	}
	
	public void SchedulePopBySuper(float delay, bool activateUponPop, int whichSuper, bool isMagicBubbleTrigger) {
		if(m_active) {
			GivePlace().SchedulePopBySuper(delay, activateUponPop, whichSuper, isMagicBubbleTrigger);
		}
	}
	
	public virtual void Activate() {
		if(m_active) {
			GivePlace().Activate();
		}
	}
	
	public virtual void Pop() {
		if(m_active) {
			GivePlace().Pop();
		}
	}
	
	public virtual void PopBySuper(int whichSuper, bool isMagicBubbleTrigger) {
		if(m_active) {
			GivePlace().PopBySuper(whichSuper, isMagicBubbleTrigger);
		}
	}
	#endregion

	public virtual void Drop() {
		if(m_active) {
			GivePlace().Drop();
		}
	}
	
	#region Implement lock mechanism
	/// <summary>
	/// Locks are not tracked on the placeholder; adding or removing one does nothing.
	/// </summary>
	public void AddLock() {
		
	}
	public void RemoveLock(bool removeAll = false) {
		
	}
	#endregion
	
	public virtual void Launch() {
	}
	#region Implement layer change listener - 2nd lvl
	public virtual void OnLayerChange (int layer) {
		// Stores the layer in m_layer, which the layer getter reads only while bubblePrefab is
		// null.
		this.layer = layer;
	}
	#endregion Implement layer change listener
	
	#endregion Implement IBubble
    
}
