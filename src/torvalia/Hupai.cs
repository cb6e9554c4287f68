using System.Collections.Generic;

namespace TW_Frame
{
    /// <summary>
    /// 胡牌判断: four sets and a pair (any number of sets for a hand with melds), or seven pairs,
    /// the wild tiles standing for any tile.
    /// </summary>
    public class Hupai
    {
        /// <summary>
        /// 最多人数 (seats at a table)
        /// </summary>
        public const int CNMAXRENNUM = 4;

        /// <summary>
        /// paiCount: the count of each tile in the hand, indexed by tile value (3n+2 tiles).
        /// laiziArr: the wild tiles' values (may be null).
        /// </summary>
        public static bool IsHu(sbyte[] paiCount, List<sbyte> laiziArr)
        {
            int[] count = new int[paiCount.Length];
            int total = 0;
            int wild = 0;
            for (int i = 0; i < paiCount.Length; i++)
            {
                count[i] = paiCount[i];
                total += count[i];
                if (laiziArr != null && laiziArr.Contains((sbyte)i))
                {
                    wild += count[i];
                    count[i] = 0;
                }
            }
            if (total % 3 != 2)
            {
                return false;
            }
            if (total == 14 && isQidui(count, wild))
            {
                return true;
            }
            // The pair: two of a tile, one with a wild, or two wilds.
            for (int i = 0; i < count.Length; i++)
            {
                if (count[i] == 0)
                {
                    continue;
                }
                int use = count[i] >= 2 ? 2 : 1;
                if (2 - use > wild)
                {
                    continue;
                }
                count[i] -= use;
                bool ok = isSets(count, wild - (2 - use));
                count[i] += use;
                if (ok)
                {
                    return true;
                }
            }
            return wild >= 2 && isSets(count, wild - 2);
        }

        /// <summary>
        /// 七对: every tile paired, a wild pairing a single (four of a tile is two pairs).
        /// </summary>
        static bool isQidui(int[] count, int wild)
        {
            int single = 0;
            for (int i = 0; i < count.Length; i++)
            {
                single += count[i] % 2;
            }
            return single <= wild;
        }

        /// <summary>
        /// Whether the tiles left, with this many wilds, make sets (three of a tile, or a run of
        /// one suit). The lowest tile left must be in a set: three of it (wilds filling), or a
        /// run through it whose lower places are wilds.
        /// </summary>
        static bool isSets(int[] count, int wild)
        {
            int v = 0;
            while (v < count.Length && count[v] == 0)
            {
                v++;
            }
            if (v == count.Length)
            {
                return wild % 3 == 0;
            }

            int use = count[v] >= 3 ? 3 : count[v];
            if (3 - use <= wild)
            {
                count[v] -= use;
                bool ok = isSets(count, wild - (3 - use));
                count[v] += use;
                if (ok)
                {
                    return true;
                }
            }

            // Runs: only the suits (1-9, 11-19, 21-29).
            if (v >= 30)
            {
                return false;
            }
            for (int start = v - 2; start <= v; start++)
            {
                if (start < 1 || start / 10 != v / 10 || start % 10 == 0 || start % 10 > 7)
                {
                    continue;
                }
                int need = 0;
                bool[] took = new bool[3];
                for (int k = 0; k < 3; k++)
                {
                    int p = start + k;
                    if (p >= v && count[p] > 0)
                    {
                        took[k] = true;
                        count[p]--;
                    }
                    else
                    {
                        need++;
                    }
                }
                bool ok = took[v - start] && need <= wild && isSets(count, wild - need);
                for (int k = 0; k < 3; k++)
                {
                    if (took[k])
                    {
                        count[start + k]++;
                    }
                }
                if (ok)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
