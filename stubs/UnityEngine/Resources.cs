// Stand-in for Unity's UnityEngine.Resources and TextAsset: objects the player registered, else files under a Resources folder in Application.dataPath (headless engine, see DESIGN.md).
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text
        {
            get { return new System.Text.UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        // As Unity: a prefab asked for by one of its component types gives that component.
        public static T Load<T>(string path) where T : Object
        {
            if (Engine.s_resources.TryGetValue(path, out Object obj))
            {
                return obj as T ?? (obj as GameObject)?.GetComponent<T>();
            }
            // Only text assets are read from files here; Unity loads any asset type from a
            // Resources folder.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(Application.dataPath))
            {
                return null;
            }
            string file = Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)
                .Select(dir => Path.Combine(dir, path))
                .Where(p => Directory.Exists(Path.GetDirectoryName(p)))
                .SelectMany(p => Directory.GetFiles(Path.GetDirectoryName(p), Path.GetFileName(p) + ".*"))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta"));
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T;
        }

        /// <summary>
        /// Does nothing in this stub; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Already done when returned here; Unity unloads over later frames.
            return new AsyncOperation { isDone = true };
        }
    }
}
