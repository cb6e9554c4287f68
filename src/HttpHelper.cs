/*
 * Queues HTTP requests and runs up to five at a time by polling WWW objects each frame. GetHttpRes
 * and GetHttpCmd only enqueue a downTask. Update starts at most one queued task per frame while
 * fewer than cnMaxTask are running, and wraps it in an HttpDownRun, which opens the WWW request.
 * When the request finishes, Update calls the task's onload with the WWW and its tag. Tasks
 * created with isbug set are started but never added to currTask, so no callback or timeout check
 * follows them. GetCommonForm builds the shared signed field set that callers pass as the form of
 * GetHttpCmd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class HttpHelper : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so Self returns null until this component has awakened, and a second
	/// instance would replace the first.
	/// </summary>
	private static HttpHelper self = null;
	public static HttpHelper Self
    {
        get
        {
            return self;
        }
    }
    private void Awake()
    {
        self = this;
    }
	 //最大并行访问
    int cnMaxTask = 5;
    /// <summary>
    /// Requests waiting to start, taken out in first-in first-out order; only Update dequeues them.
    /// </summary>
    Queue<downTask> waitTask = new Queue<downTask>();
    /// <summary>
    /// Running requests, with the newest at index 0.
    /// </summary>
    List<HttpDownRun> currTask = new List<HttpDownRun>();
    /// <summary>
    /// With no form the request goes out as a plain GET, and url_get stays empty in any bug report.
    /// </summary>
    public void GetHttpRes(string url, string tag, onHttpDownload onload)
    {
        waitTask.Enqueue(new downTask(url, tag, onload));
    }

    /// <summary>
    /// The downTask constructor copies the dictionary into a WWWForm at once, so later changes to
    /// it do not reach the request, and a null dictionary throws there.
    /// </summary>
    public void GetHttpCmd(string url, string tag, Dictionary<string, string> form, onHttpDownload onload,bool isbug = false)
    {
        waitTask.Enqueue(new downTask(url, tag, form, onload,isbug));
    }

    void Update()
    {
        // Only one task starts per frame; with no tasks running and three queued, starting all
        // three takes three frames.
        if (currTask.Count < cnMaxTask && waitTask.Count > 0)
        {
            downTask tmp = waitTask.Dequeue();
            if (tmp.isbug)
            {
                new HttpDownRun(tmp);
            }
            else
            {
                currTask.Insert(0, new HttpDownRun(tmp));
            }
        }
        // Walking backwards lets RemoveAt drop finished entries without skipping the next one.
        for (int i = currTask.Count - 1; i > -1; i--)
        {
            HttpDownRun tmp = currTask[i];
            if (tmp.www.isDone)
            {
                try
                {
                    // An exception from the callback is caught and reported together with the
                    // response text, and the task is still removed.
                    currTask[i].task.onload(currTask[i].www, currTask[i].task.tag);
                }
                catch
                {
					HallMsg.Self.httpSendBug(new BugData() {des = "deal http cmd err",id=2,url=currTask[i].task.url_get
					                         	,ret = currTask[i].www.text});
                }
                currTask.RemoveAt(i);
            }
            else
            {
                // outtime makes the timeout report fire once per task; the request is not aborted,
                // and its callback still runs if it finishes later.
                if (!tmp.task.outtime)
                {
                    // Counts scaled game time spent in currTask; at 30 frames per second it passes
                    // 5 after about 151 frames.
                    tmp.task.elapsedTime += Time.deltaTime;
                    if (tmp.task.elapsedTime > 5)
                    {
                        tmp.task.outtime = true;
						HallMsg.Self.httpSendBug(new BugData() {des = "http cmd out time 5s no return",id=3,url=currTask[i].task.url_get
						                         	,ret = string.Empty});
                    }
                }
            }
        }
    }
	public Dictionary<string, string> GetCommonForm(int com,int task)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
			// ServerTime is read once so that the tnow field and the checksum input use the same
			// value.
			string timenow = GlobalData.Self.ServerTime.ToString ();
			dic.Add ("com", com.ToString());
            dic.Add("task", task.ToString());
			// When MyUID is 0, uid is left out of the form.
			if (GlobalData.Self.MyUID != 0)
			{
				dic.Add("uid", GlobalData.Self.MyUID.ToString());
			}
			dic.Add ("mach", GlobalData.Self.Mach.ToString());
			dic.Add ("area", GlobalData.Self.GameArea.ToString());
			dic.Add ("gid", GlobalData.Self.GameID);
			dic.Add ("sp", GlobalData.Self.GameSP);
			dic.Add ("qd", GlobalData.Self.GameQD);
			dic.Add ("apkid", GlobalData.Self.ApkID);
			dic.Add ("tnow", timenow);
			dic.Add ("VersionCode", GlobalData.Self.VersionCode);
			// The checksum input joins com, task, mach, area, gid, sp, qd, apkid and tnow with no
			// separators; uid and VersionCode are sent but not hashed.
			string md5 = com.ToString () + task.ToString () + GlobalData.Self.Mach.ToString () + GlobalData.Self.GameArea.ToString ()
				+ GlobalData.Self.GameID + GlobalData.Self.GameSP + GlobalData.Self.GameQD + GlobalData.Self.ApkID + timenow;
			dic.Add ("chk", MessageDate.JalrevexPwdMd5 (md5));
            return dic;
        }
}
/// <summary>
/// Constructing one starts its request immediately.
/// </summary>
public class HttpDownRun
{
    public WWW www;
    public downTask task;
    public HttpDownRun(downTask task)
    {
        this.task = task;
        if (task.form == null)
        {
            this.www = new WWW(task.url);
        }
        else
        {
            this.www = new WWW(task.url, task.form);
        }
    }
}
/// <summary>
/// Holds one request's inputs and its timeout state; HttpHelper.Update changes elapsedTime and
/// outtime.
/// </summary>
public class downTask
{
    public float elapsedTime = 0;
    public bool outtime = false;
    public WWWForm form = null;
    public string url = null;
    public string tag = null;
    public bool isbug = false;
	public string url_get = string.Empty;
    public onHttpDownload onload = null;
    public downTask(string url, string tag, onHttpDownload onload)
    {
        this.url = url;
        this.tag = tag;
        this.onload = onload;
    }
    public downTask(string url, string tag, Dictionary<string, string> dic, onHttpDownload onload,bool bug = false)
    {
		isbug = bug;
        this.url = url;
        this.tag = tag;
        this.onload = onload;
        this.form = new WWWForm();
		string ret = string.Empty;
        foreach (KeyValuePair<string, string> item in dic)
        {
            form.AddField(item.Key, item.Value);
			// Values are not URL-encoded and the string ends with '&'; for example, url "u" with
			// {a:1,b:2} gives "u?a=1&b=2&", which the bug reports from Update use.
			ret += item.Key+"="+item.Value+"&";
        }
		url_get = url + "?" + ret;
    }
}
