/*
 * Runs a Unity story editor screen. Start wires the buttons and the console input, creates the
 * static cast lists and starts a coroutine that loads the Live2D asset bundle and the character
 * config into CN. Console commands load, save, reset, preview or set editor-only values. Load and
 * save run as coroutines and clear ControlIsON until they finish, so no other command is accepted
 * in the meantime. Preview and save both run CheckStory first, which walks the story list and its
 * nested lists. The static Log writes through static copies of the console objects, which Start
 * assigns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryEdit : MonoBehaviour
{
    // 关闭控制台按钮
    public Button bt_关闭;
    // 角色名 / ID输入框，添加按钮
    public InputField if_出场角色名;
    public Button bt_添加;
    // 折叠按钮
    public Button bt_折叠;
    // 预览按钮
    public Button bt_预览;
    // 出场角色滚动面板
    public GameObject GO_出场角色滚动面板;
    /// <summary>
    /// CreateCharacter instantiates this template once per added character; each copy needs
    /// Character and Toggle components.
    /// </summary>
    public GameObject go_出场角色模板;
    // 指令列表
    public GameObject GO_指令列表;
    // 触摸舞台
    public GameObject GO_TouchStage;

    // 出场角色列表
    public static List<string> 出场角色列表;
    /// <summary>
    /// CreateCharacter appends to this list and 出场角色列表 together, so index i in both refers to the
    /// same character; both lists are handed to StorySave when saving.
    /// </summary>
    public static List<GameObject> GO_出场角色列表;

    /// <summary>
    /// Static and on by default; when set, save runs the JSON through AES.AESEncrypt and load runs
    /// it through AES.AESDecrypt. The aeson and aesoff commands switch it.
    /// </summary>
    public static bool IsAESON = true;

    /// <summary>
    /// Starts as a default instance and is replaced once the config has been read in
    /// StartLoadModelAssetBundle.
    /// </summary>
    CharacterName CN = new CharacterName();

    void Start()
    {
        // Err records how far Start got, so the catch block's log shows the stage; for example, an
        // exception while binding the UIStoryList leaves it at 2.
        int Err = 0;
        try
        {
            ControlIsON = true;

            // 添加出场角色按钮事件绑定
            bt_添加.onClick.AddListener(On添加Click);
            // 控制台关闭按钮事件绑定
            bt_关闭.onClick.AddListener(On控制台关闭Click);
            // 折叠按钮事件绑定
            bt_折叠.onClick.AddListener(On折叠Click);
            // 预览按钮事件绑定
            bt_预览.onClick.AddListener(On预览按钮Click);
            // 控制台输入栏事件绑定，解析指令
            if_控制台输入.onEndEdit.AddListener(On控制台输入EndEdit);

            Err = 1;

            // These lists are static and are rebuilt on every Start, so whatever an earlier
            // instance held is dropped.
            出场角色列表 = new List<string>();
            GO_出场角色列表 = new List<GameObject>();

            Err = 2;

            // 将指令列表绑定为全局列表
            GO_指令列表.GetComponent<UIStoryList>().storyList = StoryControl.storyList;

            Err = 3;

            // 对预览舞台进行事件绑定
            GameObject.Find("StoryStage").GetComponent<StoryStage>().onEnd = On预览Click;

            Err = 4;

            // The static Log can reach the console only through these static copies; on a first
            // run, a Log call before this point would find them null.
            sif_控制台文本 = if_控制台文本;
            sGO_控制台 = GO_控制台;

            Err = 5;

            // 进入剧情编辑模式
            StoryControl.IsEditor = true;

            Err = 6;

            // 加载Live2D模型包
            if (IOFile.IsExists(Application.dataPath + "/Story/Live2D.assetbundle"))
            {
                Err = 7;
                // Start returns while this coroutine is still running, so CN keeps its default
                // instance until the coroutine assigns it.
                StartCoroutine(StartLoadModelAssetBundle());
            }
            else
            {
                Log("编辑器工作不正常：资源文件不存在！请确保编辑器根目录下的Story文件夹内存在Live2D.assetbundle文件！");
            }

            Err = 8;
        }
        catch (System.Exception Ex)
        {
            // The exception may have been thrown before the normal assignments, and Log needs
            // these static fields to write the report.
            sif_控制台文本 = if_控制台文本;
            sGO_控制台 = GO_控制台;
            Log(Err.ToString() + "\n\n" + Ex.Message + "\n" + Ex.Source + "\n" + Ex.StackTrace);
        }
    }






    /// <summary>
    /// 载入模型包异步方法
    /// </summary>
    IEnumerator StartLoadModelAssetBundle()
    {
        Log("开始检查数据包......");

        // Clears Unity's asset bundle cache before the bundle is loaded.
        Caching.CleanCache();

        // Waits for FileManager's loader to finish before the config is read through it.
        yield return StartCoroutine(FileManager.StartLoadModelAssetBundle("file://" + Application.dataPath + "/Story/Live2D.assetbundle", 1));

        try
        {
            // The parsed CharacterName replaces CN, which CreateCharacter then uses to resolve
            // names and the logcharacterlist command prints.
            CN = JsonUtility.FromJson<CharacterName>(FileManager.LoadString("assets/resources/live2d/config.json"));
            Log("编辑器工作正常，文本加密：" + IsAESON.ToString());
        }
        catch (System.Exception Ex)
        {
            Log(Ex.Message + "\n" + Ex.Source + "\n" + Ex.StackTrace);
        }
    }





    // 记录控制台状态
    static bool ControlIsON;
    void Update()
    {
        // The back-quote key toggles the console; the command parser strips back-quote characters,
        // so one typed into the field while toggling does not change the command word.
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            GO_控制台.SetActive(!GO_控制台.activeSelf);
        }
    }





    // 追加编辑器控制台日志文本
    public GameObject GO_控制台;
    static GameObject sGO_控制台;
    public InputField if_控制台文本;
    static InputField sif_控制台文本;
    public InputField if_控制台输入;
    /// <summary>
    /// Puts the newest entry at the top, after a short time stamp. Every call also makes the
    /// console visible.
    /// </summary>
    public static void Log(string Text)
    {
        sif_控制台文本.text = System.DateTime.Now.ToShortTimeString() + " - " + Text + "\n" + sif_控制台文本.text;
        sGO_控制台.SetActive(true);
    }





    /// <summary>
    /// Lets the button, which gives no argument, share the toggle with StoryStage.onEnd, which
    /// passes a string array.
    /// </summary>
    void On预览按钮Click()
    {
        On预览Click(null);
    }
    /// <summary>
    /// Toggles the preview. While StoryStage.IsPlay is set it stops playback and restores the
    /// editing view; otherwise it validates the story and starts playback. Because StoryStage.onEnd
    /// is bound here, the end of playback also comes through the stop branch.
    /// </summary>
    void On预览Click(string[] RunStoryList)
    {
        if (StoryStage.IsPlay)
        {
            StoryStage.IsPlay = false;

            // This undoes the start branch for each cast entry: camera background white at alpha
            // 0.3, panel colour opaque and clickable again, both objects active, and the animator
            // back to IsShow true with Init false.
            StoryStage.CLL.Clear();
            for (int i = 0; i < GO_出场角色滚动面板.transform.childCount; i++)
            {
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DModel.GetComponent<Camera>().backgroundColor =
                        new Color(1, 1, 1, 0.3f);
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<RawImage>().color =
                        new Color(1, 1, 1, 1);
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<RawImage>().raycastTarget = true;

                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DModel.SetActive(true);
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.SetActive(true);

                Debug.Log(GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.name);
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<Animator>().SetBool("IsShow", true);
                GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<Animator>().SetBool("Init", false);
            }

            transform.GetComponent<Animator>().SetBool("IsShow", true);
            GameObject GO_StoryStage = GameObject.Find("StoryStage");
            for (int i = 0; i < GO_StoryStage.transform.childCount; i++)
            {
                // Any StoryStage child whose name contains DropDown is destroyed, so none remains
                // after stopping.
                if (GO_StoryStage.transform.GetChild(i).name.IndexOf("DropDown") != -1)
                {
                    Destroy(GO_StoryStage.transform.GetChild(i).gameObject);
                }
            }
            GO_StoryStage.GetComponent<AudioSource>().Stop();

            GO_TouchStage.SetActive(true);
        }
        else
        {
            // Playback starts only if validation passes; CheckStory has already logged its reason,
            // and this line adds only that the preview was stopped.
            if (CheckStory(StoryControl.storyList))
            {
                StoryStage.IsPlay = true;

                // Each character is registered in StoryStage.CLL with its Name, Live2DPanel and
                // Live2DModel before the two objects are deactivated. Its camera background is set
                // to alpha 0 and its panel stops taking raycasts.
                StoryStage.CLL.Clear();
                for (int i = 0; i < GO_出场角色滚动面板.transform.childCount; i++)
                {
                    StoryStage.CLL.Add(GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Name,
                        GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel,
                        GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DModel);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DModel.GetComponent<Camera>().
                                                backgroundColor = new Color(1, 1, 1, 0);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<RawImage>().raycastTarget = false;

                    Debug.Log(GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.name);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<Animator>().SetBool("IsShow", false);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.GetComponent<Animator>().SetBool("Init", true);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DModel.SetActive(false);
                    GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Live2DPanel.SetActive(false);
                }

                transform.GetComponent<Animator>().SetBool("IsShow", false);

                GO_TouchStage.SetActive(false);

                // Begin runs last, once CLL is filled and the editor panel and touch stage are
                // hidden.
                GameObject.Find("StoryStage").GetComponent<StoryStage>().Begin();
            }
            else
            {
                Log("预览终止！");
            }
        }
    }





    void On折叠Click()
    {
        // Folding is ignored during a preview, so the panel stays hidden as the preview left it.
        if (StoryStage.IsPlay) { return; }
        transform.GetComponent<Animator>().SetBool("IsShow", !transform.GetComponent<Animator>().GetBool("IsShow"));
    }





    void On控制台输入EndEdit(string Text)
    {
        // While a load or save coroutine holds ControlIsON false, input is ignored; this return
        // also skips the clearing of the field at the end, so the typed text stays.
        if (!ControlIsON) { return; }
        // The text is split on single spaces, so a double space adds an empty part that counts
        // toward Cmd.Length; "load  a" gives three parts and is rejected. Only the first word is
        // lowercased, so "SAVE Ch1" writes Ch1.json.
        string[] Cmd = Text.Replace("`", string.Empty).Split(' ');
        Cmd[0] = Cmd[0].ToLower();
        switch (Cmd[0])
        {
            case "help":
                Log("------------------------------------------");
                Log("cls" + "\t\t\t\t\t\t\t\t\t\t" + "清空控制台内容");
                Log("logCharacterList" + "\t\t\t\t" + "查看现有角色列表");
                Log("SetPlayerName 名称" + "\t\t" + "设置临时玩家名称");
                Log("SetCondition 条件 值" + "\t\t" + "设置临时条件");
                Log("New" + "\t\t\t\t\t\t\t\t\t" + "创建新剧情文本（旧文本不会进行自动保存）");
                Log("AESOFF" + "\t\t\t\t\t\t\t" + "明文剧情文本");
                Log("AESON" + "\t\t\t\t\t\t\t\t" + "加密剧情文本");
                Log("test" + "\t\t\t\t\t\t\t\t\t\t" + "预览剧情内容");
                Log("save 文件名" + "\t\t\t\t\t\t" + "存储剧情文本");
                Log("load 文件名" + "\t\t\t\t\t\t" + "加载剧情文本");
                break;
            case "load":
                if (Cmd.Length == 2)
                {
                    // The flag is cleared before the coroutine starts; LoadStory sets it back when
                    // it finishes, whatever the outcome.
                    ControlIsON = false;
                    StartCoroutine(LoadStory(Cmd[1]));
                }
                else
                {
                    Log("load指令错误，参数数量不一致，请输入help查询指令列表");
                }
                break;
            case "save":
                if (Cmd.Length == 2)
                {
                    ControlIsON = false;
                    StartCoroutine(SaveStory(Cmd[1]));
                }
                else
                {
                    Log("save指令错误，参数数量不一致，请输入help查询指令列表");
                }
                break;
            case "aeson":
                IsAESON = true;
                Log("设定为加密剧情文本");
                break;
            case "aesoff":
                IsAESON = false;
                Log("设定为明文剧情文本");
                break;
            case "new":
                Init();
                break;
            case "cls":
                sif_控制台文本.text = string.Empty;
                break;
            case "test":
                On预览Click(null);
                break;
            case "logcharacterlist":
                for (int i = 0; i < CN.C_Name.Length; i++)
                {
                    Log(CN.C_Name[i]);
                }
                break;
            case "setcondition":
                if (Cmd.Length == 3)
                {
                    // The condition becomes true only for the exact text "true"; "True" or "1"
                    // sets it to false.
                    StoryStage.StoryCondition.SetCondition(Cmd[1], Cmd[2] == "true");
                    Log("已设置条件：“" + Cmd[1] + "”设置为：" + StoryStage.StoryCondition[Cmd[1]].ToString() + "。此处条件仅于编辑器内使用，最终设置由主程序参数决定！");
                }
                else
                {
                    Log("setcondition指令错误，参数数量不一致，请输入help查询指令列表");
                }
                break;
            case "setplayername":
                if (Cmd.Length == 2)
                {
                    StoryStage.PlayerName = Cmd[1];
                    Log("已将玩家名设置为：" + StoryStage.PlayerName + "。此处玩家名仅于编辑器内使用，最终设置由主程序参数决定！");
                }
                else
                {
                    Log("setplayername指令错误，参数数量不一致，请输入help查询指令列表");
                }
                break;
            case "logstorydata":
                StoryControl.storyList.DebugLog();
                break;
            case "outcharacterlist":
                // Writes CN back out as JSON to config.json and sends IOFile.CreateFile's return
                // value to the Unity debug log.
                Debug.Log(IOFile.CreateFile("config.json", JsonUtility.ToJson(CN)));
                break;
            // An empty first word does nothing; input such as " help" with a leading space lands
            // here.
            case "":
                break;
            default:
                if (Text.Trim() != string.Empty)
                {
                    Log("指令错误，请输入help查询指令列表");
                }
                break;
        }

        if_控制台输入.text = string.Empty;
    }








    // 初始化剧情
    void Init()
    {
        // Resets the editor. It empties both static cast lists, calls Delete on every cast entry,
        // destroys the touch stage's children, and clears both the UI list and
        // StoryControl.storyList.
        出场角色列表.Clear();
        GO_出场角色列表.Clear();

        for (int i = 0; i < GO_出场角色滚动面板.transform.childCount; i++)
        {
            GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Delete();
        }
        // Destroy takes effect at the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for(int i = 0; i < GO_TouchStage.transform.childCount; i++)
        {
            Destroy(GO_TouchStage.transform.GetChild(i).gameObject);
        }

        GO_指令列表.GetComponent<UIStoryList>().Clear();

        StoryControl.storyList.Clear();
    }







    // 剧本异步读取方法
    bool IsLoadError;
    /// <summary>
    /// IsLoadError is shared by this method and every nested file load, and it is reset only here,
    /// so an error in any file marks the whole load as interrupted.
    /// </summary>
    IEnumerator LoadStory(string FileName)
    {
        Log("------------------------------------------");
        Log("开始执行加载命令...");
        // Each WaitForEndOfFrame yields one frame so the console can show the message before the
        // next step runs.
        yield return new WaitForEndOfFrame();

        IsLoadError = false;

        Log("开始执行清理...");
        yield return new WaitForEndOfFrame();

        // The current story is wiped before reading, so a failed load leaves the editor empty or
        // only partly filled.
        Init();

        yield return StartCoroutine(LoadStory(true, GO_指令列表, FileName));

        if (IsLoadError)
        {
            Log("加载中断！");
        }
        else
        {
            Log("加载完成！");
        }

        ControlIsON = true;
    }





    // 剧本异步读取方法
    IEnumerator LoadStory(bool IsFirst, GameObject GO_StoryList, string FileName)
    {
        Log("开始加载：" + FileName + ".json ...");
        yield return new WaitForEndOfFrame();

        // Story files sit under Application.dataPath/Story, the same folder as the asset bundle,
        // and are named FileName.json.
        WWW wwwLoad = new WWW("file://" + Application.dataPath + "/Story/" + FileName + ".json");
        yield return wwwLoad;

        // An error only sets the flag; the later steps check IsLoadError and skip themselves, so
        // the method still runs to its end.
        if (wwwLoad.error != null)
        {
            Log("错误：此文本不存在");
            IsLoadError = true;
        }

        StorySave SS = new StorySave();
        if (!IsLoadError)
        {
            try
            {
                // The file must be read with the IsAESON setting it was saved with. A file read
                // the other way takes the wrong branch, and any exception from it is reported as
                // an invalid text format.
                SS = JsonUtility.FromJson<StorySave>(IsAESON ? AES.AESDecrypt(wwwLoad.text, "") : wwwLoad.text);
            }
            catch (System.Exception)
            {
                Log("错误：文本格式非法！");
                IsLoadError = true;
            }
        }

        // Only the top-level file carries the cast; nested files are saved with null cast lists
        // and skip this step.
        if ((!IsLoadError) && IsFirst)
        {
            Log("开始加载出场角色...");
            yield return new WaitForEndOfFrame();

            // Character and ChaTransform are parallel lists: entry i pairs a name with its
            // position.
            if (SS.Character.Count == SS.ChaTransform.Count)
            {
                for (int i = 0; i < SS.Character.Count; i++)
                {
                    CreateCharacter(SS.Character[i], SS.ChaTransform[i]);
                }
            }
            else
            {
                LogError(FileName, 0, "非法文本，出场角色数量与坐标信息数量不一致！");
                IsLoadError = true;
            }
        }

        if (!IsLoadError)
        {
            Log("开始加载剧情列表...");
            yield return new WaitForEndOfFrame();

            // Each entry is added to GO_StoryList's UIStoryList. For 选项 and 条件, storyStringValue
            // names a sub-file, which is loaded recursively into the panel returned by
            // CreateStoryListPanel(true). For example, ch1 pulls in ch1_1, ch1_2 and so on.
            for (int i = 0; i < SS.storyList.Count; i++)
            {
                GameObject GO_UIStory = GO_StoryList.GetComponent<UIStoryList>().Add(SS.storyList[i]);
                if (SS.storyList[i].storyType == StoryType.选项 || SS.storyList[i].storyType == StoryType.条件)
                {
                    yield return StartCoroutine(LoadStory(false, GO_UIStory.GetComponent<UIStoryOption>().CreateStoryListPanel(true), SS.storyList[i].storyStringValue));
                }
            }
        }
    }






    // 剧本异步存储方法
    IEnumerator SaveStory(string FileName)
    {
        Log("------------------------------------------");
        Log("开始执行存储命令...");
        yield return new WaitForEndOfFrame();

        Log("正在检查合法性...");
        yield return new WaitForEndOfFrame();

        // Whether validation passes or fails, ControlIsON is restored, so the console accepts
        // commands again.
        if (CheckStory(StoryControl.storyList))
        {
            Log("剧情文本格式合法，正在进行存储...");
            yield return new WaitForEndOfFrame();

            // The string overload signals success with an empty string and otherwise returns the
            // error text.
            string ReErr = SaveStory(FileName, StoryControl.storyList, 出场角色列表, GO_出场角色列表);
            if (ReErr == string.Empty)
            {
                Log("存储完成！");
            }
            else
            {
                Log("错误：" + ReErr);
            }

            ControlIsON = true;
        }
        else
        {
            Log("存储命令中断！");
            ControlIsON = true;
        }
    }







    /// <summary>
    /// Checks the entries in order and returns false at the first problem, after logging the list's
    /// storyText and the entry index. It recurses into 选项 and 条件 sublists. The empty-list rule also
    /// applies to those sublists, so an option with no entries fails.
    /// </summary>
    bool CheckStory(StoryList SL)
    {
        bool CheckCha = false;
        if (SL.storyObject.Count < 1)
        {
            LogError(SL.storyText, -1, "列表为空！");
            return false;
        }

        for (int i = 0; i < SL.storyObject.Count; i++)
        {
            switch (SL.storyObject[i].storyType)
            {
                case StoryType.对话:
                    StoryDialogue SD = (StoryDialogue)SL.storyObject[i];

                    CheckCha = false;
                    // A speaker passes if it appears in 出场角色列表 or is one of the literals 玩家 or
                    // "...".
                    for (int j = 0; j < 出场角色列表.Count; j++)
                    {
                        if (出场角色列表[j] == SD.storySayer)
                        {
                            CheckCha = true;
                            break;
                        }
                    }

                    if (!CheckCha && SD.storySayer != "玩家" && SD.storySayer != "...")
                    {
                        LogError(SL.storyText, i, "出场人物列表内不存在 " + SD.storySayer + " 此人！");
                        return false;
                    }

                    if (SD.storyText.Trim() == string.Empty)
                    {
                        LogError(SL.storyText, i, "对话内容为空！");
                        return false;
                    }

                    break;
                case StoryType.选项:
                case StoryType.条件:
                    StoryList SSL = (StoryList)SL.storyObject[i];

                    if (SSL.storyText == string.Empty || SSL.storyText.Trim() == string.Empty)
                    {
                        LogError(SL.storyText, i, SSL.storyType.ToString() + "内容为空！");
                        return false;
                    }

                    CheckCha = CheckStory(SSL);
                    if (!CheckCha) { return false; }

                    break;
                case StoryType.触摸区域:
                    break;
                case StoryType.阴阳:
                case StoryType.好感:
                case StoryType.模型旋转:
                    StoryTarget ST = (StoryTarget)SL.storyObject[i];
                    try
                    {
                        // The conversion only tests that the text parses as a float; the value
                        // itself is discarded.
                        System.Convert.ToSingle(ST.storyText);
                    }
                    catch (System.Exception)
                    {
                        LogError(SL.storyText, i, "参数中出现非数值字符！");
                        return false;
                    }

                    break;
                case StoryType.模型状态:
                    StoryTarget SST = (StoryTarget)SL.storyObject[i];

                    // Only the four literal states 显示, 隐藏, 变暗 and 正常 are accepted.
                    if (SST.storyText != "显示" && SST.storyText != "隐藏" && SST.storyText != "变暗" && SST.storyText != "正常")
                    {
                        LogError(SL.storyText, i, "状态指令目前只能填写：正常、变暗、显示、隐藏！（正常与变暗自动应用显示状态）");
                        return false;
                    }
                    break;
                case StoryType.模型坐标:
                case StoryType.模型缩放:
                    StoryTarget SSST = (StoryTarget)SL.storyObject[i];

                    try
                    {
                        // The text needs exactly two comma-separated parts that each parse as a
                        // float. "64,64" passes, "64" fails the count and "64,a" fails the parse.
                        string[] Arg = SSST.storyText.Trim().Split(',');
                        if (Arg.Length == 2)
                        {
                            System.Convert.ToSingle(Arg[0]);
                            System.Convert.ToSingle(Arg[1]);
                        }
                        else
                        {
                            LogError(SL.storyText, i, "格式错误，请以此格式为准（整型数字，半角逗号分隔）：64,64！");
                            return false;
                        }
                    }
                    catch (System.Exception)
                    {
                        LogError(SL.storyText, i, "参数中出现非数值字符！");
                        return false;
                    }
                    break;
                case StoryType.模型动作:
                    StoryTarget SSSST = (StoryTarget)SL.storyObject[i];

                    // Empty text is allowed. Otherwise it must be "name,id" with an Int32 id:
                    // "wave,3" passes, "wave" and "wave,x" fail.
                    if (SSSST.storyText != string.Empty)
                    {
                        string[] Arg = SSSST.storyText.Split(',');
                        if (Arg.Length != 2)
                        {
                            LogError(SL.storyText, i, SSSST.storyType.ToString() + "参数数量不一致：（动作名称,动作ID）！");
                            return false;
                        }
                        else
                        {
                            try
                            {
                                System.Convert.ToInt32(Arg[1]);
                            }
                            catch (System.Exception)
                            {
                                LogError(SL.storyText, i, SSSST.storyType.ToString() + "ID为非数值参数！");
                                return false;
                            }
                        }
                    }
                    break;
                case StoryType.背景图片:
                case StoryType.背景音乐:
                    StoryNormal SN = (StoryNormal)SL.storyObject[i];

                    if (SN.storyText.Trim() == string.Empty)
                    {
                        LogError(SL.storyText, i, SN.storyType.ToString() + "名不能为空！");
                        return false;
                    }

                    bool IsExists = false;
                    // Searches every asset path in the loaded bundle for "/" followed by the
                    // entered name, so "bg1" is found in a path containing "/bg1.png".
                    for (int j = 0; j < FileManager.wwwLoad.assetBundle.GetAllAssetNames().Length; j++)
                    {
                        if (FileManager.wwwLoad.assetBundle.GetAllAssetNames()[j].IndexOf("/" + SN.storyText) != -1)
                        {
                            IsExists = true;
                            break;
                        }
                    }
                    if (!IsExists)
                    {
                        LogError(SL.storyText, i, SN.storyType.ToString() + ":" + SN.storyText + "不存在！");
                        return false;
                    }

                    break;
                case StoryType.其他:
                    // Entries of type 其他 only produce a warning, and checking continues.
                    LogWarning(SL.storyText, i, "出现“其他”类别项，该类别不进行检查，请自行检查！");
                    break;
                // A 指令 entry always fails the check.
                case StoryType.指令:
                    LogError(SL.storyText, i, "列表中存在类型为内定“指令”标记，请联系制作者提交BUG！");
                    return false;
                case StoryType.梗概:
                    StoryNormal SSN = (StoryNormal)SL.storyObject[i];

                    if (SSN.storyText.Trim() == string.Empty)
                    {
                        LogError(SL.storyText, i, SSN.storyType.ToString() + "内容为空");
                        return false;
                    }
                    break;
                default:
                    LogError(SL.storyText, i, "列表中存在类型为内定“未知”标记，请联系制作者提交BUG！");
                    return false;
            }
        }
        return true;
    }





    /// <summary>
    /// Each 选项 or 条件 sublist gets the name FileName_1, FileName_2 and so on in list order. The name
    /// goes into the entry's storyStringValue and the sublist is saved recursively with null cast
    /// lists. Names compound with depth, so a sublist inside ch1_2 becomes ch1_2_1. The first
    /// non-empty error is returned; the parent file is written last, so its JSON carries the
    /// sub-file names.
    /// </summary>
    string SaveStory(string FileName, StoryList SL, List<string> 出场角色列表, List<GameObject> GO_出场角色列表)
    {
        int i_StoryID = 1;
        for (int i = 0; i < SL.storyObject.Count; i++)
        {
            if (SL.storyObject[i].storyType == StoryType.选项 || SL.storyObject[i].storyType == StoryType.条件)
            {
                SL.storyObject[i].storyStringValue = FileName + "_" + i_StoryID.ToString();
                i_StoryID++;
                string ReErr = SaveStory(SL.storyObject[i].storyStringValue, (StoryList)SL.storyObject[i], null, null);
                if (ReErr != string.Empty)
                {
                    return ReErr;
                }
            }
        }

        // IOFile.CreateFile's return value is passed straight back as the error text, with an
        // empty string meaning success.
        return IOFile.CreateFile(FileName + ".json", IsAESON ? AES.AESEncrypt(JsonUtility.ToJson(new StorySave(出场角色列表, GO_出场角色列表, SL)), "") : JsonUtility.ToJson(new StorySave(出场角色列表, GO_出场角色列表, SL)));
    }

    void LogError(string storyText, int ID, string ErrorText)
    {
        // An ID of -1 leaves out the row part. Rows are the zero-based list index, so the first
        // entry is reported as row 0.
        Log("错误：" + storyText + (ID == -1 ? string.Empty : " 第 " + ID.ToString() + " 行"));
        Log("原因：" + ErrorText);
    }
    void LogWarning(string storyText, int ID, string WarningText)
    {
        Log("警告：" + storyText + (ID == -1 ? string.Empty : " 第 " + ID.ToString() + " 行"));
        Log("原因：" + WarningText);
    }







    /// <summary>
    /// 关闭控制台
    /// </summary>
    void On控制台关闭Click()
    {
        GO_控制台.SetActive(false);
    }







    /// <summary>
    /// 添加出场角色按钮事件
    /// </summary>
    void On添加Click()
    {
        // A character added by hand starts at position (-300, 0).
        CreateCharacter(if_出场角色名.text, new Vector2(-300, 0));
    }







    /// <summary>
    /// 创建角色
    /// </summary>
    /// <param name="CharacterName">角色ID或汉字名称</param>
    /// <param name="CharacterPosition">角色位置默认坐标</param>
    /// <returns>true为创建成功，false为创建失败</returns>
    bool CreateCharacter(string CharacterName, Vector2 CharacterPosition)
    {
        // An empty CN[true, ...] result rejects the name. That result is then searched for in the
        // bundle's asset names and passed to StoryControl.CreateCharacter, while CN[false, ...] is
        // stored as Name and compared for duplicates.
        if (CN[true, CharacterName] == string.Empty)
        {
            Log("角色不存在：" + CharacterName);
            return false;
        }

        bool IsExists = false;
        // A character already present in the panel is rejected, so the cast lists hold no repeated
        // names.
        for (int i = 0; i < GO_出场角色滚动面板.transform.childCount; i++)
        {
            if (GO_出场角色滚动面板.transform.GetChild(i).GetComponent<Character>().Name == CN[false, CharacterName])
            {
                IsExists = true;
                Log("该角色已存在：" + CharacterName);
                return false;
            }
        }
        if (!IsExists)
        {
            IsExists = false;
            for (int i = 0; i < FileManager.wwwLoad.assetBundle.GetAllAssetNames().Length; i++)
            {
                if (FileManager.wwwLoad.assetBundle.GetAllAssetNames()[i].IndexOf(CN[true, CharacterName]) != -1)
                {
                    IsExists = true;
                    break;
                }
            }
            if (IsExists)
            {
                // The new entry joins the panel's ToggleGroup and is parented without keeping its
                // world position.
                GameObject CharacterSelect = Instantiate(go_出场角色模板);
                CharacterSelect.GetComponent<Character>().Name = CN[false, CharacterName];

                CharacterSelect.GetComponent<Toggle>().group = GO_出场角色滚动面板.GetComponent<ToggleGroup>();
                CharacterSelect.transform.SetParent(GO_出场角色滚动面板.transform, false);

                Debug.Log(CharacterPosition);

                // Both cast lists get their entry in the same step, which keeps them parallel for
                // saving.
                出场角色列表.Add(CN[false, CharacterName]);
                GameObject GO_Live2D = StoryControl.CreateCharacter(CN[true, CharacterName], CharacterPosition, CharacterSelect.GetComponent<Character>());
                // When a model drag ends, its new coordinates are logged to the console.
                GO_Live2D.GetComponent<DragPanel>().onMoveEnd = OnLive2DMoveEnd;
                GO_出场角色列表.Add(GO_Live2D);
            }
            else
            {
                Log("数据包中不存在此角色：" + CharacterName);
                return false;
            }
        }

        return true;
    }

    void OnLive2DMoveEnd(Vector2 v2)
    {
        Log("移动模型坐标为：" + v2.ToString());
    }
}
