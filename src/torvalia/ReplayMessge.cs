/*
 * Plays back one recorded round of a tile game from its stored bytes. Replayer decodes the bytes
 * into a ReplayData and calls BeginReplay, which sets up the table and UI and starts the run
 * coroutine on ReplaySDK. run is a per-frame state machine: each step sets currRunState to Locked
 * and starts an animation, and that animation sets the state back to oper when it finishes, so
 * steps play one after another. The first 53 operations form the opening deal. The rest play in
 * order, and then hands and leftover tiles are revealed and the end effect is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// Holds the replay cursor and the running scores that the coroutines share.
    /// GlobalData.Self.IsReplay both blocks a second Replayer call and keeps run looping.
    /// </summary>
    public class ReplayMessge :IGameReplay
    {

        /// <summary>
        /// Locked while an animation is in flight. The coroutine that ends it writes oper (or
        /// daopai or end) back, and run reads the value once per frame.
        /// </summary>
        runState currRunState;
        /// <summary>
        /// Index of the next entry in replayData.operList. It is set to 53 after the deal so that
        /// dealt entries are not replayed as operations.
        /// </summary>
        int currOperIdx;
        public string currBfid = string.Empty;
        public int currju;
        public ReplayData replayData;
        public BF_Record currbf_Record;
        /// <summary>
        /// Running per-seat scores shown during playback. They are replaced by the decoded start
        /// scores and then updated in place by laterPiaofen.
        /// </summary>
        int[] currdefen = new int[Hupai.CNMAXRENNUM];
        user_Record[] tmpUserArr;//按位置排序的user
        public ReplayMessge()
        {

        }

        public void Replayer(string callBfid, int callcurrju)
        {
            // A replay already running keeps this call from rebuilding the shared state underneath
            // it.
            if (GlobalData.Self.IsReplay)
                return;

            ReplaySDK.Self.gameObject.SetActive(true);
            currBfid = callBfid;
            currju = callcurrju;
            currbf_Record = GlobalData.Self.CurrRecordArr.arr[callBfid];
            byte[] replayData_byte = GlobalData.Self.CurrRecordArr.arr[callBfid].replayData[callcurrju];
            MessageDate readdata = new MessageDate();
            // The record bytes go into a message buffer so that the Read calls below consume them
            // in sequence.
            readdata.InitMessageHead(1, 1, 4096, 0, 0);
            readdata.WriteDate(replayData_byte);

            replayData = new ReplayData();
            sbyte length;
            // Fields are read strictly in record order: header, four dice, dealer seat, a skipped
            // block, start scores, end scores, operations, leftover tiles and score changes.
            // Reading one field with the wrong width shifts every later value.
            replayData.end_type = readdata.ReadSByte();
            replayData.maxJu = readdata.ReadSByte();

            for (int i = 0; i < 4; i++)
            {
                replayData.saizi[i] = readdata.ReadSByte();
            }
            //庄
            replayData.zhuangsite = readdata.ReadSByte();
            // length is a signed byte that counts the bytes to skip, so zero or a negative value
            // skips nothing.
            length = readdata.ReadSByte();
            for (int i = 0; i < length; i++)
            {
                readdata.ReadSByte();
            }


            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                replayData.beginjifen[i] = readdata.ReadInt32();
            }
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                replayData.endjifen[i] = readdata.ReadInt32();
            }

            // Each operation takes five bytes: seat, operation code, tile value, hold and huside.
            // hold is reused later as a draw kind or as an index into changefenArr.
            short operLen = readdata.ReadInt16();

            for (int i = 0; i < operLen; i++)
            {
                sbyte site = readdata.ReadSByte();
                byte oper = readdata.ReadByte();
                sbyte pai_val = readdata.ReadSByte();
                sbyte hold = readdata.ReadSByte();
                sbyte huside = readdata.ReadSByte();
                replayData.operList.Add(new Reconnect_oper(site, oper, pai_val, hold, huside));
            }
            short leftcount = readdata.ReadInt16();
            for (int i = 0; i < leftcount; i++)
            {
                // Leftover tiles have no owner, hence seat -1. Each one is a tile value followed
                // by a 16-bit index.
                replayData.leftArr.Add(new IndexPai(-1, readdata.ReadSByte(), readdata.ReadInt16()));
            }
            byte changefenCount = readdata.ReadByte();
            for (int i = 0; i < changefenCount; i++)
            {
                int[] changefen = new int[Hupai.CNMAXRENNUM];
                for (int j = 0; j < Hupai.CNMAXRENNUM; j++)
                {
                    // Each seat entry starts with a signed byte that is discarded, and only the
                    // 32-bit score delta is kept.
                    readdata.ReadSByte();
                    changefen[j] = readdata.ReadInt32();
                }
                replayData.changefenArr.Add(changefen);
            }
            // currdefen now refers to the same array as replayData.beginjifen, so later score
            // additions change both.
            currdefen = replayData.beginjifen;//默认分数

            BeginReplay();
        }
        public void BeginReplay()
        {
            GlobalData.Self.IsReplay = true;
            Ui_hall_JoinRoom.StaticHide();
            Ui_hall_main.StaticHide();
            Ui_hall_Record.StaticHide();
            Ui_hall_RecordDetails.StaticHide();


            _EffectHelper.Init();
            DeskHelper.Self.Init();
            Ui_game_Replaypause.Self.Show();
            // The viewer's seat is looked up in the record by login uid, and the table is rotated
            // to that seat's view.
            DeskHelper.Self.MySite = currbf_Record.uarr[GlobalData.Self.LoginUserInfo.uid.ToString()].site;
            GameSDK.Self.G_Init();
            GameSDK.Self.DeskRotate(DeskHelper.Self.MySite, false);

            SoundHelper.Self.CurrSoundValBack = 0.2f;

            SoundHelper.Self.SmoothBackSound(1f, 1f);

            Ui_game_Main.Self.ShowReplay(currbf_Record.bfid, currbf_Record.bfpwd, currbf_Record.dijin, currju, replayData.maxJu, currbf_Record.rule1);

            // Reorders the record's users into an array indexed by seat, because Replay_oper reads
            // tsex from it by operation seat. Two users with the same site leave only the last
            // one.
            tmpUserArr = new user_Record[Hupai.CNMAXRENNUM];
            foreach(var tmpVal in currbf_Record.uarr.Values)
            {
                tmpUserArr[tmpVal.site] = tmpVal;
            }
            Ui_kdd_user.Self.ShowReplay(tmpUserArr, replayData.zhuangsite, replayData.beginjifen);
            // run picks this up on its first pass and starts the deal.
            currRunState = runState.fapai;
            ReplaySDK.Self.StartCoroutine(run());
        }

        IEnumerator run()
        {
            // Loops once per frame until IsReplay is cleared. After the end step the state stays
            // Locked and the loop idles.
            while (GlobalData.Self.IsReplay)
            {
                // While paused, no state is read or changed, so an animation already in flight
                // finishes but the next step waits.
                while (Ui_game_Replaypause.Self.isPause)//暂停
                {
                    yield return 1;
                }
                switch (currRunState)
                {
                    // Nothing happens until the running coroutine releases the state.
                    case runState.Locked:
                        break;
                    case runState.fapai:
                        currRunState = runState.Locked;
                        Replay_Fapai();
                        break;
                    case runState.daopai:
                        currRunState = runState.Locked;
                        ReplaySDK.Self.StartCoroutine(playDaopaiAni());
                        break;
                    case runState.oper:
                        currRunState = runState.Locked;
                        // Once every operation has played, the next pass starts the hand reveal
                        // instead.
                        if (currOperIdx < replayData.operList.Count)
                        {
                            Replay_oper(replayData.operList[currOperIdx]);
                            currOperIdx++;
                        }
                        else
                        {
                            currRunState = runState.daopai;
                        }
                        break;
                    case runState.end:
                        currRunState = runState.Locked;
                        // end_type 1 shows no effect, while 2 and 3 each show their own effect at
                        // seat 0.
                        if (replayData.end_type == 1)
                        {

                        }
                        else if (replayData.end_type == 2)
                        {
                            _EffectHelper.Self.ReplayShowEffect(0, EffectNameIndex.Huang, 3);
                        }
                        else if (replayData.end_type == 3)
                        {
                            _EffectHelper.Self.ReplayShowEffect(0, EffectNameIndex.liu, 3);
                        }
                        break;
                    default:
                        break;
                }
                yield return 1;
            }
        }
        public void Replay_Fapai()
        {
            List<IndexPai> paiArr = new List<IndexPai>();
            // The first 53 operation entries hold the deal, one tile each, in the order
            // playFapaiAni consumes them.
            for (int i = 0; i < 53; i++)
            {
                sbyte playerSite = replayData.operList[i].site;
                sbyte pai_val = replayData.operList[i].pai_val;
                short paiIndex = replayData.operList[i].pai_index;
                paiArr.Add(new IndexPai(playerSite, pai_val, paiIndex));
            }

            _DeskPai.Self.SetSaiziArr(replayData.zhuangsite, replayData.saizi);
            _HandsPai.Self.Replay_SetPlayerHandsPai(replayData.zhuangsite, paiArr);

            ReplaySDK.Self.StartCoroutine(playFapaiAni(paiArr));
        }


        IEnumerator playFapaiAni(List<IndexPai> paiArr)
        {
            float aniDeltaTime = 0.1f;

            yield return new WaitForSeconds(1f);
            Desk.Self.deskAni.Play();
            SoundHelper.Self.PlaySound("begin", 3, 1, 1.5f);
            yield return new WaitForSeconds(0.5f);//打骰子动画0.5秒左右开始

            _DeskPai.Self.Show();

            Desk.Self.HideGlass();

            yield return new WaitForSeconds(1.5f);

            Desk.Self.ReplayPlaySaizi(replayData.saizi[0], replayData.saizi[1], 1.3f);

            yield return new WaitForSeconds(2f);//开始发牌

            // Dealing walks paiArr in order, starting at the dealer seat. With four seats, the
            // three rounds hand out 4 tiles each (indices 0 to 47), and after 12 steps the seat
            // wraps back to the dealer.
            short nowPaiIdx = 0;
            sbyte nowPlayerIndex = replayData.zhuangsite;
            //发前12张牌
            for (int round = 0; round < 3; round++)
            {

                //四家各派4张
                for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
                {
                    //写入自己的牌库
                    int fapaiNum = 0;
                    while (fapaiNum < 4)
                    {
                        _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                        nowPaiIdx++;
                        fapaiNum++;
                    }
                    _HandsPai.Self.RePlay_Fapai(nowPlayerIndex, round * 4 + 1, 4);

                    nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);

                    yield return new WaitForSeconds(aniDeltaTime);
                }
            }
            // Indices 48 and 52 are dealt together: the owner of 48 gets hand slot 13 and the
            // owner of 52 gets slot 0. nowPaiIdx then moves only to 49, so indices 49, 50 and 51
            // go to the next three seats below, which uses exactly 53 entries.
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx + 4].paiIndex);

            //写入自己的牌库
            _HandsPai.Self.RePlay_Fapai(paiArr[nowPaiIdx].playerSite, 13, 1);
            _HandsPai.Self.RePlay_Fapai(paiArr[nowPaiIdx + 4].playerSite, 0, 1);

            nowPaiIdx++;
            nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);

            yield return new WaitForSeconds(aniDeltaTime);

            for (int i = 0; i < 3; i++)
            {
                _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                nowPaiIdx++;
                //写入自己的牌库
                _HandsPai.Self.RePlay_Fapai(nowPlayerIndex, 13, 1);
                nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);

                yield return new WaitForSeconds(aniDeltaTime);
            }

            yield return new WaitForSeconds(0.5f);
            Desk.Self.ShowGlass();
            //每家自己的牌理好

            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                _HandsPai.Self.RePlay_SortHandsPai(i);
            }
            
            _DeskPai.Self.Hide();
            // If LaiziArr already holds values, the first one is announced before the hands are
            // marked.
            if (DeskData.Self.LaiziArr.Count > 0)
            {
                yield return new WaitForSeconds(0.1f);
                Ui_game_Main.Self.ShowLaiziAni(DeskData.Self.LaiziArr[0]);
                yield return new WaitForSeconds(2f);
                _HandsPai.Self.SetLaizi(DeskData.Self.LaiziArr);
            }

            // Skips the deal entries and hands control to run for the remaining operations.
            currOperIdx = 53;
            currRunState = runState.oper;
        }
        /// <summary>
        /// Started for FANLAIZI. It releases the state for that operation, because the switch in
        /// Replay_oper leaves it Locked.
        /// </summary>
        IEnumerator playlzAni(sbyte laizi)
        {
            Ui_game_Main.Self.ShowLaiziAni(laizi);

            yield return new WaitForSeconds(1.5f);
            _HandsPai.Self.SetLaizi(DeskData.Self.LaiziArr);

            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                _HandsPai.Self.RePlay_SortHandsPai(i);
            }
            currRunState = runState.oper;
        }
        public void Replay_oper(Reconnect_oper tmpoper)
        {
            // Draw entries take their own path through G_Qipai and play no operation sound.
            if (tmpoper.oper == _PaiOper.FAPAI_2)//起牌、补花、保留花的规律
            {
                G_Qipai(tmpoper);
                return;
            }
            DeskData.Self.CurrPaiVal = tmpoper.pai_val;
            Desk.Self.ShowOperLight(tmpoper.site);
            Ui_kdd_user.Self.ShowOperLight(tmpoper.site);
            // The tile is added to LaiziArr before playlzAni reads the list to mark hands.
            if (tmpoper.oper == _PaiOper.FANLAIZI)
            {
                DeskData.Self.LaiziArr.Add(tmpoper.pai_val);
                ReplaySDK.Self.StartCoroutine(playlzAni(tmpoper.pai_val));
            }
            else
            {
                _SoundHelper.Self.Replay_PlayOper(tmpUserArr[tmpoper.site].tsex, tmpoper.oper, tmpoper.pai_val);
            }
            
            // Every branch must eventually set currRunState back to oper, either right here or at
            // the end of the coroutine it starts. Otherwise run stays Locked and playback stops.
            switch (tmpoper.oper)
            {
                case _PaiOper.CHUPAI:
                    ReplaySDK.Self.StartCoroutine(playDapaiAni(tmpoper.site, tmpoper.pai_val, false));
                    break;
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    ReplaySDK.Self.StartCoroutine(playOperAni(tmpoper.site, tmpoper.oper, tmpoper.pai_val));
                    break;
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    ReplaySDK.Self.StartCoroutine(playLzgangAni(tmpoper.site, tmpoper.oper, tmpoper.pai_val));
                    break;
                case _PaiOper.TING:
                    // Marked before the discard coroutine starts, so that its sort check sees this
                    // seat as ting.
                    DeskData.Self.isTingpai[tmpoper.site] = true;
                    _EffectHelper.Self.ReplayShowOperEffect(tmpoper.site, _PaiOper.TING);
                    ReplaySDK.Self.StartCoroutine(playDapaiAni(tmpoper.site, tmpoper.pai_val, true));
                    break;
                case _PaiOper.HU:
                    _HandsPai.Self.Replay_PlayerHuAni(tmpoper.site, tmpoper.pai_val);
                    _PaiArr.ReColor();
                    _PaiArr.UnLockColor();
                    _EffectHelper.Self.HideCurrDachu();
                    // The hu animation is not awaited, so the state is released right away.
                    currRunState = runState.oper;
                    break;
                case _PaiOper.ZHAHU:
                    _PaiArr.ReColor();
                    currRunState = runState.oper;
                    break;
                case _PaiOper.SUANFEN:
                    // hold is this score change's index into changefenArr.
                    ReplaySDK.Self.StartCoroutine(laterPiaofen(tmpoper.hold));
                    break;
                case _PaiOper.FANLAIZI:
                    break;
                // Codes without an animation release the state immediately.
                default:
                    currRunState = runState.oper;
                    break;
            }
        }

        /// <summary>
        /// turnRound is true only for the TING discard.
        /// </summary>
        public IEnumerator playDapaiAni(sbyte playerSite, sbyte val, bool turnRound)
        {
            DeskData.Self.CurrPaiVal = val;
            _HandsPai.Self.Replay_Chupai(playerSite, val);
            _DachuPai.Self.Replay_Chupai(playerSite, val, turnRound);

            yield return new WaitForSeconds(0.1f);
            // Seats marked in isTingpai are re-sorted with false, and all other seats with true.
            if (!DeskData.Self.isTingpai[playerSite])
            {
                _HandsPai.Self.RePlay_SortHandsPai(playerSite, true);
            }
            else
            {
                _HandsPai.Self.RePlay_SortHandsPai(playerSite, false);
            }
            
            yield return new WaitForSeconds(1f);
            currRunState = runState.oper;
        }

        IEnumerator playOperAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            _EffectHelper.Self.ReplayShowOperEffect(playerSite, oper);
            _HandsPai.Self.RePlay_HideOperPai(playerSite, oper, pai);
            _CpgPai.Self.ShowOper(playerSite, oper, pai, true);
            _HandsPai.Self.RePlay_SortHandsPai(playerSite);
            // For BGANG the shown discard stays, and every other operation here hides it.
            if (oper != _PaiOper.BGANG)
            {
                _DachuPai.Self.Hide();
            }
            yield return new WaitForSeconds(1f);
            currRunState = runState.oper;
        }
        IEnumerator playLzgangAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            _HandsPai.Self.RePlay_HideOperPai(playerSite, oper, pai);
            _BuhuaPai.Self.ShowOper(playerSite, oper, pai);
            _HandsPai.Self.RePlay_SortHandsPai(playerSite);
            yield return new WaitForSeconds(1f);
            currRunState = runState.oper;
        }
        public void G_Qipai(Reconnect_oper tmpoper)
        {
            DeskData.Self.CurrPaiVal = tmpoper.pai_val;
            Desk.Self.ShowOperLight(tmpoper.site);
            Ui_kdd_user.Self.ShowOperLight(tmpoper.site);
            _PaiArr.CurrDachuPai=null;
            // hold is cast to _PaiOper to tell what kind of draw this is.
            ReplaySDK.Self.StartCoroutine(playQipaiAni(tmpoper.site, (_PaiOper)tmpoper.hold, tmpoper.pai_val, tmpoper.pai_index));
        }
        IEnumerator playQipaiAni(sbyte playerSite, _PaiOper oper, sbyte pai, short paiidx)
        {
            //起牌、花牌、保留牌的动画处理
            if (oper == _PaiOper.FAPAI_2)//起牌
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.RePlay_Qipai(playerSite, oper, pai);
            }
            else if(oper==_PaiOper.MGANG|| oper == _PaiOper.BGANG|| oper == _PaiOper.AGANG)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.RePlay_Qipai(playerSite, oper, pai);
            }
            yield return new WaitForSeconds(1f);
            currRunState = runState.oper;
        }
        IEnumerator playDaopaiAni()
        {
            yield return new WaitForSeconds(0.5f);
            // A CurrHuSite of -1 means no winner, so no hand is revealed first and every seat is
            // revealed in the loop below.
            if (DeskData.Self.CurrHuSite > -1)
                _HandsPai.Self.Replay_PlayEnd(DeskData.Self.CurrHuSite, true);

            yield return new WaitForSeconds(0.5f);
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                if (i != DeskData.Self.CurrHuSite)
                {
                    _HandsPai.Self.Replay_PlayEnd(i);
                }
            }
            yield return new WaitForSeconds(0.5f);
            // Leftover tiles are laid out around the table starting after the winner. For example,
            // winner 2 with four seats gives seats 3, 0, 1, 2 and so on. With no winner (-1) the
            // layout starts at seat 0, and one frame passes each time the seat wraps to 0.
            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % Hupai.CNMAXRENNUM);
            foreach (IndexPai item in replayData.leftArr)
            {
                _DachuPai.Self.PlayEnd(currsite, item.paiVal);
                currsite = (sbyte)((currsite + 1) % Hupai.CNMAXRENNUM);
                if (currsite == 0)
                    yield return 0;
            }
            yield return new WaitForSeconds(1f);
            currRunState = runState.end;
        }
        IEnumerator laterPiaofen(sbyte piaofenidx)
        {
            // changefen holds one delta per seat, and adding it keeps the running total that
            // ShowReplay displays. For example, 1000 plus -200 shows as 800.
            int[] changefen = replayData.changefenArr[piaofenidx];
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                currdefen[i] += changefen[i];
            }
            SoundHelper.Self.PlaySound("getcoin2", 3, 1, 1.5f);
            Ui_kdd_user.Self.ShowReplay(tmpUserArr, replayData.zhuangsite, currdefen);

            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                Ui_kdd_user.Self.ShowPiaofen(i, changefen[i]);
            }
            yield return new WaitForSeconds(1f);
            currRunState = runState.oper;
        }


    }

    public enum runState
    {
        Locked,  //禁止
        fapai,      //发牌
        oper,       //处理
        end,        //结束
        /// <summary>
        /// Entered when operList runs out, and playDaopaiAni then moves on to end.
        /// </summary>
        daopai,
    }
    public class ReplayData
    {
        public sbyte end_type;
        public sbyte maxJu;
        /// <summary>
        /// Four dice values are read, but only the first two go to the dice animation.
        /// </summary>
        public sbyte[] saizi = new sbyte[4];
        public int[] beginjifen = new int[Hupai.CNMAXRENNUM];
        public int[] endjifen = new int[Hupai.CNMAXRENNUM];
        public sbyte zhuangsite = -1;
        public List<sbyte>[] handsArr = new List<sbyte>[Hupai.CNMAXRENNUM];
        public List<int[]> changefenArr = new List<int[]>();
        public List<Reconnect_oper> operList = new List<Reconnect_oper>();
        public List<IndexPai> leftArr = new List<IndexPai>();
        public ReplayData()
        {

        }
    }

}
