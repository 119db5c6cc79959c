/*
 * Drives a warehouse menu panel whose five category buttons each open one sub-window through
 * MainMenu. Only one sub-window is tracked at a time, in GO_ShowWindow, so opening another first
 * hides the tracked one. When this panel's UIWindow finishes showing, it opens a default
 * sub-window once: the buy blueprint window if IsForBuy is set, otherwise the build blueprint
 * list. When the panel starts hiding, it hides the tracked sub-window, and it destroys itself once
 * hiding is done.
 */
using UnityEngine;

using UnityEngine.UI;

public class MM_WareHouse : MonoBehaviour
{
    public bool IsForBuy;
    public Button bt_Blueprint; //蓝图
    public Button bt_Gift; //礼物
    public Button bt_Bait; //钓料
    public Button bt_Food; //鱼食
    public Button bt_Debris; //残骸   

    /// <summary>
    /// Single slot for the open sub-window; each click hides the previous window and then replaces
    /// this reference.
    /// </summary>
    private GameObject GO_ShowWindow;

    /// <summary>
    /// Set once the default sub-window has been opened, so a repeated OnWindowShowed does not open
    /// another.
    /// </summary>
    private bool IsShow;
    /// <summary>
    /// Set when hiding begins, so OnWindowShowed cannot open a sub-window on a closing panel.
    /// </summary>
    private bool IsDestroy;

    // Use this for initialization
    void Start()
    {
        bt_Blueprint.onClick.AddListener(OnBlueprintClick);
        bt_Gift.onClick.AddListener(OnGiftClick);
        bt_Bait.onClick.AddListener(OnBaitClick);
        bt_Food.onClick.AddListener(OnFoodClick);
        bt_Debris.onClick.AddListener(OnDebrisClick);

        // Requires a UIWindow on the same GameObject; plain assignment replaces any handler set
        // earlier.
        transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
        transform.GetComponent<UIWindow>().onWindowHide = OnWindowHide;
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    private void OnBlueprintClick()
    {	
	if (GO_ShowWindow == null)
        {
            GO_ShowWindow = MainMenu.ShowBuildBlueprint(0);
            GO_ShowWindow.GetComponent<MM_BuildBlueprint>().GO_Parent = gameObject;
            // Blueprint selection from here is routed to OnSelectBlueprintEnd, which only shows a
            // message.
            GO_ShowWindow.GetComponent<MM_BuildBlueprint>().onSelectBlueprintEnd = OnSelectBlueprintEnd;
        }
        else
        {
            // Hide before overwriting the reference; otherwise the old window would stay open and
            // untracked.
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
            GO_ShowWindow = MainMenu.ShowBuildBlueprint(0);
            GO_ShowWindow.GetComponent<MM_BuildBlueprint>().GO_Parent = gameObject;
            GO_ShowWindow.GetComponent<MM_BuildBlueprint>().onSelectBlueprintEnd = OnSelectBlueprintEnd;
        }
    }

    //礼物
    private void OnGiftClick()
    {
        if (GO_ShowWindow == null)
        {
            // Each item button passes its own second argument (gift 2, bait 3, food 1, debris 5),
            // and the returned window must carry an MM_Food component.
            GO_ShowWindow = MainMenu.ShowItem(0, 2);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
        else
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
            GO_ShowWindow = MainMenu.ShowItem(0, 2);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
    }

    //钓料
    private void OnBaitClick()
    {
        if (GO_ShowWindow == null)
        {
            GO_ShowWindow = MainMenu.ShowItem(0, 3);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
        else
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
            GO_ShowWindow = MainMenu.ShowItem(0, 3);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
    }
    //鱼食
    private void OnFoodClick()
    {
        if (GO_ShowWindow == null)
        {
            GO_ShowWindow = MainMenu.ShowItem(0, 1);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
        else
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
            GO_ShowWindow = MainMenu.ShowItem(0, 1);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
    }
    //残骸
    private void OnDebrisClick()
    {
        if (GO_ShowWindow == null)
        {
            GO_ShowWindow = MainMenu.ShowItem(0, 5);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
        else
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
            GO_ShowWindow = MainMenu.ShowItem(0, 5);
            GO_ShowWindow.GetComponent<MM_Food>().GO_Parent = gameObject;
        }
    }

    //蓝图选择完毕
    private void OnSelectBlueprintEnd(GameItem gameItem)
    {
        // Refuses the selection with a message box and does nothing with gameItem.
        MsgBox.CreateMsgBox("不可以直接在仓库内使用蓝图");
    }

    //窗口显示完毕,进入下一个窗口
    void OnWindowShowed()
    {
        if(IsShow == false && IsDestroy == false)
        {
            IsShow = true;

            if(IsForBuy)
            {
                // Unlike the build path, the buy window gets no GO_Parent or selection callback.
                GO_ShowWindow = MainMenu.ShowBuyBlueprint(0);
            }
            else
            {
                GO_ShowWindow = MainMenu.ShowBuildBlueprint(0);
                GO_ShowWindow.GetComponent<MM_BuildBlueprint>().GO_Parent = gameObject;
                GO_ShowWindow.GetComponent<MM_BuildBlueprint>().onSelectBlueprintEnd = OnSelectBlueprintEnd;
            }           
        }
    }
    //窗口开始消失
    void OnWindowHide()
    {
        // Flag is set before hiding the child so no new sub-window is opened afterward.
        IsDestroy = true;
        if(GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
    }
    //窗口消失完毕
    void OnWindowHided()
    {
        // Destroys the panel only after its hide has finished.
        Destroy(gameObject);
    }
}
