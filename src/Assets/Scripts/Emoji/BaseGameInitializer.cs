/*
 * Keeps a static key-value store that persists across scene loads. Settings written with
 * SetLevelConfiguration before PlayLevel loads a scene can then be read by the new scene's
 * initializer. Start runs the test or normal game depending on the isTesting flag. It clears that
 * flag first, so the next load runs a normal game unless the flag is set again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // Starts the Gameplay scene from the configuration set before the scene was loaded.
    public abstract class BaseGameInitializer : MonoBehaviour
    {
        public const string levelIndexKey = "levelIndex";
        public const string levelFileNameKey = "levelFileName";
        private const string isTestingKey = "isTesting";

        private static readonly Dictionary<string, object> s_configuration = new Dictionary<string, object>();

        public static void SetLevelConfiguration(string key, object value)
        {
            s_configuration[key] = value;
        }

        public static T GetLevelConfiguration<T>(string key, T defaultValue)
        {
            object value;
            // A missing key, a null value or a value of another type all return the default; for
            // example, a string stored under isTesting reads as false.
            if (s_configuration.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        public static void PlayLevel(string scene)
        {
            LoadingScreen.LoadLevel(scene);
        }

        protected virtual void Start()
        {
            if (GetLevelConfiguration<bool>(isTestingKey, false))
            {
                SetLevelConfiguration(isTestingKey, false);
                InitalizeTestGame();
            }
            else
            {
                InitializeGame();
            }
        }

        protected abstract void InitializeGame();

        protected abstract void InitalizeTestGame();
    }
}
