/*
 * Maps integer bubble types to prefab GameObjects held in an inspector-edited dictionary; asking
 * for an unknown type logs an error and yields null.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace QuameVio.BubbleShooter
{
	public class BubbleDatabase : BaseScriptableObject
	{
		[InspectorHeader("Reserve 0 and 1 for Unsupported Bubble and Colored Bubble, respectively")]
		[SerializeField]
		Dictionary<int, GameObject> m_bubblePrefabs;

		public GameObject GetBubblePrefab(int bubbleType)
		{
			// Checking the key first keeps an unknown type from throwing a KeyNotFoundException.
			if (m_bubblePrefabs.ContainsKey(bubbleType))
				return m_bubblePrefabs[bubbleType];
			else
			{
				Debug.LogError(GetType() + "::GetBubblePrefab() - Unsupported bubble type: " + bubbleType);
				// Callers must handle a null prefab for an unknown type.
				return null;
			}
		}
	}
}
