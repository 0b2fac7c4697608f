/*
 * Picks an item with odds proportional to its weight: it rolls in [0, total) and subtracts weights
 * until the roll goes negative. Example: weights 1 and 3 with a roll of 2 give 1, then -2, so the
 * second item is picked.
 */
using System.Collections.Generic;

public static class RandomTools
{
    public static T GetItemBasedOnWeightType<T>(List<int> weights, List<T> items)
    {
        int total = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            total += weights[i];
        }
        int roll = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < weights.Count && i < items.Count; i++)
        {
            roll -= weights[i];
            if (roll < 0)
            {
                return items[i];
            }
        }
        // When all weights are zero the roll stays 0, so the last item is returned.
        return items.Count > 0 ? items[items.Count - 1] : default(T);
    }
}
