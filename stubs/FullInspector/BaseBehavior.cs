// Stand-in for Full Inspector's FullInspector.BaseBehavior (see DESIGN.md).
using UnityEngine;

namespace FullInspector
{
    public class BaseBehavior : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }
}
