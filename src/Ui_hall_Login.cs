using UnityEngine;
using LitJson;

/// <summary>
/// The login screen.
/// </summary>
public class Ui_hall_Login : UIBase
{
    private GameObject btn_weixin;
    private GameObject btn_guest;
    private static Ui_hall_Login self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Login Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Login();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Login";
        base.LoadGame();
        btn_weixin = TranSelf.FindChild("root/btn_weixin").gameObject;
        UIEventListener.Get(btn_weixin).onClick = OnClick_btn_weixin;
        btn_guest = TranSelf.FindChild("root/btn_guest").gameObject;
        UIEventListener.Get(btn_guest).onClick = OnClick_btn_guest;
        VelnetraSDK.Self.EventCallUnity3d += EventCallUnity3d;
    }
    /// <summary>
    /// mode 0 shows the start screen without buttons, 1 the WeChat login, 2 the guest login.
    /// </summary>
    public void Show(int mode)
    {
        btn_weixin.SetActive(mode == 1);
        btn_guest.SetActive(mode == 2);
        base.Show();
    }
    /// <summary>
    /// A guest logs in with this device's id.
    /// </summary>
    private void OnClick_btn_guest(GameObject go)
    {
        Login(new LocalUserInfo() { account = GlobalData.Self.UUID });
    }
    /// <summary>
    /// The native side logs in to WeChat and answers with a 1001 message holding the user.
    /// </summary>
    private void OnClick_btn_weixin(GameObject go)
    {
        VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, (int)NativeClassFun.USER_Login, string.Empty);
    }
    private void EventCallUnity3d(PlatRetData data)
    {
        if (data.type.Equals("1001"))
        {
            Login(JsonMapper.ToObject<LocalUserInfo>(data.jsonstr));
        }
    }
    private void Login(LocalUserInfo user)
    {
        GlobalData.Self.LoginUserInfo = user;
        StreamHelper.Self.SaveUserInfo(user);
        Hide();
        // The table game loads once a run; after that a login only asks the game server again.
        if (HallMsg.Self.currGameMsg == null)
        {
            VelnetraSDK.Self.CallLogin();
        }
        else
        {
            HallMsg.Self.AskLoginGame(HallMsg.Self.currGameMsg);
        }
    }
}
