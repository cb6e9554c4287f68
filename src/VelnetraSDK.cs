/*
 * Drives the startup of the hall and passes messages between Unity and the native Android layer.
 * Start runs GetStartInfo, which fills GlobalData from the saved or default package info, applies
 * any saved server address and asks the update server whether to continue; after that it loads
 * settings and sound and initialises the voice chat SDK. loadGame runs only after the update reply
 * allows it, or if handling that reply throws. loadGame selects the game SDK and loads the saved
 * user and room list. CallLogin, reached with a saved user or from outside, sends the init message
 * and loads the shop and share configs. Update raises OnReturnClick on Escape and OnTimeTickCount
 * about once a second.
 */
using UnityEngine;
using System.Collections.Generic;
using YunvaIM;
using LitJson;

public class VelnetraSDK : MonoBehaviour
{
	public event CommonEventsPlatData EventCallUnity3d;

	public event CommonEventsVoid OnTimeTickCount;
	public event CommonEventsVoid OnReturnClick;
	public IGameSDK CurrGameSDK;
	public IGameReplay CurrGameReplay;
    /// <summary>
    /// 实例
    /// </summary>
	private static VelnetraSDK self;

	public static VelnetraSDK Self
	{
		get { return VelnetraSDK.self; }
	}

	// app id at the voice service, to be filled in
	private const uint YunvaAppId = 0u;

    public static int InitResult = -1;
	void Awake()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Set in Awake so that Self is available to other components' Start methods.
		self = this;
	}
	void Start()
	{
		GetStartInfo();
		GlobalData.Self.settingConfig = StreamHelper.Self.GetSettingConfig ();
		SoundHelper.Self.Init ();
		try {
                // InitResult stays -1 if this call throws; otherwise it holds the value the SDK
                // returns.
                InitResult = YunVaImSDK.instance.YunVa_Init(/*version*/0, YunvaAppId,Application.persistentDataPath,false,false);
            }
            catch(System.Exception ex)
            {
                Debug.LogError(string.Format("err YunvaIM,Init,errcode={0}",ex.Message));
  
            }
	}
	float lastTickTime = 0;
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape) && OnReturnClick != null)
		{
			OnReturnClick();
		}
		// lastTickTime is reset to the current time instead of being advanced by one second, so
		// each period runs slightly over a second and missed ticks are not caught up.
		if (Time.time - lastTickTime > 1)
		{
			lastTickTime = Time.time;
			if (OnTimeTickCount != null)
			{
				OnTimeTickCount();
			}
		}
	}
	void GetStartInfo()
	{
		Ui_hall_Login.Self.Show (0);
		Ui_hall_Wait.Self.Show ("启动游戏...");
		PacketInfo tmp = StreamHelper.Self.GetPacketInfo ();
		// With no saved package info a built-in default set is used, including a fixed uuid in the
		// Windows editor and a random one from 1 to 999999 elsewhere.
		if (tmp == null) {
			tmp = new PacketInfo(){packageid = "10000",packagesp = "1000"
				,qdid="1000",packageName="com.galsania.shanxkdd.xxbf"
					,versionCode ="10000",haveWeixin = "0"
					,paytype = "1000",android_ClassName = "shanxkdd"
					,versionName = "1.0.6000"
					,timei = "123456",uuid = Application.platform == RuntimePlatform.WindowsEditor ? "559887645" : UnityEngine.Random.Range(1,1000000).ToString()
			};
		}
		if (tmp != null)
		{
			GlobalData.Self.HaveWeixin = tmp.haveWeixin.Equals ("1");
			GlobalData.Self.ApkID = tmp.packageid;
			GlobalData.Self.GameQD = tmp.qdid;
			GlobalData.Self.GameSP = tmp.packagesp;
			GlobalData.Self.PackName = tmp.packageName;
			GlobalData.Self.VersionCode = tmp.versionCode;
			GlobalData.Self.UUID = tmp.uuid;
			DataHelpher.Android_ClassName = tmp.android_ClassName;

			CheckServerConfig ();
		}

		CheckUpdate ();
	}
	void CheckServerConfig()
	{
		httpServerConfig tmp = StreamHelper.Self.GetLocalServerConfig ();
		if (tmp != null) {
			// Only the first entry of the saved server list is used.
			DataHelpher.GameIp = GlobalData.Self.IntToIpServerOnly (tmp.list [0].gip);
			DataHelpher.GamePort = tmp.list [0].gport;
		}
	}
	void CheckUpdate()
	{
		Ui_hall_Wait.Self.Show ("检测更新...");
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("vercode", GlobalData.Self.VersionCode);
		dic.Add ("pname", GlobalData.Self.PackName);
		dic.Add ("packetid", GlobalData.Self.ApkID);
		dic.Add ("sp", GlobalData.Self.GameSP);
		dic.Add ("qdid", GlobalData.Self.GameQD);
		dic.Add ("mach", GlobalData.Self.Mach.ToString ());
		// Sent with isbug false so the reply reaches this callback; the wait text shown before
		// stays up until the reply arrives.
		HttpHelper.Self.GetHttpCmd ("https://up2016.example/pophp/update/update.php", "checkUpdate", dic, (WWW www, string tag) => {
			Ui_hall_Wait.Self.Hide ();
			try {
				HttpUpdateRet jsonupdate = JsonMapper.ToObject<HttpUpdateRet> (www.text);
                // upstate 0 continues straight to loadGame. With 1, the dialog always starts the
                // update whichever button is pressed. Any other value lets button 0 continue and
                // any other button update.
                if (jsonupdate.upstate == 0)
                {
                    loadGame();
                }
                else
                {
					string content = jsonupdate.des.Replace ('|', '\n');
					string title = "发现新版本";
					if (jsonupdate.upstate == 1) {
						Ui_hall_Tip.Self.Show (content, title, 1, (int btn) => {
							// The whole reply text is passed to the native update call.
							VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName,(int)NativeClassFun.USER_Update,www.text);
							Ui_hall_Tip.Self.Hide ();
							Ui_hall_Update.Self.Show();
						}, "立即升级", "取消");
					} else {
						Ui_hall_Tip.Self.Show (content, title, 0, (int btn) => {
							if (btn == 0) {
                                loadGame();
								Ui_hall_Tip.Self.Hide ();
							} else {
								VelnetraSDK.CallPlatform_API (DataHelpher.Android_ClassName, (int)NativeClassFun.USER_Update, www.text);
								Ui_hall_Tip.Self.Hide ();
								Ui_hall_Update.Self.Show ();
							}
						}, "立即升级", "暂不升级");
					}
				}
			} catch (System.Exception ex) {
				// If the reply fails to parse or this handler throws, the error is reported and
				// startup continues with loadGame.
				HallMsg.Self.httpSendBug(new BugData() {
					des="checkUpdate ex = "+ex.Message,id=20,
					url = string.Empty,ret = www.text});
				loadGame();
			}
		},false);
	}
    void loadGame()
    {
        // CurrGameSDK must be set here before CallLogin, which calls its LoadGame.
        CurrGameSDK = torvalia.GameSDK.Self;
        LoadUserInfo();
        LoadRoomList();
    }
    void LoadRoomList()
    {
        GlobalData.Self.CurrRoomArr = StreamHelper.Self.GetLocalRoomList();
        if (GlobalData.Self.CurrRoomArr == null)
        {
            GlobalData.Self.CurrRoomArr = new global::BF_RoomList();
        }
    }

    void LoadUserInfo()
    {
        LocalUserInfo tmp = StreamHelper.Self.GetLocalUserInfo();
        if (tmp == null)
        {
            // With no saved user, the login screen is shown in mode 1 when HaveWeixin is set and
            // in mode 2 otherwise.
            if (GlobalData.Self.HaveWeixin)
			{
				Ui_hall_Login.Self.Show(1);
			}
			else
			{
				Ui_hall_Login.Self.Show(2);
			}
        }
        else
        {
            GlobalData.Self.LoginUserInfo = tmp;
            CallLogin();
        }
    }
	public void CallLogin()
	{
		HallMsg.Self.SendPhoneInit();
		GetShopConfig ();
		Ui_hall_Shop.AskConfig ();
		GetShareDataConfig ();
		CurrGameSDK.LoadGame();
		SoundHelper.Self.PlaySound ("back", 1, SoundHelper.Self.SoundValBack, 1.5f);
	}
	#region java回调
	/// <summary>
	/// Returns the Java method's string result. On other platforms, when the class is missing, or
	/// when the call throws (the error is logged), it returns an empty string.
	/// </summary>
	public static string CallPlatform_API(string packageName,int type ,string json)
	{
		Debug.LogWarning(string.Format ("in CallPlatform_API packageName = {0} , type = {1} , json = {2}",packageName,type,json));
		string ret = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass android = new AndroidJavaClass(packageName))
			{
				System.IntPtr cls = android.GetRawClass();
				if (cls == System.IntPtr.Zero)
				{
					return string.Empty;
				}
				try {
					ret = android.CallStatic<string>("doAndroidMessage",type,json);
				} catch (System.Exception ex) {
					Debug.LogError(ex.Message);
				}
			}
		}
		return ret;
	}
	public void PlatCallUnity3d_API(string json)
	{
		Debug.LogWarning (string.Format ("PlatCallUnity3d_API:json={0}",json));
		try {
			// A parse error, or an exception from any subscriber such as IosPay's handler, is
			// logged and not passed on to the caller.
			PlatRetData ret = JsonMapper.ToObject<PlatRetData> (json);
			if (EventCallUnity3d != null)
			{
				EventCallUnity3d(ret);
			}
		} catch (System.Exception ex) {
			Debug.LogError(ex.Message);
		}
    }
    #endregion
	public void GetShopConfig()
	{
		try {
			// A missing asset or bad JSON is logged and leaves shopCoinfig unchanged.
			string str = Resources.Load<TextAsset>("shopConfig").text;
			GlobalData.Self.shopCoinfig = LitJson.JsonMapper.ToObject<ShopCoinfig>(str);
		} catch (System.Exception ex) {
			Debug.LogError("err  GetShopConfig="+ex);
		}
	}
	public void GetShareDataConfig()
	{
		try {
			// Same as GetShopConfig but for the shareConfig asset; a failure leaves shareData
			// unchanged.
			string str = Resources.Load<TextAsset>("shareConfig").text;
			GlobalData.Self.shareData = LitJson.JsonMapper.ToObject<ShareData>(str);
		} catch (System.Exception ex) {
			Debug.LogError("err  GetShareDataConfig="+ex);
		}
	}
}
