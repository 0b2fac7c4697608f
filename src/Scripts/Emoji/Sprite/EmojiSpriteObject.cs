/*
 * Displays an emoji's in-game sprite frames on a SpriteRenderer, a UI Image or both, cycling
 * frames on a timer. Init gets sprites from the rescue service either right away or through a
 * callback. FinishInit appends them and starts the animation, which Update then advances every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Emoji;
using QuameVio.ServerService;
using Utils;

public class EmojiSpriteObject : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer m_spriteRenderToEdit;

    [SerializeField]
    private Image m_imageToEdit;

    private EmojiBaseData m_myData = EmojiBaseData.GetDefault();
    private List<Sprite> m_images = new List<Sprite>();
    private int m_currentFrame = 0;
    private float m_timer = 0;
    /// <summary>
    /// Seconds each frame stays on screen.
    /// </summary>
    private const float ANIMATION_RATE = 0.5f;
    private bool m_animationDisabled = false;

    private bool m_isActive = false;
	private IEmojiRescueService m_rescueService;

    // Use this for initialization
    void Start()
    {

    }
    
    // Update is called once per frame
    void Update()
    {
        UpdateAnimation();

    }
    
    void OnDestroy()
    {
        CleanUp();
    }
    
    public void Init(int emojiId)
    {
        // Resolves the id to base data through the service, then follows the same path as the data
        // overload.
        this.Init(RescueService.GetEmojiData(emojiId));
    }

    public void Init( EmojiBaseData thisData )
    {
        // Negative ids, such as the placeholder's -1, load nothing and leave the object inactive.
        if (thisData.Id >= 0)
        {
            Sprite[] images = RescueService.LoadInGameSprite(thisData, (Sprite[] theseImages) =>
            {
                this.FinishInit(theseImages);
            });

            if (images != null && images.Length > 0)
            {
                this.FinishInit(images);
            }
        }
    }

    public bool AnimationDisabled
    {
        get
        {
            return m_animationDisabled;
        }

        set
        {
            this.m_animationDisabled = value;
        }
    }

    private void FinishInit( Sprite[] images )
    {
        if (images == null || images.Length <= 0)
        {
            Debug.LogError("" + this.GetType() + "::FinishInit() has an invalid texture list.");
            return;
        }

        for (int i = 0; i < images.Length; i++)
        {
            m_images.Add(images[i]);
        }

        m_currentFrame = -1;
        // Frame -1 and a negative timer make the call below switch at once: the timer stays at or
        // below zero, the frame steps to 0, the first sprite shows and the timer resets to 0.5
        // seconds.
        m_timer = -EmojiSpriteObject.ANIMATION_RATE;
        this.IsActive = true;

        this.UpdateAnimation();
    }

    private void CleanUp()
    {
        m_images.Clear();
    }

    private bool IsActive
    {
        get
        {
            return m_isActive;
        }

        set
        {
            this.m_isActive = value;
        }
    }
    
    private void UpdateAnimation()
    {
        if (this.IsActive )
        {
            this.m_timer -= Time.deltaTime;
            if (this.m_timer <= 0)
            {
                this.m_currentFrame++;
                // When disabled, the frame is pinned to 0 so only the first sprite shows, but the
                // timer keeps running.
                if (AnimationDisabled)
                {
                    this.m_currentFrame = 0;
                }

                // Wraps after the last frame; with two sprites the sequence runs 0, 1, 0, 1 in
                // half-second steps.
                if (m_currentFrame > m_images.Count - 1)
                {
                    this.m_currentFrame = 0;
                }

                if (m_spriteRenderToEdit != null)
                {
                    this.m_spriteRenderToEdit.sprite = m_images[m_currentFrame];
                }

                if (m_imageToEdit != null)
                {
                    this.m_imageToEdit.sprite = m_images[m_currentFrame];
                }

                m_timer = ANIMATION_RATE;
            }
        }
    }

	/// <summary>
	/// Fetched lazily on first use and cached for the object's lifetime.
	/// </summary>
	private IEmojiRescueService RescueService
	{
		get
		{
			if( m_rescueService == null )
			{
				m_rescueService = MBSingleton<BaseServiceLoader>.Get.GetService<IEmojiRescueService>();
			}

			return m_rescueService;
		}
	}
}
