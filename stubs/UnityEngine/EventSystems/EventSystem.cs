// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (headless engine, see DESIGN.md).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // Set by the player: whether the pointer is over an active UI element it hit-tested.
        public static bool pointerOverUI;

        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverUI;
        }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
