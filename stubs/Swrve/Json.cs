// Stand-in for the Swrve SDK's SwrveUnityMiniJSON namespace (GameConstants imports it): reads the resources file.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SwrveUnityMiniJSON
{
    internal static class Json
    {
        internal static Dictionary<string, Dictionary<string, object>> DeserializeResources(string text)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(text);
        }
    }
}
