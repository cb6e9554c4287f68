/*
 * Runs the client side of a mahjong table. A lazily created singleton hooks room, login,
 * clock-tick and hand-tile events in LoadGame. It turns server-driven calls (G_Begin, G_Qipai,
 * G_Oper, G_SetLeft, G_Reconnect) into writes to the shared DeskData state, the tile display
 * helpers and the UI panels. Visual sequences run as coroutines started on VelnetraSDK.Self, so
 * state is written at once and the animation follows. Local clicks come in through
 * playerHandsPai_eventsHandsPai and leave as 4_21 messages. G_Init must run before any round call,
 * because it creates the CurrAiPlayer that most paths dereference.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// Single entry point that the rest of the game reaches through Self; it holds the per-round AI
    /// player and the current tile selection.
    /// </summary>
    public class GameSDK : IGameSDK
    {
        /// <summary>
        /// Created by G_Init for the current MySite. It is null until then, and the selection
        /// setter and every round handler dereference it.
        /// </summary>
        public _AiPlayer CurrAiPlayer;
        /// <summary>
        /// Backing field of CurrSelectPai. The touch-end and setting-based paths write it directly,
        /// which skips the highlight and deselect work the setter does.
        /// </summary>
        private Majiang lastSelectPai;

        /// <summary>
        /// Private so that Self is the only way to obtain an instance.
        /// </summary>
        private GameSDK() { }
        //静态字段 
        static GameSDK self = null;
        /// <summary>
        /// Creates the instance on first access. Every subscribed handler and coroutine refers to
        /// this one object.
        /// </summary>
        public static GameSDK Self
        {
            get
            {
                if (self == null)
                { self = new GameSDK(); }
                return self;
            }
        }
        /// <summary>
        /// Calls each helper's static LoadGame first, then subscribes the handlers. Handlers are
        /// added with +=, so every call of this method adds one more subscription per event.
        /// </summary>
        public void LoadGame()
        {
            DeskHelper.LoadGame();
            Desk.LoadGame();
            _BuhuaPai.LoadGame();
            _CpgPai.LoadGame();
            _DachuPai.LoadGame();
            _HandsPai.LoadGame();
            _DeskPai.LoadGame();
            _EffectHelper.LoadGame();

            //把游戏战绩聊托管抄到分享里
            ShareManage.Self.CurrGameShare = Ui_kdd_Zhanji.Self;

            // Hand-tile input (click, hover, leave, touch end) is routed to
            // playerHandsPai_eventsHandsPai, which selects or discards.
            _HandsPai.Self.eventsHandsPai += playerHandsPai_eventsHandsPai;
            // The periodic tick drives the automatic discard and automatic win while the local
            // player is in ting.
            VelnetraSDK.Self.OnTimeTickCount += OnTimeTickCount;

            GlobalData.Self.Event_EnterRoom += event_EnterRoom;
            GlobalData.Self.Event_OutRoom += event_OutRoom;
            DeskHelper.Self.PlayerChanged += event_PlayerChanged;
            GlobalData.Self.Event_OverRoomRequest += event_OverRoomRequest;
            GlobalData.Self.Event_OverRoom += event_OverRoom;
            GlobalData.Self.Event_NextBegin += event_NextBegin;
            GlobalData.Self.Event_IndeskErr += event_IndeskErr;
            GlobalData.Self.Event_Login += Event_Login;
            VelnetraSDK.Self.CurrGameReplay = new ReplayMessge();

            // The login request goes out last, after every handler is attached, so that the reply
            // can reach Event_Login.
            HallMsg.Self.AskLoginGame(GameMsg.Self);
        }

        /// <summary>
        /// When val is 1 during a replay or a running game, the player leaves the room through
        /// event_OutRoom, which also hides the game UI and shows the hall. In every other case only
        /// the game panels are hidden.
        /// </summary>
        private void Event_Login(int val)
        {
            if (val == 1)
            {
                if (GlobalData.Self.IsReplay || DeskHelper.Self.IsGameBegin)
                {
                    event_OutRoom(0);
                    return;
                }
            }
            HideAllGameUI();
        }
        /// <summary>
        /// Hides the shared game panels and then the kdd-specific panels through their static Hide
        /// methods, which work without going through Self.
        /// </summary>
        public void HideAllGameUI()
        {
            Ui_game_Main.StaticHide();
            Ui_game_menu.StaticHide();
            Ui_game_speak.StaticHide();
            Ui_game_UserInfo.StaticHide();
            Ui_game_Replaypause.StaticHide();
            Ui_game_Visitor.StaticHide();
            Ui_game_Voice.StaticHide();

            Ui_kdd_Indesk.StaticHide();
            Ui_kdd_jiesan.StaticHide();
            Ui_kdd_uiGameOper.StaticHide();
            Ui_kdd_user.StaticHide();
            Ui_kdd_Zhanji.StaticHide();
        }
        /// <summary>
        /// Shows the error text as a tip and reopens the in-desk panel so the player can try again.
        /// </summary>
        private void event_IndeskErr(string errVal)
        {
            Ui_hall_Tip.Self.Show(errVal, 1);
            Ui_kdd_Indesk.Self.Show();
        }
        /// <summary>
        /// The next-round button appears only when the server signals it.
        /// </summary>
        private void event_NextBegin(int val)
        {
            Ui_game_Main.Self.ShowNextBeginBtn();
        }
        /// <summary>
        /// Opens the record panel for the current room id. IsSort is passed through unchanged.
        /// </summary>
        public void ShowZhanji(bool IsSort)
        {
            Ui_kdd_Zhanji.Self.Show(GlobalData.Self.currBF_id.ToString(), IsSort);
        }
        /// <summary>
        /// The flag chooses the reaction. 0 only reveals the record button. 1 and 3 show a
        /// two-button tip whose callback hides the tip and sends 3_33 with the room id and 1. 2 and
        /// 4 close the dissolve panel, reveal the record button and show a plain tip. Any other
        /// flag does nothing.
        /// </summary>
        private void event_OverRoom(Msg_3_39 val)
        {
            switch (val.flag)
            {
                case 0:
                    Ui_game_Main.Self.ShowZhanjiBtn();
                    break;
                case 1:
                    Ui_hall_Tip.Self.Show(val.desc, string.Empty, 1, delegate (int btn_val)
                        {
                            Ui_hall_Tip.Self.Hide();
                            HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
                        }, "返回大厅", "取消");
                    break;
                case 2:
                case 4:
                    Ui_kdd_jiesan.Self.Hide();
                    Ui_game_Main.Self.ShowZhanjiBtn();
                    Ui_hall_Tip.Self.Show(val.desc, 1);
                    break;
                case 3:
                    Ui_hall_Tip.Self.Show(val.desc, string.Empty, 1, delegate (int btn_val)
                        {
                            Ui_hall_Tip.Self.Hide();
                            HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
                        }, "返回大厅", "取消");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// opt 0 opens the dissolve-vote panel with the request. Any other value updates the panel
        /// that is already open with the new vote state.
        /// </summary>
        private void event_OverRoomRequest(Msg_3_40 val)
        {
            if (val.opt == 0)
            { Ui_kdd_jiesan.Self.Show(val); }
            else
            { Ui_kdd_jiesan.Self.Set(val); }
        }
        /// <summary>
        /// Only Indesk does any work. When the seat is the local one, the table turns to it with
        /// animation. For any seat, 2_11 is sent with that site. Every other event type falls
        /// through unchanged.
        /// </summary>
        private void event_PlayerChanged(sbyte site, Desk_Event type)
        {
            switch (type)
            {
                case Desk_Event.Indesk:
                    if (site == DeskHelper.Self.MySite)
                    { DeskRotate(site); }
                    HallMsg.Self.send_2_11(site);
                    break;
                case Desk_Event.OutDesk:
                    break;
                case Desk_Event.ReadyState:
                    break;
                case Desk_Event.NetState:
                    break;
                case Desk_Event.Score:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Undoes what event_EnterRoom set up. It leaves the voice channel, clears the replay and
        /// game-begun flags, turns the background music back to 1, hides all game UI and shows the
        /// hall.
        /// </summary>
        private void event_OutRoom(int val)
        {
            Ui_game_speak.Self.LogoutChannel();

            GlobalData.Self.IsReplay = false;
            ReplaySDK.Self.gameObject.SetActive(false);
            DeskHelper.Self.IsGameBegin = false;
            SoundHelper.Self.CurrSoundValBack = 1f;
            SoundHelper.Self.SmoothBackSound(1, 1);
            HideAllGameUI();
            Ui_hall_main.Self.Show();
        }
        /// <summary>
        /// Resets the round state through G_Init before anything else. A spectator (MySite &lt; 0)
        /// snaps the table to CurrViewSite with no animation, and a seated player sees it turn to
        /// their own site. The background music drops to 0.2 while in the room.
        /// </summary>
        private void event_EnterRoom(int val)
        {
            self.G_Init();
            if (DeskHelper.Self.MySite < 0)
            {
                DeskRotate(DeskHelper.Self.CurrViewSite, false);
            }
            else
            {
                DeskRotate(DeskHelper.Self.MySite, true);
            }
            SoundHelper.Self.CurrSoundValBack = 0.2f;
            SoundHelper.Self.SmoothBackSound(1, 1);
            Ui_game_Main.Self.Show();
            Ui_kdd_user.Self.Show();
            Ui_kdd_Indesk.Self.Show();
        }
        /// <summary>
        /// Forwards the speaking marker for the given uid to the user panel.
        /// </summary>
        public void ShowSpeaker(int uid)
        { Ui_kdd_user.Self.ShowSpeaker(uid); }
        public void HideSpeaker()
        { Ui_kdd_user.Self.HideSpeaker(); }
        /// <summary>
        /// Works only for a seated player who is in ting. TingPaiOper equal to exactly 1 with
        /// discarding allowed triggers an automatic discard. Otherwise, bit 2 set, bit 4 clear and
        /// rule1 other than 2 trigger an automatic win click. Example: 2 or 3 wins, 6 does not.
        /// Resetting to 0 makes each trigger fire once.
        /// </summary>
        private void OnTimeTickCount()
        {
            if (DeskHelper.Self.MySite > -1 && DeskData.Self.isTingpai[DeskHelper.Self.MySite])
            {
                if (_HandsPai.Self.CanChupai && DeskData.Self.TingPaiOper == 1)
                {
                    DeskData.Self.TingPaiOper = 0;
                    _HandsPai.Self.AutoChupai();
                    return;
                }
                if ((DeskData.Self.TingPaiOper & 2) == 2 && (DeskData.Self.TingPaiOper & 4) != 4
                    && GlobalData.Self.CurrBf_Room.rule1 != 2)
                {
                    DeskData.Self.TingPaiOper = 0;
                    Ui_kdd_uiGameOper.Self.AutoHuClick();
                }
            }
        }
        /// <summary>
        /// The setter deselects the old tile only while it is still visible, then marks the new
        /// one. It recolors matching tiles in the discard and meld areas and shows ting hints when
        /// the AI player may discard. Setting null only clears the selection. A non-null value
        /// needs CurrAiPlayer.
        /// </summary>
        public Majiang CurrSelectPai
        {
            get { return lastSelectPai; }
            set
            {
                if (lastSelectPai != null && lastSelectPai.Visible)
                { lastSelectPai.IsSelected = false; }
                lastSelectPai = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    _DachuPai.Self.FindPaiChangecol(value.PaiVal);
                    _CpgPai.Self.FindPaiChangecol(value.PaiVal);
                    if (CurrAiPlayer.CanChuPai)
                    { _HandsPai.Self.ShowSelectTingPai(value); }
                }
            }
        }
        /// <summary>
        /// The way codes are 0 for click, 1 for mouse enter, 2 for mouse out and 3 for touch end.
        /// Click and touch end share the discard path below. Hover only highlights and never
        /// changes the stored selection.
        /// </summary>
        private void playerHandsPai_eventsHandsPai(Majiang val, int way)
        {
            switch (way)
            {
                case 0://click
                case 3://touchend
                    if (way == 0)
                    { SoundHelper.Self.PlaySound("mouseClick", 3, 1, 1.5f); }
                    // Two-click mode applies to mouse clicks when the chupai setting is 0. If
                    // discarding is not allowed, the selection is cleared and the CanChupai check
                    // below then sends nothing. If the player is not in ting and clicks a new
                    // tile, it is only selected. A second click on the same tile, or any click
                    // while in ting, falls through and discards.
                    if (GlobalData.Self.settingConfig.chupai == 0 && way == 0)
                    {
                        //第一次点击選中，第二次点击出牌
                        if (!_HandsPai.Self.CanChupai)
                        { CurrSelectPai = null; }
                        else if (!DeskData.Self.isTingpai[DeskHelper.Self.MySite] && val != CurrSelectPai)
                        {
                            //不是选中当前牌，且未听牌时，只是选中当前牌
                            CurrSelectPai = val;
                            return;
                        }
                    }
                    else
                    { lastSelectPai = val; }
                    // This block is reached with the tile chosen. When the player is in ting, bit
                    // 2 of TingPaiOper is set and rule1 is not 2, the tile is refused so that the
                    // automatic win in OnTimeTickCount can take over.
                    if (_HandsPai.Self.CanChupai)
                    {
                        if (DeskData.Self.isTingpai[DeskHelper.Self.MySite] && (DeskData.Self.TingPaiOper & 2) == 2 && GlobalData.Self.CurrBf_Room.rule1 != 2)
                        {
                            //听牌状态下必须胡，不能打牌
                            return;
                        }

                        // A pending ting declaration is used up here. If the tile is in
                        // CanDachuTingDic the discard is sent as TING. Otherwise the locked ting
                        // tiles are released and a plain discard is sent.
                        _PaiOper oper = _PaiOper.CHUPAI;
                        if (DeskData.Self.FlgTingOperIng)
                        {
                            DeskData.Self.FlgTingOperIng = false;
                            if (DeskData.Self.CanDachuTingDic.ContainsKey(val.PaiVal))
                            {
                                oper = _PaiOper.TING;
                            }
                            else
                            { _HandsPai.Self.UnLockTingPai(); }
                        }

                        // A tile value of 0 is reported through httpSendBug, and the message is
                        // still sent afterwards.
                        DeskData.Self.CurrMyDachu = val.PaiVal;
                        if (DeskData.Self.CurrMyDachu == 0)
                        { HallMsg.Self.httpSendBug(new BugData() { id = 77, des = "4-21 pai = 0", ret = string.Empty, url = string.Empty }); }
                        // Only this message reaches the server. The animation below plays at once,
                        // without waiting for the server's echo.
                        GameMsg.Self.SendMsg_4_21(new _PlayerOper(0, oper, val.PaiVal));
                        _HandsPai.Self.HideTingFlagPai();

                        // The local animation plays here, which is why G_Oper skips the CHUPAI and
                        // TING animation for the player's own site. wantOper 15 has no effect,
                        // because playDapaiAni reads it only for other seats.
                        this.playDapaiAni(DeskHelper.Self.MySite, val.PaiVal, oper == _PaiOper.TING, 15);
                    }
                    break;
                // Hover gives the same highlight and ting hints as selecting, but leaves
                // CurrSelectPai as it is.
                case 1://mouse enter
                    SoundHelper.Self.PlaySound("mouseIn", 3, 1, 1.5f);
                    val.IsSelected = true;
                    _DachuPai.Self.FindPaiChangecol(val.PaiVal);
                    _CpgPai.Self.FindPaiChangecol(val.PaiVal);
                    if (CurrAiPlayer.CanChuPai)
                    { _HandsPai.Self.ShowSelectTingPai(val); }
                    break;
                // Leaving a tile clears its mark, restores every tile's color and hides the ting
                // list.
                case 2://mouse out
                    val.IsSelected = false;
                    _PaiArr.ReColor();
                    Ui_kdd_uiGameOper.Self.HideTingArr();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// First resets the effect layer and every tile display (desk wall, hand, discard, meld,
        /// flower), then DeskData, the Desk, the user panel and the main panel. A fresh _AiPlayer
        /// is built for the current MySite, so MySite must be set before this call.
        /// </summary>
        public void G_Init()
        {
            _EffectHelper.Init();

            Ui_kdd_user.Self.HidePiaofen();
            _DeskPai.Self.Init();
            _HandsPai.Self.Init();
            _DachuPai.Self.Init();
            _CpgPai.Self.Init();
            _BuhuaPai.Self.Init();

            DeskData.Self.Init();
            Desk.Self.Init();
            Ui_kdd_user.Self.Init();
            Ui_game_Main.Self.Init();

            CurrAiPlayer = new _AiPlayer(DeskHelper.Self.MySite);
            // Runs after the new AI player exists. Clearing the selection deselects the previous
            // round's tile if it is still visible.
            CurrSelectPai = null;
        }
        /// <summary>
        /// Turns the table root to the angle from GetRotate. The animated path takes one second
        /// with DOTween. A spectator's visitor panel is hidden during the turn. When the turn
        /// completes inside a room (currBF_id &gt; 0), the user panel is rebuilt and the dealer
        /// marked. The path without animation sets localRotation at once.
        /// </summary>
        public void DeskRotate(int toSite, bool isAni = true)
        {
            Vector3 toAng = GetRotate(toSite);
            if (isAni)
            {
                if (DeskHelper.Self.MySite < 0)
                { Ui_game_Visitor.Self.Hide(); }
                GameRunObj.Self.root
                    .DORotate(toAng, 1)
                .OnComplete(() =>
                {
                    if (DeskHelper.Self.MySite < 0 && GlobalData.Self.currBF_id > 0)
                    {
                        Ui_kdd_user.Self.Init();
                        Ui_kdd_user.Self.Show();
                        Ui_kdd_user.Self.SetZhuang(DeskData.Self.CurrZhuangSite);

                        Ui_game_Visitor.Self.Show();
                    }
                });
            }
            else
            { GameRunObj.Self.root.localRotation = Quaternion.Euler(toAng); }
        }
        /// <summary>
        /// Gives one Y angle per site, a quarter turn apart: 0 gives 0, 1 gives -90, 2 gives 180, 3
        /// gives 90. Any other site falls back to 0.
        /// </summary>
        public Vector3 GetRotate(int site)
        {
            switch (site)
            {
                case 0:
                    return Vector3.zero;
                case 1:
                    return new Vector3(0, -90, 0);
                case 2:
                    return new Vector3(0, 180, 0);
                case 3:
                    return new Vector3(0, 90, 0);
                default:
                    return Vector3.zero;
            }
        }
        /// <summary>
        /// Stores the current round number, refreshes the round display, then writes one score per
        /// seat. The array length sets the loop count, so a shorter array leaves the remaining
        /// seats unchanged.
        /// </summary>
        public void G_SetDiJin(int zhuozidijin, int currJu, int[] currJifen)
        {
            GlobalData.Self.CurrBf_Room.currju = currJu;
            Ui_game_Main.Self.SetJushu();
            for (sbyte i = 0; i < currJifen.Length; i++)
            {
                DeskHelper.Self.SetJifen(i, currJifen[i]);
            }
        }
        /// <summary>
        /// Spectators cannot ask. IsAskingServerHu stays true until AskHuCallBack clears it.
        /// </summary>
        public void AskHu(sbyte pai)
        {
            if (DeskHelper.Self.MySite < 0)
            { return; }
            GameMsg.Self.SendMsg_4_22(pai);
            DeskData.Self.IsAskingServerHu = true;
        }
        /// <summary>
        /// Starts a round. G_Init clears the previous round first. A joker value is recorded only
        /// when lzval &gt; 0. The AI player and the hand display receive the dealt tiles at once,
        /// and the deal animation then reveals them over time. CurrGameState becomes 2.
        /// </summary>
        public void G_Begin(sbyte zhuangSite, sbyte[] saizi, List<IndexPai> paiArr, sbyte lzval)
        {
            G_Init();
            Ui_game_Visitor.Self.Show();
            DeskData.Self.CurrZhuangSite = zhuangSite;
            DeskData.Self.SaiziArr = saizi;
            if (lzval > 0)
            { DeskData.Self.LaiziArr.Add(lzval); }
            CurrAiPlayer.Fapai(paiArr);
            Ui_kdd_user.Self.SetZhuang(zhuangSite);
            DeskData.Self.CurrGameState = 2;

            _DeskPai.Self.SetSaiziArr(zhuangSite, saizi);
            _HandsPai.Self.SetPlayerHandsPai(zhuangSite, paiArr);
            VelnetraSDK.Self.StartCoroutine(playFapaiAni(zhuangSite, saizi, paiArr));
        }
        /// <summary>
        /// Handles a player's turn starting, by a draw or by the first discard. The turn timer
        /// resets to 10 and the remaining-tile count and current tile, site and oper are stored.
        /// The discard pointer, TingPaiOper and the selection are cleared. A real draw by the local
        /// player (pai != 0) empties CantPengArr. The visual part runs in playQipaiAni.
        /// </summary>
        public void G_Qipai(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, int leftnum)
        {
            Desk.Self.time = 10;
            DeskData.Self.DeskLeftPai = leftnum;
            DeskData.Self.CurrPaiVal = pai;
            DeskData.Self.CurrPlayerSite = playerSite;
            DeskData.Self.CurrOper = oper;

            _DachuPai.Self.Qipai();
            _PaiArr.CurrDachuPai = null;
            DeskData.Self.TingPaiOper = 0;

            Ui_game_Main.Self.ShowLeft(DeskData.Self.DeskLeftPai);
            CurrSelectPai = null;
            CurrAiPlayer.QiPai(playerSite, pai);
            Desk.Self.ShowOperLight(playerSite);
            Ui_kdd_user.Self.ShowOperLight(playerSite);
            if (playerSite == DeskHelper.Self.MySite && pai != 0)
            { DeskData.Self.CantPengArr.Clear(); }
            VelnetraSDK.Self.StartCoroutine(playQipaiAni(playerSite, oper, pai, paiIdx));
        }
        /// <summary>
        /// Applies an operation the server announced. Shared state is updated, any open operation
        /// panel is closed, the sound plays and the AI player is told, before the per-operation
        /// visuals below.
        /// </summary>
        public void G_Oper(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, sbyte wantOper)
        {
            DeskData.Self.CurrPlayerSite = playerSite;
            DeskData.Self.CurrOper = oper;
            DeskData.Self.CurrPaiVal = pai;
            DeskData.Self.TingPaiOper = 0;
            Desk.Self.time = 10;
            Desk.Self.ShowOperLight(playerSite);
            Ui_kdd_user.Self.ShowOperLight(playerSite);
            if (Ui_kdd_uiGameOper.Self.Visible)
            { Ui_kdd_uiGameOper.Self.Hide(); }
            _SoundHelper.Self.PlayOper(playerSite, oper, pai);
            CurrAiPlayer.Oper();
            switch (oper)
            {
                // The local player's own discard was already animated in
                // playerHandsPai_eventsHandsPai.
                case _PaiOper.CHUPAI:
                    if (playerSite != DeskHelper.Self.MySite)
                    { playDapaiAni(playerSite, pai, false, wantOper); }
                    break;
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    VelnetraSDK.Self.StartCoroutine(playOperAni(playerSite, oper, pai, wantOper));
                    break;
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    VelnetraSDK.Self.StartCoroutine(playLzgangAni(playerSite, oper, pai));
                    break;
                // For the local site, pai must be a key of CanDachuTingDic, because the indexer is
                // used. The winning tiles for that discard are added to CanHuArr, the hand is
                // recolored and input is locked.
                case _PaiOper.TING:
                    DeskData.Self.isTingpai[playerSite] = true;
                    _EffectHelper.Self.ShowOperEffect(playerSite, _PaiOper.TING);
                    if (playerSite != DeskHelper.Self.MySite)
                    { playDapaiAni(playerSite, pai, true, wantOper); }
                    else
                    {
                        DeskData.Self.CanHuArr.AddRange(DeskData.Self.CanDachuTingDic[pai]);
                        _HandsPai.Self.TingColor();
                        _HandsPai.Self.OpenEvents(false);
                        Ui_game_Main.Self.ShowSp_Ting();
                    }
                    break;
                // The effect shown is HU when a discard is on the table and KOU when none is.
                // Afterwards every tile color is restored and unlocked.
                case _PaiOper.HU:
                    if (_PaiArr.CurrDachuPai != null)
                    { _EffectHelper.Self.ShowOperEffect(playerSite, _PaiOper.HU); }
                    else
                    { _EffectHelper.Self.ShowOperEffect(playerSite, _PaiOper.KOU); }
                    _HandsPai.Self.PlayerHuAni(playerSite, pai);
                    _PaiArr.ReColor();
                    _PaiArr.UnLockColor();
                    _EffectHelper.Self.HideCurrDachu();
                    break;
                case _PaiOper.ZHAHU:
                    _PaiArr.ReColor();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Deal timeline: wait 1 s, start the desk animation and sound, wait 0.5 s, show the wall,
        /// wait 1.5 s, roll the dice (saizi needs at least two entries), wait 2 s. Three rounds
        /// follow in which each seat, from the dealer onward, takes four wall tiles into hand slots
        /// round*4+1 with 0.1 s between seats.
        /// </summary>
        IEnumerator playFapaiAni(sbyte zhuangSite, sbyte[] saizi, List<IndexPai> paiArr)
        {
            float aniDeltaTime = 0.1f;
            yield return new WaitForSeconds(1f);
            Desk.Self.deskAni.Play();
            SoundHelper.Self.PlaySound("begin", 3, 1, 1.5f);

            yield return new WaitForSeconds(0.5f);
            _DeskPai.Self.Show();
            Desk.Self.HideGlass();

            yield return new WaitForSeconds(1.5f);
            Desk.Self.PlaySaizi(saizi[0], saizi[1], 1.3f);
            yield return new WaitForSeconds(2f);

            short nowPaiIdx = 0;
            sbyte nowPlayerIndex = zhuangSite;
            // After these loops nowPaiIdx is 12 × CNMAXRENNUM, and nowPlayerIndex has gone around
            // a whole number of times back to the dealer.
            for (int round = 0; round < 3; round++)
            {
                for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
                {
                    for (int fapaiNum = 0; fapaiNum < 4; fapaiNum++)
                    {
                        _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                        nowPaiIdx++;
                    }
                    _HandsPai.Self.Fapai(nowPlayerIndex, round * 4 + 1, 4);
                    nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);
                    yield return new WaitForSeconds(aniDeltaTime);
                }
            }

            // With n = nowPaiIdx, tile n goes to slot 13 of its owner and tile n+4 to slot 0 of
            // its owner. n then advances by only one. The loop below uses n+1 to n+3 for slot 13
            // of the next three seats after the dealer, so n to n+4 are all dealt.
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx + 4].paiIndex);
            _HandsPai.Self.Fapai(paiArr[nowPaiIdx].playerSite, 13, 1);
            _HandsPai.Self.Fapai(paiArr[nowPaiIdx + 4].playerSite, 0, 1);
            nowPaiIdx++;
            nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);
            zhuangSite = (sbyte)((zhuangSite + 1) % Hupai.CNMAXRENNUM);
            yield return new WaitForSeconds(aniDeltaTime);

            for (int i = 0; i < 3; i++)
            {
                _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                nowPaiIdx++;
                _HandsPai.Self.Fapai(nowPlayerIndex, 13, 1);
                nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % Hupai.CNMAXRENNUM);
                yield return new WaitForSeconds(aniDeltaTime);
            }

            // The wall is hidden once the deal ends. Any joker is shown through its animation and
            // marked in hands 2 s later. Only a seated player sorts their hand and sends 4_10,
            // after all animation is done.
            yield return new WaitForSeconds(0.5f);
            Desk.Self.ShowGlass();
            _DeskPai.Self.Hide();
            if (DeskData.Self.LaiziArr.Count > 0)
            {
                yield return new WaitForSeconds(0.1f);
                Ui_game_Main.Self.ShowLaiziAni(DeskData.Self.LaiziArr[0]);
                yield return new WaitForSeconds(2f);
                _HandsPai.Self.SetLaizi(DeskData.Self.LaiziArr);
            }
            if (DeskHelper.Self.MySite > -1)
            {
                _HandsPai.Self.SortHandsPai(DeskHelper.Self.MySite, true);
                GameMsg.Self.SendMsg_4_10();
            }
        }
        /// <summary>
        /// DAPAI_FIR, the first discard with no draw, checks own options with 0 and opens input for
        /// every site. FAPAI_2 takes the wall tile at paiidx into the hand. Gang replacement draws
        /// do the same, but the local input stays closed for 0.3 s before the check and 0.2 s after
        /// the panel appears.
        /// </summary>
        IEnumerator playQipaiAni(sbyte playerSite, _PaiOper oper, sbyte pai, short paiidx)
        {
            if (oper == _PaiOper.DAPAI_FIR)
            {
                if (playerSite == DeskHelper.Self.MySite)
                {
                    CurrAiPlayer.CheckOperSelf(0);
                    Ui_kdd_uiGameOper.Self.ShowOper(15);
                }
                _HandsPai.Self.OpenEvents(true);
            }
            else if (oper == _PaiOper.FAPAI_2)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.Qipai(playerSite, oper, pai);

                if (playerSite == DeskHelper.Self.MySite)
                {
                    CurrAiPlayer.CheckOperSelf(pai);
                    Ui_kdd_uiGameOper.Self.ShowOper(15);
                    _HandsPai.Self.OpenEvents(true);
                }
            }
            else if (oper == _PaiOper.MGANG || oper == _PaiOper.BGANG || oper == _PaiOper.AGANG)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.Qipai(playerSite, oper, pai);

                if (playerSite == DeskHelper.Self.MySite)
                {
                    _HandsPai.Self.OpenEvents(false);
                    yield return new WaitForSeconds(0.3f);
                    CurrAiPlayer.CheckOperSelf(pai);
                    Ui_kdd_uiGameOper.Self.ShowOper(15);
                    yield return new WaitForSeconds(0.2f);
                    _HandsPai.Self.OpenEvents(true);
                }
            }
        }
        /// <summary>
        /// Moves the tile from hand to discard area. turnRound is passed to the discard display and
        /// is true for TING. Hands not in ting are sorted with true for other seats and false for
        /// the local one, and hands in ting always with false.
        /// </summary>
        private void playDapaiAni(sbyte playerSite, sbyte val, bool turnRound, sbyte wantOper)
        {
            DeskData.Self.CurrPaiVal = val;

            _HandsPai.Self.Chupai(playerSite, val);
            _DachuPai.Self.Chupai(playerSite, val, turnRound);
            if (!DeskData.Self.isTingpai[playerSite])
            { _HandsPai.Self.SortHandsPai(playerSite, !(playerSite == DeskHelper.Self.MySite)); }
            else
            { _HandsPai.Self.SortHandsPai(playerSite, false); }
            // For another seat's discard, a seated player is offered responses only when their bit
            // in wantOper is clear. Example: MySite 2 gives myFlag 4, so wantOper 5 shows nothing
            // and wantOper 3 shows the panel. A TING discard is checked with 0 instead of the
            // tile.
            if (playerSite != DeskHelper.Self.MySite && DeskHelper.Self.MySite > -1)
            {
                int myFlag = 0;
                if (DeskHelper.Self.MySite > -1)
                { myFlag = 1 << DeskHelper.Self.MySite; }
                if ((wantOper & myFlag) == 0)
                {
                    if (turnRound)
                    { CurrAiPlayer.CheckOperOther(0); }
                    else
                    { CurrAiPlayer.CheckOperOther(val); }
                    Ui_kdd_uiGameOper.Self.ShowOper(wantOper);
                }
            }
        }
        /// <summary>
        /// Moves the claimed tiles from hand to the meld area and re-sorts. The last discard is
        /// hidden except for BGANG, which takes no discard. yield return 1 waits one frame before
        /// the follow-up checks.
        /// </summary>
        private IEnumerator playOperAni(sbyte playerSite, _PaiOper oper, sbyte pai, sbyte wantOper)
        {
            _EffectHelper.Self.ShowOperEffect(playerSite, oper);
            _HandsPai.Self.HideOperPai(playerSite, oper, pai);
            _CpgPai.Self.ShowOper(playerSite, oper, pai, true);
            _HandsPai.Self.SortHandsPai(playerSite, false);
            if (oper != _PaiOper.BGANG)
            { _DachuPai.Self.Hide(); }

            yield return 1;

            switch (oper)
            {
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                    // After a chi or peng, the local player must discard, so own options are
                    // checked with 0.
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        CurrAiPlayer.CheckOperSelf(0);
                        Ui_kdd_uiGameOper.Self.ShowOper(wantOper);
                    }
                    break;
                // After another seat's BGANG, a seated player whose bit in wantOper is clear is
                // offered responses to the added tile.
                case _PaiOper.BGANG:
                    if (playerSite != DeskHelper.Self.MySite && DeskHelper.Self.MySite > -1)
                    {
                        int tmpflg = 0;
                        if (DeskHelper.Self.MySite > -1)
                        { tmpflg = 1 << DeskHelper.Self.MySite; }
                        if ((wantOper & tmpflg) == 0)
                        {
                            CurrAiPlayer.CheckOperOther(pai);
                            Ui_kdd_uiGameOper.Self.ShowOper(wantOper);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// PIZIG, LAIZIG and BUHUA tiles go from hand to the flower area, not the meld area. One
        /// frame is yielded at the end.
        /// </summary>
        private IEnumerator playLzgangAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            _HandsPai.Self.HideOperPai(playerSite, oper, pai);
            _BuhuaPai.Self.ShowOper(playerSite, oper, pai);
            _HandsPai.Self.SortHandsPai(playerSite, false);
            yield return 1;
        }
        /// <summary>
        /// Any ret other than 1 removes every HU entry from the offered operations. The loop runs
        /// backwards so RemoveAt does not skip entries. The pending-ask flag is cleared in both
        /// cases.
        /// </summary>
        public void AskHuCallBack(sbyte ret, long hutype0 = 0, long hutype1 = 0, long hutype2 = 0)
        {
            bool flg = false;
            if (ret != 1)
            { flg = true; }
            if (flg)
            {
                //remove winning action
                for (int j = CurrAiPlayer.AllCanOper.Count - 1; j > -1; j--)
                {
                    if (CurrAiPlayer.AllCanOper[j].PaiOper == _PaiOper.HU)
                    { CurrAiPlayer.AllCanOper.RemoveAt(j); }
                }
            }
            DeskData.Self.IsAskingServerHu = false;
        }
        /// <summary>
        /// Sends the action chosen on the operation panel. Spectators return at once. GUO is sent
        /// only when it is another seat's turn, so passing on one's own turn sends nothing. TING
        /// clears the local ting flag before sending, and G_Oper sets it again when the server
        /// announces it.
        /// </summary>
        public void G_OperRet(_PlayerOper oper)
        {
            if (DeskHelper.Self.MySite < 0)
            { return; }
            switch (oper.PaiOper)
            {
                case _PaiOper.CHUPAI:
                    _HandsPai.Self.HideTingFlagPai();
                    DeskData.Self.CurrMyDachu = oper.PaiVal;
                    if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                    { Ui_game_Main.Self.ShowSp_Ting(); }
                    GameMsg.Self.SendMsg_4_21(oper);
                    break;
                case _PaiOper.GUO:
                    if (DeskData.Self.CurrPlayerSite != DeskHelper.Self.MySite)
                    {
                        _HandsPai.Self.HideTingFlagPai();
                        GameMsg.Self.SendMsg_4_21(oper);
                    }
                    break;
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                case _PaiOper.HU:
                    GameMsg.Self.SendMsg_4_21(oper);
                    break;
                case _PaiOper.TING:
                    DeskData.Self.isTingpai[DeskHelper.Self.MySite] = false;
                    _HandsPai.Self.HideTingFlagPai();
                    GameMsg.Self.SendMsg_4_21(oper);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Turns a screen position into a site: the viewer's site (MySite, or CurrViewSite for
        /// spectators) plus index, modulo 4. Example: viewer 2 and index 3 give 1. Viewer 0 or any
        /// other value returns the index unchanged. An index outside 0–3 gives 0 for viewers 1–3.
        /// </summary>
        public sbyte GetSiteByIndex(sbyte index)
        {
            sbyte val = 0;
            sbyte currSite = DeskHelper.Self.MySite;
            if (currSite < 0)
            { currSite = DeskHelper.Self.CurrViewSite; }
            switch (currSite)
            {
                case 1:
                    switch (index)
                    {
                        case 0:
                            val = 1;
                            break;
                        case 1:
                            val = 2;
                            break;
                        case 2:
                            val = 3;
                            break;
                        case 3:
                            val = 0;
                            break;
                        default:
                            break;
                    }
                    break;
                case 2:
                    switch (index)
                    {
                        case 0:
                            val = 2;
                            break;
                        case 1:
                            val = 3;
                            break;
                        case 2:
                            val = 0;
                            break;
                        case 3:
                            val = 1;
                            break;
                        default:
                            break;
                    }
                    break;
                case 3:
                    switch (index)
                    {
                        case 0:
                            val = 3;
                            break;
                        case 1:
                            val = 0;
                            break;
                        case 2:
                            val = 1;
                            break;
                        case 3:
                            val = 2;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    val = index;
                    break;
            }
            return val;
        }
        /// <summary>
        /// The inverse of GetSiteByIndex: (site − viewer + 4) mod 4. Example: viewer 3 and site 0
        /// give 1. For viewer 0 or any other value, site equals index. A site outside 0–3 gives 0
        /// for viewers 1–3.
        /// </summary>
        public sbyte GetIndexBySite(sbyte playerSite)
        {
            sbyte index = 0;
            sbyte currSite = DeskHelper.Self.MySite;
            if (currSite < 0)
            { currSite = DeskHelper.Self.CurrViewSite; }
            switch (currSite)
            {
                case 1:
                    switch (playerSite)
                    {
                        case 0:
                            index = 3;
                            break;
                        case 1:
                            index = 0;
                            break;
                        case 2:
                            index = 1;
                            break;
                        case 3:
                            index = 2;
                            break;
                        default:
                            break;
                    }
                    break;
                case 2:
                    switch (playerSite)
                    {
                        case 0:
                            index = 2;
                            break;
                        case 1:
                            index = 3;
                            break;
                        case 2:
                            index = 0;
                            break;
                        case 3:
                            index = 1;
                            break;
                        default:
                            break;
                    }
                    break;
                case 3:
                    switch (playerSite)
                    {
                        case 0:
                            index = 1;
                            break;
                        case 1:
                            index = 2;
                            break;
                        case 2:
                            index = 3;
                            break;
                        case 3:
                            index = 0;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    index = playerSite;
                    break;
            }
            return index;
        }
        public List<_PlayerOper> GetPlayerCanOper()
        {
            return CurrAiPlayer.AllCanOper;
        }
        /// <summary>
        /// Shows the winning tiles in CanHuArr next to the jokers in LaiziArr.
        /// </summary>
        public void ShowTingArr()
        {
            Ui_game_Main.Self.ObjHallTingFrm.Show(DeskData.Self.CanHuArr, DeskData.Self.LaiziArr);
        }
        /// <summary>
        /// Counts unseen copies as 4 minus the copies in the player's own hand and the copies shown
        /// on the desk, never below 0. Example: 1 in hand and 2 shown leave 1. Both arrays are
        /// indexed by tile value.
        /// </summary>
        public sbyte GetLeftNumByPaiVal(sbyte paiVal)
        {
            sbyte shouNum = CurrAiPlayer.HandsPai[paiVal];
            sbyte qipaiNum = DeskData.Self.CurrDeskShow[paiVal];
            int left = 4 - (shouNum + qipaiNum);
            if (left > 0)
            { return (sbyte)left; }
            return 0;
        }
        /// <summary>
        /// The score change is shown after a 2 s delay.
        /// </summary>
        public void G_Piaofen(suanfenData data)
        {
            VelnetraSDK.Self.StartCoroutine(laterPiaofen(data));
        }
        /// <summary>
        /// Writes each seat's new total from defen and shows the change from change. Both arrays
        /// need at least CNMAXRENNUM entries.
        /// </summary>
        private IEnumerator laterPiaofen(suanfenData data)
        {
            yield return new WaitForSeconds(2);
            SoundHelper.Self.PlaySound("getcoin2", 3, 1, 1.5f);
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                DeskHelper.Self.SetJifen(i, data.defen[i]);
                Ui_kdd_user.Self.ShowPiaofen(i, data.change[i]);
            }
        }
        /// <summary>
        /// End-of-round reveal. The discard highlight is cleared, then hands, the self-drawn tile
        /// and concealed gangs are shown before the wall remainder is spread out by playDaopaiAni.
        /// </summary>
        public void G_SetLeft(leftPaiData data)
        {
            _EffectHelper.Self.HideCurrDachu();
            _DachuPai.Self.Qipai();

            _HandsPai.Self.SetLeftPai(data.handsPai, data.zimoPai);
            _CpgPai.Self.SetLeftPai(data.anGangPai);
            VelnetraSDK.Self.StartCoroutine(playDaopaiAni(data.deskPai));
        }
        /// <summary>
        /// The version with no delays, used after a reconnect. The winner's hand is revealed with
        /// true and the others with false. Leftover wall tiles go round-robin into the discard
        /// areas, starting after the winner. With CurrHuSite −1 (no winner) they start at seat 0.
        /// </summary>
        private void reDaopai(List<IndexPai> left)
        {
            if (DeskData.Self.CurrHuSite > -1)
            { _HandsPai.Self.PlayEnd(DeskData.Self.CurrHuSite, true); }
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                if (i != DeskData.Self.CurrHuSite)
                { _HandsPai.Self.PlayEnd(i, false); }
            }
            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % Hupai.CNMAXRENNUM);
            foreach (IndexPai item in left)
            {
                _DeskPai.Self.Fapai(item.paiIndex);
                _DachuPai.Self.PlayEnd(currsite, item.paiVal);
                currsite = (sbyte)((currsite + 1) % Hupai.CNMAXRENNUM);
            }
            Ui_game_Main.Self.ShowNextOrZhanji();
        }
        /// <summary>
        /// Same order as reDaopai, with 0.5 s gaps between the winner, the others and the
        /// leftovers. One frame is yielded each time the seat wraps back to 0.
        /// </summary>
        private IEnumerator playDaopaiAni(List<IndexPai> left)
        {
            yield return new WaitForSeconds(0.5f);

            if (DeskData.Self.CurrHuSite > -1)
            { _HandsPai.Self.PlayEnd(DeskData.Self.CurrHuSite, true); }

            yield return new WaitForSeconds(0.5f);
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                if (i != DeskData.Self.CurrHuSite)
                { _HandsPai.Self.PlayEnd(i, false); }
            }
            yield return new WaitForSeconds(0.5f);

            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % Hupai.CNMAXRENNUM);
            foreach (IndexPai item in left)
            {
                _DeskPai.Self.Fapai(item.paiIndex);
                _DachuPai.Self.PlayEnd(currsite, item.paiVal);
                currsite = (sbyte)((currsite + 1) % Hupai.CNMAXRENNUM);
                if (currsite == 0)
                { yield return 0; }
            }

            Ui_game_Main.Self.ShowNextOrZhanji();
        }
        /// <summary>
        /// Only ret 2 shows the Huang effect. Other values do nothing.
        /// </summary>
        public void G_Huangzhuang(sbyte ret, sbyte ani)
        {
            if (ret == 2)
            { _EffectHelper.Self.ShowEffect(0, EffectNameIndex.Huang, 3); }
        }
        /// <summary>
        /// Rebuilds a round after reconnecting. Scores, ready state, dealer, dice and CantPengArr
        /// are restored first. A deskstate from 11 to 54 counts as in play and marks every seat as
        /// begun. The wall is hidden and Fapai is called for indices 0 through 52. A spectator
        /// outside that range stops here.
        /// </summary>
        public void G_Reconnect(reConnectData data)
        {
            G_Init();
            GlobalData.Self.CurrBf_Room.dijin = data.dijin;
            GlobalData.Self.CurrBf_Room.currju = data.currju;
            DeskHelper.Self.IsGameBegin = true;
            Ui_kdd_uiGameOper.Self.Hide();

            Ui_game_Main.Self.SetJushu();
            Ui_game_Visitor.Self.Show();
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                DeskHelper.Self.SetJifen(i, data.currjifen[i]);
            }
            if (data.deskstate > 10 && data.deskstate < 55)
            {
                for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
                {
                    DeskHelper.Self.SetReadyState(i, ReadyState.begin);
                }
            }

            DeskData.Self.CurrZhuangSite = data.zhuangsite;
            Ui_kdd_user.Self.SetZhuang(data.zhuangsite);
            DeskData.Self.SaiziArr = data.saizi;
            _DeskPai.Self.SetSaiziArr(data.zhuangsite, data.saizi);
            DeskData.Self.CantPengArr = data.cantPengArr;

            _DeskPai.Self.Hide();
            DeskData.Self.DeskLeftPai = data.leftArr.Count;
            for (sbyte i = 0; i < 53; i++)
            { _DeskPai.Self.Fapai(i); }

            if ((data.deskstate <= 10 || data.deskstate >= 55) && DeskHelper.Self.MySite < 0)
            { return; }
            Ui_game_Main.Self.ShowLeft(DeskData.Self.DeskLeftPai);

            // The last operation lights its seat, or the dealer's seat when the list is empty. A
            // leading FANLAIZI operation records the joker.
            Reconnect_oper lastoper = null;
            if (data.operList.Count > 0)
            {
                lastoper = data.operList[data.operList.Count - 1];
                Desk.Self.ShowOperLight(lastoper.site);

                Reconnect_oper firstoper = data.operList[0];
                if (firstoper.oper == _PaiOper.FANLAIZI)
                {
                    DeskData.Self.LaiziArr.Add(firstoper.pai_val);
                    Ui_game_Main.Self.ShowLaizi(firstoper.pai_val);
                }
            }
            else
            { Desk.Self.ShowOperLight(data.zhuangsite); }

            if (DeskHelper.Self.MySite > -1)
            { CurrAiPlayer.ReFapai(data.handsArr[DeskHelper.Self.MySite]); }

            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            { _HandsPai.Self.ReFapai(i, data.handsArr[i], lastoper); }

            // The operation list is replayed in order without animation, so CurrDachuPai,
            // CurrHuSite and the ting flags end where the live round left them.
            foreach (var item in data.operList)
            {
                switch (item.oper)
                {
                    case _PaiOper.DAPAI_FIR:
                    case _PaiOper.FAPAI_2:
                        G_ReQipai(item);
                        break;
                    case _PaiOper.CHUPAI:
                    case _PaiOper.CHI_L:
                    case _PaiOper.CHI_M:
                    case _PaiOper.CHI_R:
                    case _PaiOper.PENG:
                    case _PaiOper.MGANG:
                    case _PaiOper.BGANG:
                    case _PaiOper.AGANG:
                    case _PaiOper.PIZIG:
                    case _PaiOper.LAIZIG:
                    case _PaiOper.BUHUA:
                    case _PaiOper.TING:
                    case _PaiOper.HU:
                        G_ReOper(item);
                        break;
                    default:
                        break;
                }
            }

            // When the local player's last operation was their own draw, that tile is kept apart.
            // Example: a last draw of tile 5 decrements noTmpDachuArr[5], so the ting list is
            // worked out from a copy of the hand without it.
            sbyte nodachuPai = 0;
            if (DeskHelper.Self.MySite > -1)
            {
                if (lastoper != null && lastoper.oper == _PaiOper.FAPAI_2 && lastoper.site == DeskHelper.Self.MySite)
                { nodachuPai = lastoper.pai_val; }
                if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                {
                    sbyte[] noTmpDachuArr = new sbyte[46];
                    Array.Copy(CurrAiPlayer.HandsPai, noTmpDachuArr, 46);
                    if (nodachuPai > 0)
                    { noTmpDachuArr[nodachuPai]--; }
                    DeskData.Self.CanHuArr = _MJHelper.Self.GetTingList(noTmpDachuArr);
                    Ui_game_Main.Self.ShowSp_Ting();
                }
            }

            // A finished round, with deskstate outside 11–54, shows the final layout. When the
            // second-last operation is a HU whose site equals hold, its tile fills that seat's
            // slot in huArr.
            if (data.deskstate <= 10 || data.deskstate >= 55)
            {
                //倒牌
                Reconnect_oper item = data.operList.Count > 1 ? data.operList[data.operList.Count - 2] : null;
                sbyte[] huArr = new sbyte[Hupai.CNMAXRENNUM];
                if (item != null && item.oper == _PaiOper.HU && item.site == item.hold)
                { huArr[item.site] = item.pai_val; }
                _HandsPai.Self.SetLeftPai(data.handsArr, huArr);
                _DeskPai.Self.SetLeftPai(data.leftArr);
                reDaopai(data.leftArr);
            }
            //出牌提示
            if (DeskHelper.Self.MySite > -1)
            {
                // curropt gives the local player's pending step. 0 opens input. 1 checks own
                // options on the kept draw and shows the panel with 15. 2 needs CurrDachuPai and
                // checks responses to it. 3 sends 4_10. 4 waits. 60 shows the next-round controls
                // only if the player is not ready.
                switch (data.curropt)
                {
                    case 0:
                        _HandsPai.Self.OpenEvents(true);
                        break;
                    case 1:
                        CurrAiPlayer.CheckOperSelf(nodachuPai);
                        Ui_kdd_uiGameOper.Self.ShowOper(15);
                        _HandsPai.Self.OpenEvents(true);
                        break;
                    case 2:
                        CurrAiPlayer.CheckOperOther(_PaiArr.CurrDachuPai.PaiVal);
                        Ui_kdd_uiGameOper.Self.ShowOper(0);
                        _HandsPai.Self.OpenEvents(true);
                        break;
                    case 3:
                        GameMsg.Self.SendMsg_4_10();
                        break;
                    case 4:
                        break;
                    case 60://等待下一局
                        if (DeskHelper.Self.PlayerArr[DeskHelper.Self.MySite].readyState != ReadyState.ready)
                        {
                            Ui_game_Main.Self.ShowNextBeginBtn();
                            Ui_game_Main.Self.ShowNextOrZhanji();
                        }
                        break;
                }
            }

        }
        /// <summary>
        /// Replays a draw or first discard: CurrOper becomes CTING and the discard pointer is
        /// cleared. The wall tile is removed except for DAPAI_FIR.
        /// </summary>
        public void G_ReQipai(Reconnect_oper reoper)
        {
            DeskData.Self.CurrPlayerSite = reoper.site;
            DeskData.Self.CurrOper = _PaiOper.CTING;
            if (_PaiArr.CurrDachuPai != null)
            { _PaiArr.CurrDachuPai = null; }
            if (reoper.oper != _PaiOper.DAPAI_FIR)
            { _DeskPai.Self.Fapai(reoper.pai_index); }
        }
        /// <summary>
        /// Replays one operation straight into the displays and the AI hand, with no effect or
        /// animation. Chi, peng and MGANG hide the last discard, while BGANG and AGANG do not. HU
        /// records CurrHuSite, which reDaopai then uses. TING marks the seat, and for the local
        /// site it recolors the hand and locks input.
        /// </summary>
        public void G_ReOper(Reconnect_oper reoper)
        {
            DeskData.Self.CurrPlayerSite = reoper.site;
            DeskData.Self.CurrOper = reoper.oper;
            DeskData.Self.CurrPaiVal = reoper.pai_val;
            switch (reoper.oper)
            {
                case _PaiOper.CHUPAI:
                    _DachuPai.Self.ReShowOper(reoper.site, reoper.pai_val, reoper.oper);
                    CurrAiPlayer.ReUpdateHandsPai(reoper);
                    break;
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    _CpgPai.Self.ReShowOper(reoper.site, reoper.pai_val, reoper.oper, reoper.hold);
                    if (reoper.oper != _PaiOper.BGANG && reoper.oper != _PaiOper.AGANG)
                    { _DachuPai.Self.Hide(); }
                    CurrAiPlayer.ReUpdateHandsPai(reoper);
                    break;
                case _PaiOper.HU:
                    DeskData.Self.CurrHuSite = reoper.site;
                    _HandsPai.Self.ReOperHu(reoper.site, reoper.pai_val);
                    _DachuPai.Self.Hide(true);
                    _PaiArr.ReColor();
                    _PaiArr.UnLockColor();
                    _EffectHelper.Self.HideCurrDachu();
                    break;
                case _PaiOper.TING:
                    DeskData.Self.isTingpai[reoper.site] = true;
                    _DachuPai.Self.ReShowOper(reoper.site, reoper.pai_val, reoper.oper);
                    if (reoper.site == DeskHelper.Self.MySite)
                    {
                        _HandsPai.Self.TingColor();
                        _HandsPai.Self.OpenEvents(false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
