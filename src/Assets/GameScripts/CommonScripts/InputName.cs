/*
 * Runs the name window. OK sends the trimmed name to /game/player/changename, stores the returned
 * player in Asset.gamePlayerData and passes the server's name to onInputNameEnd. Cancel or the
 * return key hides it and calls onInputNameCancel. While open, it takes over the AndroidKey return
 * handler and puts the saved one back on OK and on Cancel. Hiding through UIWindow destroys the
 * window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 姓名窗口
/// </summary>
public class InputName : MonoBehaviour
{
    public delegate void OnInputNameEnd(string name);
    public delegate void OnInputNameCancel();
    public OnInputNameEnd onInputNameEnd;
    public OnInputNameCancel onInputNameCancel;

    public InputField tx_Name;
    public Button bt_OK, bt_Cancel;
    // 关闭时交还返回键（从设置窗口打开时为主界面的返回）
    AndroidKey.OnReturn LastReturn;

    void Start()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
        // Saved before it is replaced, so that OK and Cancel can give the return key back to its
        // previous handler.
        LastReturn = GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn;
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = OnCancelClick;
    }

    void OnOKClick()
    {
        if (tx_Name.text.Trim() == string.Empty)
        {
            MsgBox.CreateMsgBox("名字不能为空");
        }
        else
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/player/changename", ChangeName, new WWWPost.GamePlayerChangename(tx_Name.text.Trim()), null, false, OnMsgBoxClose));
        }
    }

    IEnumerator ChangeName(WWWPost.Response response, MsgBox msgBox)
    {
        Asset.gamePlayerData.player = response.player;
        yield return new WaitForEndOfFrame();
        msgBox.Hide();
        transform.GetComponent<UIWindow>().HideWindow();
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = LastReturn;
        if (onInputNameEnd != null)
        {
            // Passes the name from the server's reply, not the typed text.
            onInputNameEnd(response.player.info.name);
        }
    }

    void OnCancelClick()
    {
        transform.GetComponent<UIWindow>().HideWindow();
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = LastReturn;
        if (onInputNameCancel != null)
        {
            onInputNameCancel();
        }
    }

    void OnMsgBoxClose(MsgBoxType msgBoxType)
    {
    }

    void OnWindowHided()
    {
        Destroy(gameObject);
    }
}
