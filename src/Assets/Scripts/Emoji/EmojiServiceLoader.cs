/*
 * Builds the game's service registry, sets up the gem store and, on wake, applies a downloaded
 * localization file over the shipped texts. Components assigned in the inspector are used when
 * present and otherwise added to this GameObject. A scene-assigned fake social service is chosen
 * over the Facebook one.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using QuameVio.Emoji;
using QuameVio.Purchasing;
using QuameVio.ServerService;
using UnityEngine;

using Random = UnityEngine.Random;
public class EmojiServiceLoader : BaseServiceLoader
{
    [SerializeField]
    private MBFakeSocialService m_fakeFBService;
    [SerializeField]
    private InternetChecker m_internetCheckerService;
    [SerializeField]
    private AndroidBackButtonService m_androidBackButtonService;
    [SerializeField]
    private BaseEmojiRescueService m_emojiRescueService;
    [SerializeField]
    private QualitySettingsService m_qualityService;
    [SerializeField]
    private DynamicFileService m_dynamicFileService;

    public static bool IsTTG
    {
        get { return false; }
    }

    public static bool IsRALRENOR
    {
        get { return false; }
    }

    protected override void CreateServices()
    {
        // Registration order is also init order, since AddService runs InitService on each
        // auto-init service as it is added.
        AddService(typeof(IDownloadManager), (IService)DownloadManager.Instance);
        AddService(typeof(ICustomKeyboard), new CustomKeyboardService());
        AddService(typeof(InternetChecker), OrAdd(m_internetCheckerService));
        AddService(typeof(AndroidBackButtonService), OrAdd(m_androidBackButtonService));
        AddService(typeof(QualitySettingsService), OrAdd(m_qualityService));
        AddService(typeof(EmojiCharacterService), new EmojiCharacterService());
        AddService(typeof(EmojiBlitzService), new EmojiBlitzService());
        AddService(typeof(IEmojiRescueService), OrAdd(m_emojiRescueService));
        AddService(typeof(ISocialService), m_fakeFBService != null ? (IService)m_fakeFBService : new FBSocialService());

        // The six SKUs are read from consecutive data points starting at GemPack1Sku, so those six
        // enum values must stay adjacent.
        string[] gemSkus = new string[6];
        for (int i = 0; i < gemSkus.Length; i++)
        {
            gemSkus[i] = ArBTestingService.GetString(ArBTestingService.DataPoint.GemPack1Sku + i);
        }
        PurchaseService.Instance.InitService(gemSkus, string.Empty, new QuameVio.EmojiReceiptValidator(), false, success => LogIt.Log(this, "Store initialized: " + success));
    }

    private T OrAdd<T>(T service) where T : Component
    {
        // Unity's null check treats an unassigned or destroyed component as null, and a new one is
        // then added to this GameObject.
        return service != null ? service : gameObject.AddComponent<T>();
    }

    // A localization file that the content server gave (the language's, as the game ships it) replaces the shipped texts.
    protected override void Awake()
    {
        base.Awake();
        string fileName = QuameVio.Frameworks.Localization.Localization.GetLanguage() + ".json";
        string localPath = DownloadManager.Instance.GetLocalPath(fileName);
        // An empty path means nothing was downloaded for the current language, so the shipped
        // texts stay.
        if (!string.IsNullOrEmpty(localPath))
        {
            UpdateLocalizationText(fileName, localPath);
        }
    }

    private void UpdateLocalizationText ( string fileName, string fullLocalPath )
    {
        QuameVio.Frameworks.Localization.Localization.ApplyServerFile ( fullLocalPath );
    }
}
