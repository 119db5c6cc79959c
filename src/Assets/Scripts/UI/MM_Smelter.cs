/*
 * A smelter window that lists food items with type 1 to 10 as SmelterItem rows, each with an icon
 * loaded from the Icon bundle. OK adds up the counts picked in all rows, needs at least three, and
 * posts the picked items to the cook endpoint. The reply is turned into a message listing what was
 * gained, and the window then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MM_Smelter : MonoBehaviour
{
    /// <summary>
    /// Declared for callers but not raised anywhere in this class.
    /// </summary>
    public delegate void OnSelectItemEnd(GameItem[] item);
    public OnSelectItemEnd onSelectItemEnd;

    public Button bt_OK;
    public GameObject GO_ItemList, Prefab_Item;

    void Start()
    {
        GetComponent<UIWindow>().onWindowHided = OnWindowHided;

        bt_OK.onClick.AddListener(OnOKClick);

        StartCoroutine(UpGameDataControl.ugdc.GetData(null, UpGameDataControl.UGD_GameItem, 1, UpGameData));

    }

    /// <summary>
    /// Counts are summed across all rows, so one row holding 3 passes, as do three rows holding 1
    /// each.
    /// </summary>
    void OnOKClick()
    {
        int ItemCount = 0;

        for (int i = 0; i < GO_ItemList.transform.childCount; i++)
        {
            ItemCount += GO_ItemList.transform.GetChild(i).GetComponent<SmelterItem>().GetNumber();              
        }
        if (ItemCount < 3)
        {
            MsgBox.CreateMsgBox("至少添加三个材料到熔炉中");
            return;
        }

        System.Collections.Generic.List<GameItem> GI = new System.Collections.Generic.List<GameItem>();
        for (int i = 0; i < GO_ItemList.transform.childCount; i++)
        {
            // Rows with nothing picked return null and are left out of the request.
            GameItem gi = GO_ItemList.transform.GetChild(i).GetComponent<SmelterItem>().GetGameItem();
            if (gi != null)
            {
                GI.Add(gi);
            }
        }

        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/cook", GameBuildingCook,
           new WWWPost.Request(0, 0, 0, GI.ToArray())));
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The icon bundle is opened before the loop and closed after it. Each icon is taken from the
    /// last entry of the buffer list right after its own load.
    /// </summary>
    IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
    {
        int ItemCount = 0;

        yield return StartCoroutine(Asset.BufferLoadAssetBegin("Icon"));

        for (int i = 0; i < Asset.gameFoodItem.Length; i++)
        {
            if (Asset.gameFoodItem[i].type <= 10 && Asset.gameFoodItem[i].type >= 1)
            {
                ItemCount++;
                SmelterItem SI = Instantiate(Prefab_Item).GetComponent<SmelterItem>();
                SI.transform.SetParent(GO_ItemList.transform, false);
                SI.GO_Parent = this.gameObject;
                SI.gameItem = Asset.gameFoodItem[i];

                yield return StartCoroutine(Asset.BufferLoadAssetList(null, new string[] { Asset.gameFoodItem[i].item_id + ".png" }));
                Texture2D T2D = (Texture2D)Asset.BufferLoadGameObjectList[Asset.BufferLoadGameObjectList.Count - 1];
                SI.Ini(Sprite.Create(T2D, new Rect(0, 0, T2D.width, T2D.height), Vector2.zero));
                SI.gameObject.SetActive(true);
            }
        }
        Asset.BufferLoadAssetEnd();

        // Rows are 63 high with a minimum of 315, five rows: 8 items give 504, and 3 items still
        // give 315. The list is then scrolled back to the top.
        GO_ItemList.GetComponent<RectTransform>().sizeDelta = new Vector2(869, ItemCount >= 5 ? 63 * ItemCount : 315);
        GO_ItemList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        msgBox.Hide();
    }

    /// <summary>
    /// gain_item type 0 is shown as a currency with its value cast to int, and type 1 as an item
    /// name and amount. Any other type gives a message with only the borders.
    /// </summary>
    IEnumerator GameBuildingCook(WWWPost.Response response, MsgBox msgBox)
    {
        string GainItemList = "共收获\n-------------------------------------";
        if (response.gain_item.type == 0)
        {
            GainItemList += "\n" + Asset.objectText.GetCurrency(response.gain_item.value.currency) + "：" + ((int)response.gain_item.value.value);
        }
        else if (response.gain_item.type == 1)
        {
            GainItemList += "\n" + Asset.objectText.GetItemName(response.gain_item.value.item_id) + "：" + response.gain_item.value.value;
        }

        MsgBox.CreateMsgBox(GainItemList + "\n-------------------------------------");

        yield return new WaitForEndOfFrame();

        msgBox.Hide();

        GetComponent<UIWindow>().HideWindow();
    }
}
