using System.Collections.Generic;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// The state of the table for the hand being played. GameSDK.G_Init resets it with Init.
    /// </summary>
    public class DeskData
    {
        private DeskData()
        {
            Init();
        }
        private static DeskData self = null;
        public static DeskData Self
        {
            get
            {
                if (self == null)
                { self = new DeskData(); }
                return self;
            }
        }

        /// <summary>
        /// 桌面上看得见的牌数 (discards and melds), indexed by tile value.
        /// </summary>
        public sbyte[] CurrDeskShow;
        /// <summary>
        /// 每家是否听牌
        /// </summary>
        public bool[] isTingpai;
        /// <summary>
        /// 癞子 (wild tiles)
        /// </summary>
        public List<sbyte> LaiziArr;
        /// <summary>
        /// 听牌后可胡的牌
        /// </summary>
        public List<sbyte> CanHuArr;
        /// <summary>
        /// 过碰后本轮不能碰的牌 (cleared on my next draw)
        /// </summary>
        public List<sbyte> CantPengArr;
        /// <summary>
        /// 可听牌时：打出的牌 -> 可胡的牌
        /// </summary>
        public Dictionary<sbyte, List<sbyte>> CanDachuTingDic;

        public sbyte CurrPlayerSite;
        public _PaiOper CurrOper;
        public sbyte CurrPaiVal;
        public sbyte CurrZhuangSite;
        /// <summary>
        /// The winner's seat, -1 while no one has won.
        /// </summary>
        public sbyte CurrHuSite;
        /// <summary>
        /// My last discard.
        /// </summary>
        public sbyte CurrMyDachu;
        public int DeskLeftPai;
        public sbyte[] SaiziArr;
        /// <summary>
        /// Bits: 1 may discard, 2 may win, 4 may gang (read on the tick while ting).
        /// </summary>
        public int TingPaiOper;
        /// <summary>
        /// The ting button was pressed and the ting discard is being chosen.
        /// </summary>
        public bool FlgTingOperIng;
        /// <summary>
        /// A win on another's tile waits for the server's answer (4_22).
        /// </summary>
        public bool IsAskingServerHu;
        /// <summary>
        /// 0 no hand, 2 dealt and playing.
        /// </summary>
        public int CurrGameState;

        public void Init()
        {
            CurrDeskShow = new sbyte[46];
            isTingpai = new bool[Hupai.CNMAXRENNUM];
            LaiziArr = new List<sbyte>();
            CanHuArr = new List<sbyte>();
            CantPengArr = new List<sbyte>();
            CanDachuTingDic = new Dictionary<sbyte, List<sbyte>>();
            CurrPlayerSite = -1;
            CurrOper = 0;
            CurrPaiVal = 0;
            CurrZhuangSite = -1;
            CurrHuSite = -1;
            CurrMyDachu = 0;
            DeskLeftPai = 0;
            SaiziArr = new sbyte[2];
            TingPaiOper = 0;
            FlgTingOperIng = false;
            IsAskingServerHu = false;
            CurrGameState = 0;
        }
    }
}
