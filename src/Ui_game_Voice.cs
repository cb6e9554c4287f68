using UnityEngine;

/// <summary>
/// The table's phrase panel, opened by the phrase button of Ui_game_Main.
/// </summary>
public class Ui_game_Voice : UIBase
{
    private GameObject btn_close;
    private static Ui_game_Voice self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_Voice Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Voice();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        // formName is set before base.LoadGame, and TranSelf is read only after it; every form
        // here keeps that order.
        this.formName = "game_Voice";
        base.LoadGame();
        btn_close = TranSelf.FindChild("root/btn_close").gameObject;
        UIEventListener.Get(btn_close).onClick = OnClick_btn_close;
    }
    private void OnClick_btn_close(GameObject go)
    {
        Hide();
    }
}
