using System.Collections.Generic;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// 麻将辅助: the tiles a hand waits for.
    /// </summary>
    public class _MJHelper
    {
        private _MJHelper() { }
        private static _MJHelper self = null;
        public static _MJHelper Self
        {
            get
            {
                if (self == null)
                { self = new _MJHelper(); }
                return self;
            }
        }

        /// <summary>
        /// Every tile value, in order.
        /// </summary>
        private static readonly sbyte[] AllPaiVal = new sbyte[]
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9,
            11, 12, 13, 14, 15, 16, 17, 18, 19,
            21, 22, 23, 24, 25, 26, 27, 28, 29,
            31, 33, 35, 37, 41, 43, 45
        };

        /// <summary>
        /// 听牌列表: the tiles that make a winning hand of these counts (3n+1 tiles), the tiles
        /// in DeskData.LaiziArr counting as wild. A tile of which the hand holds all four is not
        /// listed.
        /// </summary>
        public List<sbyte> GetTingList(sbyte[] counts)
        {
            List<sbyte> ret = new List<sbyte>();
            sbyte[] tmp = new sbyte[46];
            System.Array.Copy(counts, tmp, 46);
            foreach (sbyte val in AllPaiVal)
            {
                if (tmp[val] >= 4)
                {
                    continue;
                }
                tmp[val]++;
                if (Hupai.IsHu(tmp, DeskData.Self.LaiziArr))
                {
                    ret.Add(val);
                }
                tmp[val]--;
            }
            return ret;
        }
    }
}
