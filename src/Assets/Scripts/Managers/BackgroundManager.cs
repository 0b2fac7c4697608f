using UnityEngine;

namespace QuameVio.Emoji
{
    // Level backgrounds, by index, from Resources: Backgrounds/Background{i} (Sprite), Backgrounds/Music{i} and
    // Backgrounds/Frenzy{i} (AudioClip). The player's forcedBackground is the one in use.
    public static class BackgroundManager
    {
        private const string PATH = "Backgrounds/";

        public static BackgroundData GetBackground()
        {
            return GetBackground(SaveService.Instance.playerData.forcedBackground);
        }

        public static BackgroundData GetBackground(int index)
        {
            if (!Exists(index))
            {
                index = 0;
            }
            BackgroundData data = new BackgroundData();
            data.image = Resources.Load<Sprite>(PATH + "Background" + index);
            data.music = Resources.Load<AudioClip>(PATH + "Music" + index);
            data.frenzy = Resources.Load<AudioClip>(PATH + "Frenzy" + index);
            return data;
        }

        // Unlocks the next background, if there is one, and puts it in use.
        public static void UnlockBackground()
        {
            PlayerData playerData = SaveService.Instance.playerData;
            if (Exists(playerData.forcedBackground + 1))
            {
                playerData.forcedBackground++;
                SaveService.Instance.Save();
            }
        }

        private static bool Exists(int index)
        {
            return Resources.Load<Sprite>(PATH + "Background" + index) != null;
        }
    }
}
