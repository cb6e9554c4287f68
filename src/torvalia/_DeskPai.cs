/*
 * Builds and drives the wall of undrawn mahjong tiles on the table as a lazily created singleton.
 * LoadGame creates the instance, sets up the four seat anchors through the base class, computes
 * one seat's 34 local slot positions, and spawns 136 hidden tiles plus one separate tile held in
 * Laizipi. SetSaiziArr must run before Fapai or SetLeftPai, because both turn a draw-order index
 * into an AllPai position through PaiIndex. The visible flag, set by Show, Init and Hide, gates
 * drawing, value assignment and highlighting.
 */
using System.Collections.Generic;

using UnityEngine;


namespace torvalia
{
    public class _DeskPai : _PaiArr
    {
        #region 常量

        // 总牌数
        const int cnNumOfAllPai = 136;

        // 牌列数
        const int cnRowNum = 17;

        // 牌层数
        const int cnLayerNum = 2;

        #endregion

        // 桌面牌
        List<Majiang> AllPai; // 牌列表

        // 牌下标（存储的是牌的下标）
        List<int> PaiIndex; // 存储牌下标

        // 牌位置
        Vector3[] allPaiPos; // 牌坐标

        // 癞子牌
        Majiang Laizipi;

        /// <summary>
        /// While false, Fapai, SetLeftPai and FindPaiChangecol return without touching any tile.
        /// </summary>
        bool visible = true;

        /// <summary>
        /// Private, so the only instance is the one LoadGame creates.
        /// </summary>
        _DeskPai()
        {
        }

        #region 变量

        static _DeskPai self = null;
        public static _DeskPai Self
        {
            get
            {
                return self;
            }
        }

        #endregion

        /// <summary>
        /// Returns the existing instance if there is one; otherwise creates it and runs the full
        /// setup once.
        /// </summary>
        public static _DeskPai LoadGame()
        {
            if (self == null)
            {
                self = new _DeskPai();
                self.loadGame();
            }

            return self;
        }

        void loadGame()
        {

            #region 初始化画面
            // 桌子中心点
            string[] centerpath = new string[cnRundeskNum]
            {
            // East
            "root/desk/ani1/tDesk0/kp",
            // South
            "root/desk/ani1/tDesk1/kp",
            // West
            "root/desk/ani1/tDesk2/kp",
            // North
            "root/desk/ani1/tDesk3/kp",
            };

            Vector3[] bpos = new Vector3[cnRundeskNum]
            {
            new Vector3(0,0,0),
            new Vector3(0,0,0),
            new Vector3(0,0,0),
            new Vector3(0,0,0)
            };

            PaiIndex = new List<int>();
            AllPai = new List<Majiang>();
            // Holds one seat's slots only: 17 columns times 2 layers. Every seat reuses them as
            // local positions under its own anchor.
            allPaiPos = new Vector3[cnRowNum * cnLayerNum];
            // 初始化牌的父对象
            InitKeyPoint(centerpath, bpos);

            // 初始化牌的位置坐标
            InitAllPos();

            // 初始化牌
            InitAllPai();
            #endregion
        }

        // 初始化牌的坐标
        void InitAllPos()
        {
            // 第0排的第0个牌坐标
            Vector3 firstpos = ((xoffset - cnRowNum * xoffset) / 2f);
            // firstpos is -8 times xoffset, so column 0 sits at -8 and column 16 at +8 xoffset,
            // which centres the row; layer 1 is shifted by yoffset.
            for (int r = 0; r < cnRowNum; r++)
            {
                for (int l = 0; l < cnLayerNum; l++)
                {
                    // Layers interleave: slot 2r is the lower tile of column r and slot 2r+1 the
                    // upper one.
                    int index = r * cnLayerNum + l;
                    allPaiPos[index] = xoffset * r + yoffset * l + firstpos;
                }
            }
        }

        /// <summary>
        /// Needs LoadGame to have run first. It destroys all 136 wall tiles and the extra tile,
        /// then clears the singleton so the next LoadGame builds everything again.
        /// </summary>
        public static void UnloadGame()
        {
            _UnloadGame();
            foreach(Majiang each in self.AllPai)
            {
                UnityEngine.Object.Destroy(each.gameObject);
            }
            UnityEngine.Object.Destroy(self.Laizipi.gameObject);

            self.AllPai = null;
            self.allPaiPos = null;
            self.PaiIndex = null;
            self = null;
        }

        void InitAllPai()
        {
            for (sbyte station = 0; station < cnRundeskNum; station++)
            {
                for (int r = 0; r < cnRowNum; r++)
                {
                    for (int l = 0; l < cnLayerNum; l++)
                    {
                        // Tiles are appended seat by seat, so the AllPai index is station*34 +
                        // index. For example, station 2, row 5, layer 1 gives 68 + 11 = 79.
                        int index = r * cnLayerNum + l;
                        
                        // 生成一个新牌对象
                        Majiang newone = ResHelper.Self.GetMajiang();

                        // 设置父类为station的key
                        newone.SetParent(keyPoint[station], station);
                        // 设置牌的 local 位置
                        newone.LocalPos = allPaiPos[index];

                        // 牌状态设为不显示
                        newone.Visible = false;

                        AllPai.Add(newone);
                    }
                }
            }

            // 生成癞子牌
            Laizipi = ResHelper.Self.GetMajiang();
            // Hung under seat 0's anchor with station -1 and kept out of AllPai, so Show, Hide,
            // Fapai and SetLeftPai never affect it.
            Laizipi.SetParent(keyPoint[0],-1);
            
            
            Laizipi.Visible = false;
        }

        /// <summary>
        /// 唤醒（可见）桌上牌
        /// </summary>
        public void WakeUp()
        {
            Laizipi.WakeUp();
            foreach(Majiang obj in AllPai)
            {
                obj.WakeUp();
            }
        }

        /// <summary>
        /// 初始化桌子尚未摸起的牌
        /// </summary>
        public void Init()
        {
            // Re-enables the flag but leaves every tile hidden until Show is called.
            visible = true;

            Laizipi.Visible = false;
            foreach (Majiang obj in AllPai)
            {
                obj.Visible = false;
            }
        }

        public void FindPaiChangecol(byte val)
        {
            if (!visible)
            {
                return;
            }
            // Only the extra tile is checked for a highlight, never the wall tiles.
            if (Laizipi.PaiVal == val)
            {
                _PaiArr.ChangeColor(Laizipi, MjColor.select);
            }
        }

        /// <summary>
        /// 显示桌上的发尚未散开的牌
        /// </summary>
        public void Show()
        {
            visible = true;
            foreach(Majiang obj in AllPai)
            {
                obj.Visible = true;
            }
        }

        public void Hide()
        {
            visible = false;
            foreach(Majiang obj in AllPai)
            {
                obj.Visible = false;
            }
        }

        /// <summary>
        /// 摸牌接口
        /// </summary>
        /// <param name="index">摸牌的下标</param>
        public void Fapai(short index)
        {
            if (!visible)
            {
                return;
            }

            // index counts in draw order; PaiIndex maps it to the tile's slot in AllPai, which is
            // hidden once drawn.
            if (AllPai[PaiIndex[index]].Visible)
            {
                AllPai[PaiIndex[index]].Visible = false;
            }
        }

        /// <summary>
        /// 以逆时针为方向，生成牌下标数组
        /// </summary>
        /// <param name="zhuangSite">庄家位置</param>
        /// <param name="saizi">骰子</param>
        public void SetSaiziArr(sbyte zhuangSite, sbyte[] saizi)
        {
            // PaiIndex 清空
            PaiIndex.Clear();
            // 先计算两颗骰子的和
            int sum = 0;
            // Starting at 7, above any die face, leaves min holding the smaller die.
            sbyte min=7;
            sum = saizi[0] + saizi[1];
            if(min > saizi[0])
            {
                min = saizi[0];
            }
            if(min > saizi[1])
            {
                min = saizi[1];
            }
            // 计算逆时针
            int headsite = (zhuangSite + sum-1) % cnRundeskNum;

            // The break column is counted from the last column: a smaller die of 3 gives column
            // 13.
            int n = cnRowNum - 1 - min;

            int site=0;
            // site is the first AllPai index of the head seat, which is headsite times 34.
            switch(headsite)
            { 
                case 0:
                    site = 0;break;
                case 1:
                    site = 1 * cnRowNum * cnLayerNum;break;
                case 2:
                    site = 2 * cnRowNum * cnLayerNum;break;
                case 3:
                    site = 3 * cnRowNum * cnLayerNum;break;
            }
            // This is the upper tile of column n. Example: dealer 0 with dice 3 and 5 gives sum 8
            // and min 3, so headsite = 7 % 4 = 3, site = 102, n = 13, and dagang = 102 + 27 = 129.
            int dagang = site + (n * 2 + 1);
            // The first loop walks down to index 0 and the second wraps from 135 back to dagang+1.
            // Together they put all 136 indices into PaiIndex, each once, starting at dagang.
            for (int i = dagang; i > -1; i--)
            {
                PaiIndex.Add(i);
            }
            for (int i = 135; i > dagang; i--)
            {
                PaiIndex.Add(i);
            }
        }

        /// <summary>
        /// 设置桌上剩下的牌的牌值
        /// </summary>
        /// <param name="deskleft"></param>
        public void SetLeftPai(List<IndexPai> deskleft)
        {
            if(!visible)
            {
                return;
            }
            foreach(IndexPai p in deskleft)
            {
                // paiIndex is a draw-order position, translated through PaiIndex like the index in
                // Fapai.
                AllPai[PaiIndex[p.paiIndex]].PaiVal = p.paiVal;
            }
        }
        
    }
}
