using UnityEngine;

/// <summary>
/// The table's menu, opened by Ui_game_Main's menu button.
/// </summary>
public class Ui_game_menu : UIBase
{
    private GameObject btn_leave;
    private GameObject btn_close;
    private static Ui_game_menu self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_menu Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_menu();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "game_menu";
        base.LoadGame();
        btn_leave = TranSelf.FindChild("root/btn_leave").gameObject;
        UIEventListener.Get(btn_leave).onClick = OnClick_btn_leave;
        btn_close = TranSelf.FindChild("root/btn_close").gameObject;
        UIEventListener.Get(btn_close).onClick = OnClick_btn_close;
    }
    /// <summary>
    /// Leaving ends a replay, or else asks the server to leave the room.
    /// </summary>
    private void OnClick_btn_leave(GameObject go)
    {
        Hide();
        if (GlobalData.Self.IsReplay)
        {
            GlobalData.Self.SendOutRoom(0);
        }
        else
        {
            HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
        }
    }
    private void OnClick_btn_close(GameObject go)
    {
        Hide();
    }
    /// <summary>
    /// The table's menu button, hidden while the menu is open, comes back.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        Ui_game_Main.Self.btn_menu.SetActive(true);
    }
}
