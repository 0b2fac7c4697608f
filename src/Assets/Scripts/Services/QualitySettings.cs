/*
 * Chooses a quality tier from device memory and applies it to Unity: under 1024 MB gives 0, under
 * 2048 MB gives 1, otherwise 2. Example: 1536 MB gives 1, so IsNormalDevice and
 * IsAtLeastNormalDevice are true. The static tier reports 2 until InitService runs.
 */
using QuameVio.ServerService;
using UnityEngine;

public class QualitySettingsService : MonoBehaviour, IService, IAutoInitService {

    private static int m_qualitySetting = 2;

    [SerializeField]
    private int m_editorQualitySetting = 0;

    public static bool IsAwesomeDevice {
        get { return m_qualitySetting >= 2; }
    }

    public static bool IsNormalDevice {
        get { return m_qualitySetting == 1; }
    }

    public static bool IsLowEndDevice {
        get { return m_qualitySetting < 1; }
    }

    public static bool IsAtLeastNormalDevice {
        get { return m_qualitySetting >= 1; }
    }

    public void InitService() {
        int qualitySettingToSet = 0;
        if (SystemInfo.systemMemorySize < 1024) {
            qualitySettingToSet = 0;
        }
        else if (SystemInfo.systemMemorySize < 2048) {
            qualitySettingToSet = 1;
        }
        else {
            qualitySettingToSet = 2;
        }
        
        LogIt.Warn (this, "Final Quality setting is set to - " + qualitySettingToSet);

        SetQuality (qualitySettingToSet);
    }
	private void Start () {
    }

    private void Update () {
    }

    /// <summary>
    /// Clamps the tier to 0 to 2, uses it as the index into the project's quality levels, then
    /// turns off vertical sync and anti-aliasing whatever that level sets.
    /// </summary>
    private void SetQuality(int quality) {
        if (quality < 0) {
            quality = 0;
        }
        if (quality > 2) {
            quality = 2;
        }
        m_qualitySetting = quality;
        QualitySettings.SetQualityLevel(quality);
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
    }
}
