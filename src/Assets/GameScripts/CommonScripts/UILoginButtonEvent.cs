/*
 * Login panel that runs a two-step sign-in and then routes the player. CheckLogin posts encrypted
 * credentials to the auth endpoint; on status 1 it calls Response.Update and remembers the user
 * name, then posts to the game-server login. Status 1 there leads to CheckPlayerName, and any
 * other status to the InputKey panel, whose success also leads to CheckPlayerName. A player with
 * no name is sent to InputName. The main menu is reached by setting IsLoadMainMenu and hiding the
 * window, because OnWindowHided chooses what to load from IsLogin and IsLoadMainMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILoginButtonEvent : MonoBehaviour
{
    public InputField tx_UserID, tx_UserPWD;
    public Button bt_OK, bt_Cancel;

    /// <summary>
    /// True only after the auth server accepts the credentials. While it is false, OnWindowHided
    /// returns to the LoginOrRegister panel.
    /// </summary>
    bool IsLogin;
    /// <summary>
    /// Set just before the window is hidden once the player is ready for the main menu. Without it,
    /// a hide after login goes back to LoginOrRegister.
    /// </summary>
    bool IsLoadMainMenu;

    void Start ()
    {
        IsLogin = false;
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

        // The back key behaves like Cancel.
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = OnCancelClick;
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onHome = null;
    }

    IEnumerator CheckLogin(string UserID, string UserPWD)
    {
        IsLogin = false;
        //===================================
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        // The wait box is text-only. Hide closes it on success, or Show turns it into an OK box
        // with the error on auth failure.
        MsgBox.ShowOnlyText("正在登陆，请稍后...");
        //===================================
        yield return new WaitForEndOfFrame();
        // The request body is the JSON of PostUser, encrypted with the key and IV held in WWWPost.
        WWWPost.PostUser postLogin = new WWWPost.PostUser(UserID, UserPWD, WWWPost.client_id);
        WWW wwwLogin = new WWW("http://lbs1.game.example/auth/login", AES.Encrypt(JsonUtility.ToJson(postLogin), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
        Debug.Log(wwwLogin.error);
        yield return wwwLogin;
        string ErrMsg = string.Empty;
        try
        {
            Debug.Log(wwwLogin.text);
            // A failed decrypt or parse throws, and the catch below builds the error from the
            // exception message.
            WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwLogin.text, WWWPost.AESkeybytes, WWWPost.AESiv));
            if (getLogin.status == 1)
            {
                Debug.Log("外层服务器登陆成功");
                // Update runs before the game-server request below, which sends
                // WWWPost.access_token.
                getLogin.Update();
                PlayerPrefs.SetString("auto_username", UserID);
                WWWPost.auto_username = UserID;
                IsLogin = true;
                // The wait box is already hidden here, so a later game-server failure is shown in
                // a new box through CreateMsgBox.
                MsgBox.Hide();
            }
            else
            {
                ErrMsg = "登陆失败：" + getLogin.message;
            }
        }
        catch (System.Exception Err)
        {
            ErrMsg = "登陆失败：" + Err.Message;
        }
        if (IsLogin)
        {
			WWW wwwLoginGameServer = new WWW("http://lbs1.game.example/server/login", AES.Encrypt(JsonUtility.ToJson(new WWWPost.LoginToGameServer("0", WWWPost.client_id, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
            yield return wwwLoginGameServer;
            try
            {
                WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwLoginGameServer.text, WWWPost.AESkeybytes, WWWPost.AESiv));
                if (getLogin.status == 1)
                {
                    getLogin.Update();
                    StartCoroutine(CheckPlayerName());
					Debug.Log("CheckPlayerName");
                }
                else
                {
                    // A status other than 1 from the game server opens the InputKey panel instead
                    // of showing an error.
                    StartCoroutine(CreateInputKey());
					Debug.Log("CreateInputKey");
                }
            }
            catch (System.Exception Err)
            {
                ErrMsg = "登陆失败：" + Err.Message;
                MsgBox.CreateMsgBox(ErrMsg);
            }
        }
        else
        {
            Debug.Log(ErrMsg);
            // Reuses the wait box, switching it to the OK layout with the error text.
            MsgBox.Show(ErrMsg);
        }
    }

    IEnumerator CreateInputKey()
    {
        yield return StartCoroutine(Asset.LoadAsset("InputKey", "GamePanel", null));
        // LastLoadGameObject is read right after its load completes, so it refers to this panel;
        // the callbacks are attached after ShowWindow.
        Asset.LastLoadGameObject.GetComponent<UIWindow>().ShowWindow();
        Asset.LastLoadGameObject.GetComponent<InputKey>().onInputKeyEnd = OnInputKeyEnd;
        Asset.LastLoadGameObject.GetComponent<InputKey>().onInputKeyCancel = OnInputKeyCancel;
    }

    IEnumerator CreateInputName()
    {
        yield return StartCoroutine(Asset.LoadAsset("InputName", "GamePanel", null));
        Asset.LastLoadGameObject.GetComponent<UIWindow>().ShowWindow();
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameEnd = OnInputNameEnd;
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameCancel = OnInputNameCancel;
    }

    void OnInputKeyEnd()
    {
        StartCoroutine(CheckPlayerName());
    }

    void OnInputKeyCancel()
    {
        // Cancelling the key panel loads LoginOrRegister directly, without going through
        // OnWindowHided.
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
    }

    void OnInputNameEnd(string Name)
    {
        // The entered name is not used here; the flow continues as if the name check had passed.
        IsLoadMainMenu = true;
        transform.GetComponent<UIWindow>().HideWindow();
    }

    void OnInputNameCancel()
    {
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
    }

    IEnumerator CheckPlayerName()
    {
        // Waits for the player data to refresh so the name test reads current values; null and
        // empty both count as having no name.
        yield return StartCoroutine(UpGameDataControl.UGD_GamePlayerData());
        if(Asset.gamePlayerData.player.info.name == null || Asset.gamePlayerData.player.info.name == string.Empty)
        {
            StartCoroutine(CreateInputName());
            Debug.Log("CreateInputName");
        }
        else
        {
            IsLoadMainMenu = true;
            transform.GetComponent<UIWindow>().HideWindow();
        }
    }

    IEnumerator Test()
    {
        string url = "http://203.0.113.10:3000/auth/login";
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["Content-Type"] = "application/yks";
        byte[] keybytes = System.Text.Encoding.UTF8.GetBytes("<AES_KEY>");
        byte[] iv = System.Text.Encoding.UTF8.GetBytes("<AES_IV>");
        string data = System.Convert.ToBase64String(AES.EncryptStringToBytes("{\"username\":\"test1\",\"password\":\"<PASSWORD>\"}", keybytes, iv));
        Debug.Log(data);
        WWW w = new WWW(url, System.Text.Encoding.UTF8.GetBytes(data), header);
        yield return w;
        Debug.Log(w.text);

    }

    void OnOKClick()
    {
        // Fields that are only whitespace are rejected, but the untrimmed text is what gets sent.
        if (tx_UserID.text.Trim() == string.Empty || tx_UserPWD.text.Trim() == string.Empty)
        {
            MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
            MsgBox.Show("用户名或密码不能为空");
        }
        else
        {
            StartCoroutine(CheckLogin(tx_UserID.text, tx_UserPWD.text));
        }
    }

    void OnCancelClick()
    {
        // Clearing IsLogin makes OnWindowHided return to LoginOrRegister.
        IsLogin = false;
        transform.GetComponent<UIWindow>().HideWindow();
    }

    void OnWindowHided()
    {
        if (IsLogin)
        {
            if(IsLoadMainMenu)
            {
                // 判断是否为告别战斗
                if (Asset.gamePlayerData.player.status == 5)
                {
                    // Player status 5 plays the gaobie stage, and the application quits when it
                    // ends instead of opening the main menu.
                    StageControl.CreateStage("gaobie", null, OnGaoBieStoryEnd);
                }
                else
                {
                    StartCoroutine(LoadMainMenu());
                }
            }
            else
            {
                StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
            }
        }
        else
        {
            StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));

        }
    }

    IEnumerator LoadMainMenu()
    {
        // Shows the loading screen first, then switches the background music and loads the main
        // menu.
        yield return StartCoroutine(LoadScene.Show());
        Asset.SetBGM("maininterface");
        yield return StartCoroutine(Asset.LoadAsset("MainMenu", "GamePanel", gameObject));
    }

    void OnGaoBieStoryEnd(string[] StoryList)
    {
        Application.Quit();
    }

    //==================================================
}
