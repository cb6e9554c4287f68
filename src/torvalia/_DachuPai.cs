/*
 * Holds each seat's discard pile as a pool of thirty hidden tiles on a 5 by 6 grid and reveals
 * them one by one in discard order. LoadGame builds the singleton, the seat anchors, the middle
 * points that fresh discards move to, and the tiles; Init resets a round. DachuIndex holds each
 * seat's next free slot: Chupai, Replay_Chupai, PlayEnd and ReShowOper advance it, while Hide
 * steps it back when the latest discard is taken away. The latest discard is shared with the meld
 * pile through _PaiArr.CurrDachuPai.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    public class _DachuPai: _PaiArr
    {

        /// <summary>
        /// Per-seat tile lists; index 6*row + column matches allPaiPos.
        /// </summary>
        private List<Majiang>[] AllPai;
        private Vector3[] allPaiPos;
        /// <summary>
        /// Next free slot per seat. A seat has 30 slots, so a 31st discard would index past the end
        /// of its list.
        /// </summary>
        private sbyte[] DachuIndex;

        /// <summary>
        /// One layer of five rows by six columns gives 30 slots per seat.
        /// </summary>
        private int cnLayNum = 1;
        private int cnRowNum = 5;
        private int cnColNum = 6;

        /// <summary>
        /// Anchors for the local seat, 0.12 further from the table centre than the matching keyPos
        /// entries.
        /// </summary>
        private Vector3[] keyPosMy = new Vector3[Hupai.CNMAXRENNUM]
        {
            new Vector3(-0.75f, 0.11f, -1.22f),
            new Vector3(1.22f, 0.11f, -0.75f),
            new Vector3(0.75f, 0.11f, 1.22f),
            new Vector3(-1.22f, 0.11f, 0.75f),
        };
        private Vector3[] keyPos = new Vector3[Hupai.CNMAXRENNUM]
        {
            new Vector3(-0.75f, 0.11f, -1.1f),
            new Vector3(1.1f, 0.11f, -0.75f),
            new Vector3(0.75f, 0.11f, 1.1f),
            new Vector3(-1.1f, 0.11f, 0.75f),
        };

        /// <summary>
        /// Middle-of-table points that a fresh discard is moved to, one per seat, looked up by path
        /// during loading.
        /// </summary>
        Transform[] midPos = new Transform[Hupai.CNMAXRENNUM];

        #region 单件

        private _DachuPai()
        {

        }

        private static _DachuPai self = null;
        /// <summary>
        /// 属性
        /// </summary>
        public static _DachuPai Self
        {
            get { return self; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <returns></returns>
        public static _DachuPai LoadGame()
        {
            if (self == null)
            {
                self = new _DachuPai();
                self.loadGame();
            }

            return self;
        }
        #endregion
        public void InitMyPos()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                if (i == DeskHelper.Self.MySite)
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
        /// Anchors and middle points must be resolved before InitAllPai parents tiles to them, and
        /// InitAllPos must fill allPaiPos before InitAllPai reads it.
        /// </summary>
        private void loadGame()
        {
            string[] keyPath = new string[Hupai.CNMAXRENNUM] 
            {   
                "root/keyPoint/tDachu0",
                "root/keyPoint/tDachu1",
                "root/keyPoint/tDachu2",
                "root/keyPoint/tDachu3"
            };
            InitKeyPoint(keyPath, keyPos);

            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                midPos[i] = GameRunObj.Self.TranSelf.Find(string.Format("root/keyPoint/tMid{0}",i));
            }
            AllPai = new List<Majiang>[Hupai.CNMAXRENNUM];
            allPaiPos = new Vector3[cnColNum * cnRowNum * cnLayNum];
            DachuIndex = new sbyte[Hupai.CNMAXRENNUM];
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                AllPai[i] = new List<Majiang>();
                DachuIndex[i] = 0;
            }

            InitAllPos();
            InitAllPai();
        }

        /// <summary>
        /// Needs a loaded instance. It destroys every pooled tile and clears self so that the next
        /// LoadGame rebuilds them.
        /// </summary>
        public static void UnloadGame()
        {
            _UnloadGame();
            for (int m = 0; m < Hupai.CNMAXRENNUM; m++)
            {
                foreach (Majiang pai in self.AllPai[m])
                {
                    GameObject.Destroy(pai.gameObject);
                }
            }
            self.AllPai = null;
            self.allPaiPos = null;
            self = null;

        }

        private void InitAllPos()
        {
            int index = 0;
            for (int i = 0; i < cnLayNum; i++)
            {
                for (int j = 0; j < cnRowNum; j++)
                {
                    for (int k = 0; k < cnColNum; k++)
                    {
                        // Row-major order: slot 7 is row 1, column 1, at xoffset + zoffset. The
                        // layer term subtracts yoffset per layer and is zero with one layer.
                        allPaiPos[index] = k * xoffset + zoffset * j + i * -yoffset;
                        index++;
                    }
                }
            }
        }

        private void InitAllPai()
        {
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                for (int j = 0; j < allPaiPos.Length; j++)
                {
                    Majiang majiang = ResHelper.Self.GetMajiang();
                    majiang.SetParent(keyPoint[i], i);
                    majiang.LocalPos = allPaiPos[j];
                    majiang.Visible = false;
                    AllPai[i].Add(majiang);
                }
            }
        }

        public void WakeUp()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.WakeUp();
                }
            }
        }

        public void Show()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.Visible = true;
                }
            }
        }

        /// <summary>
        /// Takes away the latest discard. It steps the owner's index back so the next discard
        /// reuses that slot, never going below 0, and clears the shared reference. Owner is used as
        /// an array index, so it must be a seat number.
        /// </summary>
        public void Hide()
        {
            if (_PaiArr.CurrDachuPai != null)
            {
                sbyte site = _PaiArr.CurrDachuPai.Owner;
                DachuIndex[site]--;
                if (DachuIndex[site] < 0)
                {
                    DachuIndex[site] = 0;
                }
                _PaiArr.CurrDachuPai.Visible = false;
                _PaiArr.CurrDachuPai = null;
            }
        }
        /// <summary>
        /// Per-round reset; it also clears the shared current discard, which _CpgPai.ShowOper
        /// checks before animating.
        /// </summary>
        public void Init()
        {
            InitMyPos();
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                DachuIndex[i] = 0;
            }

            _PaiArr.CurrDachuPai = null;
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                foreach (Majiang pai in AllPai[i])
                {
                    pai.Visible = false;
                }
            }
        }
        /// <summary>
        /// Acts only when isHu. It checks that the owner is below the seat count before stepping
        /// back, and it leaves _PaiArr.CurrDachuPai set.
        /// </summary>
        public void Hide(bool isHu)
        {
            if (isHu && _PaiArr.CurrDachuPai != null)
            {
                sbyte site = _PaiArr.CurrDachuPai.Owner;
                if(site<Hupai.CNMAXRENNUM)
                {
                DachuIndex[site]--;
                if (DachuIndex[site] < 0)
                {
                    DachuIndex[site] = 0;
                }
                
                }
                _PaiArr.CurrDachuPai.Visible = false;
            }

        }

        /// <summary>
        /// Starts MoveBack on the current discard only while that tile is visible.
        /// </summary>
        public void Qipai()
        {
            if (_PaiArr.CurrDachuPai != null
                && _PaiArr.CurrDachuPai.Visible)
            {
                _PaiArr.CurrDachuPai.MoveBack(0.2f,0.3f);
            }
        }
        /// <summary>
        /// 显示打出的牌
        /// </summary>
        public void Chupai(sbyte playerSite, sbyte val, bool turnRound)
        {
            // Clears the previous discard marker, then fills the seat's next slot, face down if
            // asked. It makes that tile the shared current discard, moves it to the seat's middle
            // point and marks it there. The index advances last, so every step writes the same
            // slot.
            _EffectHelper.Self.HideCurrDachu();
            if (turnRound)
            {
                AllPai[playerSite][DachuIndex[playerSite]].TurnRound = true;
            }
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            _PaiArr.CurrDachuPai = AllPai[playerSite][DachuIndex[playerSite]];
            _PaiArr.CurrDachuPai.MoveTo(midPos[playerSite]);
            _PaiArr.CurrDachuPai.SetLaizi(DeskData.Self.LaiziArr);
            _EffectHelper.Self.ShowCurrDachu(_PaiArr.CurrDachuPai.transform);
            DachuIndex[playerSite]++;
        }

        /// <summary>
        /// Replay variant: no marker is shown, MoveBack follows MoveTo at once, and the discard
        /// sound waits 0.68 seconds as a coroutine on ReplaySDK.Self.
        /// </summary>
        public void Replay_Chupai(sbyte playerSite, sbyte val, bool turnRound)
        {
            if (turnRound)
            {
                AllPai[playerSite][DachuIndex[playerSite]].TurnRound = true;
            }
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            _PaiArr.CurrDachuPai = AllPai[playerSite][DachuIndex[playerSite]];

            _PaiArr.CurrDachuPai.MoveTo(midPos[playerSite]);
            _PaiArr.CurrDachuPai.MoveBack(0.2f, 0.5f);
            _PaiArr.CurrDachuPai.SetLaizi(DeskData.Self.LaiziArr);
            ReplaySDK.Self.StartCoroutine(PlaySound(0.68f, _PaiArr.CurrDachuPai.transform));
            DachuIndex[playerSite]++;
        }

        IEnumerator PlaySound(float time, Transform tmp)
        {
            yield return new WaitForSeconds(time);
            SoundHelper.Self.PlaySound("dapai", 3, 1f, 1.5f);
        }

        /// <summary>
        /// Fills the next slot with the unclick colour without making that tile the current
        /// discard.
        /// </summary>
        public void PlayEnd(sbyte playerSite, sbyte val)
        {
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            ChangeColor(AllPai[playerSite][DachuIndex[playerSite]], MjColor.unclick);
            DachuIndex[playerSite]++;
        }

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
        /// Silently restores one discard in order, face down for TING. After a series of calls, the
        /// last restored tile is the current discard.
        /// </summary>
        public void ReShowOper(sbyte site, sbyte pai, _PaiOper curroper)
        {
            _PaiArr.CurrDachuPai = AllPai[site][DachuIndex[site]];
            if (curroper == _PaiOper.TING)
            {
                AllPai[site][DachuIndex[site]].TurnRound = true;
            }
            DachuIndex[site]++;
            _PaiArr.CurrDachuPai.Visible = true;
            _PaiArr.CurrDachuPai.PaiVal = pai;
            _PaiArr.CurrDachuPai.SetLaizi(DeskData.Self.LaiziArr);
        }
    }
}
