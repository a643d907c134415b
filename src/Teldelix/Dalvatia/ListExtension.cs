/*
 * In-place Fisher–Yates shuffle for any IList, using one shared static System.Random.
 */
using System;
using System.Collections.Generic;

namespace Teldelix.Dalvatia
{
    public static class ListExtension
    {
        private static Random rng = new Random();

        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // k falls in 0..n inclusive, so an item may stay where it is.
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
