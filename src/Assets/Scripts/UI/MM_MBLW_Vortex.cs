/*
 * Drives the list-window entry for a vortex building where the player drops in bait and later
 * collects a unit. Ini sets the display and state, and a shared timer counts down to the server's
 * finish time until the gain button appears. Using the building opens an item picker, then a
 * confirm box, then a fishing request. Gaining, or paying to finish early through a cost box,
 * posts a finish request whose reply GainUnit uses to update cached data and reset the entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MM_MBLW_Vortex : BuildListWindow
{

    public Image Icon;
    public Text State;//状态
    public Text Yield;
    public Button Use;
    int StateID;
    int BaitItemID;
    GameObject GO_SelectItem;
    bool IsGain;//漩涡水虫可收获

    /// <summary>
    /// Status 1 is shown as idle with a blank timer; any other status is shown as in use with the
    /// given icon. StateID is status minus one, so status 1 gives 0 and status 2 gives 1, the only
    /// value OnTimer counts down for.
    /// </summary>
    public void Ini(Building gamebuilding, Sprite sprite)
    {
        this.gamebuilding = gamebuilding;
        IsGain = false;
        if (gamebuilding.status == 1)
        {
            Yield.text = "-:-:-";
            State.text = "闲置中";
        }
        else
        {
            State.text = "使用中";
            Icon.sprite = sprite;
        }
        StateID = gamebuilding.status - 1;
        SetWindowState(StateID);
    }

    public override void Start()
    {
        base.Start();

        Use.onClick.AddListener(OnUse);
        transform.parent.GetComponent<BuildListButton>().bt_Gain.onClick.AddListener(OnGainClick);

        // The timer is registered here and removed in OnDestroy, so a destroyed entry is not
        // called on later ticks.
        UpGameDataControl.AddTimer(OnTimer);
    }

    void OnDestroy()
    {
        UpGameDataControl.OnTimer.Remove(OnTimer);
    }

    /// <summary>
    /// Remaining seconds are finished_at minus server time, for example 3600 left is formatted by
    /// SecondToTimeHour. At zero or below the gain button is shown and IsGain stops further ticks
    /// until GainUnit clears it.
    /// </summary>
    void OnTimer()
    {
        if (IsGain == false && StateID == 1)
        {
            long ST = gamebuilding.ext.finished_at - Asset.ServerTime;
            if (ST <= 0)
            {
                transform.parent.GetComponent<BuildListButton>().bt_Gain.gameObject.SetActive(true);

                Yield.text = "-:-:-";
                IsGain = true;
            }
            else
            {
                Yield.text = Asset.SecondToTimeHour(ST);
            }
        }
    }

    /// <summary>
    /// Registering the picker as MM_Build's shown window ties it to the build list, and
    /// OnSelectItemEnd receives the chosen item.
    /// </summary>
    void OnUse()
    {
        GO_SelectItem = MainMenu.ShowItem(1, 3);
        GO_SelectItem.GetComponent<MM_Food>().onSelectItemEnd = OnSelectItemEnd;
        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().GO_ShowWindow = GO_SelectItem;
    }

    /// <summary>
    /// The normal collect request passes 0 as the second argument, while the paid early finish in
    /// OnVortexNeedMsgBoxClose passes 1.
    /// </summary>
    void OnGainClick()
    {
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/fishing/finish",
        GainUnit, new WWWPost.BuildAccomplish(gamebuilding.player_building_id, 0)));
    }

    void OnSelectItemEnd(int itemID)
    {
        BaitItemID = itemID;
        MsgBox GO = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        GO.ShowOKCancel("确定使用 " + Asset.objectText.GetItemName(itemID) + " 吗？");
        GO.onMsgBoxClose = OnMsgBoxClose;
    }

    /// <summary>
    /// Only OK continues: the picker is hidden and the stored BaitItemID is sent with the fishing
    /// request.
    /// </summary>
    void OnMsgBoxClose(MsgBoxType msgBoxType)//使用确定回调
    {
        if (msgBoxType == MsgBoxType.OK)
        {
            GO_SelectItem.GetComponent<UIWindow>().HideWindow();
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/fishing", BuildingFishing,
                new WWWPost.Request(gamebuilding.player_building_id, 0, 0, null, BaitItemID)));
        }
    }

    void OnVortexNeedMsgBoxClose(bool isCancel)
    {
        if (isCancel == false)
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/fishing/finish",
            GainUnit, new WWWPost.BuildAccomplish(gamebuilding.player_building_id, 1)));
        }
    }

    /// <summary>
    /// Speed-up asks the server for the cost first, and GetFastAsset shows it before anything is
    /// spent.
    /// </summary>
    public override void OnComplete()//加速完成
    {
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/fishing/fast",
        GetFastAsset, new WWWPost.Request(gamebuilding.player_building_id, 0, 0, null)));
    }

    /// <summary>
    /// The cached building is updated before the list refresh so the refresh reads the new status;
    /// the box handed in by GetData is hidden after the frame ends.
    /// </summary>
    IEnumerator BuildingFishing(WWWPost.Response response, MsgBox msgBox)//放入饵料回调
    {
        GameBuild.UpdateBuild(Asset.gameBuild, response.building);
        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().Refresh();

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

    IEnumerator GainUnit(WWWPost.Response response, MsgBox msgBox)
    {
        GameBuild.UpdateBuild(Asset.gameBuild, response.building);
        IsGain = false;
        transform.parent.GetComponent<BuildListButton>().bt_Gain.gameObject.SetActive(false);
        // Ini is rerun from the returned building so the entry shows its new state.
        Ini(response.building, null);
        if (Asset.gameUnit != null)
        {
            GameUnit.UpdateUnit(Asset.gameUnit, new GameUnit[] { response.gain_unit });
        }
        if (response.player != null)
        {
            MainMenu.mainMenu.UpdateGamePlayerData(response.player);
        }
        // The stage name starts with the unit id padded to three digits, so unit 7 gives "007",
        // and takes the "y" form when evo_step is 0.
        StageControl.CreateStage(response.gain_unit.unit_id.ToString("000") +
            (response.gain_unit.evo_step == 0 ? "ydengchang" : "dengchang"), null);

        yield return new WaitForEndOfFrame();
        msgBox.Hide();

        // Population is refreshed last, once the unit data has been updated.
        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().UpdatePopulation();//上限人口发生变化
    }

    IEnumerator GetFastAsset(WWWPost.Response response, MsgBox msgBox)//获取加速费用
    {
        // The required amount from fast_build.need fills the cost box, and its close callback
        // decides whether the paid finish is sent.
        GameObject GO = MainMenu.ShowNeedMsgBox(response.fast_build.need.ToString(), "0:0", 2, 3);
        GO.GetComponent<MM_NeedMsgBox>().onNeedMsgBoxClose = OnVortexNeedMsgBoxClose;
        transform.parent.GetComponent<BuildListButton>().Parent.GetComponent<MM_Build>().GO_ShowWindow = GO;
        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }
}
