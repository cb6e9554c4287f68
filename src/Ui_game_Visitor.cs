using UnityEngine;

/// <summary>
/// The spectator's mark at the table.
/// </summary>
public class Ui_game_Visitor : UIBase
{
    private UILabel lb_tip;
    private static Ui_game_Visitor self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_Visitor Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Visitor();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "game_Visitor";
        base.LoadGame();
        lb_tip = TranSelf.FindChild("root/lb_tip").GetComponent<UILabel>();
    }
    /// <summary>
    /// Shown only to a spectator (no seat of one's own); a seated player's Show hides it.
    /// </summary>
    public override void Show()
    {
        if (DeskHelper.Self.MySite < 0)
        {
            lb_tip.text = "旁观中";
            base.Show();
        }
        else
        {
            base.Hide();
        }
    }
}
