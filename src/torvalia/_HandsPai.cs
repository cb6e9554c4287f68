/*
 * Keeps the hand tiles of every seat at a mahjong table as a fixed pool of fourteen tile objects
 * per seat. The tiles are created once and are then shown, hidden, given values and reordered,
 * never created or destroyed again. A tile's visibility marks whether it is in hand. Slot 0 holds
 * the drawn tile at a spot right of the row, and sorting packs the visible tiles into the highest
 * slots next to it. The local seat (DeskHelper.Self.MySite) gets exact values and clickable tiles
 * whose clicks reach eventsHandsPai, while other seats mostly get visibility changes, with
 * randomly chosen tiles hidden for their discards and melds. The Replay/RePlay methods repeat the
 * live steps with values written for every seat, and LoadGame must run before any other member,
 * since it builds the instance, key points and tiles that UnloadGame destroys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace torvalia
{
    public class _HandsPai : _PaiArr
    {
        private _HandsPai() { }
        /// <summary>
        /// Set by LoadGame and cleared by UnloadGame, so Self is null outside a loaded game.
        /// </summary>
        static _HandsPai self = null;
        public static _HandsPai Self { get { return self; } }

        /// <summary>
        /// One list per seat, indexed by seat number, each holding cnPaiNum tiles for the whole
        /// game. List order is slot order, and sorting reorders the lists themselves while
        /// allPaiPos stays fixed.
        /// </summary>
        List<Majiang>[] AllPai;
        /// <summary>
        /// Local positions under a seat's key point, one per slot, shared by all seats.
        /// </summary>
        Vector3[] allPaiPos;
        /// <summary>
        /// Slot count per seat; loadGame and UnloadGame both set it to 14, and many loops expect
        /// each list in AllPai to hold exactly this many tiles.
        /// </summary>
        int cnPaiNum = 14;

        /// <summary>
        /// Raised by PaiEvents only for tiles owned by the local seat, with the tile and the way
        /// value passed on unchanged.
        /// </summary>
        public event MjClick eventsHandsPai;

        /// <summary>
        /// 当前座位手中的最后一张牌
        /// </summary>
        public sbyte MyLastPaiVal
        {
            get
            {
                // Slot 0 is the drawn-tile slot; a hidden slot 0 yields 0 here.
                return AllPai[DeskHelper.Self.MySite][0].Visible ? AllPai[DeskHelper.Self.MySite][0].PaiVal : (sbyte)0;
            }
        }

        /// <summary>
        /// A second call returns the existing instance without building the tiles again.
        /// </summary>
        public static _HandsPai LoadGame()
        {
            if (self == null)
            {
                self = new _HandsPai();
                self.loadGame();
            }
            return self;
        }

        public void SetLaizi(List<sbyte> lzArr)
        {
            // Hidden tiles are skipped; tiles shown later get their marks from the SetLaizi calls
            // made where values are written (Qipai, SetLeftPai, ReFapai).
            foreach (var paiarr in AllPai)
            {
                foreach (var pai in paiarr)
                {
                    if (pai.Visible)
                    {
                        pai.SetLaizi(lzArr);
                    }
                }
            }
        }

        /// <summary>
        /// Must follow LoadGame, as it reads self.AllPai directly. Base cleanup runs first, then
        /// every pooled tile object is destroyed and the fields are reset so the next LoadGame
        /// builds everything anew.
        /// </summary>
        public static void UnloadGame()
        {
            _UnloadGame();
            for (sbyte i = 0; i < cnRundeskNum; i++)
            {
                foreach (var mj in self.AllPai[i])
                {
                    GameObject.Destroy(mj.gameObject);
                }
            }
            self.cnPaiNum = 14;
            self.AllPai = null;
            self.allPaiPos = null;
            self = null;
        }

        private void loadGame()
        {
            cnPaiNum = 14;
            // Key point names and starting positions in seat order 0..3; after InitKeyPoint,
            // keyPoint is indexed by seat throughout the class.
            string[] names = { "root/keyPoint/tHands0", "root/keyPoint/tHands1", "root/keyPoint/tHands2", "root/keyPoint/tHands3" };
            Vector3[] poss = { new Vector3(2.0f, 0.21f, -3.7f), new Vector3(3.7f, 0.21f, 2f), new Vector3(-2f, 0.21f, 3.7f), new Vector3(-3.7f, 0.21f, -2f) };
            InitKeyPoint(names, poss);

            AllPai = new List<Majiang>[cnRundeskNum];
            allPaiPos = new Vector3[cnPaiNum];

            for (int i = 0; i < cnRundeskNum; i++)
            {
                AllPai[i] = new List<Majiang>();
            }

            // InitAllPos must run before InitAllPai because each new tile copies its LocalPos from
            // allPaiPos.
            InitAllPos();
            InitAllPai();
        }

        private void InitAllPos()
        {
            for (int i = 0; i < cnPaiNum; i++)
            {
                // Slots 1..13 sit left of the key point at (i - 14) steps of xoffset: slot 1 at
                // -13 steps, slot 13 at -1 step, so visible tiles packed into the high slots end
                // nearest the origin.
                allPaiPos[i] = (i - cnPaiNum) * xoffset;
                if (i == 0)
                {
                    // Slot 0 is overwritten to +0.5 steps, leaving a gap of 1.5 steps after slot
                    // 13 so the drawn tile stands apart.
                    allPaiPos[i] = 0.5f * xoffset;
                }
            }
        }

        private void InitAllPai()
        {
            for (sbyte i = 0; i < cnRundeskNum; i++)
            {
                for (int j = 0; j < cnPaiNum; j++)
                {
                    // Each tile is parented to its seat's key point with the seat as owner;
                    // PaiEvents later compares that owner with MySite.
                    Majiang m = ResHelper.Self.GetMajiang();
                    m.SetParent(keyPoint[i], i);
                    m.LocalPos = allPaiPos[j];
                    // Tiles start hidden; Fapai, ReFapai and the replay methods reveal them.
                    m.Visible = false;
                    m.eventPai += PaiEvents;
                    AllPai[i].Add(m);
                }
            }
        }

        /// <summary>
        /// 自动出牌
        /// </summary>
        public void AutoChupai()
        {
            // Does nothing without an own seat (MySite below 0) or when slot 0 is hidden;
            // otherwise the drawn tile goes through PaiEvents with way 0, the same route as the
            // tile's own eventPai.
            if (DeskHelper.Self.MySite > -1 && AllPai[DeskHelper.Self.MySite][0].Visible)
            {
                PaiEvents(AllPai[DeskHelper.Self.MySite][0], 0);
            }
        }

        private void PaiEvents(Majiang val, int way)
        {
            // Tiles of all seats subscribe to this handler, but only the local seat's tiles get
            // through to eventsHandsPai.
            if (val.Owner == DeskHelper.Self.MySite)
            {
                if (eventsHandsPai != null)
                {
                    eventsHandsPai(val, way);
                }
            }
        }

        public void WakeUp()
        {
            for (int i = 0; i < cnRundeskNum; i++)
            {
                foreach (var pai in AllPai[i])
                {
                    pai.WakeUp();
                }
            }
        }

        public void Show()
        {
            for (int i = 0; i < cnRundeskNum; i++)
            {
                foreach (var pai in AllPai[i])
                {
                    pai.Visible = true;
                }
            }
        }

        public void Init()
        {
            // A negative MySite means no own seat: every row is laid at x rotation 0 and height
            // 0.11; with a seat, rows are tilted 90 degrees on x at height 0.21. Each seat keeps
            // the same x/z spot and a y turn of 0, -90, -180 or 90.
            if (DeskHelper.Self.MySite < 0)
            {
                keyPoint[0].localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                keyPoint[1].localRotation = Quaternion.Euler(new Vector3(0, -90f, 0));
                keyPoint[2].localRotation = Quaternion.Euler(new Vector3(0, -180f, 0));
                keyPoint[3].localRotation = Quaternion.Euler(new Vector3(0, 90f, 0));
                keyPoint[0].localPosition = new Vector3(2.0f, 0.11f, -3.7f);
                keyPoint[1].localPosition = new Vector3(3.7f, 0.11f, 2f);
                keyPoint[2].localPosition = new Vector3(-2.0f, 0.11f, 3.7f);
                keyPoint[3].localPosition = new Vector3(-3.7f, 0.11f, -2f);
            }
            else
            {
                keyPoint[0].localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                keyPoint[1].localRotation = Quaternion.Euler(new Vector3(90, -90f, 0));
                keyPoint[2].localRotation = Quaternion.Euler(new Vector3(90, -180f, 0));
                keyPoint[3].localRotation = Quaternion.Euler(new Vector3(90, 90f, 0));
                keyPoint[0].localPosition = new Vector3(2.0f, 0.21f, -3.7f);
                keyPoint[1].localPosition = new Vector3(3.7f, 0.21f, 2f);
                keyPoint[2].localPosition = new Vector3(-2f, 0.21f, 3.7f);
                keyPoint[3].localPosition = new Vector3(-3.7f, 0.21f, -2f);
            }

            // In replay this overrides the branch above: every row goes to x=180 at 0.11, and then
            // only the local seat's row returns to the x=90 pose at 0.21.
            if (GlobalData.Self.IsReplay)
            {
                keyPoint[0].localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                keyPoint[1].localRotation = Quaternion.Euler(new Vector3(180, -90f, 0));
                keyPoint[2].localRotation = Quaternion.Euler(new Vector3(180, -180f, 0));
                keyPoint[3].localRotation = Quaternion.Euler(new Vector3(180, 90f, 0));
                keyPoint[0].localPosition = new Vector3(2.0f, 0.11f, -3.7f);
                keyPoint[1].localPosition = new Vector3(3.7f, 0.11f, 2f);
                keyPoint[2].localPosition = new Vector3(-2.0f, 0.11f, 3.7f);
                keyPoint[3].localPosition = new Vector3(-3.7f, 0.11f, -2f);

                switch (DeskHelper.Self.MySite)
                {
                    case 0:
                        keyPoint[0].localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                        keyPoint[0].localPosition = new Vector3(2.0f, 0.21f, -3.7f);
                        break;
                    case 1:
                        keyPoint[1].localRotation = Quaternion.Euler(new Vector3(90, -90f, 0));
                        keyPoint[1].localPosition = new Vector3(3.7f, 0.21f, 2f);
                        break;
                    case 2:
                        keyPoint[2].localRotation = Quaternion.Euler(new Vector3(90, -180f, 0));
                        keyPoint[2].localPosition = new Vector3(-2f, 0.21f, 3.7f);
                        break;
                    case 3:
                        keyPoint[3].localRotation = Quaternion.Euler(new Vector3(90, 90f, 0));
                        keyPoint[3].localPosition = new Vector3(-3.7f, 0.21f, -2f);
                        break;
                }
            }

            // Every slot of every seat goes back to its home position, 3D mode and hidden, so the
            // round starts with no tiles shown.
            for (int i = 0; i < cnRundeskNum; i++)
            {
                for (int j = 0; j < cnPaiNum; j++)
                {
                    AllPai[i][j].SetLocalPos(allPaiPos[j]);
                    AllPai[i][j].To3D = true;
                    AllPai[i][j].Visible = false;
                }
            }
        }

        /// <summary>
        /// 出牌
        /// </summary>
        /// <param name="playerSite"></param>
        /// <param name="val"></param>
        public void Chupai(sbyte playerSite, sbyte val)
        {
            // The local seat hides the exact tile; any other seat loses a randomly chosen tile
            // through FindRndPaiHide and records that tile's position.
            if (playerSite == DeskHelper.Self.MySite)
            {
                // The tile the player has selected wins when it is visible and matches the value,
                // so among duplicates the selected copy is hidden; otherwise the first visible
                // match in list order is used.
                if (GameSDK.Self.CurrSelectPai != null && GameSDK.Self.CurrSelectPai.Visible && GameSDK.Self.CurrSelectPai.PaiVal == val)
                {
                    GameSDK.Self.CurrSelectPai.Visible = false;
                    // PosDachuFrom is set to 0.5 units above the tile that left the hand, and
                    // ReColor runs after the hand has shrunk.
                    PosDachuFrom = GameSDK.Self.CurrSelectPai.transform.position + new Vector3(0, 0.5f, 0);
                    ReColor();
                    return;
                }
                for (int i = 0; i < AllPai[playerSite].Count; i++)
                {
                    if (AllPai[playerSite][i].PaiVal == val && AllPai[playerSite][i].Visible)
                    {
                        AllPai[playerSite][i].Visible = false;
                        PosDachuFrom = AllPai[playerSite][i].transform.position + new Vector3(0, 0.5f, 0);
                        ReColor();
                        break;
                    }
                }
            }
            else
            {
                int pos = FindRndPaiHide(playerSite, 1);
                PosDachuFrom = AllPai[playerSite][pos].transform.position + new Vector3(0, 0.5f, 0);
            }
        }
        /// <summary>
        /// Values are searched for every seat here. If no visible tile matches, nothing is hidden
        /// and PosDachuFrom keeps its earlier value.
        /// </summary>
        public void Replay_Chupai(sbyte playerSite, sbyte val)
        {
            for (int i = 0; i < AllPai[playerSite].Count; i++)
            {
                if (AllPai[playerSite][i].PaiVal == val && AllPai[playerSite][i].Visible)
                {
                    PosDachuFrom = AllPai[playerSite][i].transform.position + new Vector3(0, 0.5f, 0);
                    AllPai[playerSite][i].Visible = false;
                    ReColor();
                    break;
                }
            }
        }

        /// <summary>
        /// 随机找牌，并藏起num张牌
        /// </summary>
        /// <param name="playerSite"></param>
        /// <param name="num"></param>
        private int FindRndPaiHide(sbyte playerSite, sbyte num)
        {
            int rpos = 0;

            // A seat flagged in isTingpai gives up its slot-0 tile first when one tile is asked
            // for and slot 0 is shown; in every other case a random run of visible tiles is
            // chosen.
            if (DeskData.Self.isTingpai[playerSite] && num == 1)
            {
                if (AllPai[playerSite][0].Visible)
                {
                    AllPai[playerSite][0].Visible = false;
                    rpos = 0;
                    return rpos;
                }
                List<byte> cur = GetHandsPaiIndex(playerSite);

                if (cur.Count > num)
                {
                    // Random.Range(0, 100) gives 0..99, and the modulo keeps r within 0..cur.Count
                    // - num - 1, so the num hidden tiles are consecutive entries of cur. Example:
                    // 8 visible tiles and num 2 give r in 0..5, and entries r and r+1 are hidden.
                    int r = UnityEngine.Random.Range(0, 100) % (cur.Count - num);
                    for (int i = 0; i < num; i++)
                    {
                        AllPai[playerSite][cur[r + i]].Visible = false;
                    }
                    // The first hidden slot is returned; when cur.Count is not above num nothing
                    // is hidden and 0 is returned.
                    rpos = cur[r];
                }
            }
            else
            {
                // Same random choice as above, without the slot-0 preference.
                List<byte> cur = GetHandsPaiIndex(playerSite);
                if (cur.Count > num)
                {
                    int r = UnityEngine.Random.Range(0, 100) % (cur.Count - num);
                    for (int i = 0; i < num; i++)
                    {
                        AllPai[playerSite][cur[r + i]].Visible = false;
                    }
                    rpos = cur[r];
                }
            }

            return rpos;
        }

        /// <summary>
        /// 返回座位的所有显示的牌的索引
        /// </summary>
        /// <param name="playerSite"></param>
        /// <returns></returns>
        private List<byte> GetHandsPaiIndex(sbyte playerSite)
        {
            // Slot indices of visible tiles in ascending order, as bytes; an empty list means the
            // seat shows no tiles.
            List<byte> rv = new List<byte>();
            for (byte i = 0; i < AllPai[playerSite].Count; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    rv.Add(i);
                }
            }

            return rv;
        }

        /// <summary>
        /// 牌组排序
        /// </summary>
        public void SortHandsPai(sbyte playerSite, bool needAni)
        {
            // For another seat, animated sorting runs as the Sort coroutine on VelnetraSDK and
            // this call returns at once, before the tiles have moved.
            if (needAni && playerSite != DeskHelper.Self.MySite)
            {
                VelnetraSDK.Self.StartCoroutine(Sort(playerSite));
                return;
            }
            if (!needAni)
            {
                // Without animation: sort, then send every slot to its home position.
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i]);
                }
            }
            else if (needAni && playerSite == DeskHelper.Self.MySite)
            {
                BubbleSort(playerSite);
                // A visible count of 2 mod 3 (such as 14, 11 or 8) means one tile beyond full
                // sets, so the last sorted tile is rotated into slot 0 to stand apart. Insert(0,
                // …) pushes the old last tile to index cnPaiNum, which RemoveAt then drops,
                // leaving 14 entries.
                if (GetHandsPaiIndex(playerSite).Count % 3 == 2)
                {
                    AllPai[playerSite].Insert(0, AllPai[playerSite][cnPaiNum - 1]);
                    AllPai[playerSite].RemoveAt(AllPai[playerSite].Count - 1);
                }
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i]);
                }
            }
        }
        /// <summary>
        /// Same steps as SortHandsPai, except that the animated case for other seats starts Sort on
        /// ReplaySDK.
        /// </summary>
        public void RePlay_SortHandsPai(sbyte playerSite, bool needAni = false)
        {
            if (!needAni)
            {
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i]);
                }
            }
            else if (needAni)
            {
                if (playerSite == DeskHelper.Self.MySite)
                {
                    BubbleSort(playerSite);
                    if (GetHandsPaiIndex(playerSite).Count % 3 == 2)
                    {
                        AllPai[playerSite].Insert(0, AllPai[playerSite][cnPaiNum - 1]);
                        AllPai[playerSite].RemoveAt(AllPai[playerSite].Count - 1);
                    }
                    for (int i = 0; i < cnPaiNum; i++)
                    {
                        AllPai[playerSite][i].MoveTo(allPaiPos[i]);
                    }
                }
                else
                {
                    ReplaySDK.Self.StartCoroutine(Sort(playerSite));
                }
            }
        }
        private System.Collections.IEnumerator Sort(sbyte playerSite)
        {
            // With a tile in slot 0, that tile is put at a random spot in the visible range, the
            // list is sorted, and the animation shows it sliding to that spot before all tiles
            // settle into sorted order.
            if (AllPai[playerSite][0].Visible)
            {
                Majiang tmp = AllPai[playerSite][0];
                List<byte> list = GetHandsPaiIndex(playerSite);
                // tmpidx lies in cnPaiNum - list.Count .. cnPaiNum - 1, and list.Count includes
                // slot 0. Example: 5 visible tiles give 9..13. Only the slide target uses tmpidx;
                // BubbleSort decides the final slot.
                int tmpidx = cnPaiNum - list.Count + UnityEngine.Random.Range(0, 100) % list.Count;
                AllPai[playerSite].Insert(tmpidx, tmp);
                // Inserting before removing index 0 keeps the list at 14 entries.
                AllPai[playerSite].RemoveAt(0);

                BubbleSort(playerSite);

                // Timing: 0.1 s start animation, a 0.3 s slide of tmp, a 0.1 s move of every slot
                // to its sorted home, then the end animation on tmp.
                tmp.PlayAni(MjAni.mjMoveBeg, false);
                yield return new WaitForSeconds(0.1f);
                tmp.MoveTo(allPaiPos[tmpidx], 0.3f);
                yield return new WaitForSeconds(0.3f);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], 0.1f);
                }
                yield return new WaitForSeconds(0.1f);
                tmp.PlayAni(MjAni.mjMoveEnd, true);
            }
            else
            {
                // No tile in slot 0: plain sort with a 0.3 s move.
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], 0.3f);
                }
            }
        }

        /// <summary>
        /// 冒泡排序方法
        /// </summary>
        private void BubbleSort(sbyte playerSite)
        {
            // Pairs are checked from the end of the list. A hidden tile always moves ahead of a
            // visible one, so hidden tiles gather in the low slots and visible tiles in the high
            // slots. Within the same visibility, lower Huase comes first, then lower PaiVal.
            int lastIndex = AllPai[playerSite].Count - 1;

            // A list of zero or one tile is already in order.
            if (lastIndex > 0)
            {
                for (int i = 0; i < lastIndex; i++)
                {
                    for (int j = lastIndex; j > i; j--)
                    {
                        if (AllPai[playerSite][j].Visible != AllPai[playerSite][j - 1].Visible)
                        {
                            if (AllPai[playerSite][j - 1].Visible)
                            {
                                Majiang tmp = AllPai[playerSite][j];
                                AllPai[playerSite][j] = AllPai[playerSite][j - 1];
                                AllPai[playerSite][j - 1] = tmp;
                            }
                        }
                        else if (AllPai[playerSite][j].Huase == AllPai[playerSite][j - 1].Huase)
                        {
                            if (AllPai[playerSite][j].PaiVal < AllPai[playerSite][j - 1].PaiVal)
                            {
                                Majiang tmp = AllPai[playerSite][j];
                                AllPai[playerSite][j] = AllPai[playerSite][j - 1];
                                AllPai[playerSite][j - 1] = tmp;
                            }
                        }
                        else
                        {
                            // cmpHuase is h1 > h2, so a swap happens only when the earlier tile
                            // has the greater Huase.
                            if (cmpHuase(AllPai[playerSite][j - 1].Huase, AllPai[playerSite][j].Huase))
                            {
                                Majiang tmp = AllPai[playerSite][j];
                                AllPai[playerSite][j] = AllPai[playerSite][j - 1];
                                AllPai[playerSite][j - 1] = tmp;
                            }
                        }
                    }
                }
            }
        }

        private bool cmpHuase(sbyte h1, sbyte h2)
        {
            return h1 > h2;
        }

        /// <summary>
        /// 手中的牌是否可以出牌
        /// </summary>
        public bool CanChupai
        {
            get
            {
                // True when the local seat's visible count is 2 mod 3, such as 14 or 11; 13 or 10
                // give false.
                return GetHandsPaiIndex(DeskHelper.Self.MySite).Count % 3 == 2;
            }
        }

        /// <summary>
        /// 操作手牌
        /// </summary>
        /// <param name="playerSite"></param>
        /// <param name="oper"></param>
        /// <param name="val"></param>
        public void HideOperPai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            // The local seat hides exact tiles by value; other seats lose the same number of
            // random visible tiles. In the chi cases the two hidden values plus one more cover
            // val..val+2: CHI_L hides val+1 and val+2, CHI_M hides val and val+2, CHI_R hides val
            // and val+1. Example: CHI_M with val 3 hides 3 and 5.
            switch (oper)
            {
                case _PaiOper.CHI_L:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide((sbyte)(val + 1), playerSite);
                        FindAndHide((sbyte)(val + 2), playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 2);
                    }
                    break;
                case _PaiOper.CHI_M:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                        FindAndHide((sbyte)(val + 2), playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 2);
                    }
                    break;
                case _PaiOper.CHI_R:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                        FindAndHide((sbyte)(val + 1), playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 2);
                    }
                    break;
                // Hidden counts: two for PENG, three for MGANG, four for AGANG, and one each for
                // BGANG, PIZIG, LAIZIG and BUHUA; any other operation changes nothing.
                case _PaiOper.PENG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 2);
                    }
                    break;
                case _PaiOper.MGANG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 3);
                    }
                    break;
                case _PaiOper.AGANG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 4);
                    }
                    break;
                case _PaiOper.BGANG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 1);
                    }
                    break;
                case _PaiOper.PIZIG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 1);
                    }
                    break;
                case _PaiOper.LAIZIG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 1);
                    }
                    break;
                case _PaiOper.BUHUA:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        FindAndHide(val, playerSite);
                    }
                    else
                    {
                        FindRndPaiHide(playerSite, 1);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Every seat hides tiles by value, with the same values and counts per operation as
        /// HideOperPai; a FindAndHide that finds no visible match does nothing.
        /// </summary>
        public void RePlay_HideOperPai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            switch (oper)
            {
                case _PaiOper.CHI_L:
                    FindAndHide((sbyte)(val + 1), playerSite);
                    FindAndHide((sbyte)(val + 2), playerSite);
                    break;
                case _PaiOper.CHI_M:
                    FindAndHide(val, playerSite);
                    FindAndHide((sbyte)(val + 2), playerSite);
                    break;
                case _PaiOper.CHI_R:
                    FindAndHide(val, playerSite);
                    FindAndHide((sbyte)(val + 1), playerSite);
                    break;
                case _PaiOper.PENG:
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.MGANG:
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.AGANG:
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.BGANG:
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.PIZIG:
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.LAIZIG:
                    FindAndHide(val, playerSite);
                    break;
                case _PaiOper.BUHUA:
                    FindAndHide(val, playerSite);
                    break;
            }
        }

        /// <summary>
        /// 查找手中的第一张指定牌,并藏起来
        /// </summary>
        /// <param name="pai"></param>
        /// <param name="playerSite"></param>
        public void FindAndHide(sbyte pai, sbyte playerSite)
        {
            // Hides the first visible match, so repeated calls for PENG or GANG remove successive
            // copies; an absent value is ignored.
            Majiang mj = FindPai(pai, playerSite);
            if (mj != null)
            {
                mj.Visible = false;
            }
        }

        /// <summary>
        /// 返回第一张指定牌
        /// </summary>
        /// <param name="pai"></param>
        /// <returns></returns>
        public Majiang FindPai(sbyte pai, sbyte playerSite)
        {
            // Scans in list order and skips hidden tiles, so values left on hidden tiles never
            // match.
            foreach (var mj in AllPai[playerSite])
            {
                if (mj.PaiVal == pai && mj.Visible)
                {
                    return mj;
                }
            }
            return null;
        }

        public void TingColor()
        {
            // Applies MjColor.unclick to every visible tile of the local seat.
            for (int i = 0; i < AllPai[DeskHelper.Self.MySite].Count; i++)
            {
                if (AllPai[DeskHelper.Self.MySite][i].Visible)
                {
                    ChangeColor(AllPai[DeskHelper.Self.MySite][i], MjColor.unclick);
                }
            }
        }

        #region 胡牌结束
        public void PlayEnd(sbyte playerSite, bool start1)
        {
            // With no own seat, or in replay, every row first takes the x=90 pose at 0.21 before
            // the tiles play the daopai animation.
            if (DeskHelper.Self.MySite < 0  || GlobalData.Self.IsReplay)
            {
                keyPoint[0].localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                keyPoint[1].localRotation = Quaternion.Euler(new Vector3(90, -90f, 0));
                keyPoint[2].localRotation = Quaternion.Euler(new Vector3(90, -180f, 0));
                keyPoint[3].localRotation = Quaternion.Euler(new Vector3(90, 90f, 0));
                keyPoint[0].localPosition = new Vector3(2.0f, 0.21f, -3.7f);
                keyPoint[1].localPosition = new Vector3(3.7f, 0.21f, 2f);
                keyPoint[2].localPosition = new Vector3(-2.0f, 0.21f, 3.7f);
                keyPoint[3].localPosition = new Vector3(-3.7f, 0.21f, -2f);
            }

            int start = 0;
            // start1 skips slot 0, leaving the drawn tile out of the animation.
            if (start1)
            {
                start = 1;
            }
            for (int i = start; i < cnPaiNum; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    AllPai[playerSite][i].PlayAni(MjAni.mjDaopai, true);
                }
            }
            // One sound for the whole hand, not one per tile.
            PlaySound("daopai", 0.2f);
        }

        /// <summary>
        /// Always applies the x=90 pose and switches the local seat's visible tiles to 3D before
        /// the same animation as PlayEnd.
        /// </summary>
        public void Replay_PlayEnd(sbyte playerSite, bool start1 = false)
        {
            keyPoint[0].localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            keyPoint[1].localRotation = Quaternion.Euler(new Vector3(90, -90f, 0));
            keyPoint[2].localRotation = Quaternion.Euler(new Vector3(90, -180f, 0));
            keyPoint[3].localRotation = Quaternion.Euler(new Vector3(90, 90f, 0));
            keyPoint[0].localPosition = new Vector3(2.0f, 0.21f, -3.7f);
            keyPoint[1].localPosition = new Vector3(3.7f, 0.21f, 2f);
            keyPoint[2].localPosition = new Vector3(-2.0f, 0.21f, 3.7f);
            keyPoint[3].localPosition = new Vector3(-3.7f, 0.21f, -2f);
            To3D();
            int start = 0;
            if (start1)
            {
                start = 1;
            }
            for (int i = start; i < cnPaiNum; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    AllPai[playerSite][i].PlayAni(MjAni.mjDaopai, true);
                }
            }
            PlaySound("daopai", 0.2f);
        }
        #endregion

        #region 自摸
        public void PlayerHuAni(sbyte playerSite, sbyte pai)
        {
            VelnetraSDK.Self.StartCoroutine(IEPlayerHuAni(playerSite, pai));
        }
        System.Collections.IEnumerator IEPlayerHuAni(sbyte playerSite, sbyte pai)
        {
            // When CurrDachuPai is set, the hu tile came from a discard. After 1 s the discard
            // display is hidden, and slot 0 is shown with that value and moved back from the
            // discard's transform to its home over 0.5 s. Otherwise the tile is already in slot 0,
            // and only other seats need its value written.
            if (_PaiArr.CurrDachuPai != null)
            {
                yield return new WaitForSeconds(1.0f);
                _DachuPai.Self.Hide(true);
                AllPai[playerSite][0].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                AllPai[playerSite][0].Visible = true;
                AllPai[playerSite][0].PaiVal = pai;
                AllPai[playerSite][0].MoveBack(allPaiPos[0], 0.5f);
                AllPai[playerSite][0].PlayAni(MjAni.mjDaopai, true);
            }
            else
            {
                if (playerSite != DeskHelper.Self.MySite)
                {
                    AllPai[playerSite][0].PaiVal = pai;
                }
                AllPai[playerSite][0].PlayAni(MjAni.mjDaopai, true);
            }

            // Afterwards the local hand no longer accepts clicks and its visible tiles switch to
            // 3D.
            OpenEvents(false);

            To3D();
        }
        /// <summary>
        /// Only the given seat's row is tilted to the x=90 pose before the same coroutine runs on
        /// ReplaySDK.
        /// </summary>
        public void Replay_PlayerHuAni(sbyte playerSite, sbyte pai)
        {
            switch (playerSite)
            {
                case 0:
                    keyPoint[0].localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                    keyPoint[0].localPosition = new Vector3(2.0f, 0.21f, -3.7f);
                    break;
                case 1:
                    keyPoint[1].localRotation = Quaternion.Euler(new Vector3(90, -90f, 0));
                    keyPoint[1].localPosition = new Vector3(3.7f, 0.21f, 2f);
                    break;
                case 2:
                    keyPoint[2].localRotation = Quaternion.Euler(new Vector3(90, -180f, 0));
                    keyPoint[2].localPosition = new Vector3(-2.0f, 0.21f, 3.7f);
                    break;
                case 3:
                    keyPoint[3].localRotation = Quaternion.Euler(new Vector3(90, 90f, 0));
                    keyPoint[3].localPosition = new Vector3(-3.7f, 0.21f, -2f);
                    break;
            }
            ReplaySDK.Self.StartCoroutine(IEPlayerHuAni(playerSite,pai));
        }

        /// <summary>
        /// Same steps as IEPlayerHuAni but immediate: no 1 s wait, the discard display is not
        /// hidden here, and MoveBack uses its default duration.
        /// </summary>
        public void ReOperHu(sbyte playerSite, sbyte pai)
        {

            if (_PaiArr.CurrDachuPai != null)
            {
                AllPai[playerSite][0].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                AllPai[playerSite][0].Visible = true;
                AllPai[playerSite][0].PaiVal = pai;
                AllPai[playerSite][0].MoveBack(allPaiPos[0]);
                AllPai[playerSite][0].PlayAni(MjAni.mjDaopai, true);
            }
            else
            {
                if (playerSite != DeskHelper.Self.MySite)
                {
                    AllPai[playerSite][0].PaiVal = pai;
                }
                AllPai[playerSite][0].PlayAni(MjAni.mjDaopai, true);
            }

            OpenEvents(false);

            To3D();
        }
        #endregion

        /// <summary>
        /// 控制可选
        /// </summary>
        /// <param name="val"></param>
        public void OpenEvents(bool val)
        {
            // Without an own seat there is no clickable hand. Disabling also clears any selection.
            // Enabling for a seat flagged in isTingpai turns on only slot 0 and leaves the other
            // tiles as they were; otherwise every visible tile is enabled. Apart from that slot 0
            // case, hidden tiles are left alone.
            if (DeskHelper.Self.MySite < 0) return;
            if (!val)
            {
                foreach (var mj in AllPai[DeskHelper.Self.MySite])
                {
                    if (mj.Visible)
                    {
                        mj.IsSelected = false;
                        mj.EventsEnable = val;
                    }
                }
            }
            else if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
            {
                AllPai[DeskHelper.Self.MySite][0].EventsEnable = val;
            }
            else
            {
                foreach (var mj in AllPai[DeskHelper.Self.MySite])
                {
                    if (mj.Visible)
                    {
                        mj.EventsEnable = val;
                    }
                }
            }
        }

        private void To3D()
        {
            // Only the local seat's visible tiles switch; other seats are untouched.
            if (DeskHelper.Self.MySite < 0) return;
            foreach (var mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible)
                    mj.To3D = true;
            }
        }
        /// <summary>
        /// 起牌
        /// </summary>
        /// <param name="playerSite"></param>
        public void Qipai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            // Local seat: slot 0 receives the drawn value in 2D mode, with the larger stand
            // animation after MGANG, BGANG, AGANG, PIZIG, LAIZIG or BUHUA, and then its laizi
            // mark.
            if (playerSite == DeskHelper.Self.MySite)
            {
                AllPai[playerSite][0].PaiVal = val;
                AllPai[playerSite][0].To2D = true;
                if (oper == _PaiOper.MGANG || oper == _PaiOper.BGANG || oper == _PaiOper.AGANG || oper == _PaiOper.PIZIG || oper == _PaiOper.LAIZIG || oper == _PaiOper.BUHUA)
                {
                    AllPai[playerSite][0].PlayAni(MjAni.mjStandBigAni, true);
                }
                AllPai[playerSite][0].SetLaizi(DeskData.Self.LaiziArr);
            }
            else
            {
                // If slot 0 still shows an earlier tile, a non-animated sort first merges it into
                // the row. When any tile is hidden, sorting leaves a hidden tile in slot 0, which
                // is then shown for the new draw.
                if (AllPai[playerSite][0].Visible)
                {
                    SortHandsPai(playerSite, false);
                    AllPai[playerSite][0].Visible = true;
                }
                else
                {
                    AllPai[playerSite][0].Visible = true;
                }
            }
        }
        /// <summary>
        /// 2D for the local seat and 3D for others, and the value is written for every seat;
        /// SetLaizi runs both before and after the animation call.
        /// </summary>
        public void RePlay_Qipai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            if (playerSite == DeskHelper.Self.MySite)
            {
                AllPai[playerSite][0].To2D = true;
            }
            else
            {
                AllPai[playerSite][0].To3D = true;
            }
            AllPai[playerSite][0].PaiVal = val;
            AllPai[playerSite][0].SetLaizi(DeskData.Self.LaiziArr);
            if (oper == _PaiOper.MGANG || oper == _PaiOper.BGANG || oper == _PaiOper.AGANG || oper == _PaiOper.PIZIG || oper == _PaiOper.LAIZIG || oper == _PaiOper.BUHUA)
            {
                AllPai[playerSite][0].PlayAni(MjAni.mjStandBigAni, true);
            }
            AllPai[playerSite][0].SetLaizi(DeskData.Self.LaiziArr);
        }

        /// <summary>
        /// 设置座位手牌牌值信息，用于本地出牌
        /// </summary>
        /// <param name="ZhuangSite"></param>
        /// <param name="paiArr"></param>
        public void SetPlayerHandsPai(sbyte ZhuangSite, List<IndexPai> paiArr)
        {
            // Only entries for the local seat are used. The dealer fills from slot 0 and others
            // from slot 1. Example: a dealer with 14 entries fills slots 0..13, and a non-dealer
            // with 13 fills slots 1..13.
            if (DeskHelper.Self.MySite < 0) return;
            int start = 1;
            if (ZhuangSite == DeskHelper.Self.MySite)
            {
                start = 0;
            }

            foreach (var ipai in paiArr)
            {
                if (ipai.playerSite == DeskHelper.Self.MySite)
                {
                    AllPai[DeskHelper.Self.MySite][start].PaiVal = ipai.paiVal;
                    start++;
                }
            }
        }
        /// <summary>
        /// Same scheme for all seats with one counter each: the dealer's counter starts at 0, every
        /// other at 1, and each entry advances its own seat's counter.
        /// </summary>
        public void Replay_SetPlayerHandsPai(sbyte zhuangSite, List<IndexPai> paiArr)
        {
            int[] start = new int[cnRundeskNum];
            for (int i = 0; i < cnRundeskNum; i++)
            {
                start[i] = 1;
            }
            start[zhuangSite] = 0;
            foreach (var ipai in paiArr)
            {

                AllPai[ipai.playerSite][start[ipai.playerSite]].PaiVal = ipai.paiVal;
                start[ipai.playerSite]++;
            }
        }
        /// <summary>
        /// 发牌
        /// </summary>
        /// <param name="playerSite"></param>
        public void Fapai(sbyte playerSite, int index, byte num)
        {
            // A call that would pass the last slot is ignored entirely. Example: index 12 with num
            // 4 is dropped, while index 10 with num 4 fills slots 10..13.
            if (index + num <= cnPaiNum)
            {
                for (int i = 0; i < num; i++)
                {
                    // The local seat's tiles switch to 2D and stand up. Other seats' tiles are
                    // shown, and their stand animation plays only when there is an own seat.
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        AllPai[playerSite][index + i].To2D = true;
                        AllPai[playerSite][index + i].PlayAni(MjAni.mjStandAni, true);
                    }
                    else
                    {
                        AllPai[playerSite][index + i].Visible = true;
                        if(DeskHelper.Self.MySite > -1)
                        {
                            AllPai[playerSite][index + i].PlayAni(MjAni.mjStandAni1, true);
                        }
                        
                    }
                }
                // One sound per call, after the whole batch.
                SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
            }
        }
        /// <summary>
        /// 2D for the local seat and 3D for others; every tile plays the same stand animation and
        /// is set visible.
        /// </summary>
        public void RePlay_Fapai(sbyte playerSite, int index, byte num)
        {
            if (index + num <= cnPaiNum)
            {
                for (int i = 0; i < num; i++)
                {
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        AllPai[playerSite][index + i].To2D = true;
                    }
                    else
                    {
                        AllPai[playerSite][index + i].To3D = true;
                    }
                    AllPai[playerSite][index + i].PlayAni(MjAni.mjStandAni, true);
                    AllPai[playerSite][index + i].Visible = true;
                }
                SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
            }
        }

        #region 听牌
        /// <summary>
        /// 听牌锁定非听牌牌值（听牌后）
        /// </summary>
        public void LockTingPai()
        {
            // Visible tiles whose value is not a key of CanDachuTingDic get the unclick colour and
            // stop accepting clicks, so only the values listed there stay selectable.
            foreach (var majiang in AllPai[DeskHelper.Self.MySite])
            {
                if (majiang.Visible && !DeskData.Self.CanDachuTingDic.ContainsKey(majiang.PaiVal))
                {
                    ChangeColor(majiang, MjColor.unclick);
                    majiang.EventsEnable = false;
                }
            }
        }

        /// <summary>
        /// 听牌，右侧提示
        /// </summary>
        public void SetTingFlagPai()
        {
            foreach (var majiang in AllPai[DeskHelper.Self.MySite])
            {
                // The flag follows dictionary membership, and hidden tiles always have it removed.
                if (majiang.Visible && DeskData.Self.CanDachuTingDic.ContainsKey(majiang.PaiVal))
                {
                    majiang.SetTingFlag();
                }
                else
                {
                    majiang.HideTingFlag();
                }
            }
        }

        /// <summary>
        /// 显示牌预胡牌
        /// </summary>
        /// <param name="currmj"></param>
        public void ShowSelectTingPai(Majiang currmj)
        {
            // A hidden tile shows nothing. Once the seat is flagged in isTingpai, CanHuArr is
            // shown for any tile; before that, only a tile whose value is a key of CanDachuTingDic
            // shows its own list.
            if (currmj.Visible)
            {
                if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                {
                    Ui_kdd_uiGameOper.Self.ShowTingArr(DeskData.Self.CanHuArr);
                }
                else if (DeskData.Self.CanDachuTingDic.ContainsKey(currmj.PaiVal))
                {
                    Ui_kdd_uiGameOper.Self.ShowTingArr(DeskData.Self.CanDachuTingDic[currmj.PaiVal]);
                }
            }
        }

        /// <summary>
        /// 隐藏牌预胡牌
        /// </summary>
        public void HideTingFlagPai()
        {
            foreach (var majiang in AllPai[DeskHelper.Self.MySite])
            {
                majiang.HideTingFlag();
            }
        }

        /// <summary>
        /// 听牌恢复非锁定牌
        /// </summary>
        public void UnLockTingPai()
        {
            UnLockColor();
        }
        #endregion

        /// <summary>
        /// 高亮显示扣过的牌
        /// </summary>
        /// <param name="oper"></param>
        public void ActiveOperPai(_PlayerOper oper)
        {
            // Colours with MjColor.active the tiles HideOperPai would hide for the local seat. For
            // chi these are the two values besides the third in val..val+2; PENG, MGANG and AGANG
            // take 2, 3 and 4 copies of val, and BGANG, PIZIG and LAIZIG one. BUHUA and other
            // operations colour nothing.
            sbyte paival = oper.PaiVal;
            switch (oper.PaiOper)
            {
                case _PaiOper.CHI_L:
                    FindpaiChangecol((sbyte)(paival + 1));
                    FindpaiChangecol((sbyte)(paival + 2));
                    break;
                case _PaiOper.CHI_M:
                    FindpaiChangecol(paival);
                    FindpaiChangecol((sbyte)(paival + 2));
                    break;
                case _PaiOper.CHI_R:
                    FindpaiChangecol(paival);
                    FindpaiChangecol((sbyte)(paival + 1));
                    break;
                case _PaiOper.PENG:
                    FindpaiChangecol(paival, 2);
                    break;
                case _PaiOper.MGANG:
                    FindpaiChangecol(paival, 3);
                    break;
                case _PaiOper.AGANG:
                    FindpaiChangecol(paival, 4);
                    break;
                case _PaiOper.BGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                    FindpaiChangecol(paival);
                    break;
            }
        }
        private void FindpaiChangecol(sbyte val)
        {
            Majiang mj = FindPai(val, DeskHelper.Self.MySite);
            if (mj != null)
            {
                ChangeColor(mj, MjColor.active);
            }
        }
        /// <summary>
        /// Colours at most count visible copies of val in list order, or fewer if fewer are shown.
        /// </summary>
        private void FindpaiChangecol(sbyte val, sbyte count)
        {
            int c = 0;
            foreach (var mj in AllPai[DeskHelper.Self.MySite])
            {
                if (c < count && mj.PaiVal == val && mj.Visible)
                {
                    ChangeColor(mj, MjColor.active);
                    c++;
                }
            }
        }
        /// <summary>
        /// For every seat except the local one, writes that seat's remaining values onto its
        /// visible tiles.
        /// </summary>
        public void SetLeftPai(List<sbyte>[] PlayerHandpai, sbyte[] lastpai)
        {
            for (sbyte i = 0; i < cnRundeskNum; i++)
            {
                if (i != DeskHelper.Self.MySite)
                {
                    // A positive lastpai goes to slot 0, and one copy is removed from the list so
                    // it is not placed twice.
                    if (lastpai[i] > 0)
                    {
                        PlayerHandpai[i].Remove(lastpai[i]);
                        AllPai[i][0].PaiVal = lastpai[i];
                        AllPai[i][0].SetLaizi(DeskData.Self.LaiziArr);
                    }

                    int n = PlayerHandpai[i].Count;
                    // If the rest is still 2 mod 3, its last value goes to slot 0 instead,
                    // replacing any lastpai written above. Example: 14 values with lastpai 0 put
                    // one in slot 0, and 13 remain.
                    if (n % 3 == 2)
                    {
                        sbyte val = PlayerHandpai[i][n - 1];
                        PlayerHandpai[i].Remove(val);
                        AllPai[i][0].PaiVal = val;
                        AllPai[i][0].SetLaizi(DeskData.Self.LaiziArr);
                    }
                    // Visible slots 13 down to 1 take values from the end of the list backwards.
                    // Slot 0 is skipped, and visible slots left over after the list runs out are
                    // hidden.
                    int idx = PlayerHandpai[i].Count - 1;
                    for (int k = cnPaiNum - 1; k > 0; k--)
                    {
                        if (AllPai[i][k].Visible)
                        {
                            if (idx > -1)
                            {
                                AllPai[i][k].PaiVal = PlayerHandpai[i][idx];
                                AllPai[i][k].SetLaizi(DeskData.Self.LaiziArr);
                                idx--;
                            }
                            else
                            {
                                AllPai[i][k].Visible = false;
                            }
                        }
                    }
                }
            }
            // When CurrHuSite is negative, the local hand is also locked and switched to 3D.
            if (DeskData.Self.CurrHuSite < 0)
            {
                OpenEvents(false);
                To3D();
            }
        }

        /// <summary>
        /// Rebuilds one seat's hand from its value list and the last recorded operation.
        /// </summary>
        public void ReFapai(sbyte psite, List<sbyte> pailist, Reconnect_oper lastopt)
        {
            bool needAni = false;
            sbyte lastPai = 0;
            int cnPai = pailist.Count;
            // A count of 2 mod 3 means one tile belongs in slot 0. For the local seat that value
            // is taken from the last operation if it was a FAPAI_2 by this seat, and otherwise
            // from the last list value.
            if (cnPai % 3 == 2)
            {
                needAni = true;
                if (psite == DeskHelper.Self.MySite)
                {
                    if (lastopt != null && lastopt.oper == _PaiOper.FAPAI_2 && lastopt.site == DeskHelper.Self.MySite)
                    {
                        lastPai = lastopt.pai_val;
                    }
                    else
                    {
                        lastPai = pailist[pailist.Count - 1];
                    }

                }
            }

            if (needAni)
            {
                if (psite == DeskHelper.Self.MySite)
                {
                    // Removes the first copy of lastPai, and the remaining cnPai - 1 values fill
                    // slots 13 downward. Example: cnPai 14 fills slots 13..1 from pailist[0..12].
                    pailist.Remove(lastPai);
                    for (int i = 1; i <= cnPai - 1; i++)
                    {
                        int idx = cnPaiNum - i;
                        AllPai[psite][idx].PaiVal = pailist[i - 1];
                        AllPai[psite][idx].To2D = true;
                        AllPai[psite][idx].Visible = true;
                        AllPai[psite][idx].SetLaizi(DeskData.Self.LaiziArr);
                    }
                    // Sorting happens before slot 0 is filled, so the slot-0 value stays out of
                    // the sorted row; with slot 0 still hidden, the sort leaves a hidden tile
                    // there.
                    SortHandsPai(psite, false);

                    AllPai[psite][0].PaiVal = lastPai;
                    AllPai[psite][0].To2D = true;
                    AllPai[psite][0].Visible = true;
                    AllPai[psite][0].SetLaizi(DeskData.Self.LaiziArr);
                }
                else
                {
                    // Other seats only get visibility: slots 13 down to 14 - (cnPai - 1), plus
                    // slot 0.
                    for (int i = 1; i <= cnPai - 1; i++)
                    {
                        int idx = cnPaiNum - i;
                        AllPai[psite][idx].Visible = true;
                    }
                    AllPai[psite][0].Visible = true;
                }
            }
            else
            {
                if (psite == DeskHelper.Self.MySite)
                {
                    // All cnPai values fill slots 13 down to 14 - cnPai, and then the hand is
                    // sorted. Example: 13 values fill slots 13..1, and slot 0 is not touched.
                    for (int i = 1; i <= cnPai; i++)
                    {
                        int idx = cnPaiNum - i;
                        AllPai[psite][idx].PaiVal = pailist[i - 1];
                        AllPai[psite][idx].To2D = true;
                        AllPai[psite][idx].Visible = true;
                        AllPai[psite][idx].SetLaizi(DeskData.Self.LaiziArr);
                    }
                    SortHandsPai(psite, false);
                }
                else
                {
                    for (int i = 1; i <= cnPai; i++)
                    {
                        int idx = cnPaiNum - i;
                        AllPai[psite][idx].Visible = true;
                    }
                }
            }
        }
    }



}
