/*
 * Start screen that offers login or registration. Each button hides the window and records the
 * choice in HideIndex. When UIWindow reports the hide finished, the Login or Register panel is
 * loaded. The device back key asks for confirmation and quits on OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILORButtonEvent : MonoBehaviour
{
    public Button Login,Register;
    int HideIndex;

	void Start ()
    {
        Login.onClick.AddListener(OnLoginButtonClick);
        Register.onClick.AddListener(OnRegisterButtonClick);
        transform.GetComponent<UIWindow>().onWindowHided=OnWindowHided;

        // Replaces the back-key handler on the shared AndroidKey object with this panel's own; the
        // next line turns off the home-key handler.
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn=OnReturn;
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onHome=null;
    }

    void OnLoginButtonClick()
    {
        transform.GetComponent<UIWindow>().HideWindow("HideIndex", 1);
        HideIndex = 1;
    }

    void OnRegisterButtonClick()
    {
        transform.GetComponent<UIWindow>().HideWindow("HideIndex", 0);
        HideIndex = 0;
    }

    void OnReturn()
    {
        // NewMsgBox(false) shows the box at once. Any close other than OK, including Hide, leaves
        // the game running.
        MsgBox msgBox = MsgBox.NewMsgBox(false);
        msgBox.ShowOKCancel("确定要退出游戏吗？");
        msgBox.onMsgBoxClose = OnReturnMsgBoxClose;
    }

    void OnReturnMsgBoxClose(MsgBoxType msgBoxType)
    {
        if(msgBoxType==MsgBoxType.OK)
        {
            Debug.Log("Game Quit");
            Application.Quit();
        }
    }

    void OnWindowHided()
    {
        // HideIndex 1 means Login; any other value loads Register.
        if (HideIndex == 1)
        {
            StartCoroutine(Asset.LoadAsset("Login", "GamePanel", gameObject));
        }
        else
        {
            StartCoroutine(Asset.LoadAsset("Register", "GamePanel",gameObject));
        }
    }

    //==================================================
}
