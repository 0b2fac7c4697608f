/*
 * Exposes a read-only pachinko id and a Transform named scoreOffset.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    public interface IPachinko
    {
        int pachinkoID { get; }
        Transform scoreOffset { get; }
    }
}
