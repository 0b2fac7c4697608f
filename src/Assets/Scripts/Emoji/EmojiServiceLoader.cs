using System;
using ICSharpCode.SharpZipLib.Zip;
using QuameVio.AudioNS;
using QuameVio.Emoji;
using QuameVio.ServerService;
using UnityEngine;
using EmojiAdventure;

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

    private void UpdateLocalizationText ( string fileName, string fullLocalPath )
    {
        QuameVio.Frameworks.Localization.Localization.ApplyServerFile ( fullLocalPath );
    }
}
