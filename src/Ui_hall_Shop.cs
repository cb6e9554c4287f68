/*
 * Presents up to six items from GlobalData.Self.shopCoinfig in fixed slots named 0 to 5. AskConfig
 * builds the form through Self and fills the slots. SetItems stores each item by slot index, so a
 * click can map the slot's name back to its item. Clicking a slot serialises that item to JSON and
 * passes it to the native platform's pay call.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// The shop of room cards.
/// </summary>
public class Ui_hall_Shop : UIBase
{
    /// <summary>
    /// Number of slots in the layout; config entries beyond this count are not shown.
    /// </summary>
    const int cnItem = 6;
    private GameObject[] obj_item = new GameObject[cnItem];
    private UILabel[] lb_name = new UILabel[cnItem];
    private UILabel[] lb_price = new UILabel[cnItem];
    private ShopCoinfigItem[] items = new ShopCoinfigItem[cnItem];
    private GameObject btn_close;
    private static Ui_hall_Shop self = null;
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Shop Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Shop();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        this.formName = "hall_Shop";
        base.LoadGame();
        for (int i = 0; i < cnItem; i++)
        {
            obj_item[i] = TranSelf.FindChild("root/items/" + i).gameObject;
            lb_name[i] = TranSelf.FindChild("root/items/" + i + "/lb_name").GetComponent<UILabel>();
            lb_price[i] = TranSelf.FindChild("root/items/" + i + "/lb_price").GetComponent<UILabel>();
            UIEventListener.Get(obj_item[i]).onClick = OnClick_item;
        }
        btn_close = TranSelf.FindChild("root/btn_close").gameObject;
        UIEventListener.Get(btn_close).onClick = OnClick_btn_close;
    }
    /// <summary>
    /// At login: starts the queue of unconfirmed iOS pay receipts (once) and lays out the goods of
    /// GlobalData.shopCoinfig.
    /// </summary>
    public static void AskConfig()
    {
        // Runs before the slots are filled; the Self access on the next line loads the form if it
        // has not been built yet.
        IosPay.InitDicPayInfo();
        Self.SetItems(GlobalData.Self.shopCoinfig);
    }
    private void SetItems(ShopCoinfig config)
    {
        for (int i = 0; i < cnItem; i++)
        {
            // A slot takes the config entry at its index; with a null config or a shorter list it
            // holds null and is hidden, so four entries leave slots 4 and 5 inactive.
            items[i] = (config != null && i < config.list.Count) ? config.list[i] : null;
            obj_item[i].SetActive(items[i] != null);
            if (items[i] != null)
            {
                lb_name[i].text = items[i].name;
                lb_price[i].text = items[i].price.ToString();
            }
        }
    }
    /// <summary>
    /// Buying goes to the native side's pay with the goods' id and price.
    /// </summary>
    private void OnClick_item(GameObject go)
    {
        // Slot objects are named by their index under root/items, so the name parses straight to
        // the index into items.
        ShopCoinfigItem item = items[int.Parse(go.name)];
        VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, (int)NativeClassFun.USER_Pay, JsonMapper.ToJson(item));
    }
    private void OnClick_btn_close(GameObject go)
    {
        Hide();
    }
}
