/*
 * A MonoBehaviour implementing IService that declares no members of its own.
 */
using UnityEngine;

namespace QuameVio.ServerService
{
    public class DynamicFileService : MonoBehaviour, IService
    {
    }
}
