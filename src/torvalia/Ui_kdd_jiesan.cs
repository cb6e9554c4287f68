/*
 * Runs the room-dissolution vote panel. It shows who asked to dissolve the room, lets the local
 * player agree or refuse, shows each seat's vote, and counts down until it closes. The singleton
 * is built once through Self, and LoadGame binds the widgets and subscribes the tick handler to
 * VelnetraSDK.Self.OnTimeTickCount. Show(Msg_3_40) starts the countdown and calls Set, and Set can
 * be called again with later messages to refresh the votes. A refusal schedules a delayed close
 * through a coroutine, guarded by flg_needHide, so a later message with opt 0 cancels it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// 申请解散界面
    /// </summary>
    public class Ui_kdd_jiesan : UIBase
    {
        private UILabel lb_details;
        private GameObject btn_ok;
        private GameObject btn_no;
        private GameObject lb_wait;
        private UILabel lb_time;
        private Ui_jiesanPlayerItem[] ui_jiesanPlayerItemArr = new Ui_jiesanPlayerItem[Hupai.CNMAXRENNUM];


        /// <summary>
        /// leftTime counts down only while isDaojishi is true; Show sets it and Hide clears it.
        /// </summary>
        private int leftTime;
        private bool isDaojishi;

        /// <summary>
        /// Read by WaitHide after its delay; Set clears it when opt is 0, which cancels a close
        /// that was already scheduled.
        /// </summary>
        private bool flg_needHide;


        #region 单件
        private static Ui_kdd_jiesan self = null;

        public static void StaticHide()
        {
            if (self != null)
            {
                self.Hide();
            }
        }

        public static Ui_kdd_jiesan Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_kdd_jiesan();
                    self.LoadGame();
                }
                return self;
            }
        }

        #endregion

        protected override void LoadGame()
        {
            this.formName = "kdd_jiesan";
            base.LoadGame();

            // The subscription is made once, because LoadGame runs only when Self first creates
            // the instance, and Hide does not remove it; isDaojishi is what stops the countdown.
            VelnetraSDK.Self.OnTimeTickCount += this.Self_OnTimeTickCount;

            this.lb_details = TranSelf.FindChild("root/lb_details").GetComponent<UILabel>();
            btn_ok = TranSelf.FindChild("root/btn_ok").gameObject;
            UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;

            btn_no = TranSelf.FindChild("root/btn_no").gameObject;
            UIEventListener.Get(btn_no).onClick = OnClick_btn_no;

            lb_wait = TranSelf.FindChild("root/lb_wait").gameObject;

            lb_time = TranSelf.FindChild("root/lb_time").GetComponent<UILabel>();

            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                ui_jiesanPlayerItemArr[i] = new Ui_jiesanPlayerItem(TranSelf.FindChild("root/player/playe" + i));
            }

        }

        /// <summary>
        /// With a time of 3 the label shows 2s and then 1s; at 0 the panel hides, which clears
        /// isDaojishi, and 0s is still written after the Hide call.
        /// </summary>
        private void Self_OnTimeTickCount()
        {
            if (isDaojishi)
            {
                this.leftTime--;
                if (leftTime == 0)
                {
                    this.Hide();
                }
                this.lb_time.text = leftTime + "s";
            }
        }

        #region  OnClick

        private void OnClick_btn_ok(GameObject go)
        {
            // Sends 1 for agree here and 2 for refuse below, the same value that Set treats as a
            // refusal when it arrives in opt; these handlers change no widgets themselves.
            HallMsg.Self.send_3_40(1, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
        }

        private void OnClick_btn_no(GameObject go)
        {
            HallMsg.Self.send_3_40(2, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
        }


        #endregion
        #region Set
        public void Set(Msg_3_40 data)
        {
            this.lb_details.text = string.Format("[884423]玩家[-][4D6EB4]{0}[-][884423]申请解散房间，请等待其他玩家选择。[-]", DeskHelper.Self.PlayerArr[data.resite].nick);

            // The requester gets no buttons and sees the wait label. Other players see the buttons
            // only while their own stateArr entry is 0; with a MySite of -1, the buttons and wait
            // label keep their previous state.
            if (data.resite == DeskHelper.Self.MySite)
            {
                btn_ok.SetActive(false);
                btn_no.SetActive(false);

                lb_wait.SetActive(true);
            }
            else
            {
                if(DeskHelper.Self.MySite > -1)
                { 
                    //也就是我的状态码  stateArr[MySite] == 0 说明，我此时还没有选择是还是否
                    if (data.stateArr[DeskHelper.Self.MySite] == 0)
                    {
                        btn_ok.SetActive(true);
                        btn_no.SetActive(true);

                        lb_wait.SetActive(false);

                    }
                    else//说明已经选择过确定了
                    {
                        btn_ok.SetActive(false);
                        btn_no.SetActive(false);

                        lb_wait.SetActive(true);
                    }
                }
            }

            // Row i is matched to DeskHelper.Self.PlayerArr[i] and stateArr[i] by seat index.
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                this.ui_jiesanPlayerItemArr[i].Set(DeskHelper.Self.PlayerArr[i], data.stateArr[i]);
            }
            //如果有人选择不同意 opt = 2 那么 继续游戏解散不成功
            if (data.opt == 2)
            {
                this.flg_needHide = true;
                VelnetraSDK.Self.StartCoroutine(this.WaitHide(data.optSite));
            }
            else if (data.opt == 0)
            {
                flg_needHide = false;
            }

        }

        private IEnumerator WaitHide(sbyte optSite)
        {
            // After three seconds it hides the panel and names the refusing seat optSite, but only
            // if no opt 0 message has cleared the flag in the meantime.
            yield return new WaitForSeconds(3);
            if (this.flg_needHide)
            {
                this.Hide();
                Ui_hall_Tip.Self.Show(string.Format("由于玩家[4D6EB4]{0}[-]拒绝，房间解散失败，游戏继续。", DeskHelper.Self.PlayerArr[optSite].nick),1,null);
            }
        }

        /// <summary>
        /// //进来先执行Show
        /// </summary>
        /// <param name="data"></param>
        public void Show(Msg_3_40 data)
        {
            // The base Show with no arguments runs first; the countdown state is then reset from
            // data.time before Set fills in the content.
            this.Show();
            this.leftTime = data.time;
            this.lb_time.text = leftTime + "s";
            this.isDaojishi = true;
            Set(data);

        }

        public override void Hide()
        {
            // Clearing isDaojishi before base.Hide stops the tick handler from counting down while
            // the panel is hidden.
            this.isDaojishi = false;
            base.Hide();
        }
        #endregion


        /// <summary>
        /// ui_jiesanPlayerItem - ui_选择解散 - 玩家条目类
        /// </summary>
        private class Ui_jiesanPlayerItem
        {
            //  Ui:5/26/2016 10:49 AM      gameObject --canvas/common/root/player/playe(0,1,2,3)
            private GameObject objSelf;

            private UITexture texture_Head;
            private UILabel lb_name;
            private GameObject obj_ok;
            private GameObject obj_no;
            private GameObject obj_wait;


            #region 构造函数
            public Ui_jiesanPlayerItem(Transform trs)
            {
                this.objSelf = trs.gameObject;
                this.texture_Head = trs.FindChild("sp_head").GetComponent<UITexture>();
                this.lb_name = trs.FindChild("lb_name").GetComponent<UILabel>();
                this.obj_ok = trs.FindChild("lb_ok").gameObject;
                this.obj_no = trs.FindChild("lb_no").gameObject;
                this.obj_wait = trs.FindChild("lb_wait").gameObject;

            }
            #endregion

            /// <summary>
            /// 设置选择申请解散玩家集合--  type:0 等待 1同意 2拒绝
            /// </summary>
            /// <param name="tmpUinfo"></param>
            /// <param name="type"></param>
            public void Set(GameUserInfo tmpUinfo, sbyte type)
            {
                StreamHelper.Self.SetHeadImg(texture_Head, tmpUinfo);

                this.lb_name.text = tmpUinfo.nick;
                this.obj_ok.SetActive(false);
                this.obj_no.SetActive(false);
                this.obj_wait.SetActive(false);
                // All three markers are hidden first, so 0, 1 and 2 each show exactly one of wait,
                // ok and no, and any other value shows none.
                switch (type)
                {
                    case 0:
                        this.obj_wait.SetActive(true);
                        break;
                    case 1:
                        this.obj_ok.SetActive(true);
                        break;
                    case 2:
                        this.obj_no.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
