// Stand-in for the Swrve SDK's SwrveUnity.ResourceManager: the user resources are read from
// swrve_resources.json in Application.persistentDataPath ({"resourceId":{"attribute":value}}), else none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SwrveUnity.ResourceManager
{
    /// <summary>
    /// Load replaces the table from the file; without the file it stays empty and lookups give
    /// their defaults.
    /// </summary>
    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources = new Dictionary<string, SwrveResource>();

        internal void Load()
        {
            UserResources = new Dictionary<string, SwrveResource>();
            string path = Path.Combine(Application.persistentDataPath, "swrve_resources.json");
            if (!File.Exists(path)) return;
            foreach (var kv in SwrveUnityMiniJSON.Json.DeserializeResources(File.ReadAllText(path)))
            {
                UserResources[kv.Key] = new SwrveResource(kv.Value);
            }
            Debug.Log("Swrve: loaded " + UserResources.Count + " resources from " + path);
        }

        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource resource;
            UserResources.TryGetValue(resourceId, out resource);
            return resource;
        }

        public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
        {
            SwrveResource resource = GetResource(resourceId);
            return resource == null ? defaultValue : resource.GetAttribute(attributeName, defaultValue);
        }
    }

    public class SwrveResource
    {
        private readonly Dictionary<string, object> m_attributes;

        internal SwrveResource(Dictionary<string, object> attributes)
        {
            m_attributes = attributes;
        }

        public T GetAttribute<T>(string attributeName, T defaultValue)
        {
            object value;
            if (!m_attributes.TryGetValue(attributeName, out value) || value == null) return defaultValue;
            // Text that cannot convert to T throws here rather than giving the default.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
