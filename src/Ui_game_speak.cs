using UnityEngine;
using YunvaIM;

/// <summary>
/// The recording mark shown while the voice button is held.
/// </summary>
public class Ui_game_speak : UIBase
{
    private GameObject sp_speak;
    private GameObject sp_cancel;
    private float dragY;
    private bool isSpeaking;
    private string voicePath;
    private static Ui_game_speak self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_game_speak Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_speak();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "game_speak";
        base.LoadGame();
        sp_speak = TranSelf.FindChild("root/sp_speak").gameObject;
        sp_cancel = TranSelf.FindChild("root/sp_cancel").gameObject;
        voicePath = Application.persistentDataPath + "/voice.amr";
    }
    /// <summary>
    /// Pressing the voice button records; releasing it stops and sends the recording to the room's
    /// voice channel, unless the finger was dragged up to cancel.
    /// </summary>
    public void startSpeak(bool state)
    {
        if (state)
        {
            dragY = 0;
            isSpeaking = true;
            sp_speak.SetActive(true);
            sp_cancel.SetActive(false);
            base.Show();
            YunVaImSDK.instance.RecordStartRequest(voicePath);
        }
        else if (isSpeaking)
        {
            isSpeaking = false;
            YunVaImSDK.instance.RecordStopRequest();
            if (dragY < cancelDrag)
            {
                YunVaImSDK.instance.SendChannelVoiceMessage(voicePath);
            }
            Hide();
        }
    }
    const float cancelDrag = 100;
    public void OnDrag_sp_Voice(Vector2 delta)
    {
        dragY += delta.y;
        sp_speak.SetActive(dragY < cancelDrag);
        sp_cancel.SetActive(dragY >= cancelDrag);
    }
    /// <summary>
    /// Leaves the room's voice channel.
    /// </summary>
    public void LogoutChannel()
    {
        YunVaImSDK.instance.ChannelLogoutRequest();
    }
}
