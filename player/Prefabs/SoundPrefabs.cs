// The sound designer's part of the prefabs: the sound components on buttons, toggles, popups and one-shot animations
// (their clips blank, named after their fields), and the AudioManager's per-clip settings.
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class SoundPrefabs
{
    // A click on every button, a sound for each state of every toggle, the popups' intro and outro sounds (the one at
    // the end of the intro only the first time), a sound as every one-shot animation starts.
    public static GameObject Add(GameObject root)
    {
        foreach (Button button in root.GetComponentsInChildren<Button>(true))
        {
            Build.Add<ButtonSoundEffects>(button.gameObject);
        }
        foreach (Toggle toggle in root.GetComponentsInChildren<Toggle>(true))
        {
            Build.Add<ToggleSoundEffects>(toggle.gameObject);
        }
        foreach (IPopup popup in root.GetComponentsInChildren<IPopup>(true))
        {
            Build.Make<PopupSoundEffectsOnce>(((Component)popup).gameObject, "introEndSfxOnce", true);
        }
        foreach (IOneShotAnimation animation in root.GetComponentsInChildren<IOneShotAnimation>(true))
        {
            Build.Add<OneShotAnimationSoundEffect>(((Component)animation).gameObject);
        }
        return root;
    }

    // The screens' sounds; the level backgrounds with their music and frenzy music, which BackgroundManager loads by path
    // (the first and the three that level rewards unlock).
    public static void Register()
    {
        for (int i = 0; i < 4; i++)
        {
            Engine.RegisterResource("Backgrounds/Background" + i, new Sprite { name = "Background" + i });
            Engine.RegisterResource("Backgrounds/Music" + i, new AudioClip { name = "Music" + i });
            Engine.RegisterResource("Backgrounds/Frenzy" + i, new AudioClip { name = "Frenzy" + i });
        }
        foreach (string screen in new[] { "Screens/TitleScreen", "Screens/World1Screen", "Screens/CollectionScreen" })
        {
            Add(Resources.Load<GameObject>(screen));
        }
    }

    // The AudioManager of the Base scene (kept for the run): the world map's level-up fanfares are stings, which lower
    // the music while they play.
    public static AudioManager Manager()
    {
        MissionHUDManager missions = Resources.Load<GameObject>("Screens/World1Screen").GetComponentInChildren<MissionHUDManager>(true);
        var stings = new[] { missions.levelUpSFX, missions.levelUpRewardSFX };
        var configurations = new AudioConfigPair[stings.Length];
        for (int i = 0; i < stings.Length; i++)
        {
            configurations[i] = new AudioConfigPair { note = stings[i].name, audioClip = stings[i], config = new AudioClipConfiguration { isSting = true } };
        }
        return Build.Make<AudioManager>(new GameObject("AudioManager"), "configurations", configurations);
    }
}
