using System;
using UnityEngine;

/// <summary>
/// The hall's message box: a text, a title and one or two buttons.
/// </summary>
public class Ui_hall_Tip : UIBase
{
    private UILabel lb_title;
    private UILabel lb_content;
    private GameObject btn_ok;
    private UILabel lb_ok;
    private GameObject btn_cancel;
    private UILabel lb_cancel;
    private Action<int> callback;
    private static Ui_hall_Tip self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Tip Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Tip();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Tip";
        base.LoadGame();
        lb_title = TranSelf.FindChild("root/lb_title").GetComponent<UILabel>();
        lb_content = TranSelf.FindChild("root/lb_content").GetComponent<UILabel>();
        btn_ok = TranSelf.FindChild("root/btn_ok").gameObject;
        lb_ok = TranSelf.FindChild("root/btn_ok/lb").GetComponent<UILabel>();
        UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;
        btn_cancel = TranSelf.FindChild("root/btn_cancel").gameObject;
        lb_cancel = TranSelf.FindChild("root/btn_cancel/lb").GetComponent<UILabel>();
        UIEventListener.Get(btn_cancel).onClick = OnClick_btn_cancel;
    }
    public void Show(string content, int type, Action<int> callback = null)
    {
        Show(content, string.Empty, type, callback, "确定", "取消");
    }
    /// <summary>
    /// type 1 shows only the ok button, else ok and cancel. A button calls back with 1 (ok) or 0
    /// (cancel) and the callback hides the tip when it wants; with no callback the tip just hides.
    /// </summary>
    public void Show(string content, string title, int type, Action<int> callback, string okText, string cancelText)
    {
        lb_content.text = content;
        lb_title.text = title;
        lb_ok.text = okText;
        lb_cancel.text = cancelText;
        btn_cancel.SetActive(type != 1);
        this.callback = callback;
        base.Show();
    }
    private void OnClick_btn_ok(GameObject go)
    {
        Press(1);
    }
    private void OnClick_btn_cancel(GameObject go)
    {
        Press(0);
    }
    private void Press(int btn)
    {
        if (callback != null)
        {
            callback(btn);
        }
        else
        {
            Hide();
        }
    }
}
