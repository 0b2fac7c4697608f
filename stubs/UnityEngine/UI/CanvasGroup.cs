// Stand-in for Unity's UnityEngine.CanvasGroup (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
