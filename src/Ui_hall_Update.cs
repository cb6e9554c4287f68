using UnityEngine;

/// <summary>
/// The screen shown while the native side downloads the new version.
/// </summary>
public class Ui_hall_Update : UIBase
{
    private static Ui_hall_Update self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Update Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Update();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Update";
        base.LoadGame();
    }
}
