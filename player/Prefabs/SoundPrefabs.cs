// The sound designer's part of the prefabs: the sound components on buttons, toggles, popups and one-shot animations
// (their clips blank, named after their fields), the notes of the sequential sounds, and the audio manager's per-clip
// settings and keyed clips.
using System.Collections.Generic;
using System.Reflection;
using QuameVio;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class SoundPrefabs
{
    // A click on every button, a sound for each state of every toggle, the popups' intro and outro sounds (the one at
    // the end of the intro only the first time), a sound as every one-shot animation starts, and eight notes in every
    // sequential sound set (pops, charges, reveals), named after the set and numbered.
    public static GameObject Add(GameObject root)
    {
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (FieldInfo f in Cloner.SerializedFields(component.GetType()))
            {
                if (f.FieldType == typeof(SequencialAudioSet))
                {
                    string name = Build.FieldName(f.Name).Replace("Set", "");
                    var notes = new AudioClip[8];
                    for (int i = 0; i < notes.Length; i++)
                    {
                        notes[i] = new AudioClip { name = name + (i + 1) };
                    }
                    f.SetValue(component, new SequencialAudioSet { set = notes });
                }
            }
        }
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

    // The PacAudioManager of the Base scene (kept for the run): the world map's level-up fanfares are stings, which lower
    // the music while they play; its AudioDatabase holds the clips that the game asks for by key.
    public static AudioManager Manager()
    {
        MissionHUDManager missions = Resources.Load<GameObject>("Screens/World1Screen").GetComponentInChildren<MissionHUDManager>(true);
        var stings = new[] { missions.levelUpSFX, missions.levelUpRewardSFX };
        var configurations = new AudioConfigPair[stings.Length];
        for (int i = 0; i < stings.Length; i++)
        {
            configurations[i] = new AudioConfigPair { note = stings[i].name, audioClip = stings[i], config = new AudioClipConfiguration { isSting = true } };
        }
        var audio = ScriptableObject.CreateInstance<AudioDatabase>();
        var clips = new Dictionary<string, AudioClip>();
        foreach (string key in new[] { "BubbleSwap", "BubbleHitBad", "GhostSuck", "Panic", "VeryPanic" })
        {
            clips[key] = new AudioClip { name = key };
        }
        Build.Set(audio, "m_keyedAudioDictionary", clips);
        return Build.Make<PacAudioManager>(new GameObject("AudioManager"), "configurations", configurations, "m_audioDB", audio);
    }
}
