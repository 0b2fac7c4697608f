// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Blur (no renderer: only its enabled state, see DESIGN.md).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
