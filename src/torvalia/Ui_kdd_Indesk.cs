/*
 * A seat-picking panel for a table. While the viewer has no seat, it shows a clickable marker for
 * each empty seat, and once the viewer is seated it hides. Clicking a marker hides the panel and
 * applies the room's IP rule, then either shows a tip and reopens the panel or sends the sit-down
 * request through HallMsg. It subscribes to DeskHelper's PlayerChanged while loading and redraws
 * the markers on each seat-in or seat-out event, and Self creates and loads the single instance
 * lazily.
 */
using UnityEngine;
using DG.Tweening;
using TW_Frame;

namespace torvalia
{
    //牌桌闲置框
    public class Ui_kdd_Indesk : UIBase
    {
        /// <summary>
        /// One marker per seat, found by the paths root/sp_site0, root/sp_site1 and so on, so each
        /// index equals its seat.
        /// </summary>
        GameObject[] obj_site = new GameObject[Hupai.CNMAXRENNUM];
        public Ui_kdd_Indesk()
        {
        }
        static Ui_kdd_Indesk self = null;

        /// <summary>
        /// Uses the field rather than Self, so hiding never creates or loads the panel.
        /// </summary>
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }

        public static Ui_kdd_Indesk Self
        {

            get
            {
                if (self == null)
                {
                    self = new Ui_kdd_Indesk();
                    self.LoadGame();
                }
                return self;
            }
        }
        protected override void LoadGame()
        {
            formName = "kdd_Indesk";
            base.LoadGame();
            // Subscribed only once, because LoadGame runs only when Self first creates the
            // instance.
            DeskHelper.Self.PlayerChanged += event_PlayerChanged;
            for (int i = 0; i < obj_site.Length; i++)
            {
                obj_site[i] = TranSelf.FindChild("root/sp_site" + i).gameObject;
                UIEventListener.Get(obj_site[i]).onClick = this.OnClick_Site;
            }
        }
        void event_PlayerChanged(sbyte site, Desk_Event type)
        {
            if (type == Desk_Event.Indesk)
            {
                ShowSite();
            }
            else if (type == Desk_Event.OutDesk)
            {
                ShowSite();
            }
        }
        void OnClick_Site(GameObject go)
        {
            // The seat is taken from the object name, so markers must keep the sp_siteN names. The
            // panel hides on any click, and InSite shows it again on refusal.
            Hide();
            switch (go.name)
            {
                case "sp_site0":
                    InSite(0);
                    break;
                case "sp_site1":
                    InSite(1);
                    break;
                case "sp_site2":
                    InSite(2);
                    break;
                case "sp_site3":
                    InSite(3);
                    break;
                default:
                    break;
            }
        }
        void InSite(int site)
        {
            bool isRefused=false;//是否被限制坐下
            // When fangzb is 1, any non-null player in PlayerArr whose ip equals the viewer's ip
            // blocks sitting down.
            if(GlobalData.Self.CurrBf_Room.fangzb == 1)//房间开启IP检测
            {
                int selfip = GlobalData.Self.GetGameUser(GlobalData.Self.MyUID).ip;
                foreach (GameUserInfo tmpuser in DeskHelper.Self.PlayerArr)
                {
                    if (tmpuser != null && tmpuser.ip == selfip)
                    {
                        isRefused =true;
                        break;
                    }
                }
            }
            if (isRefused)
            {
                Ui_hall_Tip.Self.Show("IP相似或地理位置太近的玩家无法进入同一个牌桌。", string.Empty, 1, null, "确定", "取消");
                // Reopening the panel reruns ShowSite, so the markers match the current seats.
                Show();
            }
            else
            {
                // The panel stays hidden after the request is sent.
                HallMsg.Self.send_3_34(GlobalData.Self.CurrBf_Room.bfid, GlobalData.Self.CurrBf_Room.bfidx, site);
            }
        }
        void ShowSite()
        {
            // A seat of -1 means the viewer is not seated, and any real seat hides the panel.
            if (DeskHelper.Self.MySite > -1)
            {
                Hide();
            }
            else
            {
                for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
                {
                    if (DeskHelper.Self.PlayerArr[i] == null)
                    {
                        obj_site[i].SetActive(true);
                    }
                    else
                    {
                        obj_site[i].SetActive(false);
                    }
                }
            }
        }
        public override void Show()
        {
            base.Show();
            // Refreshing on every Show keeps the markers in step with seats that changed while the
            // panel was hidden.
            ShowSite();
        }
        public override void Hide()
        {
            base.Hide();
        }
    }


}
