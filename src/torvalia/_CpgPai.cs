/*
 * Keeps, for each of the four seats, a pool of sixteen tiles laid out as four melds of up to four
 * tiles, and reveals them as chi, peng and kong calls arrive. LoadGame must run first: it creates
 * the singleton, resolves the seat anchors, computes the sixteen local offsets once and builds
 * every tile hidden under its seat's anchor. Init resets a round. ShowOper (animated, with sound)
 * or ReShowOper (silent) then fills the next free meld and records it in currOper, so the meld
 * count picks the slot block and a later added kong can find its peng. The tile just taken or
 * added is shared with the discard pile through _PaiArr.CurrDachuPai.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    public class _CpgPai : _PaiArr
    {

        /// <summary>
        /// Per-seat tile lists: index 4*m+s is slot s of meld m, matching allPaiPos index for
        /// index.
        /// </summary>
        private List<Majiang>[] AllPai;
        /// <summary>
        /// Local offsets shared by all four seats, since each seat's tiles hang under that seat's
        /// own anchor.
        /// </summary>
        private Vector3[] allPaiPos;



        /// <summary>
        /// Melds per seat and slots per meld; together they size each seat's pool at 16 tiles.
        /// ShowOper and ReShowOper use the literal 4 in place of cnOperPai, so the two must agree.
        /// </summary>
        private int cnOperNum = 4;
        private int cnOperPai = 4;

        /// <summary>
        /// Extra half-tile gap added once per meld index, so neighbouring melds do not touch.
        /// </summary>
        private Vector3 Oper_width = 0.5f * xoffset;

        /// <summary>
        /// Melds already shown per seat, in order. Count times 4 gives the first slot of the next
        /// meld, and BGANG searches here for an earlier PENG.
        /// </summary>
        private List<_PlayerOper>[] currOper = new List<_PlayerOper>[Hupai.CNMAXRENNUM];

        /// <summary>
        /// Anchors for the local player's seat, applied by InitMyPos; each is shifted 0.5 along the
        /// row compared with keyPos. The explicit array size with four initializers means
        /// Hupai.CNMAXRENNUM is 4.
        /// </summary>
        private Vector3[] keyPosMy = new Vector3[Hupai.CNMAXRENNUM] 
        {
            new Vector3(-3.3f, 0.11f, -3.65f),
            new Vector3(3.65f, 0.11f, -3.3f),
            new Vector3(3.3f, 0.11f, 3.65f),
            new Vector3(-3.65f, 0.11f, 3.3f),
        };
        /// <summary>
        /// Anchors for the other seats; also the positions handed to InitKeyPoint during loading.
        /// </summary>
        private Vector3[] keyPos = new Vector3[Hupai.CNMAXRENNUM]
        {
            new Vector3(-2.8f, 0.11f, -3.65f),
            new Vector3(3.65f, 0.11f, -2.8f),
            new Vector3(2.8f, 0.11f, 3.65f),
            new Vector3(-3.65f, 0.11f, 2.8f),
        };

        /// <summary>
        /// Scene paths of the four seat anchors, indexed by seat number.
        /// </summary>
        private string[] keyPath = new string[Hupai.CNMAXRENNUM]  
        {
            "root/keyPoint/tCpg0",
            "root/keyPoint/tCpg1",
            "root/keyPoint/tCpg2",
            "root/keyPoint/tCpg3"
        };

        #region 单件

        /// <summary>
        /// Private, so instances come only from LoadGame.
        /// </summary>
        private _CpgPai()
        {

        }

        /// <summary>
        /// Null before LoadGame and after UnloadGame.
        /// </summary>
        private static _CpgPai self = null;
        /// <summary>
        /// 属性
        /// </summary>
        public static _CpgPai Self
        {
            get{ return self; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <returns></returns>
        public static _CpgPai LoadGame()
        {
            // Repeated calls return the existing instance without rebuilding the tiles.
            if(self==null)
            {
                self = new _CpgPai();
                self.loadGame();
            }

            return self;
        }
        #endregion
        /// <summary>
        /// Order matters: anchors must exist before InitAllPai parents tiles to them, and
        /// InitAllPos must fill allPaiPos before InitAllPai reads it.
        /// </summary>
        private void loadGame()
        {
            // Sets both counts to 4 so that a reload after UnloadGame builds the full 4 by 4
            // layout again.
            cnOperNum = 4;
            cnOperPai = 4;
            InitKeyPoint(keyPath, keyPos);
            AllPai = new List<Majiang>[Hupai.CNMAXRENNUM];
            allPaiPos = new Vector3[cnOperNum * cnOperPai];
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                AllPai[i] = new List<Majiang>();
                currOper[i] = new List<_PlayerOper>();
            }

            InitAllPos();
            InitAllPai();
        }

        /// <summary>
        /// Needs keyPoint filled by loading; reads DeskHelper.Self.MySite at call time, so it
        /// follows seat changes between rounds.
        /// </summary>
        public  void InitMyPos()
        {
            for (int i = 0;i<Hupai.CNMAXRENNUM;i++)
            {
                if(i == DeskHelper.Self.MySite)
                {
                    keyPoint[i].localPosition = keyPosMy[i];
                }
                else
                {
                    keyPoint[i].localPosition = keyPos[i];
                }
            }
        }
        /// <summary>
        /// 销毁
        /// </summary>
        public static void UnloadGame()
        {
            // Requires a loaded instance, because self is dereferenced without a null check. Once
            // self is cleared, the next LoadGame builds fresh tiles.
            _UnloadGame();
            for(int i =0;i<Hupai.CNMAXRENNUM;i++)
            {
                foreach(Majiang pai in self.AllPai[i])
                {
                    GameObject.Destroy(pai.gameObject);
                }
            }

            // Values left here do not carry into a reload, because loadGame sets both counts back
            // to 4.
            self.cnOperNum = 3;
            self.cnOperPai = 4;
            self.AllPai = null;
            self.allPaiPos = null;
            self = null;

        }

        /// <summary>
        /// 初始化所有坐标
        /// </summary>
        private void InitAllPos()
        {
            // Slots 0 to 2 of meld i lie in a row that starts 3*i tile widths plus i half-width
            // gaps out; the stride 3 comes from cnOperNum - 1. Example: meld 1, slot 2 gives
            // 5*xoffset + 0.5*xoffset, that is 5.5 tile widths.
            for(int i = 0; i <cnOperNum; i++)
            {
                for(int j = 0; j < cnOperPai;j++)
                {
                    int index = cnOperPai * i + j;
                    // The fourth slot takes slot 1's position (index - 2) shifted by -yoffset, so
                    // a kong's fourth tile sits on the middle tile. This works only because slots
                    // 0 to 2 of the same meld are filled earlier in the loop.
                    if(j == 3)
                    {
                        allPaiPos[index] = allPaiPos[index - 2] - yoffset;
                    }
                    else
                    {
                        allPaiPos[index] = xoffset * (i * (cnOperNum -  1) + j) + Oper_width * i;
                    }
                }
            }
        }

        /// <summary>
        /// Builds 16 hidden tiles per seat, each parented to that seat's anchor together with the
        /// seat number. As a result, a seat's tile list lines up with allPaiPos by index.
        /// </summary>
        private void InitAllPai()
        {
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                for (int j = 0; j < cnOperNum; j++)
                {
                    for (int k = 0; k < cnOperPai; k++)
                    {
                        int index = cnOperPai * j + k;
                        Majiang majiang = ResHelper.Self.GetMajiang();
                        majiang.SetParent(keyPoint[i], i);
                        majiang.LocalPos = allPaiPos[index];
                        majiang.Visible = false;
                        AllPai[i].Add(majiang);
                    }
                }
            }
        }

        /// <summary>
        /// 唤醒
        /// </summary>
        public  void WakeUp()
        {
            // Passes WakeUp on to every pooled tile of every seat.
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.WakeUp();
                }
            }
        }


        /// <summary>
        /// 显示
        /// </summary>
        public  void Show()
        {
            // Shows the whole pool, including slots that no meld has filled.
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.Visible = true;
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Per-round reset: anchors are placed for the current local seat, every tile is hidden
            // and the meld records are cleared, so the next call fills meld 0 again. Tile values
            // are left as they are and are overwritten when a meld is shown.
            InitMyPos();
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.Visible = false;
                }

                currOper[i].Clear();
            }
        }

        /// <summary>
        /// 显示吃 碰 明杠
        /// </summary>

        public void ShowOper(sbyte playerSite, _PaiOper oper, sbyte val,bool needani)
        {
            // Delay passed both to MoveBack on the claimed tile and to PlaySound.
            float DelayTime = 0.3f;
            // First slot of the next meld; with two melds recorded this is 8. A seat holds at most
            // four melds, and a fifth would give 16, past the end of its 16-tile list.
            int posindex = currOper[playerSite].Count * 4;
            byte ShowCount = 0;
            switch (oper)
            {
                // Chi: val is the lowest of the three values, and slot 0 is the tile animated from
                // the current discard. CHI_L with val 3 shows 3, 4, 5.
                case _PaiOper.CHI_L:
                    AllPai[playerSite][posindex + 0].PaiVal = val;
                    AllPai[playerSite][posindex + 1].PaiVal = (sbyte)(val + 1);
                    AllPai[playerSite][posindex + 2].PaiVal = (sbyte)(val + 2);
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    ShowCount = 3;
                    for (int i = 0; i < ShowCount; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                    }
                    // Runs only when animation is requested and a discard exists. MoveTo is given
                    // the discard's transform, MoveBack then runs with the delay, and From records
                    // the discard's owner.
                    if (needani && (_PaiArr.CurrDachuPai != null))
                    {
                        AllPai[playerSite][posindex + 0].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                        AllPai[playerSite][posindex + 0].MoveBack(DelayTime);
                        AllPai[playerSite][posindex + 0].From = _PaiArr.CurrDachuPai.Owner;
                    }
                    // PlaySound is a coroutine, so it is started through
                    // VelnetraSDK.Self.StartCoroutine.
                    VelnetraSDK.Self.StartCoroutine(PlaySound(oper, DelayTime));

                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    break;
                // CHI_M puts val+1 in the animated slot: val 3 gives 4, 3, 5.
                case _PaiOper.CHI_M:
                    AllPai[playerSite][posindex + 0].PaiVal = (sbyte)(val + 1);
                    AllPai[playerSite][posindex + 1].PaiVal = val;
                    AllPai[playerSite][posindex + 2].PaiVal = (sbyte)(val + 2);
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    ShowCount = 3;
                    for (int i = 0; i < ShowCount; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                    }
                    if (needani && (_PaiArr.CurrDachuPai != null))
                    {
                        AllPai[playerSite][posindex + 0].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                        AllPai[playerSite][posindex + 0].MoveBack(DelayTime);
                        AllPai[playerSite][posindex + 0].From = _PaiArr.CurrDachuPai.Owner;
                    }
                    VelnetraSDK.Self.StartCoroutine(PlaySound(oper, DelayTime));
                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    break;
                // CHI_R puts val+2 in the animated slot: val 3 gives 5, 3, 4.
                case _PaiOper.CHI_R:
                    AllPai[playerSite][posindex + 0].PaiVal = (sbyte)(val + 2);
                    AllPai[playerSite][posindex + 1].PaiVal = val;
                    AllPai[playerSite][posindex + 2].PaiVal = (sbyte)(val + 1);
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    ShowCount = 3;
                    for (int i = 0; i < ShowCount; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                    }


                    if (needani && (_PaiArr.CurrDachuPai != null))
                    {
                        AllPai[playerSite][posindex + 0].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                        AllPai[playerSite][posindex + 0].MoveBack(DelayTime);
                        AllPai[playerSite][posindex + 0].From = _PaiArr.CurrDachuPai.Owner;
                    }
                    VelnetraSDK.Self.StartCoroutine(PlaySound(oper, DelayTime));

                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    break;
                // Peng shows three equal tiles; here the middle slot 1 is the one animated from
                // the discard and tagged with its owner.
                case _PaiOper.PENG:
                    AllPai[playerSite][posindex + 0].PaiVal = val;
                    AllPai[playerSite][posindex + 1].PaiVal = val;
                    AllPai[playerSite][posindex + 2].PaiVal = val;
                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    ShowCount = 3;
                    for (int i = 0; i < ShowCount; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                    }

                    if (needani && (_PaiArr.CurrDachuPai != null))
                    {
                        AllPai[playerSite][posindex + 1].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                        AllPai[playerSite][posindex + 1].MoveBack(DelayTime);
                        AllPai[playerSite][posindex + 1].From = _PaiArr.CurrDachuPai.Owner;
                    }
                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    VelnetraSDK.Self.StartCoroutine(PlaySound(oper, DelayTime));
                    break;
                // Open kong fills all four slots, and the stacked fourth slot is the animated one.
                // The kong sound plays at once, and PlaySound adds effChi and, after a delay,
                // daopu.
                case _PaiOper.MGANG:
                    //明杠音效
                    SoundHelper.Self.PlaySound("gangpai",3,1f,1.5f);
                    AllPai[playerSite][posindex + 0].PaiVal = val;
                    AllPai[playerSite][posindex + 1].PaiVal = val;
                    AllPai[playerSite][posindex + 2].PaiVal = val;
                    AllPai[playerSite][posindex + 3].PaiVal = val;
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    ShowCount = 4;
                    for (int i = 0; i < ShowCount; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                    }

                    if (needani && (_PaiArr.CurrDachuPai != null))
                    {
                        AllPai[playerSite][posindex + 3].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                        AllPai[playerSite][posindex + 3].MoveBack(DelayTime);
                        AllPai[playerSite][posindex + 3].From = _PaiArr.CurrDachuPai.Owner;
                    }


                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 3].SetLaizi(DeskData.Self.LaiziArr);
                    VelnetraSDK.Self.StartCoroutine(PlaySound(oper, DelayTime));
                    break;
                // An added kong creates no new meld. It finds the recorded PENG with the same
                // value, shows that meld's fourth slot and relabels the record, so posindex is not
                // used here. If no PENG matches, only the sound plays.
                case _PaiOper.BGANG:
                    //补杠音效
                    SoundHelper.Self.PlaySound("gangpai", 3, 1f, 1.5f);
                    for (int i = 0; i < currOper[playerSite].Count; i++)
                    {
                        if (currOper[playerSite][i].PaiOper == _PaiOper.PENG)
                        {
                            int pos = i * 4;
                            if (currOper[playerSite][i].PaiVal == val)
                            {
                                AllPai[playerSite][pos + 3].PaiVal = val;
                                AllPai[playerSite][pos + 3].Visible = true;
                                currOper[playerSite][i].PaiOper = oper;

                                // The added tile becomes the shared current tile, so later calls
                                // that read _PaiArr.CurrDachuPai, such as _DachuPai.Hide or Qipai,
                                // act on it.
                                _PaiArr.CurrDachuPai = AllPai[playerSite][pos + 3];
                                AllPai[playerSite][pos + 3].SetLaizi(DeskData.Self.LaiziArr);
                                break;
                            }
                        }
                    }
                    break;
                // Concealed kong: all four tiles are shown face down, then the stacked fourth slot
                // is turned face up, leaving one face visible. No animation and no PlaySound
                // coroutine run for it.
                case _PaiOper.AGANG:
                    //暗杠音效
                    SoundHelper.Self.PlaySound("gangpai", 3, 1f, 1.5f);
                    AllPai[playerSite][posindex + 0].PaiVal = val;
                    AllPai[playerSite][posindex + 1].PaiVal = val;
                    AllPai[playerSite][posindex + 2].PaiVal = val;
                    AllPai[playerSite][posindex + 3].PaiVal = val;
                    currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                    for (int i = 0; i < 4; i++)
                    {
                        AllPai[playerSite][posindex + i].Visible = true;
                        AllPai[playerSite][posindex + i].TurnRound = true;
                    }
                    AllPai[playerSite][posindex + 3].TurnRound = false;
                    AllPai[playerSite][posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    AllPai[playerSite][posindex + 3].SetLaizi(DeskData.Self.LaiziArr);
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Always plays effChi first. For chi, peng and open kong it then waits time minus 0.1
        /// seconds (0.2 with ShowOper's 0.3) before daopu; concealed kong plays daopu, and added
        /// kong plays dapai, without waiting.
        /// </summary>
        IEnumerator PlaySound(_PaiOper oper,float time)
        {
            SoundHelper.Self.PlaySound("effChi",3,1f,1.5f);
            if (oper == _PaiOper.CHI_L || oper == _PaiOper.CHI_M || oper == _PaiOper.CHI_R || oper == _PaiOper.PENG||oper == _PaiOper.MGANG)
            {
                yield return new WaitForSeconds(time - 0.1f);
                SoundHelper.Self.PlaySound("daopu",3,1f,1.5f);    
            }
            else if (oper == _PaiOper.AGANG)
            {
                SoundHelper.Self.PlaySound("daopu",3,1f,1.5f);
            }
            else if (oper == _PaiOper.BGANG)
            {
                SoundHelper.Self.PlaySound("dapai", 3, 1f, 1.5f);
            }
        }

        /// <summary>
        /// Highlights matching visible tiles at every seat; face-down tiles are skipped so
        /// concealed kong faces are not revealed.
        /// </summary>
        public void FindPaiChangecol(sbyte val)
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    if (pai.Visible && pai.PaiVal == val && !pai.TurnRound)
                    {
                        ChangeColor(pai, MjColor.select);
                    }
                }
            }
        }

        
        /// <summary>
        /// Rebuilds a meld without animation or sound, using the same slot rules as ShowOper, and
        /// stores paiOwn in From on the slot ShowOper would animate. Only PENG, MGANG, BGANG and
        /// AGANG are handled; any other value, including the chi kinds, records nothing.
        /// </summary>
        public void ReShowOper(sbyte site, sbyte paival, _PaiOper paioper, sbyte paiOwn)
        {
            List<Majiang> listMajiang = AllPai[site];
            int posindex = currOper[site].Count * 4;

            byte ShowCount = 0;
            sbyte idx = 0;
            switch (paioper)
            {
                case _PaiOper.PENG:
                    listMajiang[posindex + 0].PaiVal = paival;
                    listMajiang[posindex + 1].PaiVal = paival;
                    listMajiang[posindex + 2].PaiVal = paival;
                    currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                    ShowCount = 3;
                    if (ShowCount > 0)
                    {
                        for (int i = 0; i < ShowCount; i++)
                        {
                            listMajiang[posindex + i].Visible = true;
                        }
                    }
                    listMajiang[posindex + 1].From = paiOwn;
                    listMajiang[posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    listMajiang[posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    listMajiang[posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    break;

                case _PaiOper.MGANG:
                    listMajiang[posindex + 0].PaiVal = paival;
                    listMajiang[posindex + 1].PaiVal = paival;
                    listMajiang[posindex + 2].PaiVal = paival;
                    listMajiang[posindex + 3].PaiVal = paival;


                    currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                    ShowCount = 4;
                    if (ShowCount > 0)
                    {
                        for (int i = 0; i < ShowCount; i++)
                        {
                            listMajiang[posindex + i].Visible = true;
                        }
                    }
                    listMajiang[posindex + 3].From = paiOwn;

                    listMajiang[posindex + 0].SetLaizi(DeskData.Self.LaiziArr);
                    listMajiang[posindex + 1].SetLaizi(DeskData.Self.LaiziArr);
                    listMajiang[posindex + 2].SetLaizi(DeskData.Self.LaiziArr);
                    listMajiang[posindex + 3].SetLaizi(DeskData.Self.LaiziArr);
                    break;

                case _PaiOper.BGANG:
                    for (int i = 0; i < currOper[site].Count; i++)
                    {
                        if (currOper[site][i].PaiOper == _PaiOper.PENG
                            && currOper[site][i].PaiVal == paival)
                        {
                            // Converts the matching PENG in place and writes slot 4*i+3, which is
                            // slot 11 for meld 2. That tile also becomes _PaiArr.CurrDachuPai.
                            currOper[site][i].PaiOper = paioper;
                            idx = (sbyte)(i * 4 + 3);
                            listMajiang[idx].PaiVal = paival;
                            listMajiang[idx].Visible = true;
                            _PaiArr.CurrDachuPai = listMajiang[idx];


                            listMajiang[idx].SetLaizi(DeskData.Self.LaiziArr);
                            break;
                        }
                    }
                    break;

                // Same face-down layout as in ShowOper; only the face-up fourth tile gets SetLaizi
                // here.
                case _PaiOper.AGANG:
                    listMajiang[posindex + 0].PaiVal = paival;
                    listMajiang[posindex + 1].PaiVal = paival;
                    listMajiang[posindex + 2].PaiVal = paival;
                    listMajiang[posindex + 3].PaiVal = paival;
                    currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                    for (int i = 0; i < 4; i++)
                    {
                        listMajiang[posindex + i].Visible = true;
                        listMajiang[posindex + i].TurnRound = true;
                    }

                    listMajiang[posindex + 3].TurnRound = false;
                    listMajiang[posindex + 3].SetLaizi(DeskData.Self.LaiziArr);
                    break;

                default: break;
            }

        }

        /// <summary>
        /// Gives where seat c2 sits relative to c1 going round the table: one step on gives 2, two
        /// steps give 1, three steps give 0, and c2 equal to c1 gives -1. Example: c1 = 3, c2 = 1
        /// matches at step 2, since (3 + 2) % 4 = 1, so the result is 1.
        /// </summary>
        private sbyte getIdx(sbyte c1, sbyte c2)
        {
            sbyte result = -1;
            for (int idx = 1; idx < Hupai.CNMAXRENNUM; idx++)
            {
                if ((c1 + idx) % Hupai.CNMAXRENNUM == c2)
                {
                    if (idx == 1)
                    {
                        result = 2;
                    }
                    if (idx == 2)
                    {
                        result = 1;
                    }
                    if (idx == 3)
                    {
                        result = 0;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// For every concealed kong at every seat, sets the fourth tile face up, locating it at
        /// meld index times cnOperPai plus 3.
        /// </summary>
        public void SetLeftPai(List<sbyte>[] angArr)
        {
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                for (sbyte j = 0; j < currOper[i].Count; j++)
                {
                    if (currOper[i][j].PaiOper == _PaiOper.AGANG)
                    {
                        sbyte begindx = (sbyte)(j * cnOperPai);
                        AllPai[i][begindx + 3].TurnRound = false;
                    }
                }
            }
        }
    }
}
