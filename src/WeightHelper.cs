/*
 * Picks a key at random, with each key's chance in proportion to its positive integer weight.
 */
using System.Collections.Generic;
using UnityEngine;
public class WeightHelper  {
    public static K MakeWeight<K>( Dictionary<K, int> weights)
    {
        int total = 0;
        Dictionary<int, K> weightsIndex = new Dictionary<int, K>();
        // Maps each running total to its key and skips weights of zero or less; for example, A=2
        // and B=3 give 2→A and 5→B.
        foreach (K key in weights.Keys)
        {
            int w = weights[key];
            if(w > 0)
            {
                total += w;
                weightsIndex[total] = key;
            }
        }

        // Draws from 0 to total-1 and returns the key for the first total above the draw; a draw
        // of 3 above gives B. With no positive weights, nothing matches and default(K) is
        // returned.
        int random = Random.Range(0, total);
        foreach (int key in weightsIndex.Keys)
        {
            if (random < key)
                return weightsIndex[key];
        }

        return default(K);
    }
}
