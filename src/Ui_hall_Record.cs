/*
 * Lists the rooms held in GlobalData.Self.CurrRecordArr as rows cloned from a hidden template, one
 * row per entry. Each row is named by its room key, and clicking it hands that key to
 * Ui_hall_RecordDetails. Self builds the form and finds its controls on first access. Show
 * rebuilds every row from the current data each time it is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战绩列表: one row a room of GlobalData.CurrRecordArr (room number, play style, rounds, my
/// score); a row opens its rounds (Ui_hall_RecordDetails).
/// </summary>
public class Ui_hall_Record : UIBase
{
    private GameObject btn_close;
    private GameObject obj_item;
    private List<GameObject> itemArr = new List<GameObject>();

    /// <summary>
    /// Created lazily by Self; StaticHide does nothing until the form exists, so hiding never
    /// forces a load.
    /// </summary>
    private static Ui_hall_Record self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Record Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Record();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Record";
        base.LoadGame();
        btn_close = TranSelf.FindChild("root/btn_close").gameObject;
        UIEventListener.Get(btn_close).onClick = OnClick_btn_close;
        // The row template; each room gets a copy of it named by the room id.
        obj_item = TranSelf.FindChild("root/grid/item").gameObject;
        obj_item.SetActive(false);
    }
    private void OnClick_btn_close(GameObject go)
    {
        Hide();
    }
    private void OnClick_item(GameObject go)
    {
        // The row's name is the record key set in Show, which the details form uses to look up the
        // room.
        Ui_hall_RecordDetails.Self.Show(go.name);
    }
    public override void Show()
    {
        base.Show();
        // Rows from the previous Show are destroyed first, so reopening the form does not stack
        // duplicate rows.
        foreach (GameObject item in itemArr)
        {
            Object.Destroy(item);
        }
        itemArr.Clear();
        string myKey = GlobalData.Self.MyUID.ToString();
        foreach (KeyValuePair<string, BF_Record> rec in GlobalData.Self.CurrRecordArr.arr)
        {
            GameObject go = Object.Instantiate<GameObject>(obj_item, obj_item.transform.parent);
            go.name = rec.Key;
            // itemArr.Count is the number of rows already placed, so rows stack 100 units apart
            // downward from the template: the first sits at the template's spot and the third 200
            // below it.
            go.transform.localPosition = obj_item.transform.localPosition + new Vector3(0, -100 * itemArr.Count, 0);
            go.SetActive(true);
            Transform t = go.transform;
            t.FindChild("lb_pwd").GetComponent<UILabel>().text = rec.Value.bfpwd.ToString();
            t.FindChild("lb_wanfa").GetComponent<UILabel>().text = DataHelpher.GameWanfaTxt(rec.Value.rule1);
            t.FindChild("lb_ju").GetComponent<UILabel>().text = rec.Value.currju.ToString();
            // Shows the current user's jifen, looked up by the user id as a string; if that id is
            // not among the room's players, the cell is left empty.
            t.FindChild("lb_score").GetComponent<UILabel>().text = rec.Value.uarr.ContainsKey(myKey) ? rec.Value.uarr[myKey].jifen.ToString() : string.Empty;
            UIEventListener.Get(go).onClick = OnClick_item;
            itemArr.Add(go);
        }
    }
}
