/*
 * Hall screen showing the logged-in user's nickname, id and head image, with a button that opens
 * the room record list. The form is built on first access to Self. Show refreshes the user fields
 * from GlobalData each time before displaying.
 */
using UnityEngine;

/// <summary>
/// The hall.
/// </summary>
public class Ui_hall_main : UIBase
{
    private UILabel lb_nick;
    private UILabel lb_uid;
    private UITexture tex_head;
    private static Ui_hall_main self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_main Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_main();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_main";
        base.LoadGame();
        lb_nick = TranSelf.FindChild("root/lb_nick").GetComponent<UILabel>();
        lb_uid = TranSelf.FindChild("root/lb_uid").GetComponent<UILabel>();
        tex_head = TranSelf.FindChild("root/head").GetComponent<UITexture>();
        UIEventListener.Get(TranSelf.FindChild("root/btn_record").gameObject).onClick = OnClick_btn_record;
    }
    private void OnClick_btn_record(GameObject go)
    {
        // Ui_hall_Record.Self loads that form on first use, and its Show rebuilds the rows from
        // current data.
        Ui_hall_Record.Self.Show();
    }
    /// <summary>
    /// The hall with the login user's name, id and avatar.
    /// </summary>
    public override void Show()
    {
        LocalUserInfo user = GlobalData.Self.LoginUserInfo;
        // With no login info yet, the labels and head image keep their earlier content and the
        // form still shows.
        if (user != null)
        {
            lb_nick.text = user.nick;
            lb_uid.text = user.uid.ToString();
            StreamHelper.Self.SetHeadImg(tex_head, user);
        }
        base.Show();
    }
}
