using UnityEngine;

/// <summary>
/// A player's details at the table.
/// </summary>
public class Ui_game_UserInfo : UIBase
{
    private static Ui_game_UserInfo self = null;
    /// <summary>
    /// Does nothing before Self has been read once, so hiding never builds the form.
    /// </summary>
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_UserInfo Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_UserInfo();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "game_UserInfo";
        base.LoadGame();
    }
}
