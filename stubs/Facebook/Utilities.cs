// Stand-in for the Facebook SDK's Facebook.Unity.Utilities.TryGetValue. InboxPopup (namespace QuameVio.Social)
// imports QuameVio.Facebook, so C# resolves its "Facebook.Unity.Utilities" to QuameVio.Facebook.Unity.Utilities.
using System.Collections.Generic;

namespace QuameVio.Facebook.Unity
{
    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
