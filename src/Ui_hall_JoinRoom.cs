using UnityEngine;

/// <summary>
/// The join-room screen of the hall.
/// </summary>
public class Ui_hall_JoinRoom : UIBase
{
    private static Ui_hall_JoinRoom self = null;
    /// <summary>
    /// A no-op until Self has been read once, so it never builds the form just to hide it.
    /// </summary>
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_JoinRoom Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_JoinRoom();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_JoinRoom";
        base.LoadGame();
    }
}
