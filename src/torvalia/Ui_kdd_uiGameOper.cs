/*
 * Drives a six-button operation panel (PENG, gang, HU, TING and GUO at indexes 1 to 5) plus two
 * sub-panels: frmTingArr, which lists the values that can still win, and frmSelect, which picks
 * one of several gang candidates. Self creates the single instance on first use and runs LoadGame
 * once; StaticHide and Init do nothing until that has happened. ShowOper starts the showoper
 * coroutine on VelnetraSDK. That coroutine reads GameSDK.Self.GetPlayerCanOper(), waits out any
 * pending hu query, and then either shows and lays out the matching buttons or sends GUO by
 * itself. Clicks and frmSelect tile picks return the chosen _PlayerOper through
 * GameSDK.Self.G_OperRet, and state is shared through DeskData.Self flags such as TingPaiOper,
 * FlgTingOperIng and CantPengArr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace torvalia
{
    public class Ui_kdd_uiGameOper : UIBase
    {
        public Ui_kdd_uiGameOper() { }

        /// <summary>
        /// Single instance behind Self; it stays null until Self is first read, so the static
        /// helpers can check it without creating the panel.
        /// </summary>
        private static Ui_kdd_uiGameOper self = null;

        /// <summary>
        /// Hides the panel only if it already exists, so calling this never builds the UI as a side
        /// effect.
        /// </summary>
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_kdd_uiGameOper Self
        {
            get
            {
                // Lazy creation: the constructor does nothing, and LoadGame runs right after it,
                // exactly once per instance.
                if (self == null)
                {
                    self = new Ui_kdd_uiGameOper(); self.LoadGame();
                }
                return self;
            }
        }
        /// <summary>
        /// Button count; children "0" to "5" under left/btns/Grid map to index 0, PENG 1, gang 2,
        /// HU 3, TING 4 and GUO 5.
        /// </summary>
        private const int btnNum = 6;
        private GameObject[] objBtns;
        private GameObject operBtnroot;

        frmTingArr ObjTingFrm;
        frmSelect ObjSelectFrm;

        /// <summary>
        /// Binds the button GameObjects and builds both sub-panels; every other member relies on
        /// these fields being set here first.
        /// </summary>
        protected override void LoadGame()
        {

            // formName is set before base.LoadGame is called, and the TranSelf lookups below come
            // only after that call.
            formName = "kdd_uiGameOper";

            base.LoadGame();

            operBtnroot = TranSelf.FindChild("left/btns").gameObject;
            objBtns = new GameObject[btnNum];
            for (int i = 0; i < btnNum; i++)
            {
                // Each button is found by its index as a child name, and the handlers later call
                // int.Parse on that name to recover the index.
                objBtns[i] = TranSelf.FindChild("left/btns/Grid/" + i).gameObject;
                UIEventListener.Get(objBtns[i]).onClick = OnButtonClick;
                UIEventListener.Get(objBtns[i]).onHover = OnButtonHover;
                UIEventListener.Get(objBtns[i]).onPress = OnButtonPress;
            }

            ObjTingFrm = new frmTingArr(TranSelf.FindChild("bottom/ctingpais"));
            ObjSelectFrm = new frmSelect(TranSelf.FindChild("bottom/operpais"));
        }

        /// <summary>
        /// Resets the panel to its empty state by hiding the ting list, the button root and every
        /// button; it does nothing if the instance was never created.
        /// </summary>
        public static void Init()
        {
            if (self != null)
            {
                self.ObjTingFrm.Show(null); //start时隐藏这些按钮
                self.operBtnroot.SetActive(false);
                for (sbyte i = 0; i < btnNum; i++)
                {
                    self.objBtns[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// wantOper is a per-seat bit mask that showoper checks only when no operation is
        /// available, to decide whether to auto-send GUO.
        /// </summary>
        public void ShowOper(sbyte wantOper)
        {
            VelnetraSDK.Self.StartCoroutine(showoper(wantOper));
        }

        /// <summary>
        /// Runs as a coroutine on VelnetraSDK so it can wait across frames for a pending server hu
        /// query.
        /// </summary>
        private IEnumerator showoper(sbyte wantOper)
        {
            // Visibility flags indexed like objBtns; only indexes 0 to 5 are read by the layout
            // loop below.
            bool[] btnShow = new bool[7] { false, false, false, false, false, false, false };
            string sound = "btnChi";

            // The candidate list is read once, before the wait, and the rest of the method decides
            // everything from it.
            List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();

            // Yields one frame at a time until the hu query flag clears.
            while (DeskData.Self.IsAskingServerHu)
            {
                yield return 1;
            }
            // TingPaiOper starts at 1 only when the hand can discard; otherwise the bits below are
            // ORed onto whatever value it already holds.
            if (_HandsPai.Self.CanChupai)
            {
                DeskData.Self.TingPaiOper = 1;
            }

            if (ret.Count > 0)
            {

                foreach (_PlayerOper show in ret)
                {
                    // Every operation kind that is listed also turns on GUO (index 5), so a player
                    // can always decline unless it is hidden again below.
                    switch (show.PaiOper)
                    {
                        case _PaiOper.PENG:
                            btnShow[1] = true;
                            btnShow[5] = true;
                            break;
                        case _PaiOper.MGANG:
                        case _PaiOper.BGANG:
                        case _PaiOper.AGANG:
                            btnShow[2] = true;
                            btnShow[5] = true;
                            break;
                        case _PaiOper.HU:
                            sound = "btnHu";
                            btnShow[3] = true;
                            btnShow[5] = true;
                            break;
                        case _PaiOper.TING:
                            btnShow[4] = true;
                            btnShow[5] = true;
                            // Tiles that allow ting get flagged in the hand as soon as TING is
                            // offered.
                            _HandsPai.Self.SetTingFlagPai();
                            break;
                    }
                }
                // Extra rules apply only while this seat is already in ting.
                if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                {
                    if (btnShow[3])
                    {
                        DeskData.Self.TingPaiOper |= 2; //可胡
                    }
                    if (btnShow[2])
                    {
                        DeskData.Self.TingPaiOper |= 4; //可杠
                    }

                    // For a ting seat that can win, GUO is removed unless rule1 is 2, so in that
                    // room mode the player can still decline.
                    if (btnShow[3] && GlobalData.Self.CurrBf_Room.rule1 != 2)//可以胡， 血战到底继续所有操作按钮都显示
                    {
                        btnShow[5] = false;
                    }
                }

                // Lays out the visible buttons from right to left, starting at x=0 and moving 135
                // units left for each one. Example: PENG plus HU lights 5, 3 and 1, giving GUO
                // x=0, HU x=-135 and PENG x=-270.
                int showCount = 0;

                for (int j = 5; j > -1; j--)
                {
                    if (btnShow[j])
                    {
                        objBtns[j].transform.localPosition = new Vector3(-135 * showCount, 0, 0);
                        showCount++;
                    }
                    // Buttons that are not offered are deactivated in the same pass, so stale
                    // buttons from a previous call do not stay visible.
                    objBtns[j].SetActive(btnShow[j]);
                }

                Show();
                SoundHelper.Self.PlaySound(sound, 3, 1f, 1.5f);
                operBtnroot.SetActive(true);

                // Both sub-panels are closed whenever a fresh button set is shown.
                ObjTingFrm.Show(null); //start时隐藏这些按钮
                ObjSelectFrm.Show(null);
            }
            else
            {
                // No operation is available, so every button is cleared.
                HideAllBtn();

                // The seat bit is 1<<MySite. Example: MySite 2 gives 4, and ShowOper(0x0f) has
                // that bit set, so nothing is sent. With MySite -1 the mask is 0, so GUO is always
                // sent.
                int tmpflg = 0;
                if (DeskHelper.Self.MySite > -1)
                    tmpflg = 1 << DeskHelper.Self.MySite;
                if ((wantOper & tmpflg) == 0)
                {
                    GameSDK.Self.G_OperRet(new _PlayerOper(0, _PaiOper.GUO, 0, 0));
                }

            }

        }

        /// <summary>
        /// The button index comes from the object name, and the candidate list is fetched again so
        /// the reply matches the current server options.
        /// </summary>
        private void OnButtonClick(GameObject btn)
        {
            List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();
            switch (int.Parse(btn.name))
            {
                case 1:// peng
                    // Clears any hover highlight, then sends only the first PENG candidate found.
                    _PaiArr.ReColor();
                    foreach (_PlayerOper oper in ret)
                    {
                        if (oper.PaiOper == _PaiOper.PENG)
                        {
                            GameSDK.Self.G_OperRet(oper);
                            break;
                        }
                    }

                    HideAllBtn();
                    break;
                case 2:// 杠 一杠多选问题.
                    // Collects indexes into ret, not the operations themselves, because frmSelect
                    // maps its tile clicks back through these indexes. LAIZIG and PIZIG count as
                    // gang here, although showoper only lights the gang button for MGANG, BGANG
                    // and AGANG.
                    if (ret.Count > 0) //没有杠选择，有杠单独杠
                    {
                        List<sbyte> gangScreen = new List<sbyte>();
                        for (sbyte j = 0; j < ret.Count; j++)
                        {
                            if (ret[j].PaiOper == _PaiOper.LAIZIG || ret[j].PaiOper == _PaiOper.BGANG ||
                                ret[j].PaiOper == _PaiOper.AGANG || ret[j].PaiOper == _PaiOper.PIZIG ||
                                ret[j].PaiOper == _PaiOper.MGANG)
                            {
                                gangScreen.Add(j);
                            }
                        }

                        // Several gang candidates open the picker and keep GUO visible so the
                        // choice can be cancelled; exactly one is sent at once; none does nothing.
                        if (gangScreen.Count > 1)
                        {
                            showOperSelect(gangScreen, false);
                            HideAllBtnWithoutGUO();
                        }
                        else if (gangScreen.Count == 1)
                        {
                            _PaiArr.ReColor();
                            HideAllBtn();
                            GameSDK.Self.G_OperRet(ret[gangScreen[0]]);
                        }
                    }

                    break;
                // Sends the first HU candidate. If none exists, the only effect is the recolor.
                case 3:// 胡
                    _PaiArr.ReColor();
                    foreach (_PlayerOper oper in ret)
                    {
                        if (oper.PaiOper == _PaiOper.HU)
                        {
                            HideAllBtn();
                            GameSDK.Self.G_OperRet(oper);
                            break;
                        }
                    }
                    break;
                case 4:// 听
                    // TING does not reply to the server here; it marks ting as in progress and
                    // locks the hand, leaving GUO as the way to back out.
                    _PaiArr.ReColor();
                    DeskData.Self.FlgTingOperIng = true;
                    _HandsPai.Self.LockTingPai();
                    HideAllBtnWithoutGUO();
                    break;
                // GUO has three meanings. It can close an open gang picker, cancel an in-progress
                // ting, or actually decline.
                case 5:// 过
                    if (ObjSelectFrm.objSelf.activeSelf)
                    {
                        // Closing the picker and calling ShowOper(0) rebuilds the buttons from the
                        // current candidates; if none remain, that call sends GUO.
                        ObjSelectFrm.Show(null);
                        ShowOper(0);
                    }
                    else if (DeskData.Self.FlgTingOperIng)
                    {
                        DeskData.Self.FlgTingOperIng = false;
                        _HandsPai.Self.UnLockTingPai();
                        _HandsPai.Self.OpenEvents(true);
                        // After cancelling ting, 0x0f covers seats 0 to 3, so showoper will not
                        // send GUO by itself for those seats.
                        ShowOper(0x0f);
                    }
                    else
                    {
                        // When declining, the value of the first PENG candidate goes into
                        // CantPengArr before GUO is sent.
                        foreach (_PlayerOper oper in ret)
                        {
                            if (oper.PaiOper == _PaiOper.PENG)
                            {
                                DeskData.Self.CantPengArr.Add(oper.PaiVal);
                                break;
                            }
                        }
                        GameSDK.Self.G_OperRet(new _PlayerOper(0, _PaiOper.GUO, 0, 0));
                        HideAllBtn();
                    }
                    break;
            }

        }

        /// <summary>
        /// Passes candidate indexes to frmSelect; operchi chooses the three-tile chi layout instead
        /// of the four-tile gang layout.
        /// </summary>
        void showOperSelect(List<sbyte> idx, bool operchi)
        {
            ObjSelectFrm.Show(idx, operchi);
        }
        /// <summary>
        /// 听牌可胡显示.
        /// </summary>
        /// <param name="huList"></param>
        public void ShowTingArr(List<sbyte> huList)
        {
            Show();
            ObjTingFrm.Show(huList);
        }
        public void HideTingArr()
        {
            ObjTingFrm.Hide();
        }


        /// <summary>
        /// 这个函数要调用的话必须重新获取playeroper， 自己调用ret.PaiVal要和断线重连分开
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="val"></param>
        private void OnButtonHover(GameObject btn, bool val)
        {
            int btnnum = int.Parse(btn.name);
            if (val)
            {
                List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();
                switch (btnnum)
                {
                    case 1:// peng

                        if (ret.Count > 0)
                        {
                            foreach (_PlayerOper oper in ret)
                            {
                                if (oper.PaiOper == _PaiOper.PENG)
                                {
                                    _PaiArr.ReColor();
                                    _HandsPai.Self.ActiveOperPai(oper);
                                    break;
                                }
                            }
                        }

                        break;
                    case 2:// 杠 一杠多选问题.

                        if (ret.Count > 0) //没有杠选择，有杠单独杠
                        {
                            // Same gang filter as in OnButtonClick, but it keeps the operations
                            // rather than indexes.
                            List<_PlayerOper> gangScreen = new List<_PlayerOper>();//去除明杠时，出牌界面重复的杠两遍的那张牌
                            foreach (_PlayerOper oper in ret)
                            {
                                if (oper.PaiOper == _PaiOper.LAIZIG || oper.PaiOper == _PaiOper.BGANG ||
                                    oper.PaiOper == _PaiOper.AGANG || oper.PaiOper == _PaiOper.PIZIG ||
                                    oper.PaiOper == _PaiOper.MGANG)
                                {
                                    gangScreen.Add(oper);
                                }
                            }

                            if (gangScreen.Count == 1)
                            {
                                _PaiArr.ReColor();
                                _HandsPai.Self.ActiveOperPai(gangScreen[0]);

                            }
                        }

                        break;
                }
            }
            else
            {
                switch (btnnum)
                {
                    case 0:
                    case 1:
                    case 2:
                        // Removes the highlight; a ting seat then gets its ting coloring back,
                        // because ReColor would otherwise leave it cleared.
                        _PaiArr.ReColor();
                        if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                        {
                            _HandsPai.Self.TingColor();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// For a ting seat, holding any button shows CanHuArr and releasing it hides the list again
        /// through a null argument.
        /// </summary>
        private void OnButtonPress(GameObject btn, bool val)
        {
            if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
            {
                if (val)
                {
                    ShowTingArr(DeskData.Self.CanHuArr);
                }
                else
                {
                    ShowTingArr(null);
                }
            }
        }



        /// <summary>
        /// Used while the picker or the ting choice is open, so GUO stays clickable as the cancel
        /// path.
        /// </summary>
        private void HideAllBtnWithoutGUO()
        {
            for (int j = 0; j < btnNum; j++)
            {
                if (j != 5)
                    objBtns[j].SetActive(false);
            }
        }

        private void HideAllBtn()
        {
            for (int j = 0; j < btnNum; j++)
            {
                objBtns[j].SetActive(false);
            }
        }


        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Hiding the panel also deactivates every button, so the next Show starts with none
        /// visible until showoper lays them out.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            HideAllBtn();
        }

        /// <summary>
        /// Simulates a HU press, but only while the HU button is active.
        /// </summary>
        public void AutoHuClick()
        {
            if (objBtns[3].activeSelf)
                OnButtonClick(objBtns[3]);
        }

        /// <summary>
        /// Fixed row of nine slots showing winning values; each slot has a sprite named by the
        /// value, a label with the remaining count, and a flag for values in LaiziArr.
        /// </summary>
        public class frmTingArr
        {
            private const int paiNum = 9;
            public GameObject objSelf;
            public Transform paiRoot;
            public UISprite back;
            public UISprite flg_huAll;
            public UISprite[] paiArr = new UISprite[paiNum];
            public UILabel[] numArr = new UILabel[paiNum];
            public UISprite[] flgArr = new UISprite[paiNum];
            public frmTingArr(Transform t)
            {
                objSelf = t.gameObject;
                paiRoot = t.FindChild("anchor/Grid");
                back = t.FindChild("anchor/bg0").GetComponent<UISprite>();
                flg_huAll = t.FindChild("anchor/Grid/txtall").GetComponent<UISprite>();
                for (int i = 0; i < paiNum; i++)
                {
                    paiArr[i] = t.FindChild("anchor/Grid/" + i).GetComponent<UISprite>();
                    numArr[i] = t.FindChild("anchor/Grid/" + i + "/num").GetComponent<UILabel>();
                    flgArr[i] = t.FindChild("anchor/Grid/" + i + "/flg").GetComponent<UISprite>();
                }
                // Starts hidden; it appears only through Show with a non-empty list.
                objSelf.SetActive(false);
            }/// <summary>
             /// 听牌可胡牌显示.
             /// </summary>
             /// <param name="arr"></param>
            public void Show(List<sbyte> arr)
            {
                if (arr == null)
                {
                    objSelf.SetActive(false);
                    return;
                }

                // Null and empty lists both just hide the row.
                int num = arr.Count;

                if (num == 0)//没有可胡牌
                {
                    objSelf.SetActive(false);
                    return;
                }

                // All slots are cleared first, so unused slots from a longer previous list
                // disappear.
                foreach (var d in paiArr)
                {
                    d.enabled = false;
                }
                foreach (var d in numArr)
                {
                    d.enabled = false;
                }
                foreach (var d in flgArr)
                {
                    d.enabled = false;
                }
                // More than 24 values shows only the flg_huAll marker, sized as if two slots were
                // used: t=(2-1)/8=0.125, so x=415-50=365 and width=190+100=290.
                if (num > 24)
                {
                    flg_huAll.enabled = true;
                    float t2 = Mathf.InverseLerp(1, paiNum, 2);
                    paiRoot.localPosition = new Vector3(Mathf.Lerp(415, 15, t2), 0, 0);
                    back.width = (int)Mathf.Lerp(190, 990, t2);
                }
                else
                {
                    flg_huAll.enabled = false;
                    // The width grows with count, and InverseLerp clamps to 0..1. Example: 5
                    // values give t=0.5, x=215 and width 590. Any count from 9 to 24 gives t=1,
                    // x=15 and width 990, and only the first nine are drawn.
                    float t2 = Mathf.InverseLerp(1, paiNum, num);
                    paiRoot.localPosition = new Vector3(Mathf.Lerp(415, 15, t2), 0, 0);
                    back.width = (int)Mathf.Lerp(190, 990, t2);

                    for (int i = 0; i < num && i < paiNum; i++)
                    {
                        paiArr[i].spriteName = arr[i].ToString();
                        paiArr[i].enabled = true;
                        numArr[i].text = GameSDK.Self.GetLeftNumByPaiVal(arr[i]).ToString();
                        numArr[i].enabled = true;
                        if (DeskData.Self.LaiziArr.Contains(arr[i]))
                        {
                            flgArr[i].enabled = true;
                        }
                    }

                }
                objSelf.SetActive(true);
            }
            public void Hide()
            {
                objSelf.SetActive(false);
            }

        }

        /// <summary>
        /// Picker with sixteen slots in groups of four, one group per candidate, so it holds up to
        /// four candidates; clicking a tile sends that group's operation.
        /// </summary>
        public class frmSelect
        {
            private const int paiNum = 16;
            public GameObject objSelf;
            public Transform paiRoot;
            public UISprite back;
            public UISprite[] paiArr = new UISprite[paiNum];
            public UISprite[] flgArr = new UISprite[paiNum];
            /// <summary>
            /// Maps each group position to an index in GetPlayerCanOper(); Show replaces it on
            /// every call.
            /// </summary>
            List<sbyte> OperIndex = new List<sbyte>();
            public frmSelect(Transform t)
            {
                objSelf = t.gameObject;
                paiRoot = t.FindChild("anchor/root");
                back = t.FindChild("anchor/bg0").GetComponent<UISprite>();

                for (int i = 0; i < paiNum; i++)
                {
                    GameObject item = t.FindChild("anchor/root/" + i).gameObject;
                    paiArr[i] = item.GetComponent<UISprite>();
                    flgArr[i] = item.transform.FindChild("flg").GetComponent<UISprite>();
                    UIEventListener.Get(item).onClick = paiClick;
                }

                objSelf.SetActive(false);
            }
            void paiClick(GameObject obj)
            {
                // The slot name gives the slot index, and dividing by 4 gives the group. Example:
                // slot "6" is group 1, which sends the candidate at OperIndex[1].
                int index = int.Parse(obj.name);
                int operIndex = index / 4;
                int operListIndex = OperIndex[operIndex];
                _PlayerOper operData = GameSDK.Self.GetPlayerCanOper()[operListIndex];
                // Sends a new _PlayerOper copied from the candidate's Psite, PaiOper and PaiVal,
                // with the last argument set to 0.
                GameSDK.Self.G_OperRet(new _PlayerOper(operData.Psite, operData.PaiOper, operData.PaiVal, 0));
            }
            public void Show(List<sbyte> idx, bool operchi = false)
            {
                if (idx == null)
                {
                    objSelf.SetActive(false);
                    return;
                }
                List<_PlayerOper> showArr = GameSDK.Self.GetPlayerCanOper();
                OperIndex = idx;
                Color32 cYellow = new Color32(255, 255, 0, 255);
                // Resets every slot to white and disabled, so the highlight and the fourth-slot
                // state from an earlier call do not carry over.
                foreach (var d in paiArr)
                {
                    d.color = new Color(1, 1, 1, 1);
                    d.enabled = false;
                }
                foreach (var d in flgArr)
                {
                    d.enabled = false;
                }
                int count = 0;
                // Chi groups show PaiVal, PaiVal+1 and PaiVal+2 with the fourth slot off, and
                // CHI_L, CHI_M or CHI_R paints the left, middle or right tile yellow.
                if (operchi)
                {
                    foreach (var dex in idx)
                    {
                        int paiIndex = count * 4;
                        paiArr[paiIndex].enabled = true;
                        paiArr[paiIndex + 1].enabled = true;
                        paiArr[paiIndex + 2].enabled = true;
                        paiArr[paiIndex + 3].enabled = false;
                        paiArr[paiIndex].spriteName = showArr[dex].PaiVal.ToString();
                        paiArr[paiIndex + 1].spriteName = (showArr[dex].PaiVal + 1).ToString();
                        paiArr[paiIndex + 2].spriteName = (showArr[dex].PaiVal + 2).ToString();
                        if (showArr[dex].PaiOper == _PaiOper.CHI_L)
                        {
                            paiArr[paiIndex].color = cYellow;
                        }
                        else if (showArr[dex].PaiOper == _PaiOper.CHI_M)
                        {
                            paiArr[paiIndex + 1].color = cYellow;
                        }
                        else if (showArr[dex].PaiOper == _PaiOper.CHI_R)
                        {
                            paiArr[paiIndex + 2].color = cYellow;
                        }
                        count++;
                    }
                }
                else
                {
                    // Gang groups enable all four slots. BGANG shows four copies of the value with
                    // the fourth in yellow; AGANG shows sprite "100" three times and the value in
                    // the fourth slot. Both flag tiles whose value is in LaiziArr.
                    foreach (var dex in idx)
                    {
                        int paiIndex = count * 4;
                        paiArr[paiIndex].enabled = true;
                        paiArr[paiIndex + 1].enabled = true;
                        paiArr[paiIndex + 2].enabled = true;
                        paiArr[paiIndex + 3].enabled = true;
                        if (showArr[dex].PaiOper == _PaiOper.BGANG)
                        {
                            for (int n = 0; n < 4; n++)
                            {
                                paiArr[paiIndex + n].spriteName = showArr[dex].PaiVal.ToString();
                                if (DeskData.Self.LaiziArr.Contains(showArr[dex].PaiVal))
                                {
                                    flgArr[paiIndex + n].enabled = true;
                                }
                            }
                            paiArr[paiIndex + 3].color = cYellow;
                        }
                        else if (showArr[dex].PaiOper == _PaiOper.AGANG)
                        {
                            paiArr[paiIndex].spriteName = "100";
                            paiArr[paiIndex + 1].spriteName = "100";
                            paiArr[paiIndex + 2].spriteName = "100";
                            paiArr[paiIndex + 3].spriteName = showArr[dex].PaiVal.ToString();
                            if (DeskData.Self.LaiziArr.Contains(showArr[dex].PaiVal))
                            {
                                flgArr[paiIndex + 3].enabled = true;
                            }
                        }
                        count++;
                    }
                }
                // Layout scales with the number of groups from 1 to 4. Example: 2 groups give
                // t=1/3, x=-50-85=-135 and width 230+163.3, cast to 393.
                float t = Mathf.InverseLerp(1, 4, count);
                paiRoot.localPosition = new Vector3(Mathf.Lerp(-50, -305, t), 0, 0);
                back.width = (int)Mathf.Lerp(230, 720, t);
                objSelf.SetActive(true);
            }
        }
    }
}
