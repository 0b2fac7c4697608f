/*
 * Holds inspector-assigned references to a collection page's grid transform, title text and
 * coming-soon text, and exposes each one through a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionSlots : MonoBehaviour
{
    [SerializeField]
    private Transform m_grid;
    public Transform Grid { get { return m_grid; } }

    [SerializeField]
    private Text m_collectionLabel;
    public Text CollectionLabel { get { return m_collectionLabel; } }

    [SerializeField]
    private Text m_comingSoonLabel;
    public Text ComingSoonLabel { get { return m_comingSoonLabel; } }
}
