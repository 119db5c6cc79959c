/*
 * One row of a selection list. It shows a GameItem's icon, name and owned count, and the plus and
 * minus buttons step a use amount between 0 and that count. The amount is reported only while the
 * toggle is on. Ini must run after gameItem is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmelterItem : MonoBehaviour
{
    public Image im_Icon;
    public Text tx_Name, tx_Number, tx_UseNumber;
    public Toggle to_IsUse;
    public Button bt_Add, bt_Minus;
    public GameObject GO_Parent;

    public GameItem gameItem;
    int UseNumber = 0;

    public void Ini(Sprite icon)
    {
        UseNumber = 0;
        tx_UseNumber.text = UseNumber.ToString();
        tx_Name.text = Asset.objectText.GetItemName(gameItem.item_id);
        tx_Number.text = gameItem.count.ToString();
        im_Icon.sprite = icon;
    }

    public int GetNumber()
    {
        if(to_IsUse.isOn)
            return UseNumber;
        return 0;
    }

    /// <summary>
    /// Returns a new GameItem with the chosen amount, which may be zero, or null when the toggle is
    /// off.
    /// </summary>
    public GameItem GetGameItem()
    {
        if (to_IsUse.isOn)
            return new GameItem(gameItem.item_id, UseNumber);
        return null;
    }

    void Start()
    {
        bt_Add.onClick.AddListener(OnAddClick);
        bt_Minus.onClick.AddListener(OnMinusClick);
    }

    void OnAddClick()
    {
        // The upper bound is the owned count read at click time.
        if (UseNumber < gameItem.count)
        {
            UseNumber++;
            tx_UseNumber.text = UseNumber.ToString();
        }
    }

    void OnMinusClick()
    {
        if (UseNumber > 0)
        {
            UseNumber--;
            tx_UseNumber.text = UseNumber.ToString();
        }
    }
}
