/*
 * Works as a single-use dropdown. Add instantiates one item per name under the first child, and
 * CreateOK has to be called after the last Add to bind their click handlers. Picking an item
 * reports its text and its index among the items, then destroys the dropdown. A click on the
 * dropdown's own Button closes it without a selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDropdown : MonoBehaviour
{

    /// <summary>
    /// 按钮选择委托
    /// </summary>
    public delegate void OnSelect(string ItemName);
    public OnSelect onSelect;
    /// <summary>
    /// 按钮选择位置委托
    /// </summary>
    public delegate void OnSelectID(int ItemID, int Count);
    public OnSelectID onSelectID;

    // 下拉列表项
    public GameObject GO_下拉列表项;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnOtherClick);
    }

    /// <summary>
    /// 添加项
    /// </summary>
    /// <param name="ItemName"></param>
    public void Add(string ItemName)
    {
        GameObject GO_ListItem = Instantiate(GO_下拉列表项);
        GO_ListItem.transform.GetChild(0).GetComponent<Text>().text = ItemName;
        GO_ListItem.transform.SetParent(transform.GetChild(0), false);
    }

    /// <summary>
    /// 创建完成，绑定事件
    /// </summary>
    public void CreateOK()
    {
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
            // Items added after this loop have no handler bound.
            EventTriggerListener.Get(transform.GetChild(0).GetChild(i).gameObject).onClick = OnButtonClick;
        }
    }

    public void OnButtonClick(GameObject ButtonObject)
    {
        if (onSelect != null)
        {
            onSelect(ButtonObject.transform.GetChild(0).GetComponent<Text>().text);
        }

        if (onSelectID != null)
        {
            // Reports the item's index and the total item count; the third of five items gives (2,
            // 5).
            onSelectID(ButtonObject.transform.GetSiblingIndex(), ButtonObject.transform.parent.childCount);
        }

        Destroy(gameObject);
    }

    public void OnOtherClick()
    {
        Destroy(gameObject);
    }
}
