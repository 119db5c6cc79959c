/*
 * One building plot in the build window. Clicking a plot that holds a building window toggles that
 * window, and clicking an empty plot reports its 1-based position to onBuildClick. Ini resets the
 * plot for reuse: it destroys the plot's window, clears and hides the gain button, and drops the
 * click handler. Accomplish asks the server to finish a building, copies the returned player,
 * building and party data into the shared state, then refreshes the parent MM_Build.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// 建筑地块（每层十块）
/// </summary>
public class BuildListButton : MonoBehaviour, IPointerClickHandler
{
    public delegate void OnBuildClick(int buildID);
    /// <summary>
    /// 空地块点击，参数为地块位置（从1开始）
    /// </summary>
    public OnBuildClick onBuildClick;

    /// <summary>
    /// 建筑窗体（MM_Build）
    /// </summary>
    public GameObject Parent;
    /// <summary>
    /// 收获按钮
    /// </summary>
    public Button bt_Gain;
    /// <summary>
    /// 地块上的建筑信息窗口
    /// </summary>
    public GameObject Child;

    /// <summary>
    /// 清空地块
    /// </summary>
    public void Ini()
    {
        if (Child != null)
        {
            Destroy(Child);
        }
        Child = null;
        bt_Gain.onClick.RemoveAllListeners();
        bt_Gain.gameObject.SetActive(false);
        onBuildClick = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Child != null)
        {
            Child.GetComponent<BuildListWindow>().ShowOrHide();
        }
        else if (onBuildClick != null)
        {
            // The position comes from sibling order, so the third plot under its parent reports 3.
            onBuildClick(transform.GetSiblingIndex() + 1);
        }
    }

    /// <summary>
    /// 建筑时间到，完成建筑
    /// </summary>
    public void Accomplish(int playerBuildingID)
    {
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/build/finish", SetBuildAccomplish, new WWWPost.BuildAccomplish(playerBuildingID, 0), null, false, null));
    }

    IEnumerator SetBuildAccomplish(WWWPost.Response response, MsgBox msgBox)
    {
        MainMenu.mainMenu.UpdateGamePlayerData(response.player);
        GameBuild.UpdateBuild(Asset.gameBuild, response.building);
        GameParty.UpdateParty(Asset.gameParty, response.single_party, 2);

        Parent.GetComponent<MM_Build>().Refresh();

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }
}
