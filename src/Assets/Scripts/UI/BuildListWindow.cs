/*
 * Panel for one building that offers upgrade, dismantle and instant-finish actions. Upgrade and
 * dismantle first ask for confirmation through a MsgBox. Finishing first asks
 * UpGameDataControl.ugdc for the cost, shows it in a need box and only then sends the finish
 * request. Server replies arrive in coroutine callbacks that update the shared Asset data and then
 * reach MM_Build through the parent's BuildListButton, so the window must sit directly under a
 * BuildListButton object. The CanvasGroup's blocksRaycasts flag doubles as the open or closed
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BuildListWindow : MonoBehaviour
{
    public Building gamebuilding;
    public Text tx_Title;
    public Button bt_Extend;
    public Button bt_Dismantle;
    public Button bt_Complete;

    public GameObject[] StateIdle;
    public GameObject[] StateWorking;

    /// <summary>
    /// Buttons are optional and skipped when unassigned. Assigning onWindowHided with = replaces
    /// any handler already set on the UIWindow.
    /// </summary>
    public virtual void Start()
    {
        if (bt_Extend != null)
            bt_Extend.onClick.AddListener(OnExtend);
        if (bt_Dismantle != null)
            bt_Dismantle.onClick.AddListener(OnDismantle);
        if (bt_Complete != null)
            bt_Complete.onClick.AddListener(OnComplete);

        GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    /// <summary>
    /// 0 shows the idle group and hides the working group, 1 does the reverse, and any other value
    /// leaves both unchanged.
    /// </summary>
    public void SetWindowState(int StateID)
    {
        switch (StateID)
        {
            case 0:
                for (var i = 0; i < StateIdle.Length; i ++)
                {
                    StateIdle[i].SetActive(true);
                }
                for (var i = 0; i < StateWorking.Length; i++)
                {
                    StateWorking[i].SetActive(false);
                }
                break;
            case 1:
                for (var i = 0; i < StateIdle.Length; i ++)
                {
                    StateIdle[i].SetActive(false);
                }
                for (var i = 0; i < StateWorking.Length; i++)
                {
                    StateWorking[i].SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// blocksRaycasts acts as the open flag: Show sets it at once, but it is only cleared when
    /// UIWindow reports the hide through OnWindowHided.
    /// </summary>
    public void ShowOrHide()
    {
        if (this.gameObject.GetComponent<CanvasGroup>().blocksRaycasts == true) {
            Hide ();
        } else {
            Show ();
        }
    }

    public void Show()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        GetComponent<UIWindow>().ShowWindow();
    }

    public void Hide()
    {
        GetComponent<UIWindow>().HideWindow();
    }

    public virtual void OnWindowHided()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public virtual void OnExtend()
    {
        MsgBox msgBox = MsgBox.NewMsgBox(false);
        msgBox.ShowOKCancel("升级建筑将重置食材产出时间");
        msgBox.onMsgBoxClose = OnExtendMsgBoxClose;
    }

    void OnExtendMsgBoxClose(MsgBoxType msgBoxType)
    {
        if (msgBoxType == MsgBoxType.OK)
        {
            // Requests one level above the current one, so level 2 becomes 3; closing with Cancel
            // does nothing.
            transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().Extend(this.gamebuilding.building_id,this.gamebuilding.player_building_id,this.gamebuilding.level+1);
        }
    }

    public virtual void OnDismantle()
    {
        MsgBox msgBox = MsgBox.NewMsgBox(false);
        msgBox.ShowOKCancel("确定要拆除此建筑吗？\n（拆除后将不可恢复）");
        msgBox.onMsgBoxClose = OnRemoveMsgBoxClose;
    }

    public virtual void OnComplete()
    {
        // Only asks for the fast-finish cost; the finish itself is sent from OnNeedMsgBoxClose
        // after the player accepts the box opened in GetFastAsset.
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/build/finish/fast", GetFastAsset, new WWWPost.Request(this.gamebuilding.player_building_id, 0, 0, null, 0, 0, 0, 0, 0, 0, 0), null, false, null));
    }

    public void OnRemoveMsgBoxClose(MsgBoxType msgBoxType)
    {
        if (msgBoxType == MsgBoxType.OK)
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/build/remove", BuildDismantle, new WWWPost.Request(this.gamebuilding.player_building_id, 0, 0, null, 0, 0, 0, 0, 0, 0, 0), null, false, null));
        }
    }

    public void OnNeedMsgBoxClose(bool isCancel)
    {
        if (!isCancel)
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/build/finish", SetBuildAccomplish, new WWWPost.BuildAccomplish(gamebuilding.player_building_id, 1), null, false, null));
        }
    }

    /// <summary>
    /// Removes the building from Asset data first, then has MM_Build drop an entry, using the
    /// parent's position among its siblings as the index.
    /// </summary>
    IEnumerator BuildDismantle(WWWPost.Response response, MsgBox msgBox)
    {
        GameBuild.RemoveBuild (Asset.gameBuild, this.gamebuilding.player_building_id);
        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().RemoveBuild(transform.parent.GetSiblingIndex());

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

    IEnumerator SetBuildAccomplish(WWWPost.Response response,MsgBox msgBox)
    {
        //更新角色等级
        MainMenu.mainMenu.UpdateGamePlayerData(response.player);
        GameBuild.UpdateBuild(Asset.gameBuild, response.building);
        // Type 2 sends the returned party to the build list rather than the normal list.
        GameParty.UpdateParty(Asset.gameParty, response.single_party, 2);

        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().Refresh();

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

    private IEnumerator GetFastAsset(WWWPost.Response response, MsgBox msgBox)
    {
        // The returned need value is shown as text, and the box is also kept in
        // MM_Build.GO_ShowWindow.
        GameObject GO = MainMenu.ShowNeedMsgBox (response.fast_build.need.ToString(), "0:0", 2, 3);
        GO.GetComponent<MM_NeedMsgBox> ().onNeedMsgBoxClose = OnNeedMsgBoxClose;
        transform.parent.GetComponent<BuildListButton> ().Parent.GetComponent<MM_Build> ().GO_ShowWindow = GO;

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }
}
