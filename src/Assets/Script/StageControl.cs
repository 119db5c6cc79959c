/*
 * Builds and tears down a story scene. A static entry point starts a coroutine that shows a
 * loading screen, loads the stage prefab and the character-name table, then reads an encrypted or
 * plain JSON script. For each listed character it creates an off-screen Live2D camera and UI
 * panel, copies the script's entries into a nested StoryList and recurses into sub-scripts for
 * choice and condition entries. Any error stops loading, shows a message box and runs the same
 * teardown as a normal ending. Static fields mirror this instance's prefabs and object so static
 * callers can reach them, so Awake must run before CreateStage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageControl : MonoBehaviour
{
    /// <summary>
    /// Callback for the current story, replaced by each CreateStage call; OnEnd invokes it only
    /// when loading finished without error.
    /// </summary>
    public static OnStoryEnd onStoryEnd;
    public delegate void OnStoryEnd(string[] RunStoryList);
    public static GameObject SLive2D_Canvas;
    public GameObject Live2D_Canvas;
    public static GameObject SLive2D_Panel;
    public GameObject Live2D_Panel;
    public static GameObject stageControl;
    public static GameObject stage;
    /// <summary>
    /// When true, script text goes through AES.AESDecrypt before JSON parsing; when false it is
    /// parsed as plain JSON.
    /// </summary>
    private bool IsAESON = true;
    /// <summary>
    /// Non-empty after any ShowError; Create then skips starting playback, and OnEnd does not call
    /// the story callback.
    /// </summary>
    private string ErrorText = string.Empty;
    /// <summary>
    /// Set by ShowError and checked between loading steps so that later characters and entries are
    /// skipped; LoadStory resets it on every call, nested calls included.
    /// </summary>
    private bool IsLoadError;
    public StoryList storyList;
    /// <summary>
    /// Shared counter that gives each created camera rig a distinct name and offset; it starts at
    /// 50 and is never reset here.
    /// </summary>
    private static int CreateID = 50;
    /// <summary>
    /// Character name/ID table, reloaded from config.json on every Create; CN[false, id] gives a
    /// name and CN[true, name] gives an ID.
    /// </summary>
    public static CharacterName CN = new CharacterName();
    /// <summary>
    /// Publishes the inspector prefabs and this object through static fields, then picks the Live2D
    /// touch mode from the main camera's projection: orthographic gives 2D touch and perspective
    /// gives 3D. If no object named Main Camera exists, the mode is left unchanged.
    /// </summary>
    void Awake()
    {
        SLive2D_Canvas = Live2D_Canvas;
        SLive2D_Panel = Live2D_Panel;
        stageControl = gameObject;
        storyList = new StoryList(StoryType.指令, "主列表", string.Empty);
        GameObject mainCamera = GameObject.Find("Main Camera");
        if (mainCamera != null)
        {
            if (mainCamera.GetComponent<Camera>().orthographic)
            {
                LAppLive2DManager.Instance.SetTouchMode2D(true);
            }
            else
            {
                Debug.Log("\"Main Camera\" Projection : Perspective");
                LAppLive2DManager.Instance.SetTouchMode2D(false);
            }
        }
    }
    /// <summary>
    /// An empty or null name skips loading and reports an empty run list at once. Otherwise the
    /// callback is stored after StartCreate, which is still in time: the coroutine runs only up to
    /// its first yield before StartCreate returns, and no ending can happen before that yield.
    /// </summary>
    public static void CreateStage(string StoryName, GameUnit[] unitList, OnStoryEnd onEnd = null)
    {
        if (StoryName != null && StoryName != string.Empty)
        {
            stageControl.GetComponent<StageControl>().StartCreate(StoryName, unitList);
            onStoryEnd = onEnd;
        }
        else
        {
            if (onEnd != null)
            {
                onEnd(new string[0]);
            }
        }
    }
    public void StartCreate(string StoryName, GameUnit[] unitList)
    {
        StartCoroutine(Create(StoryName, unitList));
    }
    /// <summary>
    /// Runs the whole setup over several frames in this order: loading screen, stage prefab, menu
    /// disabled, name table, unit conditions, script loading, then playback.
    /// </summary>
    public System.Collections.IEnumerator Create(string StoryName, GameUnit[] unitList)
    {
        // Cleared first so that an error from an earlier run does not block this one.
        ErrorText = string.Empty;
        if (! LoadScene.IsShow)
        {
            yield return StartCoroutine(LoadScene.Show());
        }
        Asset.StopBGM();
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(Asset.LoadAsset("StoryStage", "GamePanel", null));
        stage = Asset.LastLoadGameObject;
        // The stage's music volume follows the BGM setting in MM_Other.
        stage.GetComponent<AudioSource>().volume = MM_Other.BGM;
        if (MainMenu.mainMenu != null)
        {
            MainMenu.mainMenu.SetEnable(false );
        }
        StoryStage.PlayerName = Asset.gamePlayerData.player.info.name;
        yield return new WaitForEndOfFrame();
        // The name table must be loaded before the condition setup and LoadStory below, because
        // both look names up through CN.
        CN = JsonUtility.FromJson<CharacterName>(FileManager.LoadString("Assets/Resources/Live2D/config.json"));
        yield return new WaitForEndOfFrame();
        if (unitList != null)
        {
            StoryStage.StoryCondition.Clear();
            for (int i = 0; i < unitList.Length; i++)
            {
                // Each unit sets a condition named after its character plus 幼年, true only when
                // evo_step is 0; unit_id 7, for example, is looked up as "007".
                StoryStage.StoryCondition.SetCondition(CN[false, unitList[i].unit_id.ToString("000")] + "幼年", (unitList[i].evo_step == 0));
            }
        }
        yield return StartCoroutine(LoadStory(true, storyList, StoryName, unitList));
        LoadScene.Hide();
        // An error has already run OnEnd through ShowError and destroyed the stage, so playback
        // must not start.
        if (ErrorText != string.Empty)
        {
            yield break;
        }
        StoryStage.IsPlay = true;
        // StoryStage raises onEnd when the story finishes, which reuses the same teardown that
        // errors use.
        stage.GetComponent<StoryStage>().onEnd += OnEnd;
        stage.GetComponent<StoryStage>().Begin(storyList);
    }
    /// <summary>
    /// Loads one script file into the given list. IsFirst is true only for the top-level file: that
    /// call clears the character list and the main list and creates the characters, while nested
    /// calls only append entries.
    /// </summary>
    private System.Collections.IEnumerator LoadStory(bool IsFirst, StoryList storyList, string StoryName, GameUnit[] unitList)
    {
        IsLoadError = false;
        Debug.Log("开始加载：" + StoryName + ".json ...");
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(Asset.LoadAssetList("Story", null, new string[] { StoryName + ".json" }));
        // Asset.LoadGameObjectList is shared; an empty result or a null first entry means the file
        // was not found.
        if (Asset.LoadGameObjectList.Count == 0 || Asset.LoadGameObjectList[0] == null)
        {
            ShowError("错误：执行不存在的剧本");
        }
        if (!IsLoadError)
        {
            // The text is read out before any nested LoadStory call below, because those calls
            // refill the same shared list.
            string StoryText = Asset.LoadGameObjectList[0].ToString();
            StorySave SS = new StorySave();
            try
            {
                // A decrypt or parse exception marks the load as failed, and SS then stays an
                // empty StorySave.
                SS = JsonUtility.FromJson<StorySave>(IsAESON ? AES.AESDecrypt(StoryText, string.Empty) : StoryText);
            }
            catch (System.Exception)
            {
                ShowError("错误：剧本文本格式非法");
            }
            yield return new WaitForEndOfFrame();
            if (!IsLoadError)
            {
                if (IsFirst)
                {
                    Debug.Log("开始加载出场角色...");
                    StoryStage.CLL.Clear();
                    storyList.Clear();
                    yield return new WaitForEndOfFrame();
                    // Character and ChaTransform are parallel lists in which character i is placed
                    // at position i, so their counts must match.
                    if (SS.Character.Count == SS.ChaTransform.Count)
                    {
                        for (int i = 0; i < SS.Character.Count; i++)
                        {
                            if (!IsLoadError)
                            {
                                Debug.Log(unitList == null ? "--------------------------------UnitListNull" : "--------------------------------UnitList: " + unitList.Length);
                                // Without a unit list, characters load under their script names
                                // and StoryStage's automatic evolution step is turned off.
                                if (unitList == null)
                                {
                                    StoryStage.IsAutoEvoStep = false;
                                    Debug.Log("Load : " + SS.Character[i]);
                                    yield return StartCoroutine(LoadCharacter(SS.Character[i], SS.ChaTransform[i]));
                                }
                                else
                                {
                                    // With a unit list, each script name, with （幼） stripped, is
                                    // compared with the units' names. A match loads that unit's
                                    // character plain when evo_step is 1 and with （幼） appended
                                    // otherwise, so a unit with evo_step 0 turns a plain script
                                    // name into the （幼） variant. Unmatched names load as written.
                                    StoryStage.IsAutoEvoStep = true;
                                    bool IsNotFound = true;
                                    for (int j = 0; j < unitList.Length; j++)
                                    {
                                        Debug.Log("-------------------------------- 1: " + CN[false, unitList[j].unit_id.ToString("000")] + " 2: " + SS.Character[i].Replace("（幼）", string.Empty));
                                        if (CN[false, unitList[j].unit_id.ToString("000")] == SS.Character[i].Replace("（幼）", string.Empty))
                                        {
                                            IsNotFound = false;
                                            Debug.Log("--------------------------------Load: " + CN[false, unitList[j].unit_id.ToString("000")] + (unitList[j].evo_step == 1 ? string.Empty : "（幼）"));
                                            yield return StartCoroutine(LoadCharacter(CN[false, unitList[j].unit_id.ToString("000")] + (unitList[j].evo_step == 1 ? string.Empty : "（幼）"), SS.ChaTransform[i]));
                                            break;
                                        }
                                    }
                                    if (IsNotFound)
                                    {
                                        Debug.Log("--------------------------------Load: *Null*");
                                        yield return StartCoroutine(LoadCharacter(SS.Character[i], SS.ChaTransform[i]));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ShowError("错误：出场角色数量与坐标信息数量不一致");
                    }
                }
                if (!IsLoadError)
                {
                    Debug.Log("开始加载剧情列表...");
                    yield return new WaitForEndOfFrame();
                    // Entries are appended in file order. For 选项 and 条件 entries, Add returns the
                    // new sub-list, and its content is loaded depth-first from the file named by
                    // storyStringValue before the next entry is read.
                    for (int i = 0; i < SS.storyList.Count; i++)
                    {
                        StoryList SL = Add(storyList, SS.storyList[i]);
                        if (SS.storyList[i].storyType == StoryType.选项 || SS.storyList[i].storyType == StoryType.条件)
                        {
                            yield return StartCoroutine(LoadStory(false, SL, SS.storyList[i].storyStringValue, unitList));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Resolves the name to its ID through CN, where an empty result means the name is not in
    /// config.json. The ID must then appear as a substring of some asset name in
    /// FileManager.wwwLoad's bundle before the character is created.
    /// </summary>
    private System.Collections.IEnumerator LoadCharacter(string CharacterName, Vector2 CharacterPosition)
    {
        if (CN[true, CharacterName] == string.Empty)
        {
            ShowError("配置文件中角色不存在：" + CharacterName);
            yield break;
        }
        bool IsHave = false;
        if (! IsHave)
        {
            IsHave = false;
            for (int i = 0; i < FileManager.wwwLoad.assetBundle.GetAllAssetNames().Length; i++)
            {
                if (FileManager.wwwLoad.assetBundle.GetAllAssetNames()[i].IndexOf(CN[true, CharacterName]) != -1)
                {
                    IsHave = true;
                    break;
                }
            }
            if (IsHave)
            {
                yield return StartCoroutine(CreateCharacter(CN[true, CharacterName], CharacterPosition));
            }
            else
            {
                ShowError("数据包中不存在此角色：" + CharacterName);
            }
        }
    }
    /// <summary>
    /// The camera renders the model into a new 960×1280 texture, which the panel's RawImage shows.
    /// Each rig moves 20 units further along its own left axis than the previous one (CreateID 50
    /// gives 1000, 51 gives 1020), which keeps the rigs apart. Both objects are registered in
    /// StoryStage.CLL under the character's name and left inactive.
    /// </summary>
    public System.Collections.IEnumerator CreateCharacter(string Name, Vector2 CharacterPosition)
    {
        GameObject Live2DCamera = Instantiate(SLive2D_Canvas);
        yield return new WaitForEndOfFrame();
        Live2DCamera.transform.Translate(Vector3.left * 20.0f * CreateID);
        RenderTexture targetTexture = new RenderTexture(960, 1280, 0);
        Live2DCamera.GetComponent<Camera>().targetTexture = targetTexture;
        Live2DCamera.name = "Live2DCamera_" + CreateID;
        CreateID++;
        Live2DCamera.GetComponent<Camera>().backgroundColor = new Color(1, 1, 1, 0);
        // Child 0 of the rig must carry both the LAppModelProxy and the AudioSource; the model
        // path is built from the character ID.
        Live2DCamera.transform.GetChild(0).GetComponent<LAppModelProxy>().path = Asset.Live2DCharacterPath(Name);
        Live2DCamera.transform.GetChild(0).GetComponent<LAppModelProxy>().Load();
        Live2DCamera.transform.GetChild(0).GetComponent<AudioSource>().volume = MM_Other.Voice;
        yield return new WaitForEndOfFrame();
        Live2DCamera.transform.SetParent(GameObject.Find("Live2DModelList").transform, false);
        GameObject Live2DPanel = Instantiate(SLive2D_Panel);
        yield return new WaitForEndOfFrame();
        Live2DPanel.transform.SetParent(GameObject.Find("Live2DCharacterStage").transform, false);
        Live2DPanel.GetComponent<RectTransform>().anchoredPosition = CharacterPosition;
        Live2DPanel.GetComponent<RawImage>().texture = targetTexture;
        // With raycast blocking off, clicks pass through the panel to the UI beneath it.
        Live2DPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
        StoryStage.CLL.Add(CN[false, Name], Live2DPanel, Live2DCamera);
        Live2DCamera.SetActive(false);
        Live2DPanel.SetActive(false);
    }
    /// <summary>
    /// Converts a deserialized StoryObject into its runtime subclass and appends it, copying the
    /// string and float values. Only 选项 and 条件 return the new StoryList, which LoadStory fills from
    /// a nested file; every other case returns null, and types not listed, such as 指令, add nothing.
    /// </summary>
    public StoryList Add(StoryList storyList, StoryObject storyObject)
    {
        switch (storyObject.storyType)
        {
            case StoryType.对话:
                storyList.storyObject.Add(new StoryDialogue(storyObject.storyText, storyObject.storySayer, storyObject.storyExpression, storyObject.playAudioName));
                storyList.storyObject[storyList.storyObject.Count - 1].storyStringValue = storyObject.storyStringValue;
                storyList.storyObject[storyList.storyObject.Count - 1].storyFloatValue = storyObject.storyFloatValue;
                break;
            case StoryType.选项:
            case StoryType.条件:
                storyList.storyObject.Add(new StoryList(storyObject.storyType, storyObject.storyText, storyObject.playAudioName));
                storyList.storyObject[storyList.storyObject.Count - 1].storyStringValue = storyObject.storyStringValue;
                storyList.storyObject[storyList.storyObject.Count - 1].storyFloatValue = storyObject.storyFloatValue;
                return (StoryList)storyList.storyObject[storyList.storyObject.Count - 1];
            case StoryType.触摸区域:
                storyList.storyObject.Add(new StoryNormal(storyObject.storyType, storyObject.storyText));
                storyList.storyObject[storyList.storyObject.Count - 1].storyStringValue = storyObject.storyStringValue;
                storyList.storyObject[storyList.storyObject.Count - 1].storyFloatValue = storyObject.storyFloatValue;
                break;
            case StoryType.阴阳:
            case StoryType.好感:
            case StoryType.模型状态:
            case StoryType.模型坐标:
            case StoryType.模型旋转:
            case StoryType.模型缩放:
            case StoryType.模型动作:
                storyList.storyObject.Add(new StoryTarget(storyObject.storyType, storyObject.storyText, storyObject.storySayer));
                storyList.storyObject[storyList.storyObject.Count - 1].storyStringValue = storyObject.storyStringValue;
                storyList.storyObject[storyList.storyObject.Count - 1].storyFloatValue = storyObject.storyFloatValue;
                break;
            case StoryType.其他:
            case StoryType.背景图片:
            case StoryType.背景音乐:
            case StoryType.梗概:
                storyList.storyObject.Add(new StoryNormal(storyObject.storyType, storyObject.storyText));
                storyList.storyObject[storyList.storyObject.Count - 1].storyStringValue = storyObject.storyStringValue;
                storyList.storyObject[storyList.storyObject.Count - 1].storyFloatValue = storyObject.storyFloatValue;
                break;
        }
        return null;
    }
    /// <summary>
    /// Marks the load as failed, logs the message, shows a message box and tears the scene down at
    /// once through OnEnd with no run list. Because ErrorText is now set, the story callback is
    /// skipped.
    /// </summary>
    private void ShowError(string ErrorText)
    {
        IsLoadError = true;
        this.ErrorText = ErrorText;
        Debug.LogError(ErrorText);
        MsgBox.CreateMsgBox(ErrorText);
        OnEnd(null);
    }
    /// <summary>
    /// Shared teardown for normal endings and for errors, which also restores the music and
    /// re-enables the main menu.
    /// </summary>
    private void OnEnd(string[] RunStoryList)
    {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // during this loop; every child must carry a Camera.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).GetComponent<Camera>().targetTexture);
            Destroy(transform.GetChild(i).gameObject);
        }
        // RunStoryList comes from StoryStage on a normal end and is null after an error.
        if (onStoryEnd != null && ErrorText == string.Empty)
        {
            onStoryEnd(RunStoryList);
        }
        StoryStage.IsPlay = false;
        Asset.PlayBGM();
        if (MainMenu.mainMenu != null)
        {
            MainMenu.mainMenu.SetEnable ( true );
        }
        if (stage != null)
        {
            Destroy(stage);
        }
    }
}
