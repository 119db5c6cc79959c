/*
 * Registration panel. OK requires both password fields to match and Asset.CheckUser to accept the
 * pair, and shows a message box otherwise. CheckRegister then posts the encrypted user data to the
 * register endpoint. On status 1 it calls Response.Update and hides the window. On any other
 * status, or on a decrypt or parse failure, it shows the error in the wait box. Every hide, after
 * success or from Cancel or the back key, loads the LoginOrRegister panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRegisterButtonEvent : MonoBehaviour
{
    public InputField tx_UserID, tx_UserPWD, tx_ConfirmPWD;
    public Button bt_OK, bt_Cancel;

    void Start ()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = OnCancelClick;
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onHome = null;
    }

    void OnOKClick()
    {
        // The comparison is exact, so trailing spaces count; CheckUser is only reached once the
        // two fields match.
        if (tx_UserPWD.text != tx_ConfirmPWD.text)
        {
            MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
            MsgBox.Show("两次输入的密码不一致");
        }
        else if (!Asset.CheckUser(tx_UserID.text, tx_UserPWD.text))
        {
            MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
            MsgBox.Show("用户名或密码规则错误：用户名至少3位，密码至少6位，都只能由字母和数字组成");
        }
        else
        {
            StartCoroutine(CheckRegister(tx_UserID.text,tx_UserPWD.text));
        }
    }

    IEnumerator CheckRegister(string UserID, string UserPWD)
    {
        //===================================
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        // Text-only wait box. It is hidden on success or switched to the OK layout with the error.
        MsgBox.ShowOnlyText("正在注册，请稍后...");
        //===================================
        yield return new WaitForEndOfFrame();
        WWWPost.PostUser postRegister = new WWWPost.PostUser(UserID, UserPWD, WWWPost.client_id);
        WWW wwwRegister = new WWW("http://lbs1.game.example/auth/register", AES.Encrypt(JsonUtility.ToJson(postRegister), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
        yield return wwwRegister;
        string ErrMsg = string.Empty;
        try
        {
            WWWPost.Response getRegister = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwRegister.text, WWWPost.AESkeybytes, WWWPost.AESiv));
            Debug.Log(getRegister.status);
            if (getRegister.status == 1)
            {
                Debug.Log("注册成功");
                getRegister.Update();
                // The window is hidden before the wait box, and OnWindowHided then loads
                // LoginOrRegister, so a successful registration returns to that panel.
                transform.GetComponent<UIWindow>().HideWindow();
                MsgBox.Hide();
            }
            else
            {
                ErrMsg = "注册失败：" + getRegister.message;
            }
        }
        catch(System.Exception)
        {
            // Any exception gives this fixed message; the exception text is not shown.
            ErrMsg = "注册失败：返回数据格式获取错误";
        }
        // ErrMsg stays empty only on success.
        if (ErrMsg != string.Empty)
        {
            Debug.Log(ErrMsg);
            MsgBox.Show(ErrMsg);
        }
    }

    void OnCancelClick()
    {
        transform.GetComponent<UIWindow>().HideWindow();
    }

    void OnWindowHided()
    {
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
    }

    //==================================================
}
