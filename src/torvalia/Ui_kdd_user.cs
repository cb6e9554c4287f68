/*
 * Draws the seated players at their screen places in a panel that is created once and loaded on
 * first use. Widgets are kept in arrays indexed by screen place, while DeskHelper.PlayerArr and
 * the server's calls use seat numbers, so each method converts seat to place with
 * GameSDK.GetIndexBySite. Seats are redrawn from DeskHelper on Show, on Init, and whenever
 * DeskHelper raises PlayerChanged. The dealer, turn, score-change and speaker marks are set by
 * their own calls, and Init clears them.
 */
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// The four players round the table, each at its screen place (0 bottom, then
    /// counter-clockwise, GameSDK.GetIndexBySite): head, nick, score, dealer mark, turn light,
    /// score change and speaker mark.
    /// </summary>
    public class Ui_kdd_user : UIBase
    {
        /// <summary>
        /// Each array is indexed by screen place, not seat, and is filled once in LoadGame.
        /// </summary>
        private GameObject[] obj_user = new GameObject[Hupai.CNMAXRENNUM];
        private UITexture[] tex_head = new UITexture[Hupai.CNMAXRENNUM];
        private UILabel[] lb_nick = new UILabel[Hupai.CNMAXRENNUM];
        private UILabel[] lb_score = new UILabel[Hupai.CNMAXRENNUM];
        private GameObject[] obj_zhuang = new GameObject[Hupai.CNMAXRENNUM];
        private GameObject[] obj_light = new GameObject[Hupai.CNMAXRENNUM];
        private UILabel[] lb_piaofen = new UILabel[Hupai.CNMAXRENNUM];
        private GameObject[] obj_speaker = new GameObject[Hupai.CNMAXRENNUM];

        public Ui_kdd_user()
        {
        }

        private static Ui_kdd_user self = null;

        /// <summary>
        /// This only hides a panel that already exists, so unlike Self it never creates or loads
        /// the form.
        /// </summary>
        public static void StaticHide()
        {
            if (self != null)
            {
                self.Hide();
            }
        }

        public static Ui_kdd_user Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_kdd_user();
                    // LoadGame runs only when the instance is created, so the PlayerChanged
                    // handler is added once for it.
                    self.LoadGame();
                }
                return self;
            }
        }

        protected override void LoadGame()
        {
            formName = "kdd_user";
            base.LoadGame();
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                // Each place's widgets are found by child name; a missing child leaves FindChild
                // null and the next access throws during load.
                Transform t = TranSelf.FindChild("root/user" + i);
                obj_user[i] = t.gameObject;
                tex_head[i] = t.FindChild("head").GetComponent<UITexture>();
                lb_nick[i] = t.FindChild("nick").GetComponent<UILabel>();
                lb_score[i] = t.FindChild("score").GetComponent<UILabel>();
                // The marks are children of the place object, so hiding a place in SetUser hides
                // its marks too.
                obj_zhuang[i] = t.FindChild("zhuang").gameObject;
                obj_light[i] = t.FindChild("light").gameObject;
                lb_piaofen[i] = t.FindChild("piaofen").GetComponent<UILabel>();
                obj_speaker[i] = t.FindChild("speaker").gameObject;
            }
            DeskHelper.Self.PlayerChanged += event_PlayerChanged;
        }

        /// <summary>
        /// Every seat is drawn again: my sitting down moves every place.
        /// </summary>
        private void event_PlayerChanged(sbyte site, Desk_Event type)
        {
            // The seat and event type are not used; every seat is redrawn, because one change can
            // move every screen place.
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                SetUser(i);
            }
        }

        /// <summary>
        /// Shows the seat's player from DeskHelper, or hides its place when the seat is empty.
        /// </summary>
        private void SetUser(sbyte site)
        {
            // The place is used for widgets and the seat for PlayerArr; mixing them would draw a
            // player at the wrong place.
            int index = GameSDK.Self.GetIndexBySite(site);
            GameUserInfo user = DeskHelper.Self.PlayerArr[site];
            if (user == null)
            {
                obj_user[index].SetActive(false);
                return;
            }
            obj_user[index].SetActive(true);
            StreamHelper.Self.SetHeadImg(tex_head[index], user);
            lb_nick[index].text = user.nick;
            lb_score[index].text = user.jifen.ToString();
        }

        /// <summary>
        /// A new round: every seat from DeskHelper at its place, no marks.
        /// </summary>
        public void Init()
        {
            // Marks are cleared by place and players set by seat; one loop covers both because
            // both run over all CNMAXRENNUM values.
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_zhuang[i].SetActive(false);
                obj_light[i].SetActive(false);
                lb_piaofen[i].gameObject.SetActive(false);
                obj_speaker[i].SetActive(false);
                SetUser(i);
            }
        }

        public override void Show()
        {
            base.Show();
            // Every show redraws the seats from DeskHelper's current players.
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                SetUser(i);
            }
        }

        public void SetZhuang(sbyte site)
        {
            int index = GameSDK.Self.GetIndexBySite(site);
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                // Only the place whose index matches is lit and every other place is turned off,
                // so the previous dealer's mark goes.
                obj_zhuang[i].SetActive(i == index);
            }
        }

        public void ShowOperLight(sbyte site)
        {
            int index = GameSDK.Self.GetIndexBySite(site);
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_light[i].SetActive(i == index);
            }
        }

        /// <summary>
        /// The seat's score change of the round, e.g. "+8" or "-8".
        /// </summary>
        public void ShowPiaofen(sbyte site, int change)
        {
            int index = GameSDK.Self.GetIndexBySite(site);
            // Only a positive change gets a sign added: 8 gives "+8", -8 gives "-8", 0 gives "0".
            lb_piaofen[index].text = change > 0 ? "+" + change : change.ToString();
            lb_piaofen[index].gameObject.SetActive(true);
        }

        public void HidePiaofen()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                lb_piaofen[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Marks the player who is speaking.
        /// </summary>
        public void ShowSpeaker(int uid)
        {
            // Other speaker marks are not cleared here, so several can be lit until HideSpeaker; a
            // uid with no seat changes nothing.
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                GameUserInfo user = DeskHelper.Self.PlayerArr[i];
                if (user != null && user.uid == uid)
                {
                    obj_speaker[GameSDK.Self.GetIndexBySite(i)].SetActive(true);
                }
            }
        }

        public void HideSpeaker()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_speaker[i].SetActive(false);
            }
        }

        /// <summary>
        /// A replay's players from the record (by seat), the dealer and the scores.
        /// </summary>
        public void ShowReplay(user_Record[] users, sbyte zhuang, int[] scores)
        {
            // users and scores are indexed by seat and need at least CNMAXRENNUM entries; every
            // place is shown, so an empty seat is not hidden.
            for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                int index = GameSDK.Self.GetIndexBySite(i);
                obj_user[index].SetActive(true);
                StreamHelper.Self.SetHeadImg(tex_head[index], users[i]);
                lb_nick[index].text = users[i].nick;
                // The recorded score replaces the live jifen shown by SetUser.
                lb_score[index].text = scores[i].ToString();
            }
            SetZhuang(zhuang);
            // base.Show is called instead of Show, whose SetUser pass would overwrite the replay's
            // players with DeskHelper's live ones.
            base.Show();
        }
    }
}
