/*
 * Shows one room's record: the players' names and scores on four seat labels, and one row per
 * recorded round cloned from a hidden template. Show(bfid) stores the room key. OnClick_item later
 * needs that key, together with the round number parsed from the row's name, to start a replay.
 * Rows are destroyed and rebuilt on every Show.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战绩详情: a room's players with their scores and one row a round; a round starts its replay
/// (VelnetraSDK.Self.CurrGameReplay.Replayer).
/// </summary>
public class Ui_hall_RecordDetails : UIBase
{
    private GameObject btn_close;
    private UILabel[] lb_userArr = new UILabel[4];
    private GameObject obj_item;
    private List<GameObject> itemArr = new List<GameObject>();
    /// <summary>
    /// Key of the room currently shown; set by Show and read when a round row is clicked.
    /// </summary>
    private string currBfid = string.Empty;

    private static Ui_hall_RecordDetails self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_RecordDetails Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_RecordDetails();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_RecordDetails";
        base.LoadGame();
        btn_close = TranSelf.FindChild("root/btn_close").gameObject;
        UIEventListener.Get(btn_close).onClick = OnClick_btn_close;
        for (int i = 0; i < 4; i++)
        {
            lb_userArr[i] = TranSelf.FindChild("root/users/lb_user" + i).GetComponent<UILabel>();
        }
        // The row template; each round gets a copy of it named by the round number.
        obj_item = TranSelf.FindChild("root/grid/item").gameObject;
        obj_item.SetActive(false);
    }
    private void OnClick_btn_close(GameObject go)
    {
        Hide();
    }
    private void OnClick_item(GameObject go)
    {
        // go.name holds the round number written in Show, so int.Parse recovers it.
        VelnetraSDK.Self.CurrGameReplay.Replayer(currBfid, int.Parse(go.name));
    }
    /// <summary>
    /// The rounds of the room bfid, in round order.
    /// </summary>
    public void Show(string bfid)
    {
        base.Show();
        currBfid = bfid;
        BF_Record rec = GlobalData.Self.CurrRecordArr.arr[bfid];
        foreach (user_Record user in rec.uarr.Values)
        {
            // Each player's line goes on the label for their seat, so site must be 0 to 3; seats
            // with no entry in uarr are not rewritten by this loop.
            lb_userArr[user.site].text = user.nick + " " + user.jifen;
        }
        foreach (GameObject item in itemArr)
        {
            Object.Destroy(item);
        }
        itemArr.Clear();
        // Keys are copied and sorted so rows follow round order whatever the enumeration order:
        // keys 3, 1, 2 give rows for rounds 1, 2, 3 from top to bottom.
        List<int> juArr = new List<int>(rec.replayData.Keys);
        juArr.Sort();
        foreach (int ju in juArr)
        {
            GameObject go = Object.Instantiate<GameObject>(obj_item, obj_item.transform.parent);
            go.name = ju.ToString();
            go.transform.localPosition = obj_item.transform.localPosition + new Vector3(0, -100 * itemArr.Count, 0);
            go.SetActive(true);
            // Round 2, for example, is labelled 第2局.
            go.transform.FindChild("lb_ju").GetComponent<UILabel>().text = string.Format("第{0}局", ju);
            UIEventListener.Get(go).onClick = OnClick_item;
            itemArr.Add(go);
        }
    }
}
