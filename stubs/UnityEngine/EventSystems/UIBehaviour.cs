// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (headless engine, see DESIGN.md).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
