/*
 * Replay pause toggle: the single lazily created form wires its one sprite button in LoadGame.
 * Each click flips the public isPause flag and swaps the icon to match. Show resets to unpaused
 * before displaying, so each showing starts running.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
public class Ui_game_Replaypause : UIBase
{
    UISprite sp_pause;//暂停按钮
    public bool isPause;//是否暂停
    public Ui_game_Replaypause()
    {
    }
    private static Ui_game_Replaypause self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_Replaypause Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Replaypause();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "game_Replaypause";
        base.LoadGame();
        sp_pause = TranSelf.FindChild("root/1").GetComponent<UISprite>();
        UIEventListener.Get(sp_pause.gameObject).onClick = OnClick_pause;
        
    }
    private void OnClick_pause(GameObject go)
    {
        // isPause is public, so callers read it to decide whether playback advances.
        isPause = !isPause;
        SetPauseIcon(isPause);
    }
    private void SetPauseIcon(bool ispause)
    {

        // icon_break0 is shown while paused and icon_break1 while running.
        if (ispause) {
            sp_pause.spriteName = "icon_break0";

        } else{
            sp_pause.spriteName = "icon_break1";
        }
    }
    
    public override void Show()
    {
        isPause = false;
        SetPauseIcon(isPause);
        base.Show();
    }
    public override void Hide()
    {

        base.Hide();
    }
}
