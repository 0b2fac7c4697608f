// Stand-in for Full Inspector's FullInspector.BaseScriptableObject (see DESIGN.md).
using UnityEngine;

namespace FullInspector
{
    public class BaseScriptableObject : ScriptableObject
    {
    }
}
