/*
 * Runs the startup sequence behind the loading window. Once the window is shown, it obtains a
 * client id, fetches the resource list, checks the client version and downloads outdated asset
 * bundles, then loads the model bundle, theme music and the text table. When the window hides, it
 * either shows the login panel or tries an automatic login with stored credentials, then routes to
 * key entry, name entry, the "gaobie" stage or the main menu. Update only animates the progress
 * bar toward BarTarget, which UpdateContinue advances per bundle, and message box close callbacks
 * decide whether to continue, quit or open the client download page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// 进度条
    /// </summary>
    public Animator Bar;

    /// <summary>
    /// 进度条上的文字
    /// </summary>
    public Text BarText;

    /// <summary>
    /// 进度条数值
    /// </summary>
    private float BarValue;

    /// <summary>
    /// 下载
    /// </summary>
    private WWW wwwLoad;

    /// <summary>
    /// 进度条目标数值
    /// </summary>
    private float BarTarget;

    /// <summary>
    /// 目前下载的资源文件名
    /// </summary>
    private string LoadAssetName = string.Empty;

    /// <summary>
    /// 资源数据Index
    /// </summary>
    private int LoadAssetDataIndex = -1;

    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {
        BarValue = 0;
        BarTarget = 0;
        //播放的BGM读取
        if (PlayerPrefs.GetFloat("AudioBGM") == 0)
        {
            // A stored BGM value of 0, which is also what PlayerPrefs returns for a missing key,
            // selects these defaults; otherwise each saved volume is read back minus 5, e.g. a
            // stored 5.7 gives 0.7.
            MM_Other.BGM = 0.7F;
            MM_Other.Effect = 0.6F;
            MM_Other.Voice = 1;
        }
        else
        {
            MM_Other.BGM = PlayerPrefs.GetFloat("AudioBGM") - 5;
            MM_Other.Effect = PlayerPrefs.GetFloat("AudioEffect") - 5;
            MM_Other.Voice = PlayerPrefs.GetFloat("AudioVoice") - 5;
        }
        Asset.SetBGMVolume(MM_Other.BGM);
        Asset.SetEffectVolume(MM_Other.Effect);

        // OnWindowShowed starts the whole check and download chain, and OnWindowHided starts the
        // login flow.
        transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    /// <summary>
    /// 帧数
    /// </summary>
    private void Update()
    {
        // Moves the shown value 10% of the remaining gap each frame, e.g. from 0 toward 0.5 it
        // gives 0.05, then 0.095, so the bar trails BarTarget.
        BarValue = Mathf.Lerp(BarValue, BarTarget, 0.1F);
        if (wwwLoad != null)
        {
            Bar.SetFloat("BarValue", BarValue);
            if (wwwLoad.progress == 1)
            {
                // Once the label holds the initialisation text it is left unchanged, so download
                // status cannot overwrite the final phase; at progress 1 a storing message is
                // shown.
                BarText.text = (BarText.text == "初始化......") ? "初始化......" : "正在下载 " + LoadAssetName + "：存储中......";
            }
            else
            {
                // LoadAssetDataIndex is set before wwwLoad is assigned, so the index is valid
                // whenever wwwLoad is non-null; a retry count is shown only after a failure.
                BarText.text = (BarText.text == "初始化......") ? "初始化......" : "正在下载 " + LoadAssetName + "：" + (wwwLoad.progress * 100).ToString("F2") + "%" + ((Asset.assetDataList[LoadAssetDataIndex].ReLoadingNumber > 0) ? " 重试：" + Asset.assetDataList[LoadAssetDataIndex].ReLoadingNumber.ToString() : string.Empty);
            }
        }
    }

    /// <summary>
    /// Keeps a newly issued client id when a response is given; the direct path passes null and
    /// keeps the id read from PlayerPrefs. After a frame it requests the resource list, with
    /// GetAssetList on success and quitting on error.
    /// </summary>
    private IEnumerator StartCheck(WWWPost.Response response, MsgBox msgBox)
    {
        if (response != null)
        {
            WWWPost.client_id = response.client_id;
            PlayerPrefs.SetString("client_id", WWWPost.client_id);
        }
        yield return new WaitForEndOfFrame();
        //读取游戏数据
        StartCoroutine(UpGameDataControl.ugdc.GetIniData("/resource", GetAssetList,
        new WWWPost.GetData(), OnErrorMsgBoxClose, msgBox));
    }

    /// <summary>
    /// 切换MsgBox关闭事件
    /// </summary>
    private void OnCheckUpdateMsgBoxClose(MsgBoxType msgBoxType)
    {
        // OK continues into downloading; any other result quits the application.
        if (msgBoxType == MsgBoxType.OK)
        {
            StartCoroutine(UpdateContinue());
        }
        else
        {
            Application.Quit();
        }
    }

    private IEnumerator GetAssetList(WWWPost.Response response, MsgBox msgBox)
    {
        // Stores the resource list that UpdateContinue and the progress label index into.
        Asset.assetDataList = response.resource;
        //检查需要更新的数据包
        if (response.game_version.Length > 3)
        {
            string SVersion = response.game_version[0] + "." + response.game_version[1] + "." + response.game_version[2];
            string LVersion = response.game_version[0] + "." + response.game_version[1] + "." + response.game_version[2] + "." + response.game_version[3];
            //判断小更新
            if (Application.version.IndexOf(SVersion) == 0)
            {
                //判断数据包
                bool IsNeedUpdate = false;
                // PlayerPrefs holds the last downloaded version per bundle name and returns 0 for
                // one never downloaded, so a new bundle with a positive version triggers the
                // prompt.
                for (int i = 0; i < Asset.assetDataList.Length; i++)
                {
                    int AssetDataVersion = PlayerPrefs.GetInt(Asset.assetDataList[i].name);
                    if (AssetDataVersion < Asset.assetDataList[i].version)
                    {
                        IsNeedUpdate = true;
                        break;
                    }
                }
                //提示需要下载的数据
                if (IsNeedUpdate)
                {
                    // Adds a Wi-Fi advice line unless the device is on a local area network
                    // connection.
                    string NetType = (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) ? string.Empty : "\n\n（当前非WiFi网络环境，建议使用WiFi网络进行下载）";
                    msgBox.ShowOKCancel("检查到需要更新的数据包，是否进行下载？" + NetType);
                    msgBox.onMsgBoxClose = OnCheckUpdateMsgBoxClose;
                }
                else
                {
                    // Nothing is outdated: the pending box is hidden with its callback cleared
                    // first, then the download step is entered directly as if OK was pressed.
                    yield return new WaitForEndOfFrame();
                    msgBox.onMsgBoxClose = null;
                    msgBox.Hide();
                    OnCheckUpdateMsgBoxClose(MsgBoxType.OK);
                }
            }
            else
            {
                msgBox.Show("当前游戏版本与最新版本相差过多，请更新客户端\n\n当前版本：" + Application.version + "\n最新版本：" + LVersion);
                msgBox.onMsgBoxClose = OnUpdateGameMsgBoxClose;
            }
        }
        else
        {
            // Fewer than four version parts counts as a failed version fetch, and closing the box
            // quits.
            msgBox.Show("获取最新游戏版本失败，请检查网络");
            msgBox.onMsgBoxClose = OnErrorMsgBoxClose;
        }
    }

    /// <summary>
    /// 继续更新
    /// </summary>
    private IEnumerator UpdateContinue()
    {
        // Also runs when nothing is outdated, since LoadFromCacheOrDownload loads from the cache
        // when that version is already cached.
        for (int i = 0; i < Asset.assetDataList.Length; i++)
        {
            LoadAssetDataIndex = i;
            // GameError is static on Asset, so an error flagged elsewhere also stops this loop.
            if (Asset.GameError)
            {
                break;
            }
            Debug.Log("Download : " + Asset.assetDataList[i].name);
            LoadAssetName = Asset.assetDataList[i].description;
            // Target is the fraction reached once this bundle completes, e.g. with 4 bundles index
            // 1 targets 0.5.
            BarTarget = (i + 1) / (float)Asset.assetDataList.Length;
            // The version argument is the cache version, so a higher listed version forces a fresh
            // download.
            wwwLoad = WWW.LoadFromCacheOrDownload(Asset.assetDataList[i].url + "?Update", Asset.assetDataList[i].version);
            yield return wwwLoad;
            if (wwwLoad.error != null)
            {
                // Failures 1 to 3 step i back so the loop fetches the same bundle again; the
                // fourth failure shows an error box, sets GameError and stops, giving at most four
                // attempts per bundle.
                Asset.assetDataList[i].ReLoadingNumber++;
                if (Asset.assetDataList[i].ReLoadingNumber > 3)
                {
                    MsgBox msgBox = MsgBox.NewMsgBox(false);
                    msgBox.Show("资源多次下载失败，请检查当前网络");
                    msgBox.onMsgBoxClose = OnErrorMsgBoxClose;
                    Asset.GameError = true;
                    break;
                }
                else
                {
                    i--;
                }
            }
            else
            {
                // Unload(false) releases the loaded bundle, and the stored version marks it
                // current for the next GetAssetList check.
                wwwLoad.assetBundle.Unload(false);
                PlayerPrefs.SetInt(Asset.assetDataList[i].name, Asset.assetDataList[i].version);
            }
        }
        if (!Asset.GameError)
        {
            // Setting this text freezes the Update label on the initialisation message.
            BarText.text = "初始化......";
            yield return new WaitForEndOfFrame();
            // Order matters: the text asset must finish loading before LastLoadAssetText is
            // parsed, and objectText must exist before LoadScene picks tips from it; hiding the
            // window then triggers OnWindowHided.
            yield return StartCoroutine(FileManager.StartLoadModelAssetBundle(AssetName.GetAsset("Live2D").url, AssetName.GetAsset("Live2D").version));
            Asset.SetBGM("themesong");
            yield return StartCoroutine(Asset.LoadAssetText("Text", "ObjectText.json"));
            Asset.objectText = JsonUtility.FromJson<ObjectText>(Asset.LastLoadAssetText);
            yield return new WaitForEndOfFrame();
            transform.GetComponent<UIWindow>().HideWindow();
        }
    }

    /// <summary>
    /// 更新游戏MsgBox关闭事件
    /// </summary>
    private void OnUpdateGameMsgBoxClose(MsgBoxType msgBoxType)
    {
        // Every close result opens the client download page and quits.
        Application.OpenURL("http://dl.game.example");
        Application.Quit();
    }

    /// <summary>
    /// 错误提示MsgBox关闭事件
    /// </summary>
    private void OnErrorMsgBoxClose(MsgBoxType msgBoxType)
    {
        Debug.Log("Game Over");
        Application.Quit();
    }

    /// <summary>
    /// 窗口显示之后
    /// </summary>
    private void OnWindowShowed()
    {
        Debug.Log("OnWindowShow");
        // An empty or whitespace client id asks the server for one and continues in StartCheck;
        // otherwise StartCheck runs at once with a null response and box.
        WWWPost.client_id = PlayerPrefs.GetString("client_id");
        if (WWWPost.client_id.Trim() == string.Empty)
        {
            StartCoroutine(UpGameDataControl.ugdc.GetIniData("/client", StartCheck, null, OnErrorMsgBoxClose, null));
        }
        else
        {
            StartCoroutine(StartCheck(null, null));
        }
    }

    /// <summary>
    /// 窗口关闭之后
    /// </summary>
    private void OnWindowHided()
    {
        // Both stored auto-login values must be non-blank to try automatic login; otherwise the
        // login panel is loaded.
        WWWPost.auto_token = PlayerPrefs.GetString("auto_token");
        WWWPost.auto_username = PlayerPrefs.GetString("auto_username");
        Debug.Log(WWWPost.auto_username);
        //判断是否需要自动登陆
        if (WWWPost.auto_token.Trim() == string.Empty || WWWPost.auto_username.Trim() == string.Empty)
        {
            Debug.Log("--------------------1------------------");
            StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
        }
        else
        {
            Debug.Log("--------------------2------------------");
            StartCoroutine(CheckAutoLogin());
        }
    }

    /// <summary>
    /// 判断是否需要自动登陆
    /// </summary>
    private IEnumerator CheckAutoLogin()
    {
        bool IsLogin = false;
        // This progress box is hidden at the end on every path, including failed requests.
        MsgBox MsgBox = (Instantiate(Resources.Load("Tool/MsgBox")) as GameObject).GetComponent<MsgBox>();
        MsgBox.ShowOnlyText("正在登陆，请稍后...");
        yield return new WaitForEndOfFrame();
        //发送自动登陆
        WWW wwwAutoLogin = new WWW(
             "http://lbs1.game.example/auth/login",
             AES.Encrypt(JsonUtility.ToJson(new WWWPost.auto_login(WWWPost.auto_username, WWWPost.auto_token, WWWPost.client_id)),
             WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
        // The request carries the encrypted JSON of username, token and client id; the reply is
        // decrypted and parsed, and any exception falls back to the login panel.
        yield return wwwAutoLogin;
        try
        {
            WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwAutoLogin.text, WWWPost.AESkeybytes, WWWPost.AESiv));
            // Status 1 is success, and only then is the game server login attempted.
            if (getLogin.status == 1)
            {
                getLogin.Update();
                IsLogin = true;
            }
            else
            {
                Debug.Log(getLogin.message);
                StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
            }
        }
        catch
        {
            StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
        }
        //发送自动登陆成功后进入主菜单
        if (IsLogin)
        {
            //登陆游戏服务器
            WWW wwwLoginGameServer = new WWW(
                "http://lbs1.game.example/server/login",
                AES.Encrypt(JsonUtility.ToJson(new WWWPost.LoginToGameServer("0", WWWPost.client_id, WWWPost.access_token)),
                WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
            yield return wwwLoginGameServer;
            try
            {
                // A successful game server login leads to the player name check and a non-success
                // reply to key entry; a parse error returns to the login panel.
                WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwLoginGameServer.text, WWWPost.AESkeybytes, WWWPost.AESiv));
                if (getLogin.status == 1)
                {
                    getLogin.Update();
                    //读取游戏数据
                    StartCoroutine(CheckPlayerName());
                    Debug.Log("CheckPlayerName");
                }
                else
                {
                    StartCoroutine(CreateInputKey());
                    Debug.Log("CreateInputKey");
                }
            }
            catch
            {
                StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
            }
        }
        MsgBox.Hide();
    }

    /// <summary>
    /// 创建角色钥匙
    /// </summary>
    private IEnumerator CreateInputKey()
    {
        // Waits for the load so that Asset.LastLoadGameObject refers to the new key panel before
        // its window and callbacks are set.
        yield return StartCoroutine(Asset.LoadAsset("InputKey", "GamePanel", null));
        Asset.LastLoadGameObject.GetComponent<UIWindow>().ShowWindow();
        Asset.LastLoadGameObject.GetComponent<InputKey>().onInputKeyEnd = OnInputKeyEnd;
        Asset.LastLoadGameObject.GetComponent<InputKey>().onInputKeyCancel = OnInputKeyCancel;
    }

    /// <summary>
    /// 创建角色名字
    /// </summary>
    private IEnumerator CreateInputName()
    {
        // Same pattern as key entry: the loaded name panel is shown and its end and cancel
        // callbacks are wired.
        yield return StartCoroutine(Asset.LoadAsset("InputName", "GamePanel", null));
        Asset.LastLoadGameObject.GetComponent<UIWindow>().ShowWindow();
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameEnd = OnInputNameEnd;
        Asset.LastLoadGameObject.GetComponent<InputName>().onInputNameCancel = OnInputNameCancel;
    }

    /// <summary>
    /// 钥匙输入完毕
    /// </summary>
    private void OnInputKeyEnd()
    {
        // After key entry the flow rejoins the auto-login success path at the name check.
        StartCoroutine(CheckPlayerName());
    }

    /// <summary>
    /// 钥匙输入取消
    /// </summary>
    private void OnInputKeyCancel()
    {
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
    }

    /// <summary>
    /// 名字输入完毕
    /// </summary>
    /// <param name="Name">名字</param>
    private void OnInputNameEnd(string Name)
    {
        // Player status 5 plays the "gaobie" stage, whose end callback quits; any other status
        // loads the main menu.
        if (Asset.gamePlayerData.player.status == 5)
        {
            StageControl.CreateStage("gaobie", null, OnGaoBieStoryEnd);
        }
        else
        {
            StartCoroutine(LoadMainMenu());
        }
    }

    /// <summary>
    /// 名字输入取消
    /// </summary>
    private void OnInputNameCancel()
    {
        StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", gameObject));
    }

    /// <summary>
    /// 检查角色名字
    /// </summary>
    private IEnumerator CheckPlayerName()
    {
        // Refreshes Asset.gamePlayerData before the name is read; a null or empty name leads to
        // name entry, which ends in the same status check as below.
        yield return StartCoroutine(UpGameDataControl.UGD_GamePlayerData());
        Debug.Log(Asset.gamePlayerData.player.info.name);
        if (Asset.gamePlayerData.player.info.name == null || Asset.gamePlayerData.player.info.name == string.Empty)
        {
            StartCoroutine(CreateInputName());
        }
        else
        {
            if (Asset.gamePlayerData.player.status == 5)
            {
                StageControl.CreateStage("gaobie", null, OnGaoBieStoryEnd);
            }
            else
            {
                StartCoroutine(LoadMainMenu());
            }
        }
    }

    /// <summary>
    /// 检查到需要告别剧情
    /// </summary>
    private void OnGaoBieStoryEnd(string[] StoryList)
    {
        Application.Quit();
    }

    /// <summary>
    /// 读取主菜单
    /// </summary>
    private IEnumerator LoadMainMenu()
    {
        // LoadScene.Show returns only after the loading overlay is shown, so the music change and
        // main menu load happen once the overlay is up.
        yield return StartCoroutine(LoadScene.Show());
        Asset.SetBGM("maininterface");
        yield return StartCoroutine(Asset.LoadAsset("MainMenu", "GamePanel", gameObject));
    }
}
