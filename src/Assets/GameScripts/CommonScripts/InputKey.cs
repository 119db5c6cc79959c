/*
 * Runs the activation-code window. OK sends the trimmed code to /server/fresher through
 * UpGameDataControl, and on success hides the window and calls onInputKeyEnd. Cancel or the
 * Android return key hides it and calls onInputKeyCancel. Hiding through UIWindow ends in
 * OnWindowHided, which destroys the window object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 激活码窗口
/// </summary>
public class InputKey : MonoBehaviour
{
    public delegate void OnInputKeyEnd();
    public delegate void OnInputKeyCancel();
    public OnInputKeyEnd onInputKeyEnd;
    public OnInputKeyCancel onInputKeyCancel;

    public InputField tx_Key;
    public Button bt_OK, bt_Cancel;

    void Start()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
        // Replaces the shared AndroidKey handler, so while this window is open the return key
        // cancels it.
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = OnCancelClick;
    }

    void OnOKClick()
    {
        // A code of only spaces counts as empty, because it is trimmed both before this check and
        // before it is sent.
        if (tx_Key.text.Trim() == string.Empty)
        {
            MsgBox.CreateMsgBox("激活码不能为空");
        }
        else
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/server/fresher", ServerFresher, new WWWPost.ServerFresher("0", tx_Key.text.Trim(), WWWPost.client_id, WWWPost.access_token), null, false, OnMsgBoxClose));
        }
    }

    IEnumerator ServerFresher(WWWPost.Response response, MsgBox msgBox)
    {
        yield return new WaitForEndOfFrame();
        msgBox.Hide();
        transform.GetComponent<UIWindow>().HideWindow();
        if (onInputKeyEnd != null)
        {
            onInputKeyEnd();
        }
    }

    void OnCancelClick()
    {
        transform.GetComponent<UIWindow>().HideWindow();
        if (onInputKeyCancel != null)
        {
            onInputKeyCancel();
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
