/*
 * Keeps a persistent set of iOS payment records and reports each one to a server until the
 * server's reply lets it be dropped. Records arrive as type 1002 events from VelnetraSDK and are
 * keyed by their hash, so the same payload is stored only once. StreamHelper saves them after each
 * add or remove so they survive restarts. A single coroutine, run on the VelnetraSDK component,
 * posts one record every five seconds and uses the reply to drop the record, count a retry or keep
 * it. InitDicPayInfo must run before any event arrives, because the other methods read currIosPay
 * without a null check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
public class IosPay
{
    const string IosPayURL = "https://iospay.example/ios/callback.html";
    /// <summary>
    /// True while an IOSPayCallBack loop runs; a start made during that time ends at once, and
    /// records added meanwhile are picked up by the running loop's while check.
    /// </summary>
    static bool IsRun = false;
    static dataIosPay currIosPay = null;
    public static void InitDicPayInfo()
    {
        // The null check makes later calls do nothing, so the event handler is subscribed only
        // once.
        if (currIosPay == null)
        {
            currIosPay = StreamHelper.Self.GetIosPayConfig();
            VelnetraSDK.Self.EventCallUnity3d += EventCallUnity3d;
            StartPayCallBack();
            StartPayCallBack();
        }
    }
    static void EventCallUnity3d(PlatRetData data)
    {
        if (data.type.Equals("1002"))
        {
			DoPlatMsg_1002 (data.jsonstr);
        }
    }
    static void AddPayInfo(string info)
    {
        // Because the key is the hash of the whole payload, a repeated 1002 message is ignored
        // rather than stored twice.
        string md5 = MessageDate.JalrevexPwdMd5(info);
        if (!currIosPay.arr.ContainsKey(md5))
        {
            currIosPay.arr.Add(md5, new dataIosPayItem() { count = 0, info = info});
            StreamHelper.Self.SaveIosPayConfig(currIosPay);
            StartPayCallBack();
        }
    }
    static void RemovePayInfo(string key)
    {
        if (currIosPay.arr.ContainsKey(key))
        {
            currIosPay.arr.Remove(key);
            StreamHelper.Self.SaveIosPayConfig(currIosPay);
        }
    }

    static void StartPayCallBack()
    {
        VelnetraSDK.Self.StartCoroutine(IOSPayCallBack());
    }
    /// <summary>
    /// Each pass re-reads the keys and posts the first one in the dictionary's enumeration order. A
    /// record kept after a reply of 3, an empty ret, a network error or an unparsable body is sent
    /// again on a later pass.
    /// </summary>
    static IEnumerator IOSPayCallBack()
    {
		// uid stays "0" while no user is logged in; once set, it keeps that value for later passes
		// of the same run.
		string uid = "0";
        if (IsRun)
        {
            yield break;
        }
        IsRun = true;
        while (currIosPay.arr.Count > 0)
        {
            List<string> tlist = new List<string>();
            tlist.AddRange(currIosPay.arr.Keys);
            string tmpkey = tlist[0];
            dataIosPayItem tmpitem = currIosPay.arr[tmpkey];
            WWWForm form = new WWWForm();
			if (GlobalData.Self.LoginUserInfo != null)
			{
				uid = GlobalData.Self.LoginUserInfo.uid.ToString ();
			}
			form.AddField("uid", uid);
            form.AddField("mach", GlobalData.Self.Mach.ToString());
            form.AddField("area", GlobalData.Self.GameArea.ToString());
            form.AddField("gid", GlobalData.Self.GameID);
            form.AddField("sp", GlobalData.Self.GameSP);
            form.AddField("qd", GlobalData.Self.GameQD);
            form.AddField("apkid", GlobalData.Self.ApkID);
            form.AddField("payinfo", tmpitem.info);
            form.AddField("ver", "nbf");
			// The checksum input joins uid, mach, area, gid, sp, qd, apkid and the payload with no
			// separators; ver is sent but not hashed.
			string md5 = uid + GlobalData.Self.Mach.ToString() + GlobalData.Self.GameArea.ToString() + GlobalData.Self.GameID
				+ GlobalData.Self.GameSP + GlobalData.Self.GameQD + GlobalData.Self.ApkID + tmpitem.info;
			form.AddField("chk", MessageDate.JalrevexPwdMd5(md5));
            WWW tmpwww = new WWW(IosPayURL, form);
            yield return tmpwww;
            if (string.IsNullOrEmpty(tmpwww.error))
            {
                try
                {
                    httpIosPayRet tmp = JsonMapper.ToObject<httpIosPayRet>(tmpwww.text);
                    if (string.IsNullOrEmpty(tmp.ret))
                    {

                    }
                    else if (tmp.ret.Equals("1"))
                    {
                        RemovePayInfo(tmpkey);
                    }
                    else if (tmp.ret.Equals("2"))
                    {
                        // count changes only the in-memory item and is written out whenever the
                        // config is next saved; the record is dropped on its sixth reply of 2.
                        tmpitem.count++;
                        if (tmpitem.count > 5)
                        {
                            RemovePayInfo(tmpkey);
                        }
                    }
                    else if (tmp.ret.Equals("3"))
                    {

                    }
                    else
                    {
                        // Any other non-empty ret value also drops the record.
                        RemovePayInfo(tmpkey);
                    }
                }
                catch
                {
                    Debug.LogError("IOSPayCallBack text is err" + tmpwww.text);
                }
            }
            else
            {
                if (tmpwww.error != null)
                {
                    Debug.LogError("IOSPayCallBack err:" + tmpwww.error);
                }
                if (tmpwww.text != null)
                {
                    Debug.LogError("IOSPayCallBack err text:" + tmpwww.text);
                }
            }
            // The wait follows every pass, including one that removed the record.
            yield return new WaitForSeconds(5);
        }
        IsRun = false;
    }
	static void DoPlatMsg_1002(string json)
	{
		AddPayInfo (json);
	}
}


public class dataIosPay
{
    public Dictionary<string, dataIosPayItem> arr = new Dictionary<string, dataIosPayItem>();

}

public class dataIosPayItem
{
    public string info = string.Empty;
    public int count = 0;
}


public class httpIosPayRet
{
    public string ret = string.Empty;
}
