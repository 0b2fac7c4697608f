// Stand-in for Unity's UnityEngine.AudioClip: a blank placeholder with a name and a length the player can set (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }
}
