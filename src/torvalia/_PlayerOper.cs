using System.Collections.Generic;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// One operation of a seat: what it does and on which tile.
    /// </summary>
    public class _PlayerOper
    {
        public sbyte Psite;
        public _PaiOper PaiOper;
        public sbyte PaiVal;
        public sbyte Hold;

        public _PlayerOper(sbyte site, _PaiOper oper, sbyte val, sbyte hold = 0)
        {
            Psite = site;
            PaiOper = oper;
            PaiVal = val;
            Hold = hold;
        }
    }

    /// <summary>
    /// A dealt or left tile: its seat, its value and its place in the wall's draw order
    /// (_DeskPai.Fapai).
    /// </summary>
    public class IndexPai
    {
        public sbyte playerSite;
        public sbyte paiVal;
        public short paiIndex;

        public IndexPai(sbyte playerSite, sbyte paiVal, short paiIndex)
        {
            this.playerSite = playerSite;
            this.paiVal = paiVal;
            this.paiIndex = paiIndex;
        }
    }

    /// <summary>
    /// One recorded operation of a round (the reconnect snapshot and the replay records).
    /// hold: the seat the tile came from for a claim, the reason of a draw (FAPAI_2, or the gang
    /// a replacement draw follows) for FAPAI_2, the score entry for SUANFEN.
    /// pai_index: the place in the wall's draw order of a tile taken from the wall.
    /// </summary>
    public class Reconnect_oper
    {
        public sbyte site;
        public _PaiOper oper;
        public sbyte pai_val;
        public sbyte hold;
        public sbyte huside;
        public short pai_index;

        // The replay records carry no place in the wall: the tiles leave the wall in its draw
        // order, so the five-byte form counts them. A record starts with its 53 deal entries
        // (FAPAI_2 with hold 0); each later draw is FAPAI_2 with its reason in hold.
        static short wallNext = 0;
        static bool lastWasDeal = false;

        public Reconnect_oper(sbyte site, byte oper, sbyte pai_val, sbyte hold, sbyte huside)
        {
            this.site = site;
            this.oper = (_PaiOper)oper;
            this.pai_val = pai_val;
            this.hold = hold;
            this.huside = huside;
            this.pai_index = -1;

            bool deal = this.oper == _PaiOper.FAPAI_2 && hold == 0;
            // The first deal entry after anything else, or after a whole deal, starts a new wall.
            if (deal && (!lastWasDeal || wallNext >= 53))
            {
                wallNext = 0;
            }
            lastWasDeal = deal;
            if (this.oper == _PaiOper.FAPAI_2)
            {
                this.pai_index = wallNext;
                wallNext++;
            }
        }

        public Reconnect_oper(sbyte site, byte oper, sbyte pai_val, sbyte hold, sbyte huside, short pai_index)
        {
            this.site = site;
            this.oper = (_PaiOper)oper;
            this.pai_val = pai_val;
            this.hold = hold;
            this.huside = huside;
            this.pai_index = pai_index;
        }
    }

    /// <summary>
    /// The table as the server sends it on reconnect (G_Reconnect).
    /// </summary>
    public class reConnectData
    {
        public short dijin;
        public int currju;
        public int[] currjifen = new int[Hupai.CNMAXRENNUM];
        public int deskstate;
        public sbyte zhuangsite;
        public sbyte[] saizi = new sbyte[2];
        public List<sbyte> cantPengArr = new List<sbyte>();
        public List<sbyte>[] handsArr = new List<sbyte>[Hupai.CNMAXRENNUM] { new List<sbyte>(), new List<sbyte>(), new List<sbyte>(), new List<sbyte>() };
        public List<IndexPai> leftArr = new List<IndexPai>();
        public List<Reconnect_oper> operList = new List<Reconnect_oper>();
        // What I may do now: 0 discard, 1 my own turn's operations, 2 claim the current discard,
        // 3 confirm the deal (4_10), 4 nothing, 60 wait for the next round.
        public int curropt;
    }

    /// <summary>
    /// The end of a hand (G_SetLeft): every seat's hand, each seat's last drawn tile (0 none),
    /// the concealed gangs and the wall's rest.
    /// </summary>
    public class leftPaiData
    {
        public List<sbyte>[] handsPai = new List<sbyte>[Hupai.CNMAXRENNUM] { new List<sbyte>(), new List<sbyte>(), new List<sbyte>(), new List<sbyte>() };
        public sbyte[] zimoPai = new sbyte[Hupai.CNMAXRENNUM];
        public List<sbyte>[] anGangPai = new List<sbyte>[Hupai.CNMAXRENNUM] { new List<sbyte>(), new List<sbyte>(), new List<sbyte>(), new List<sbyte>() };
        public List<IndexPai> deskPai = new List<IndexPai>();
    }

    /// <summary>
    /// The scores of a hand (G_Piaofen): each seat's new score and its change.
    /// </summary>
    public class suanfenData
    {
        public int[] defen = new int[Hupai.CNMAXRENNUM];
        public int[] change = new int[Hupai.CNMAXRENNUM];
    }
}
