/*
 * Each seat has a fixed pool of cnPaiNum tiles, made once by LoadGame (Self stays null until then)
 * and hung hidden under that seat's key point. Init hides every tile and resets each seat's
 * next-place counter. ShowOper fills the seat's next place with a gang tile and advances the
 * counter, so no tiles are created after load.
 */
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// Each seat's row of wild and flower gangs (PIZIG, LAIZIG, BUHUA): one tile a gang, laid
    /// left to right beside the seat's melds.
    /// </summary>
    public class _BuhuaPai : _PaiArr
    {
        private List<Majiang>[] AllPai;
        private Vector3[] allPaiPos;
        private int[] BuhuaIndex;
        /// <summary>
        /// Tiles made for each seat at load; a seat's row holds at most this many gangs.
        /// </summary>
        private int cnPaiNum = 8;

        /// <summary>
        /// Local positions of the four seats' key points, indexed by seat and applied by
        /// InitKeyPoint.
        /// </summary>
        private Vector3[] keyPos = new Vector3[Hupai.CNMAXRENNUM]
        {
            new Vector3(-2.8f, 0.11f, -3.2f),
            new Vector3(3.2f, 0.11f, -2.8f),
            new Vector3(2.8f, 0.11f, 3.2f),
            new Vector3(-3.2f, 0.11f, 2.8f),
        };

        private _BuhuaPai()
        {
        }

        private static _BuhuaPai self = null;
        public static _BuhuaPai Self
        {
            get { return self; }
        }

        public static _BuhuaPai LoadGame()
        {
            if (self == null)
            {
                self = new _BuhuaPai();
                self.loadGame();
            }
            return self;
        }

        private void loadGame()
        {
            string[] keyPath = new string[Hupai.CNMAXRENNUM]
            {
                "root/keyPoint/tBuhua0",
                "root/keyPoint/tBuhua1",
                "root/keyPoint/tBuhua2",
                "root/keyPoint/tBuhua3"
            };
            InitKeyPoint(keyPath, keyPos);
            AllPai = new List<Majiang>[Hupai.CNMAXRENNUM];
            allPaiPos = new Vector3[cnPaiNum];
            // Next free place of each seat's row; ShowOper advances it, and only Init sets it back
            // to 0.
            BuhuaIndex = new int[Hupai.CNMAXRENNUM];
            for (int i = 0; i < cnPaiNum; i++)
            {
                // Place j lies j tile widths along x: place 3 is at (0.9, 0, 0) from the key
                // point.
                allPaiPos[i] = i * xoffset;
            }
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                AllPai[i] = new List<Majiang>();
                for (int j = 0; j < cnPaiNum; j++)
                {
                    Majiang majiang = ResHelper.Self.GetMajiang();
                    majiang.SetParent(keyPoint[i], i);
                    majiang.LocalPos = allPaiPos[j];
                    // Tiles stay hidden until ShowOper fills them, and Init hides them again.
                    majiang.Visible = false;
                    AllPai[i].Add(majiang);
                }
            }
        }

        public void Init()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                BuhuaIndex[i] = 0;
                foreach (Majiang pai in AllPai[i])
                {
                    pai.Visible = false;
                }
            }
        }

        /// <summary>
        /// Lays the gang's tile in the seat's next free place.
        /// </summary>
        public void ShowOper(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            // The tile already waiting at the next place is reused, so each gang goes to the right
            // of the last one.
            Majiang majiang = AllPai[playerSite][BuhuaIndex[playerSite]];
            majiang.PaiVal = val;
            majiang.To3D = true;
            majiang.SetLaizi(DeskData.Self.LaiziArr);
            BuhuaIndex[playerSite]++;
        }
    }
}
