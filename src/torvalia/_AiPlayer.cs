using System.Collections.Generic;

namespace torvalia
{
    /// <summary>
    /// My seat's rules: the count of my tiles and what I may do on my turn or on another's tile.
    /// GameSDK makes a new one for each hand.
    /// </summary>
    public class _AiPlayer
    {
        private sbyte mySite;
        /// <summary>
        /// 手牌: the count of each tile in my hand (not in my melds), indexed by tile value.
        /// </summary>
        public sbyte[] HandsPai = new sbyte[46];
        /// <summary>
        /// What I may do now (no pass: the panel adds it).
        /// </summary>
        public List<_PlayerOper> AllCanOper = new List<_PlayerOper>();
        /// <summary>
        /// It is my turn and I must discard.
        /// </summary>
        public bool CanChuPai = false;
        // My pengs, for a bu gang.
        private List<sbyte> myPeng = new List<sbyte>();

        public _AiPlayer(sbyte mySite)
        {
            this.mySite = mySite;
        }

        /// <summary>
        /// 发牌: my tiles of the deal.
        /// </summary>
        public void Fapai(List<IndexPai> paiArr)
        {
            HandsPai = new sbyte[46];
            myPeng.Clear();
            foreach (IndexPai pai in paiArr)
            {
                if (pai.playerSite == mySite && mySite > -1)
                {
                    HandsPai[pai.paiVal]++;
                }
            }
        }

        /// <summary>
        /// 断线重连: my hand as the server sends it.
        /// </summary>
        public void ReFapai(List<sbyte> hands)
        {
            HandsPai = new sbyte[46];
            myPeng.Clear();
            foreach (sbyte val in hands)
            {
                HandsPai[val]++;
            }
        }

        /// <summary>
        /// 断线重连: one operation played before the reconnect. My hand is already the one the
        /// server sent (ReFapai), so only the table's shown tiles and my pengs are restored.
        /// </summary>
        public void ReUpdateHandsPai(Reconnect_oper reoper)
        {
            apply(reoper.site, reoper.oper, reoper.pai_val, false);
        }

        /// <summary>
        /// 起牌: a seat draws (pai 0 when it is not my tile); it is now that seat's turn.
        /// </summary>
        public void QiPai(sbyte site, sbyte pai)
        {
            AllCanOper.Clear();
            CanChuPai = site == mySite && mySite > -1;
            if (CanChuPai && pai > 0)
            {
                HandsPai[pai]++;
            }
        }

        /// <summary>
        /// The operation in DeskData (CurrPlayerSite, CurrOper, CurrPaiVal) was played.
        /// </summary>
        public void Oper()
        {
            AllCanOper.Clear();
            CanChuPai = false;
            apply(DeskData.Self.CurrPlayerSite, DeskData.Self.CurrOper, DeskData.Self.CurrPaiVal, true);
        }

        private void apply(sbyte site, _PaiOper oper, sbyte pai, bool fromHand)
        {
            bool mine = site == mySite && mySite > -1;
            // The tiles the operation takes from the hand, and the tiles it shows on the table.
            int used = 0;
            int shown = 0;
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    used = 1;
                    shown = 1;
                    break;
                case _PaiOper.TING:
                    // The ting discard lies face down: only I know it.
                    used = 1;
                    shown = mine ? 1 : 0;
                    break;
                case _PaiOper.PENG:
                    used = 2;
                    shown = 2;
                    if (mine)
                    { myPeng.Add(pai); }
                    break;
                case _PaiOper.MGANG:
                    used = 3;
                    shown = 3;
                    break;
                case _PaiOper.BGANG:
                    used = 1;
                    shown = 1;
                    if (mine)
                    { myPeng.Remove(pai); }
                    break;
                case _PaiOper.AGANG:
                    // Laid face down but the top tile.
                    used = 4;
                    shown = mine ? 4 : 1;
                    break;
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    used = 1;
                    shown = 1;
                    break;
                case _PaiOper.HU:
                    DeskData.Self.CurrHuSite = site;
                    break;
            }
            if (pai <= 0)
            {
                return;
            }
            DeskData.Self.CurrDeskShow[pai] += (sbyte)shown;
            if (mine && fromHand)
            {
                HandsPai[pai] -= (sbyte)used;
            }
        }

        /// <summary>
        /// My own turn (after my draw pai, or 0 after a claim or for the dealer's first
        /// discard): win on a ting tile, gangs, ting.
        /// </summary>
        public void CheckOperSelf(sbyte pai)
        {
            AllCanOper.Clear();
            CanChuPai = true;
            bool ting = DeskData.Self.isTingpai[mySite];

            if (ting && pai > 0 && DeskData.Self.CanHuArr.Contains(pai))
            {
                AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.HU, pai));
            }
            for (sbyte val = 1; val < 46; val++)
            {
                if (HandsPai[val] == 4)
                {
                    AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.AGANG, val));
                }
            }
            foreach (sbyte val in myPeng)
            {
                if (HandsPai[val] > 0)
                {
                    AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.BGANG, val));
                }
            }
            DeskData.Self.CanDachuTingDic.Clear();
            if (!ting)
            {
                sbyte[] tmp = new sbyte[46];
                for (sbyte val = 1; val < 46; val++)
                {
                    if (HandsPai[val] == 0)
                    {
                        continue;
                    }
                    System.Array.Copy(HandsPai, tmp, 46);
                    tmp[val]--;
                    List<sbyte> huArr = _MJHelper.Self.GetTingList(tmp);
                    if (huArr.Count > 0)
                    {
                        DeskData.Self.CanDachuTingDic[val] = huArr;
                    }
                }
                if (DeskData.Self.CanDachuTingDic.Count > 0)
                {
                    AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.TING, 0));
                }
            }
        }

        /// <summary>
        /// Another seat's discard, or its bu gang tile (pai 0: a face-down tile): peng, ming
        /// gang, and a win after ting, which the server must allow (GameSDK.AskHu, 4_22).
        /// </summary>
        public void CheckOperOther(sbyte pai)
        {
            AllCanOper.Clear();
            CanChuPai = false;
            if (pai <= 0 || mySite < 0)
            {
                return;
            }
            bool ting = DeskData.Self.isTingpai[mySite];

            if (ting && DeskData.Self.CanHuArr.Contains(pai))
            {
                AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.HU, pai));
                GameSDK.Self.AskHu(pai);
            }
            // A bu gang's tile may only be won on.
            if (DeskData.Self.CurrOper == _PaiOper.BGANG)
            {
                return;
            }
            if (HandsPai[pai] == 3)
            {
                AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.MGANG, pai));
            }
            if (HandsPai[pai] >= 2 && !ting && !DeskData.Self.CantPengArr.Contains(pai))
            {
                AllCanOper.Add(new _PlayerOper(mySite, _PaiOper.PENG, pai));
            }
        }
    }
}
