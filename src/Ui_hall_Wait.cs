/*
 * Single-instance waiting form whose only control is a text label. Show(text) sets the label
 * before displaying the form, so the text is already in place when it appears.
 */
using UnityEngine;

/// <summary>
/// The waiting screen with its text.
/// </summary>
public class Ui_hall_Wait : UIBase
{
    private UILabel lb_text;
    private static Ui_hall_Wait self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Wait Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Wait();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Wait";
        base.LoadGame();
        lb_text = TranSelf.FindChild("root/lb_text").GetComponent<UILabel>();
    }
    public void Show(string text)
    {
        lb_text.text = text;
        base.Show();
    }
}
