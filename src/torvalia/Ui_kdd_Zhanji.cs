/*
 * Shows the result panel for one room record: room fields, one row per player, and the logged-in
 * player's final tiles. A lazily created singleton loads the form and caches its widgets once in
 * LoadGame. Set reads the record from GlobalData.Self.CurrRecordArr by id, ranks players by score,
 * marks the top and bottom scorers, and can reorder the rows by seat. It fills the rows through
 * the nested Ui_zhanjiUserInfo and then shows the form. Show dims the back texture to half alpha,
 * and ShowShare and HideShare switch it between full and half alpha around that flow.
 */
using System.Collections.Generic;
using UnityEngine;
using TW_Frame;


namespace torvalia {
    /// <summary>
    /// 战绩界面
    /// </summary>
    public class Ui_kdd_Zhanji : UIBase, IGameShare
    {
        private GameObject btnReturn;
        private GameObject btnShare;
        private UILabel lb_roomNumber;
        private UILabel lb_gameName;
        private UILabel lb_difen;
        private UILabel lb_ju;
        private UILabel lb_fangzhu;
        private Ui_zhanjiUserInfo[] ui_zhanjiUserInfo;
        private UISprite[] sp_cpgPaiArr;
        private UISprite[] sp_cpgFlgArr;
        private UISprite[] sp_handsPaiArr;
        private UISprite[] sp_handsFlgArr;


        private UISprite backTexture;


        #region 单件
        /// <summary>
        /// Single instance, created on the first read of Self; StaticHide checks the field
        /// directly, so it never creates the panel just to hide it.
        /// </summary>
        private static Ui_kdd_Zhanji self  =null;
        public static void StaticHide()
        {
            if (self != null)
            {
                self.Hide();
            }

        }
        public static Ui_kdd_Zhanji Self
        {
            get
            {
                if (self == null)
                {
                    // Construction and LoadGame happen together here, so code that reaches the
                    // panel through Self finds the widget fields already bound.
                    self = new Ui_kdd_Zhanji();
                    self.LoadGame();
                }
                return self;
            }
        }
        #endregion

        protected override void LoadGame()
        {
            // formName is assigned before base.LoadGame runs, and every TranSelf lookup below
            // comes after that call.
            this.formName = "kdd_zhanji";
            base.LoadGame();

            backTexture = TranSelf.FindChild("backTexture").GetComponent<UISprite>();
            this.btnReturn = this.TranSelf.FindChild("root/btn_back").gameObject;
            UIEventListener.Get(btnReturn).onClick = this.OnClick_btnReturn;
            this.btnShare = this.TranSelf.FindChild("root/btn_share").gameObject;
            UIEventListener.Get(btnShare).onClick = this.OnClick_btnShare;

            this.lb_roomNumber = this.TranSelf.FindChild("root/info/lbid").GetComponent<UILabel>();
            this.lb_gameName = this.TranSelf.FindChild("root/info/lbname").GetComponent<UILabel>();
            this.lb_difen = this.TranSelf.FindChild("root/info/lbdifen").GetComponent<UILabel>();
            this.lb_ju = this.TranSelf.FindChild("root/info/lbju").GetComponent<UILabel>();
            this.lb_fangzhu = this.TranSelf.FindChild("root/info/lbowner").GetComponent<UILabel>();

            //玩家信息
            this.ui_zhanjiUserInfo = new Ui_zhanjiUserInfo[Hupai.CNMAXRENNUM];
            // One row object per player slot, bound to children user0, user1 and so on; Set later
            // fills the rows by the same index.
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                ui_zhanjiUserInfo[i] = new Ui_zhanjiUserInfo(
                TranSelf.FindChild("root/info/uarr/user" + i)
                );
            }

            // Sixteen slots for the tiles under cpg and fourteen under hands; each slot has a
            // child flg sprite that Set turns on or off per tile.
            this.sp_cpgPaiArr = new UISprite[16];
            this.sp_cpgFlgArr = new UISprite[16];
            for (int i = 0; i < 16; i++)
            {
                this.sp_cpgPaiArr[i] = TranSelf.FindChild("root/max/cpg/" + i).GetComponent<UISprite>();
                this.sp_cpgFlgArr[i] = TranSelf.FindChild("root/max/cpg/" + i + "/flg").GetComponent<UISprite>();
            }

            this.sp_handsPaiArr = new UISprite[14];
            this.sp_handsFlgArr = new UISprite[14];
            for (int i = 0; i < 14; i++)
            {
                this.sp_handsPaiArr[i] = TranSelf.FindChild("root/max/hands/" + i).GetComponent<UISprite>();
                this.sp_handsFlgArr[i] = TranSelf.FindChild("root/max/hands/" + i + "/flg").GetComponent<UISprite>();
            }


        }

        private void OnClick_btnShare(GameObject go)
        {
            // Passes fixed arguments to ShareManage; the panel itself is not changed here.
            ShareManage.OnClickShare(3, 0);
            
        }
        private void OnClick_btnReturn(GameObject go)
        {
            // Does not hide the panel directly; it only sends send_3_33 with the current record id
            // and 1.
            HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
        }


        /// <summary>
        /// bfId:战绩id
        /// IsSort:true按积分排序，false按座位号排序
        /// </summary>
        /// <param name="bfId"></param>
        public void Set(string bfId,bool IsSort)
        {
            // If the id is not in the record table, every widget keeps what the previous call
            // wrote, and the form is still shown at the end.
            if (GlobalData.Self.CurrRecordArr.arr.ContainsKey(bfId))
            {
                BF_Record tmpBfRecord = GlobalData.Self.CurrRecordArr.arr[bfId];

                this.lb_roomNumber.text = tmpBfRecord.bfpwd.ToString();
                this.lb_gameName.text = DataHelpher.GameWanfaTxt(tmpBfRecord.rule1);
                this.lb_difen.text = tmpBfRecord.dijin.ToString();
                this.lb_ju.text = tmpBfRecord.currju.ToString();
                this.lb_fangzhu.text = tmpBfRecord.hostnick;
                // The owner nickname is hidden when paytype is 0 and shown for any other value.
                if (tmpBfRecord.paytype == 0)
                {
                    this.lb_fangzhu.gameObject.SetActive(false);
                }
                else
                {
                    this.lb_fangzhu.gameObject.SetActive(true);
                }

                List<user_Record> tmpList = new List<user_Record>();
                tmpList.AddRange(tmpBfRecord.uarr.Values);
                // Sorts by jifen in descending order: b minus a is negative when a scored more, so
                // a goes first; scores 10, -2, 5, -13 become 10, 5, -2, -13.
                tmpList.Sort((a, b) =>
                {
                    return b.jifen - a.jifen;
                });


                //如果是输赢的话，赢得最多的玩家显示窗口，输的最多的玩家显示窗口
                if (tmpList[0].jifen > 0)
                {
                    tmpList[0].uiflg = 2;
                }
                if (tmpList[3].jifen < 0)
                {
                    tmpList[3].uiflg = 3;
                }


                //从小到大排序(座位号顺序排)
                if (!IsSort)
                {
                    // In seat order the rows follow GameSDK.Self.GetIndexBySite rather than raw
                    // site numbers; the win and loss marks set above move with their records.
                    tmpList.Sort((a, b) =>
                    {
                        return GameSDK.Self.GetIndexBySite(a.site) - GameSDK.Self.GetIndexBySite(b.site);
                    });
                }


                // Each row first gets the own-player or other-player background, and then a win or
                // loss mark overrides it. A logged-in player who is top scorer therefore gets
                // background bgStr[2] and the dyj flag rather than bgStr[1].
                for (sbyte i = 0; i < Hupai.CNMAXRENNUM; i++)
                {
                    this.ui_zhanjiUserInfo[i].Set(tmpList[i]);

                    //区分自己和其他玩家
                    if (tmpList[i].uid == GlobalData.Self.LoginUserInfo.uid)
                    {
                        //自己
                        this.ui_zhanjiUserInfo[i].SetFlag(1);
                    }
                    else
                    {
                        this.ui_zhanjiUserInfo[i].SetFlag(0);
                    }

                    //赢的多显示底色2   输的多显示底色3
                    if (tmpList[i].uiflg == 2)
                    {
                        this.ui_zhanjiUserInfo[i].SetFlag(2);
                    }
                    if (tmpList[i].uiflg == 3)
                    {
                        this.ui_zhanjiUserInfo[i].SetFlag(3);
                    }

                }

                // All tile slots are hidden first because only non-zero entries are switched back
                // on; a zero entry leaves its slot hidden.
                for (int i = 0; i < sp_handsPaiArr.Length; i++)
                {
                    this.sp_handsPaiArr[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < sp_cpgPaiArr.Length; i++)
                {
                    this.sp_cpgPaiArr[i].gameObject.SetActive(false);
                }

                // Tiles are drawn only for the logged-in player, looked up in uarr by the string
                // form of the uid; if that key is absent, all tile slots stay hidden.
                string tmpKey = GlobalData.Self.LoginUserInfo.uid.ToString();
                if (tmpBfRecord.uarr.ContainsKey(tmpKey))
                {
                    user_Record tmpUrecord = tmpBfRecord.uarr[tmpKey];
                    // GetTcpPaiArr is called before tcp_handsPai and tcp_cpgPai are read, and each
                    // of those is then checked for null.
                    tmpUrecord.GetTcpPaiArr();

                    //手牌

                    if (tmpUrecord.tcp_handsPai != null)
                    {
                        for (int i = 0; i < sp_handsPaiArr.Length; i++)
                        {
                            if (tmpUrecord.tcp_handsPai[i] != 0)
                            {
                                // Each byte packs the sprite name in its low seven bits and a flag
                                // in bit 0x80; for 0x95 the sprite becomes "21" (0x95 & 0x7f) and
                                // the flg child is enabled.
                                int currPai = tmpUrecord.tcp_handsPai[i] & 0x7f;
                                if ((tmpUrecord.tcp_handsPai[i] & 0x80) == 0x80)
                                {
                                    this.sp_handsFlgArr[i].enabled = true;
                                }
                                else
                                {
                                    this.sp_handsFlgArr[i].enabled = false;
                                }

                                this.sp_handsPaiArr[i].gameObject.SetActive(true);
                                this.sp_handsPaiArr[i].spriteName = currPai.ToString();
                            }
                        }
                    }

                    // Same decoding as the hand tiles, applied to the sixteen cpg slots.
                    if (tmpUrecord.tcp_cpgPai != null)
                    {
                        for (int i = 0; i < sp_cpgPaiArr.Length; i++)
                        {
                            if (tmpUrecord.tcp_cpgPai !=null &&tmpUrecord.tcp_cpgPai[i] != 0)
                            {
                                int currPai = tmpUrecord.tcp_cpgPai[i] & 0x7f;
                                if ((tmpUrecord.tcp_cpgPai[i] & 0x80) == 0x80)
                                {
                                    this.sp_cpgFlgArr[i].enabled = true;
                                }
                                else
                                {
                                    this.sp_cpgFlgArr[i].enabled = false;
                                }
                                
                                this.sp_cpgPaiArr[i].gameObject.SetActive(true);
                                this.sp_cpgPaiArr[i].spriteName = currPai.ToString();
                            }
                        }
                    }

                }


            }
            base.Show();
        }

        public void Show(string bfId,bool IsSort)
        {
            // Half alpha is set before Set runs, so a caller that wants another alpha, such as
            // ShowShare, must set it after this returns.
            this.backTexture.alpha = 0.5f;
            this.Set(bfId, IsSort);
        }

        /// <summary>
        /// 使用了自定义的隐藏方法，不要删除
        /// </summary>
        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Refreshes the panel with score ordering only for a non-zero id; with 0 it just raises
        /// the back texture to full alpha over whatever is already displayed.
        /// </summary>
        public void ShowShare( int currBF_id )
        {
            if (currBF_id != 0)
            {
                this.Show(currBF_id.ToString(), true);
            }

            this.backTexture.alpha = 1f;

        }

        /// <summary>
        /// A non-zero id closes the panel; 0 leaves it open and returns the back texture to the
        /// half alpha that Show uses.
        /// </summary>
        public void HideShare( int currBF_id )
        {
            if (currBF_id != 0)
            {
                this.Hide();
            }
            else
            {
                this.backTexture.alpha = 0.5f;
            }
        }

        #region  UI_zhanjiUserInfo
        /// <summary>
        /// ui_zhanjiUserInfo -    战绩界面 - 玩家信息
        /// </summary>
        private class Ui_zhanjiUserInfo
        {
            //Ui:   5/23/2016   9:53   gameObject   -   canvas/common/root/info/uarr/user(0,1,2,3)
            private GameObject objSelf;

            /// <summary>
            /// bg is the row's own sprite; SetFlag swaps its spriteName among the bgStr entries.
            /// </summary>
            public UISprite bg;
            private UILabel lb_fengWei;
            private UITexture texture_head;
            private UILabel lb_nick;
            private UILabel lb_uid;
            private UISprite sp_flg;
            private UILabel lb_defen;

            private int defen;

            /// <summary>
            /// Indexed by SetFlag: bgStr[0] for other players, [1] for the logged-in player and [2]
            /// for both win and loss marks; sp_flgStr[0] marks the winner and [1] the loser.
            /// </summary>
            public string[] bgStr = new string[] { "105", "106", "107" };
            public string[] sp_flgStr = new string[] { "dyj", "18" };

            #region 构造函数
            public Ui_zhanjiUserInfo(Transform trs)
            {
                this.objSelf = trs.gameObject;

                this.bg = objSelf.GetComponent<UISprite>();
                this.lb_fengWei = trs.FindChild("site").GetComponent<UILabel>();
                this.texture_head = trs.FindChild("head").GetComponent<UITexture>();
                this.lb_nick = trs.FindChild("nick").GetComponent<UILabel>();
                this.lb_uid = trs.FindChild("id").GetComponent<UILabel>();
                this.sp_flg = trs.FindChild("flg").GetComponent<UISprite>();
                this.lb_defen = trs.FindChild("lbdefen").GetComponent<UILabel>();
            }
            #endregion

            /// <summary>
            /// 战绩界面  玩家 分数
            /// </summary>
            /// <param name="userRecord"></param>
            public void Set(user_Record userRecord)
            {
                // Sites 0 to 3 map to 东, 南, 西 and 北; any other value leaves the label with its
                // previous text.
                switch (userRecord.site)
                {
                    case 0:
                        this.lb_fengWei.text = "东";
                        break;
                    case 1:
                        this.lb_fengWei.text = "南";
                        break;
                    case 2:
                        this.lb_fengWei.text = "西";
                        break;
                    case 3:
                        this.lb_fengWei.text = "北";
                        break;
                    default:
                        break;
                }
                StreamHelper.Self.SetHeadImg(texture_head, userRecord);


                this.lb_nick.text = userRecord.nick;
                this.lb_uid.text = userRecord.uid.ToString();
                 
                defen = userRecord.jifen;
                // Zero is shown in the loss colour: 0 renders as "[B72620]0[-]", while 5 renders
                // as "[652D00]+5[-]" with an explicit plus; the brackets are NGUI colour tags.
                if (userRecord.jifen <= 0)
                {
                    this.lb_defen.text = string.Format("[B72620]{0}[-]", userRecord.jifen);
                }
                else
                {
                    this.lb_defen.text = string.Format("[652D00]+{0}[-]", userRecord.jifen);
                }

            }

            /// <summary>
            /// type:0是其他玩家   1自己  2赢的多  3输的多
            /// </summary>
            /// <param name="flag"></param>
            public void SetFlag(int flag)
            {
                // Flags 2 and 3 share a background and differ only in the flag sprite; any value
                // other than 1, 2 or 3 falls through to the other-player look.
                switch (flag)
                {
                    case 1:
                        this.bg.spriteName = this.bgStr[1];
                        this.sp_flg.enabled = false;
                        break;
                    case 2:
                        this.bg.spriteName = this.bgStr[2];
                        this.sp_flg.enabled = true;
                        this.sp_flg.spriteName = this.sp_flgStr[0];
                        break;
                    case 3:
                        this.bg.spriteName = this.bgStr[2];
                        this.sp_flg.enabled = true;
                        this.sp_flg.spriteName = this.sp_flgStr[1];
                        break;
                    default:
                        this.bg.spriteName = this.bgStr[0];
                        this.sp_flg.enabled = false;
                        break;
                }
            }

            /// <summary>
            /// Show and Hide toggle only this row's GameObject, not its contents.
            /// </summary>
            public void Show()
            {
                this.objSelf.SetActive(true);
            }

            public void Hide()
            {
                this.objSelf.SetActive(false);
            }
        }
        #endregion

    }
}
