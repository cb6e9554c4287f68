/*
 * Drives the in-game table overlay: room labels, clock and battery, the invite, chat and voice
 * buttons, the round-end buttons, the wild-tile badge, a scrolling system notice and the nested
 * waiting-tile panel. Self lazily creates the single instance and calls LoadGame. LoadGame finds
 * each widget by path under TranSelf and subscribes to DeskHelper's player events and
 * VelnetraSDK's tick, so the widget fields are valid only after Self has been read. Show and
 * ShowReplay fill the labels from the live room or from replay arguments and reset the buttons.
 * Desk events and the tick then keep them current.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using System.Collections;

public class Ui_game_Main:UIBase
{
    #region object
	public GameObject btn_menu;
    private GameObject btn_yaoqing;
    private UILabel lb_roomNumber;
    private UILabel lb_dijin;
    private UILabel lb_jushu;
    private UILabel lb_time;
    private UISlider sl_battery;

    private GameObject sp_Ting;
    public hallfrmTingArr ObjHallTingFrm;
    private GameObject sp_Phrase;
    private GameObject sp_Voice;
    private GameObject sp_zhanji;
    private GameObject sp_nextBegin;
    private GameObject sp_nextbg;

    private UILabel lb_bfid;
    private UILabel lb_wanfa;
    private UISprite img_laizi;
    private UILabel lb_Leftnum;
    private GameObject obj_leftnum;
    private Transform centerTrans;

    private GameObject SysNotice;
    private UILabel lb_sysnotice;
    private Sequence noticeSeq = null;
    #endregion
    /// <summary>
    /// Counts tick events since the last battery read and is reset to 0 after each read.
    /// </summary>
    private int tmpTime;
    public Ui_game_Main()
    {
    }
    private static Ui_game_Main self = null;
    /// <summary>
    /// Hides the form only if it already exists. When self is null, nothing is created or loaded.
    /// </summary>
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_Main Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Main();
                self.LoadGame();
            }
            return self;
        }
    }
    /// <summary>
    /// formName is set before base.LoadGame runs. Every FindChild below uses TranSelf, so those
    /// lookups follow the base call.
    /// </summary>
    protected override void LoadGame()
    {
        this.formName = "game_Main";
        base.LoadGame();
        DeskHelper.Self.PlayerChanged += Self_PlayerChanged;
        VelnetraSDK.Self.OnTimeTickCount += Self_OnTimeTickCount;
        ObjHallTingFrm = new hallfrmTingArr(TranSelf.FindChild("root/bottomRightAnchor/sp_Ting/ctingpais"));
        btn_menu = TranSelf.FindChild("root/TopRightAnchor/sp_menu").gameObject;
        UIEventListener.Get(btn_menu).onClick = OnClick_btn_menu;
        btn_yaoqing = TranSelf.FindChild("root/bottomRightAnchor/sp_yaoqing").gameObject;
        UIEventListener.Get(btn_yaoqing).onClick = OnClick_btn_yaoqing;
        lb_roomNumber = TranSelf.FindChild("root/TopLeftAnchor/lb_roomNum").GetComponent<UILabel>();
        lb_dijin = TranSelf.FindChild("root/TopLeftAnchor/lb_difenNum").GetComponent<UILabel>();
        lb_jushu = TranSelf.FindChild("root/TopLeftAnchor/lb_jushuNum").GetComponent<UILabel>();
        lb_time = TranSelf.FindChild("root/TopRightAnchor/lb_time").GetComponent<UILabel>();
        sl_battery = TranSelf.FindChild("root/TopRightAnchor/SliderBattery").GetComponent<UISlider>();
        sp_Ting = TranSelf.FindChild("root/bottomRightAnchor/sp_Ting").gameObject;
        UIEventListener.Get(sp_Ting).onPress = OnPress_sp_Ting;
        // The waiting-tile button stays hidden until ShowSp_Ting is called.
        sp_Ting.SetActive(false);
        sp_Phrase = TranSelf.FindChild("root/bottomRightAnchor/sp_Phrase").gameObject;
        UIEventListener.Get(sp_Phrase).onClick = OnClick_sp_Phrase;
        sp_Voice = TranSelf.FindChild("root/bottomRightAnchor/sp_Voice").gameObject;
        UIEventListener.Get(sp_Voice).onPress = OnPress_sp_Voice;
        UIEventListener.Get(sp_Voice).onDrag = OnDrag_sp_Voice;
        sp_zhanji = TranSelf.FindChild("root/bottomRightAnchor/sp_zhanji").gameObject;
        UIEventListener.Get(sp_zhanji).onClick = OnClick_sp_zhanji;
        sp_zhanji.SetActive(false);
        sp_nextBegin = TranSelf.FindChild("root/bottomRightAnchor/sp_next").gameObject;
        UIEventListener.Get(sp_nextBegin).onClick = OnClick_sp_nextBegin;
        sp_nextBegin.SetActive(false);
        sp_nextbg = TranSelf.FindChild("root/bottomRightAnchor/nextbg").gameObject;
        sp_nextbg.SetActive(false);
        lb_bfid = TranSelf.FindChild("root/TopRightAnchor/lb_bfid").GetComponent<UILabel>();
        lb_wanfa = TranSelf.FindChild("root/TopLeftAnchor/lb_wanfa").GetComponent<UILabel>();
        img_laizi = TranSelf.FindChild("root/TopRightAnchor/lz").GetComponent<UISprite>();
        img_laizi.gameObject.SetActive(false);
        obj_leftnum = TranSelf.FindChild("root/TopRightAnchor/left").gameObject;
        lb_Leftnum = obj_leftnum.GetComponent<UILabel>();
        obj_leftnum.SetActive(false);

        centerTrans = TranSelf.FindChild("root/center");

        SysNotice = TranSelf.FindChild("root/top/bgNotice").gameObject;
        lb_sysnotice = TranSelf.FindChild("root/top/bgNotice/ScrollView/sysNotice").GetComponent<UILabel>();
    }

    //系统推送通知
    public static void ShowNotice(string str)
    {
        // Does nothing unless the form exists and is visible, so a notice sent while the table is
        // hidden is dropped.
        if (self != null) {
            if (self.Visible)
            {
                // Hide first and stop the last notice's scroll, so an empty string just clears any
                // notice that is showing.
                self.SysNotice.SetActive(false);
                if (self.noticeSeq != null)
                {
                    self.noticeSeq.Kill();
                }
                if (string.IsNullOrEmpty(str))
                {
                    return;
                }
                self.lb_sysnotice.text = str;
                //右边到左边
                self.lb_sysnotice.transform.localPosition = new Vector3(320, -2, 0);
                // The label starts at x 320 and scrolls until its right edge passes -320. For
                // example, a 200-wide, 10-character text moves to -520 over 5 + 10*0.5 = 10
                // seconds.
                float moveX = -320 - self.lb_sysnotice.width;
                float animTime = 5 + str.Length * 0.5f;
                self.SysNotice.SetActive(true);
                Sequence seq = DOTween.Sequence();
                self.noticeSeq = seq;
                seq.Append(self.lb_sysnotice.transform.DOLocalMoveX(moveX, animTime).SetEase(Ease.Linear));
                // Hides the bar when the scroll finishes. Killing noticeSeq above also drops this
                // callback for an older notice.
                seq.InsertCallback(animTime, () =>
                {
                    self.SysNotice.SetActive(false);
                });
            }
        }
    }
    //获取手机电量
    private int GetBatteryLevel()
    {
        try
        {
            // Reads the battery percentage from the Linux sysfs file. Any read or parse failure
            // lands in the catch and returns -1, which callers use to hide the battery slider.
            return int.Parse(System.IO.File.ReadAllText("/sys/class/power_supply/battery/capacity"));
        }
        catch (Exception ex)
        {
            Debug.Log("Failed to read battery power; " + ex.Message);

        }
        return -1;
    }

    //显示剩余牌数
    public void ShowLeft(int num)
    {
        // A negative count hides the counter. Zero and above show the number.
        if (num > -1)
        {
            if (!obj_leftnum.activeSelf)
            {
                obj_leftnum.SetActive(true);
            }
            lb_Leftnum.text = num.ToString();
        }
        else
        {
            obj_leftnum.SetActive(false);
        }
    }
    //显示癞子
    public void ShowLaizi(sbyte laizi)
    {
        img_laizi.gameObject.SetActive(true);
        // Sprite names are tile values as text, so value 17 uses sprite "17".
        img_laizi.spriteName = laizi.ToString();
    }
    //显示癞子动画
    public void ShowLaiziAni(sbyte laizi)
    {
        // Starts the badge at the center's world position with scale 0. It grows to 3 over 0.1 to
        // 0.3 s and settles at 2 by 0.4 s. At 1.5 s it moves to local (-45,-145) and shrinks to 1,
        // ending at 2 s.
        ShowLaizi(laizi);
        Transform tran = img_laizi.transform;
        tran.position = centerTrans.position;
        tran.localScale = Vector3.zero;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        seq.Insert(0.1f, tran.DOScale(3, 0.2f));
        seq.Insert(0.3f, tran.DOScale(2, 0.1f));
        seq.Insert(1.5f, tran.DOLocalMove(new Vector3(-45,-145, 0), 0.5f));
        seq.Insert(1.5f, tran.DOScale(1, 0.5f));
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    public void Init()
    {
        // Resets the badge, the remaining-tile counter and the waiting-tile panel for a new hand.
        img_laizi.gameObject.SetActive(false);
        obj_leftnum.SetActive(false);
        ObjHallTingFrm.Show(null, null);
        HideSp_Ting();
    }
    //显示听牌
    private void OnPress_sp_Ting(GameObject go,bool press)
    {
		// Holding the button asks the current game SDK to show the waiting tiles. Releasing it
		// hides the panel by passing null.
		if (press) {
			VelnetraSDK.Self.CurrGameSDK.ShowTingArr();
		} else {
			ObjHallTingFrm.Show (null, null);
		}
    }
    public void ShowSp_Ting()
    {
        sp_Ting.SetActive(true);
    }
    public void HideSp_Ting()
    {
        sp_Ting.SetActive(false);
        ObjHallTingFrm.Show(null, null);
    }
    private void Self_OnTimeTickCount()
    {
        // The clock label is refreshed on every tick.
        lb_time.text = DateTime.Now.ToString("HH:mm");
        tmpTime++;
        // The battery is read on the tick after the counter passes 60. The check is gated on the
        // slider being active, so once a failed read hides the slider, only Set or ShowReplay read
        // the battery again.
        if(sl_battery.gameObject.activeSelf && tmpTime > 60)            // 60秒检测一次电量
        {
            int batteryLevel = GetBatteryLevel();
            if (batteryLevel < 0)
            {
                sl_battery.gameObject.SetActive(false);
            }
            else
            {
                sl_battery.gameObject.SetActive(true);
                sl_battery.value = batteryLevel / 100.0f;
            }
            tmpTime = 0;
        }
    }

    

    public void ShowZhanjiBtn()
    {
		// Cleared first, so a spectator who returns early leaves both round-end buttons hidden
		// when ShowNextOrZhanji runs.
		showNextOrZhanjiRet=0;

		//旁观状态点击聊天框旁观按钮进游戏==没有弹出个性化设置界面
		if(DeskHelper.Self.MySite<0){
			return;
		}
		Ui_game_menu.Self.Hide ();

		showNextOrZhanjiRet=1;

		sp_nextbg.SetActive(true);

		// The two-second wait runs as a coroutine on VelnetraSDK.Self, and afterwards
		// ShowNextOrZhanji reveals the record button.
		VelnetraSDK.Self.StartCoroutine(waitShowZhanji());
    }
	IEnumerator waitShowZhanji(){
		//等2秒显示===大结算时如果点击聊天框===个性化设置界面会覆盖掉牌桌界面
		yield return new WaitForSeconds (2.0f);
		ShowNextOrZhanji ();
	}

    public void ShowNextBeginBtn()
    {
		showNextOrZhanjiRet=0;

		//旁观状态点击聊天框旁观按钮进游戏==没有弹出个性化设置界面
		if(DeskHelper.Self.MySite<0){
			return;
		}
		Ui_game_menu.Self.Hide ();

		// Unlike ShowZhanjiBtn, nothing here reveals the button. It appears only when
		// ShowNextOrZhanji is called.
		showNextOrZhanjiRet=2;

		sp_nextbg.SetActive(true);
    }
	/// <summary>
	/// 0 shows neither round-end button, 1 the record button and 2 the next-round button.
	/// ShowNextOrZhanji maps it onto both buttons at once.
	/// </summary>
	int showNextOrZhanjiRet=0;
	public void ShowNextOrZhanji(){
		sp_zhanji.SetActive (showNextOrZhanjiRet==1 );
		sp_nextBegin.SetActive (showNextOrZhanjiRet==2);
	}

    //战绩按钮
    private void OnClick_sp_zhanji(GameObject go)
    {
        // Opens the game's record view and hides the button together with its backdrop.
        VelnetraSDK.Self.CurrGameSDK.ShowZhanji(false);
        sp_zhanji.SetActive(false);
        sp_nextbg.SetActive(false);
        //前三局的大结算连庄继续-点牌桌战绩按钮不再显示
        GlobalData.Self.SendMainBtnClick(1);
    }

    //下一局按钮
    private void OnClick_sp_nextBegin(GameObject go)
    {
        // Sends currGameMsg's SendMsg_4_1 with true, then hides the next-round button and its
        // backdrop.
        HallMsg.Self.currGameMsg.SendMsg_4_1(true);
        sp_nextBegin.SetActive(false);
        sp_nextbg.SetActive(false);
        GlobalData.Self.SendMainBtnClick(0);
    }
    /// <summary>
    /// 玩家状态改变
    /// </summary>
    /// <param name="site"></param>
    /// <param name="type"></param>
    private void Self_PlayerChanged(sbyte site, Desk_Event type)
    {
        // Only Indesk changes widgets here. The other event types are accepted and ignored.
        switch (type)
        {
            case Desk_Event.Indesk:
                // A seat below 0 marks a spectator, who gets neither phrase nor voice chat.
                if (DeskHelper.Self.MySite < 0)    // 观众
                {
                    sp_Phrase.SetActive(false);
                    sp_Voice.SetActive(false);
                }
                else
                {
                    sp_Phrase.SetActive(true);
                    sp_Voice.SetActive(true);
                }

                // The invite button stays visible until DeskHelper reports every seat filled.
                if (DeskHelper.Self.IsAllHere)
                {
                    btn_yaoqing.SetActive(false);
                }
                else
                {
                    btn_yaoqing.SetActive(true);
                }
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
    /// 说话按钮事件，按下显示说话界面开始录音，抬起则停止录音
    /// </summary>
    /// <param name="go"></param>
    /// <param name="state"></param>
    private void OnPress_sp_Voice(GameObject go, bool state)
    {
        // Forwards the press state, true on press and false on release, to the speak form.
        Ui_game_speak.Self.startSpeak(state);
    }
    private void OnDrag_sp_Voice(GameObject go, Vector2 delta)
    {
        Ui_game_speak.Self.OnDrag_sp_Voice(delta);
    }

    private void OnClick_sp_Phrase(GameObject go)
    {
        Ui_game_Voice.Self.Show();
    }

    /// <summary>
    /// 邀请好友
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_btn_yaoqing(GameObject go)
    {
        // Shares with type 2 and the current room id.
        ShareManage.OnClickShare(2, GlobalData.Self.currBF_id);
    }

    /// <summary>
    /// 菜单按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_btn_menu(GameObject go)
    {
        Ui_game_menu.Self.Show();
        // Hides the menu button while the menu form is open.
        btn_menu.SetActive(false);
    }

    #region 直接影响ui的方法
    public void Set()
    {
        // Reads from GlobalData's current room, which must be set before Show.
        lb_bfid.text = GlobalData.Self.CurrBf_Room.bfid.ToString();
        lb_roomNumber.text = GlobalData.Self.CurrBf_Room.bfpwd.ToString();
        lb_dijin.text = GlobalData.Self.CurrBf_Room.dijin.ToString();
        lb_time.text = DateTime.Now.ToString("HH:mm");
        lb_wanfa.text = DataHelpher.GameWanfaTxt(GlobalData.Self.CurrBf_Room.rule1);
        int batteryLevel_Android = GetBatteryLevel();
        if (batteryLevel_Android < 0)
        {
            sl_battery.gameObject.SetActive(false);
        }
        else
        {
            sl_battery.gameObject.SetActive(true);
            sl_battery.value = batteryLevel_Android / 100.0f;

        }
        // The round counter stays hidden until SetJushu runs, and the in-hand and round-end
        // buttons reset to hidden.
        lb_jushu.gameObject.SetActive(false);
        sp_Ting.SetActive(false);
        sp_Phrase.SetActive(false);
        sp_Voice.SetActive(false);
        sp_zhanji.SetActive(false);
        sp_nextBegin.SetActive(false);
        sp_nextbg.SetActive(false);
        btn_yaoqing.SetActive(true);
    }

    //设置小局局数显示
    public void SetJushu()
    {
        lb_jushu.gameObject.SetActive(true);
        // Renders as current/max, e.g. "3/8".
        lb_jushu.text = GlobalData.Self.CurrBf_Room.currju + "/" + GlobalData.Self.CurrBf_Room.maxju;
    }

    public override void Show()
    {
        // base.Show runs before Set, and the empty notice then clears any scroll left from
        // earlier.
        base.Show();
        Set();
        ShowNotice(string.Empty);
    }
    
    /// <summary>
    /// Fills the labels from the replay's arguments instead of GlobalData. The round count is shown
    /// at once, the invite is hidden, and base.Show runs only after the widgets are set.
    /// </summary>
    public void ShowReplay(int bfid, int bfpwd, Int16 dijin, int currju, int maxju, int wanfa)
    {
         lb_roomNumber.text = bfpwd.ToString();
        lb_dijin.text = dijin.ToString();
        lb_time.text = DateTime.Now.ToString("HH:mm");
        lb_bfid.text = bfid.ToString();
        int batteryLevel_Android = GetBatteryLevel();
        if (batteryLevel_Android < 0)
        {
            sl_battery.gameObject.SetActive(false);
        }
        else
        {
            sl_battery.gameObject.SetActive(true);
            sl_battery.value = batteryLevel_Android / 100.0f;

        }
        lb_jushu.gameObject.SetActive(true);
        lb_jushu.text = currju + "/" + maxju;
        lb_wanfa.text = DataHelpher.GameWanfaTxt(wanfa);
        sp_Ting.SetActive(false);
        sp_Phrase.SetActive(false);
        sp_Voice.SetActive(false);
        sp_zhanji.SetActive(false);
        sp_nextBegin.SetActive(false);
        btn_yaoqing.SetActive(false);
        base.Show();
        ShowNotice(string.Empty);
    }

    public override void Hide()
    {
        base.Hide();
        // Also hides the wild-tile badge, so the next game starts without one until ShowLaizi
        // runs.
        img_laizi.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Panel of up to paiNum (9) tile slots found by child names 0 to 8 under anchor/Grid. Each
    /// slot has a tile sprite, a remaining-count label and a flag, and the constructor starts the
    /// panel hidden.
    /// </summary>
    public class hallfrmTingArr
    {
        public GameObject objSelf;
        public Transform paiRoot;
        public UISprite back;
        public UISprite flg_huAll;
        const int paiNum = 9;
        public UISprite[] paiArr = new UISprite[paiNum];
        public UILabel[] numArr = new UILabel[paiNum];
        public UISprite[] flgArr = new UISprite[paiNum];
        public hallfrmTingArr(Transform t)
        {
            objSelf = t.gameObject;
            paiRoot = t.FindChild("anchor/Grid");
            back = t.FindChild("anchor/bg0").GetComponent<UISprite>();
            flg_huAll=t.FindChild("anchor/Grid/txtall").GetComponent<UISprite>();
            for (int i = 0; i < paiNum; i++)
            {
                paiArr[i] = t.FindChild("anchor/Grid/" + i).GetComponent<UISprite>();
                numArr[i] = t.FindChild("anchor/Grid/" + i + "/num").GetComponent<UILabel>();
                flgArr[i] = t.FindChild("anchor/Grid/" + i + "/flg").GetComponent<UISprite>();
            }
            objSelf.SetActive(false);
        }
        //角色类型无效,显示将要摸到的牌数
        public void Show(List<sbyte> arr, List<sbyte> lzArr = null)
        {
            // A null or empty list hides the panel, which is how callers clear it.
            if (arr == null)
            {
                objSelf.SetActive(false);
                return;
            }
            int len = arr.Count;
            if (len == 0)
            {
                objSelf.SetActive(false);
                return;
            }
            else
            {
                // All slots are disabled first, so tiles from a previous call do not linger.
                foreach (UISprite item in paiArr)
                {
                    item.enabled = false;
                }
                foreach (UILabel item in numArr)
                {
                    item.enabled = false;
                }
                foreach (UISprite item in flgArr)
                {
                    item.enabled = false;
                }
                // More than 24 tiles shows only the all-tiles marker and sizes the panel as for 2
                // slots. t0 is 0.125, giving x 773 and width 290, and no tile slots are enabled.
                if (len > 24)
                {
                    flg_huAll.enabled = true;

                    float t0 = Mathf.InverseLerp(1, paiNum, 2);
                    paiRoot.localPosition = new Vector3(Mathf.Lerp(873, 73, t0), 0, 0);
                    back.width = (int)Mathf.Lerp(190, 990, t0);
                }
                else
                {
                    flg_huAll.enabled = false;
                    // Slides the grid and stretches the background with the count. For example, 5
                    // tiles gives t 0.5, x 473 and width 590. Counts of 9 to 24 clamp to t 1,
                    // giving x 73 and width 990.
                    float t = Mathf.InverseLerp(1, paiNum, len);
                    paiRoot.localPosition = new Vector3(Mathf.Lerp(873, 73, t), 0, 0);
                    back.width = (int)Mathf.Lerp(190, 990, t);
                    // Only the first 9 tiles get a slot, and later ones are not shown.
                    for (int i = 0; i < arr.Count && i < paiNum; i++)
                    {
                        paiArr[i].spriteName = arr[i].ToString();
                        paiArr[i].enabled = true;
                        // Each slot shows how many of that tile remain, as reported by the current
                        // game SDK.
                        numArr[i].text = VelnetraSDK.Self.CurrGameSDK.GetLeftNumByPaiVal(arr[i]).ToString();
                        numArr[i].enabled = true;
                        // Marks a tile that also appears in lzArr. A null lzArr marks none.
                        if (lzArr != null && lzArr.Contains(arr[i]))
                        {
                            flgArr[i].enabled = true;
                        }
                    }
                }
                objSelf.SetActive(true);
            }
        }
        public void Hide()
        {
            objSelf.SetActive(false);
        }
    }
}
