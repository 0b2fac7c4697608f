/*
 * Runs a button that either logs the player in or out of the social service or shares the last
 * level's score, depending on the share and title flags set in the editor. Clicks go through
 * ButtonClicked, which checks connectivity and then calls into the social service. The service's
 * connection events come back to handlers that choose which labels show. A successful login waits
 * for the next cloud sync before deciding whether to grant the first-login gem reward. Services
 * are found lazily and cached, and label text is refreshed by a coroutine that waits a few frames
 * before applying it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// A code block that gets attached to any generic button that's used for sharing scores or connecting to Facebook.
/// </summary>
public class FacebookButton : MonoBehaviour
{
    #region signals
    public event System.Action ButtonClickedEvent;

    /// <summary>
    /// Fires when we've successfully connected to Facebook.
    /// </summary>
    /// <seealso cref="HandleConnectionSuccessfulEvent"/>
    public event System.Action ConnectionSuccessEvent;
    #endregion

    #region editor
    [SerializeField] private Button m_buttonScript = null;
    [SerializeField] private Text m_connetToText1 = null;
    [SerializeField] private Text m_connetToText2 = null;
    [SerializeField] private Text m_logOut = null;
    [SerializeField] private Text m_connectingNowText = null;

    [SerializeField] private GameObject RewardArt = null;
    [SerializeField] private Text rewardLabel = null;

    [SerializeField]
    [FormerlySerializedAs("m_successfulPostedScores")]
    private Text m_shareText = null;

    /// <summary>
    /// Share mode: when logged in, clicks post the score instead of logging out, and the share
    /// label is shown.
    /// </summary>
    [SerializeField] private bool m_shareButton = false;
    /// <summary>
    /// Title mode: the button only offers login, and once logged in it is hidden or destroyed.
    /// </summary>
    [SerializeField] private bool m_titleButton = false;
    /// <summary>
    /// Passed to analytics as a string, and selects which position the reward-art layout uses.
    /// </summary>
    [SerializeField] private FacebookButtonPlacement m_placement = FacebookButtonPlacement.Title;
    #endregion

    #region data
    /// <summary>
    /// Reward amount cached from game constants; zero or less keeps the reward art hidden.
    /// </summary>
    private int loginReward = 0;
    /// <summary>
    /// Set only when a login starts while the reward art is showing; AwardLoginGift grants gems
    /// only if it is set.
    /// </summary>
    private bool isAwardingIncent = false;
    QuameVio.Emoji.SaveService m_saveService = null;
    QuameVio.Emoji.BaseSceneController m_baseSceneController;
    /// <summary>
    /// Found by a scene search on first use and then cached; while nothing is found, the search
    /// repeats on every access.
    /// </summary>
    private QuameVio.Emoji.SaveService saveService
    {
        get
        {
            if (m_saveService == null)
            {
                m_saveService = GameObject.FindObjectOfType<QuameVio.Emoji.SaveService>();
            }
            return m_saveService;
        }
    }
    private QuameVio.Emoji.BaseSceneController baseSceneController
    {
        get
        {
            if (m_baseSceneController == null)
            {
                m_baseSceneController = GameObject.FindObjectOfType<QuameVio.Emoji.BaseSceneController>();
            }
            return m_baseSceneController;
        }
    }
    private int m_level = 0;
    /// <summary>
    /// Last level that was completed.
    /// </summary>
    public int Level { set { m_level = value; } get { return m_level; } }

    private int m_score = 0;
    /// <summary>
    /// Score that was achieved on <see cref="Level"/>.
    /// </summary>
    public int Score { set { m_score = value; } get { return m_score; } }

    private int m_stars = 0;
    public int Stars { set { m_stars = value; } get { return m_stars; } }

    private bool m_isActive = false;
    #endregion

    #region state
    private QuameVio.BubbleShooter.PopupService popupService
    {
        get
        {
            if (m_popupService == null)
            {
                m_popupService = GameObject.FindObjectOfType<QuameVio.BubbleShooter.PopupService>();
            }
            return m_popupService;
        }
    }
    private QuameVio.BubbleShooter.PopupService m_popupService = null;
    private InternetChecker m_internetChecker = null;
    /// <summary>
    /// Null when the service loader is missing or has no internet checker; the lookup is retried on
    /// every access until it succeeds.
    /// </summary>
    private InternetChecker InternetCheck
    {
        get
        {
            if (m_internetChecker == null && Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Exists  && Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.ServiceExists<InternetChecker>())
            {
                m_internetChecker = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<InternetChecker>();
            }
            return m_internetChecker;
        }
    }

    private QuameVio.ServerService.ISocialService m_socialService = null;
    /// <summary>
    /// Falls back to a fake social service when the loader or a real service is absent. Because the
    /// result is cached, the fallback stays in use for this button's lifetime even if a real
    /// service appears later.
    /// </summary>
    private QuameVio.ServerService.ISocialService SocialService
    {
        get
        {
            if (m_socialService == null)
            {
                if (Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Exists && Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.ServiceExists<QuameVio.ServerService.ISocialService>())
                {
                    m_socialService = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<QuameVio.ServerService.ISocialService>();
                }
                else
                {
                    m_socialService = new QuameVio.ServerService.FakeSocialService();
                }
            }
            return m_socialService;
        }
    }

    /// <summary>
    /// Are we currently Logining/Logouting???
    /// </summary>
    private bool m_connectingNow = false;
    #endregion

    #region settings
    /// <summary>
    /// If we've posted to Social Service yet.
    /// </summary>
    private bool m_hasSharedSuccessfully = false;
    #endregion

    /// <summary>
    /// Is this button all ready to go???
    /// When set to false the button turns off. If set to true the button will turn back on.
    /// </summary>
    public bool IsActive
    {
        // Setting the flag also sets the Button's interactable state to the same value.
        set
        {
            m_isActive = value;
            EnableButton = m_isActive;
        }
        get
        {
            return m_isActive;
        }
    }

    /// <summary>
    /// Plain wrapper over the Button's interactable flag; unlike IsActive, it doesn't change
    /// whether ButtonClicked acts on a click.
    /// </summary>
    bool EnableButton
    {
        get
        {
            return m_buttonScript.interactable;
        }
        set
        {
            m_buttonScript.interactable = value;
        }
    }

    #region monobehavior
    private void Start()
    {
        EnableButton = true;
        // Title buttons arm themselves. Other buttons won't log in, log out or share until their
        // owner sets IsActive to true.
        if (m_titleButton == true)
        {
            IsActive = true;
        }
        SocialService.ConnectionSuccessfulEvent += HandleConnectionSuccessfulEvent;
        SocialService.ConnectionStatusChangedEvent += HandleConnectionStatusChangedEvent;
        SocialService.ConnectionFailedEvent += HandleConnectionFailedEvent;
        QuameVio.Frameworks.Localization.Localization.LanguageChangeEvent += UpdateTextLocalization;
        // Applies the label layout for the current login state right away instead of waiting for a
        // status event.
        HandleConnectionStatusChangedEvent();
    }

    private void OnEnable()
    {
        ResetButton();
    }

    private void OnDestroy()
    {
        // Mirrors the subscriptions made in Start, including the static language-change event,
        // which would otherwise keep a reference to this destroyed button.
        SocialService.ConnectionStatusChangedEvent -= HandleConnectionStatusChangedEvent;
        SocialService.ConnectionSuccessfulEvent -= HandleConnectionSuccessfulEvent;
        SocialService.ConnectionFailedEvent -= HandleConnectionFailedEvent;

        QuameVio.Frameworks.Localization.Localization.LanguageChangeEvent -= UpdateTextLocalization;
    }
    #endregion

    #region button click
    /// <summary>
    /// Call this event in YOUR button event system.
    /// Share the score OR login to Facebook.
    /// </summary>
    public void ButtonClicked()
    {
        LogIt.Bribetia(this, "ButtonClicked! IsActive: " + IsActive + ", m_connectingNow: " + m_connectingNow + ", SocialService: " + SocialService + ", IsLoggedIn: " + SocialService.IsLoggedIn);
        bool hasInternetTheseDays = false;
        // Holds true when the checker reports no connection.
        hasInternetTheseDays = InternetCheck.HasConnection == false;
        if (hasInternetTheseDays)
        {
            LogIt.Warn(this, "No connection");
            // Share buttons fail quietly. Other buttons open the generic fail popup, whose confirm
            // and cancel both close it through the same handler.
            if (m_shareButton == false)
            {
                var popup = popupService.GetPopup<QuameVio.Emoji.GenericFailPopup>("GenericFailPopup");
                popup.ConfirmEvent += HandleCloseButtonConnectionFailureEvent;
                popup.CancelEvent += HandleCloseButtonConnectionFailureEvent;
                popup.SetText(QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_InternetTitle"), QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_InternetBody"));
                popupService.OpenPopup(popup);
            }

            // The first-time-user flow is told about the failure for every button type before the
            // click is abandoned.
            QuameVio.Emoji.FTUEManager.FacebookConnectionFailed();

            return;
        }

        if (IsActive)
        {
            // While a login or logout is in progress, the click does nothing beyond the label
            // refresh below.
            if (m_connectingNow == false)
            {
                if (SocialService.IsLoggedIn)
                {
                    if (m_shareButton)
                    {
                        ShareScore();
                    }
                    else
                    {
                        SocialService.LogOut();
                    }
                }
                else
                {
                    // Removing before adding stops a repeated click from attaching the analytics
                    // handlers twice. Each handler then detaches both, so only the first result
                    // after this attempt is tracked.
                    SocialService.ConnectionSuccessfulEvent -= TrackSuccessfulLoginAnalytics;
                    SocialService.ConnectionFailedEvent -= TrackFailedLoginAnalytics;
                    SocialService.ConnectionSuccessfulEvent += TrackSuccessfulLoginAnalytics;
                    SocialService.ConnectionFailedEvent += TrackFailedLoginAnalytics;
                    SocialService.Login();

                    // Logging in for the first time gives an incent!
                    if(RewardArt.activeSelf)
                    {
                        // Armed only when the reward art was visible at click time;
                        // UpdateFacebookIncentDisplay shows it only while logged out, with a
                        // positive reward not yet received.
                        isAwardingIncent = true;
                        // The same remove-then-add guard means repeated clicks register the
                        // collection handler only once on the shared static callback.
                        QuameVio.Emoji.BaseSceneController.onFreeGiftClosed -= OnFacebookIncentCollected;
                        QuameVio.Emoji.BaseSceneController.onFreeGiftClosed += OnFacebookIncentCollected;
                    }
                }
            }
            // Runs for every click on an active button, even when the click was ignored because a
            // connection was in progress.
            HandleConnectionStatusChangedEvent();
        }
    }

    #region analytics
    private void TrackSuccessfulLoginAnalytics()
    {
        Sony.SonyServices.FireInAppMessageTrigger("iam.facebookConnected", null);
        SocialService.ConnectionSuccessfulEvent -= TrackSuccessfulLoginAnalytics;
        SocialService.ConnectionFailedEvent -= TrackFailedLoginAnalytics;
        Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.LOGIN, m_placement.ToString(), true);
        
        // Need to wait for Dynamo to merge data before checking prev hasGottenFBIncent
        saveService.CloudSyncCompletedEvent += AwardLoginGift;
    }

    /// <summary>
    /// Runs once, on the first cloud sync after a successful login. Gems are granted only if the
    /// login started from visible reward art and the received flag is still unset; otherwise the
    /// collection step runs at once to record the flag.
    /// </summary>
    private void AwardLoginGift()
    {
        Debug.Log("\n   Now checking to award Facebook incent. This should come AFTER dynamo sync/merge has completed!");
        saveService.CloudSyncCompletedEvent -= AwardLoginGift;

        if(isAwardingIncent && !saveService.playerData.hasReceivedFbConnectIncent)
        {
            // The amount is reread from game constants instead of taken from the cached
            // loginReward.
            baseSceneController.AwardFreeGiftCurrency(QuameVio.Emoji.ItemType.Gems, GameConstants.GetInt("FB_INCENT_REWARD"));
        }
        else
        {
            // Also reached when the reward was already received, which sets the flag again and may
            // return to the home screen.
            OnFacebookIncentCollected();
        }
    }

    private void TrackFailedLoginAnalytics(string obj)
    {
        SocialService.ConnectionSuccessfulEvent -= TrackSuccessfulLoginAnalytics;
        SocialService.ConnectionFailedEvent -= TrackFailedLoginAnalytics;
        Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.LOGIN, m_placement.ToString(), false);
        
        if(RewardArt.activeSelf)
        {
            // Clears every handler on the shared static free-gift callback, not just this button's
            // collection handler.
            QuameVio.Emoji.BaseSceneController.onFreeGiftClosed = null;
        }
    }
    #endregion

    /// <summary>
    /// Marks the reward as received and saves through the static save instance, then drops its own
    /// subscription so it runs once per arming. Players above level 1 are then sent to the home
    /// screen.
    /// </summary>
    private void OnFacebookIncentCollected()
    {
        QuameVio.Emoji.SaveService.Instance.playerData.hasReceivedFbConnectIncent = true;
        QuameVio.Emoji.SaveService.Instance.Save(false);
        QuameVio.Emoji.BaseSceneController.onFreeGiftClosed -= OnFacebookIncentCollected;
        
        if(saveService.playerData.playerLevel > 1)
        {
            QuameVio.Emoji.BaseSceneController.LoadHomeScreen();
        }
    }
    #endregion

    #region events
    /// <summary>
    /// Leaves only the labels for the current state. Share buttons just refresh their share text.
    /// For other buttons the connecting label comes first, then the logged-in case (logout label,
    /// or hiding the button on title buttons), then the two connect labels, which appear only when
    /// both are assigned.
    /// </summary>
    private void HandleConnectionStatusChangedEvent()
    {
        HideAllTextFields();
        if (m_shareButton == true)
        {
            UpdateTextLocalization();
        }
        else
        {
            if (m_connectingNow == true)
            {
                m_connectingNowText.gameObject.SetActive(true);
            }
            else if (SocialService.IsLoggedIn == true)
            {
                if (m_titleButton == false)
                {
                    if (m_logOut)
                    {
                        m_logOut.gameObject.SetActive(true);
                    }
                }
                else
                {
                    m_buttonScript.gameObject.SetActive(false);
                }
            }
            else
            {
                if (m_connetToText1 && m_connetToText2)
                {
                    m_connetToText1.gameObject.SetActive(true);
                    m_connetToText2.gameObject.SetActive(true);
                }
            }
        }
    }

    private void HideAllTextFields()
    {
        if (m_logOut)
        {
            m_logOut.gameObject.SetActive(false);
        }
        if (m_connetToText1)
        {
            m_connetToText1.gameObject.SetActive(false);
        }
        if (m_connetToText2)
        {
            m_connetToText2.gameObject.SetActive(false);
        }
        if (m_connectingNowText)
        {
            m_connectingNowText.gameObject.SetActive(false);
        }

        if (m_titleButton)
        {
            LogIt.Bribetia(this, "Setting button game object to " + !SocialService.IsLoggedIn);
            // A title button only serves while logged out, so on login it hides the button and
            // destroys the whole object. Non-title buttons always keep the button visible.
            m_buttonScript.gameObject.SetActive(!SocialService.IsLoggedIn);
            if (SocialService.IsLoggedIn)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            m_buttonScript.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Share buttons that were active when login completes share straight away, and title buttons
    /// switch themselves off. Listeners of ConnectionSuccessEvent are told in every case.
    /// </summary>
    private void HandleConnectionSuccessfulEvent()
    {
        if (m_shareButton && IsActive)
        {
            ShareScore();
        }
        if (m_titleButton)
        {
            gameObject.SetActive(false);
        }
        if (ConnectionSuccessEvent != null)
        {
            ConnectionSuccessEvent();
        }
    }

    private void HandleConnectionFailedEvent(string error)
    {
    }

    /// <summary>
    /// Looks up the popup again by the name used to open it, then detaches both handlers before
    /// closing so that a later popup doesn't call them twice.
    /// </summary>
    private void HandleCloseButtonConnectionFailureEvent()
    {
        var popup = popupService.GetPopup<QuameVio.Emoji.GenericFailPopup>("GenericFailPopup");
        popup.ConfirmEvent -= HandleCloseButtonConnectionFailureEvent;
        popup.CancelEvent -= HandleCloseButtonConnectionFailureEvent;
        popupService.ClosePopup(popup);

        QuameVio.Emoji.FTUEManager.FacebookConnectionClosed();
    }
    #endregion

    #region fb share button
    /// <summary>
    /// Share the score for the realized level.
    /// Assumes: the realized level has been set correctly.
    /// </summary>
    private void ShareScore()
    {
        LogIt.Bribetia(this, "Attempting to share scores");
        string subject = QuameVio.Frameworks.Localization.Localization.GetText("AppName");
        string message = QuameVio.Frameworks.Localization.Localization.GetText("ShareMessage");
        // The localized message is used as a format string with the score as argument 0; for
        // example, "Scored {0}!" with a score of 1200 becomes "Scored 1200!".
        message = string.Format(message, Score);
        LogIt.Bribetia(this, "Posting scores to Social Service now. subject: " + subject + ", message: " + message);

        string image = QuameVio.ServerService.DownloadManager.Instance.GetLocalPath("emoji_icon.png");
        // A downloaded local icon is passed as a file URI; when no local path comes back, a fixed
        // remote image is used instead.
        if (string.IsNullOrEmpty(image)) 
        {
            image = "http://cdn.example/games/emoji/en-us/content/test/emoji_icon.png";
        }
        else
        {
            image = "file://" + image;
        }

        NativeShare.Share(message, image, string.Empty, subject);
    }

    /// <param name="success">true = the post was successfull.</param>
    private void HandleShareScoreCallback(bool success)
    {
        LogIt.Bribetia(this, "HandleShareScoreCallback got success: " + success);
        // Stored so that the delayed text refresh picks the matching label.
        m_hasSharedSuccessfully = success;
        if (success == true)
        {
            Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.SHARE, m_placement.ToString(), true, Score);
            m_shareText.text = QuameVio.Frameworks.Localization.Localization.GetText("FacebookStatus_Success");
            m_shareText.gameObject.SetActive(true);
        }
        else
        {
            Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.SHARE, m_placement.ToString(), false, Score);
            m_shareText.text = QuameVio.Frameworks.Localization.Localization.GetText("Level_FacebookShare");
            // On failure the share label is hidden here, but the refresh started below shows it
            // again on share buttons three frames later.
            m_shareText.gameObject.SetActive(false);
        }
        EnableButton = true;
        UpdateTextLocalization();
    }
    #endregion

    #region text
    /// <summary>
    /// A coroutine can't start on an object that is switched off, so nothing happens while this
    /// object itself is inactive.
    /// </summary>
    private void UpdateTextLocalization()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(DoUpdateTextLocalization());
        }
    }

    private System.Collections.IEnumerator DoUpdateTextLocalization()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // The text follows the stored share result, so a language change keeps the success
        // message.
        if (m_hasSharedSuccessfully)
        {
            m_shareText.text = QuameVio.Frameworks.Localization.Localization.GetText("FacebookStatus_Success");
        }
        else
        {
            m_shareText.text = QuameVio.Frameworks.Localization.Localization.GetText("Level_FacebookShare");
        }

        if (m_shareButton)
        {
            if (m_connetToText1 != null && m_connetToText1.gameObject != null)
            {
                m_connetToText1.gameObject.SetActive(false);
            }

            if (m_logOut != null && m_logOut.gameObject != null)
            {
                m_logOut.gameObject.SetActive(false);
            }
        }
        // Share text is visible only on share buttons, whatever the share result.
        m_shareText.gameObject.SetActive(m_shareButton);

        HandleConnectionStatusChangedEvent();
    }
    #endregion

    #region reset
    /// <summary>
    /// Runs on every enable: clears the previous share result, re-enables the button, refreshes the
    /// labels and re-evaluates the reward art.
    /// </summary>
    public void ResetButton()
    {
        m_shareText.gameObject.SetActive(m_shareButton);
        m_hasSharedSuccessfully = false;
        EnableButton = true;
        LogIt.Bribetia(this, "FacebookButton.ResetButton() is running");
        UpdateTextLocalization();
        StartCoroutine(UpdateFacebookIncentDisplay());
    }
    #endregion

    private System.Collections.IEnumerator UpdateFacebookIncentDisplay()
    {
        // Polls once per frame until game constants have loaded, since the reward amount comes
        // from them.
        while(!GameConstants.ConstantsLoaded)
        {
            yield return null;   
        }

        loginReward = GameConstants.GetInt("FB_INCENT_REWARD");
        
        if (RewardArt != null)
        {
            // Reward art shows only while logged out, with a positive reward that hasn't been
            // received yet.
            if (!SocialService.IsLoggedIn && loginReward > 0 && !saveService.playerData.hasReceivedFbConnectIncent)
            {
                RewardArt.SetActive(true);
                rewardLabel.text = "+" + GameConstants.GetInt("FB_INCENT_REWARD");
                // Short labels get a leading space: a reward of 50 gives "+50", three characters,
                // padded to " +50", while a reward of 100 gives "+100" and is left as is.
                if (rewardLabel.text.Length < 4)
                {
                    rewardLabel.text = " " + rewardLabel.text;
                }

                // Move button to the left to make room for reward art
                if(m_placement == FacebookButtonPlacement.Title)
                {
                    // Placements other than Title and Settings keep their current position in both
                    // branches.
                    transform.localPosition = new Vector3(-110f, -754f, -301f);
                }
                else if (m_placement == FacebookButtonPlacement.Settings)
                {
                    transform.localPosition = new Vector3(-105f, 510f, 0f);
                }
            }
            else
            {
                RewardArt.SetActive(false);

                // Move button back to center
                if (m_placement == FacebookButtonPlacement.Title)
                {
                    transform.localPosition = new Vector3(0f, -754f, -301f);
                }
                else if (m_placement == FacebookButtonPlacement.Settings)
                {
                    transform.localPosition = new Vector3(-5f, 510f, 0f);
                }
            }
        }
    }
}
