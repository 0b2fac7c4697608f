/*
 * Picks one added item at random with odds in proportion to its weight. Add stores each item with
 * the running total of the weights so far. Roll draws a number below that total and returns the
 * item whose running total is the smallest one above it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeightedRaffle<T>
{
    private class WeightedPair
    {
        public T target;
        public float zone;

        public WeightedPair(T item, float weight)
        {
            target = item; zone = weight;
        }
    }

    List<WeightedPair> pairs = new List<WeightedPair>();
    float total;

    public WeightedRaffle() { }

    public void Add(T item, float weight)
    {
        total += weight;
        // Zones are cumulative. For example, weights 2 and 3 give zones 2 and 5, so a draw of 3.1
        // picks the second item.
        pairs.Add(new WeightedPair(item, total));
    }

    public void Clear()
    {
        total = 0;
        pairs.Clear();
    }

    // Using weighted chances, select one of the pushed item to be the result.
    public T Roll()
    {
        // If no zone is above the draw, such as a draw equal to total, the last item is returned.
        // An empty raffle returns default(T).
        T result = default(T);
        if (pairs.Count > 0)
            result = pairs[pairs.Count - 1].target;

        float ball = Random.Range(0, total);
        float distance = -1;

        // Check every WeightedPair to determine which is the winner
        for (int index = 0; index < pairs.Count; index++)
        {
            if (pairs[index].zone > ball)
            {
                if (pairs[index].zone < distance || distance < 0)
                {
                    result = pairs[index].target;
                    distance = pairs[index].zone;
                }
            }
        }

        return result;
    }
}
