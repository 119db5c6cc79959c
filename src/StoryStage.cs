/*
 * Plays a scripted story by keeping a stack of StoryStep cursors over nested StoryList trees, with
 * one cursor for each branch entered. Begin resets shared state, preloads audio, pushes the root
 * list and calls Next. Next pops finished lists, reads the current object and advances its cursor;
 * it either recurses at once or pauses, either on dialogue being typed out or with IsOption set.
 * Update does the typing, waits for motion audio, and runs auto-advance and skip, while UI
 * callbacks clear IsOption and call Next again. UIStoryBackground swaps backgrounds by showing a
 * new copy and hiding itself, and IOFile writes text files under the data path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StoryStage : MonoBehaviour       //剧情舞台
{
    /// <summary>
    /// Receives the storyStringValue of every condition or option list entered during playback, in
    /// the order they were entered.
    /// </summary>
    public delegate void OnEnd(string[] RunStoryList);
    public OnEnd onEnd;
    /// <summary>
    /// Static, so it is shared by every StoryStage; while false, Update does nothing and clicks are
    /// ignored.
    /// </summary>
    public static bool IsPlay = false;
    public static CharacterLive2DList CLL = new CharacterLive2DList();
    public static Condition StoryCondition = new Condition();
    public static string PlayerName = "玩家";
    public static string OtherBackground = "white";
    /// <summary>
    /// Seconds per typed character; Update divides accumulated frame time by this to decide how
    /// many characters to append.
    /// </summary>
    public static float ShowTextSpeed = 0.03f;
    /// <summary>
    /// Seconds the finished text stays up before auto mode calls Next; dialogue copies it into
    /// WaitTime.
    /// </summary>
    public static float ShowTextWaitTime = 2.0f;
    public static bool IsAutoEvoStep = false;
    /// <summary>
    /// Pause flag: while true, Update skips typing and auto-advance and OnClick does not advance;
    /// callbacks such as OnNewBackground or OnTouchClick clear it.
    /// </summary>
    public bool IsOption;
    /// <summary>
    /// Stack of cursors, with the top entry being the list currently playing; it is created in
    /// Start, so Begin must run after Start.
    /// </summary>
    static List<StoryStep> Step;
    string ShowText;
    int ShowTextID;
    float ShowTextTime;
    float WaitTime;
    /// <summary>
    /// Set by a motion step so that Update waits for that model's audio before moving on.
    /// </summary>
    bool LastIsMotion;
    bool StoryDialogueIsShow = true;
    GameObject CheckLive2DModel;
    public GameObject GO_TouchObject;
    public GameObject GO_StoryDialogue;
    public GameObject GO_StoryBackground;
    public Toggle bt_Auto;
    public Toggle bt_Skip;
    public Button bt_Hide;
    public Text tx_Sayer;
    public Text tx_Text;
    public Text tx_OutLine;
    public GameObject GO_OutLine;
    public GameObject GO_Dropdown;
    public GameObject GO_DropdownPanel;
    /// <summary>
    /// Background music clips keyed by storyText, filled by LoadAudio and read by the 背景音乐 case of
    /// Next.
    /// </summary>
    PreloadingAudioList preloadingAudioList = new PreloadingAudioList();
    List<string> runStoryList = new List<string>();
    /// <summary>
    /// Restarts playback from StoryControl.storyList; the overload below does the same for a given
    /// list.
    /// </summary>
    public void Begin()
    {
        IsPlay = true;
        IsOption = false;
        ShowText = string.Empty;
        ShowTextID = 0;
        ShowTextTime = 0;
        WaitTime = 0;
        LastIsMotion = false;
        StoryDialogueIsShow = true;
        // -1 makes OnCharacterShowed and OnCharacterHided ignore window events until a character
        // has been used.
        CLL.LastCharacterID = -1;
        Step.Clear();
        runStoryList.Clear();
        Step.Add(new StoryStep(StoryControl.storyList));
        for (int i = 0; i < CLL.CharacterLive2D.Count; i++)
        {
            // These handlers let a character window finishing its show or hide resume playback;
            // Next removes them when the story ends.
            CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowHided = OnCharacterHided;
            CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowShowed = OnCharacterShowed;
            CLL.CharacterLive2DModel[i].transform.GetChild(0).GetComponent<LAppModelProxy>().model.preloadingAudioList.Clear();
        }
        // Clears option menus left over from an earlier run; Destroy is deferred to the end of the
        // frame, so childCount and the indices stay stable during the loop.
        for (int i = 0; i < GO_DropdownPanel.transform.childCount; i++)
        {
            Destroy(GO_DropdownPanel.transform.GetChild(i).gameObject);
        }
        preloadingAudioList.Clear();
        LoadAudio(StoryControl.storyList);
        Next();
    }
    public void Begin(StoryList storyList)
    {
        IsPlay = true;
        IsOption = false;
        ShowText = string.Empty;
        ShowTextID = 0;
        ShowTextTime = 0;
        WaitTime = 0;
        LastIsMotion = false;
        StoryDialogueIsShow = true;
        CLL.LastCharacterID = -1;
        Step.Clear();
        runStoryList.Clear();
        Step.Add(new StoryStep(storyList));
        for (int i = 0; i < CLL.CharacterLive2D.Count; i++)
        {
            CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowHided = OnCharacterHided;
            CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowShowed = OnCharacterShowed;
            CLL.CharacterLive2DModel[i].transform.GetChild(0).GetComponent<LAppModelProxy>().model.preloadingAudioList.Clear();
        }
        for (int i = 0; i < GO_DropdownPanel.transform.childCount; i++)
        {
            Destroy(GO_DropdownPanel.transform.GetChild(i).gameObject);
        }
        preloadingAudioList.Clear();
        LoadAudio(storyList);
        Next();
    }
    /// <summary>
    /// Walks the list recursively so that clips inside every option and condition branch are
    /// preloaded, whichever branch is later taken.
    /// </summary>
    void LoadAudio(StoryList SL)
    {
        for (int i = 0; i < SL.storyObject.Count; i++)
        {
            if (SL.storyObject[i].storyType == StoryType.选项 || SL.storyObject[i].storyType == StoryType.条件)
            {
                LoadAudio((StoryList)SL.storyObject[i]);
            }
            else if (SL.storyObject[i].storyType == StoryType.模型动作)
            {
                StoryTarget ST = (StoryTarget)SL.storyObject[i];
                if (ST.storyText != string.Empty)
                {
                    // Motion text has the form "name,index"; for example "idle,2" preloads index 2
                    // of "idle" on the model named by storySayer.
                    string[] Code = ST.storyText.Split(',');
                    CLL[ST.storySayer, true].transform.GetChild(0).GetComponent<LAppModelProxy>().model.PreloadingAudio(Code[0], System.Convert.ToInt32(Code[1]));
                }
            }
            else if (SL.storyObject[i].storyType == StoryType.背景音乐)
            {
                // The null check means a track used several times is loaded only once.
                if (preloadingAudioList[SL.storyObject[i].storyText] == null)
                {
                    preloadingAudioList.Add(SL.storyObject[i].storyText, FileManager.LoadAssetsSound(SL.storyObject[i].storyText + ".ogg"));
                }
            }
        }
    }
    /// <summary>
    /// Takes exactly one action for the current object and advances the top cursor, then either
    /// waits or calls itself to run the next object at once.
    /// </summary>
    public void Next()
    {
        Debug.Log("--------------OnNEXT------------");
        // A cursor equal to its list's Count means that list is done; popping returns to the
        // parent list, whose cursor already points past the branch, and an empty branch is popped
        // straight away.
        while (Step.Count != 0 && Step[Step.Count - 1].stepID == Step[Step.Count - 1].storyList.storyObject.Count)
        {
            Step.RemoveAt(Step.Count - 1);
            Debug.Log("RemoveList" + Step.Count);
        }
        if (Step.Count == 0)
        {
            CLL.LastCharacterID = -1;
            for (int i = 0; i < CLL.CharacterLive2D.Count; i++)
            {
                CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowHided = null;
                CLL.CharacterLive2D[i].GetComponent<UIWindow>().onWindowShowed = null;
            }
            // With skip on and an outline collected, the outline is shown first and OnOutLineClick
            // fires onEnd later.
            if (bt_Skip.isOn && tx_OutLine.text != string.Empty)
            {
                GO_OutLine.SetActive(true);
            }
            else
            {
                if (onEnd != null)
                {
                    onEnd(runStoryList.ToArray());
                }
            }
            Debug.Log("剧情完成！");
            return;
        }
        // The object at the top cursor; each case below must move stepID forward, or the same
        // object would be played again.
        StoryObject SO = Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID];
        Debug.Log(SO.storyType + " - " + SO.storyText);
        switch (SO.storyType)
        {
            case StoryType.对话:
                {
                    GO_StoryDialogue.SetActive(StoryDialogueIsShow);
                    if (SO.storyStringValue == "？？？")
                    {
                        tx_Sayer.text = "？？？";
                    }
                    else if (SO.storySayer == "...")
                    {
                        tx_Sayer.text = string.Empty;
                    }
                    else if (SO.storySayer == "玩家")
                    {
                        tx_Sayer.text = PlayerName;
                    }
                    else
                    {
                        tx_Sayer.text = SO.storySayer.Replace("（幼）", string.Empty);
                    }
                    tx_Text.text = string.Empty;
                    // WaitTime is armed here; in Update, auto mode counts it down, and skip mode
                    // sees it above zero and advances.
                    WaitTime = ShowTextWaitTime;
                    ShowText = SO.storyText.Replace("[玩家名称]", PlayerName);
                    ShowTextID = 0;
                    // Player lines hide all characters; any other sayer is passed to CLL.Say
                    // together with the expression.
                    if (SO.storySayer == "玩家")
                    {
                        CLL.AllHide();
                    }
                    else
                    {
                        CLL.Say(SO.storySayer, SO.storyExpression);
                    }
                    Step[Step.Count - 1].stepID++;
                }
                break;
            case StoryType.选项:
                {
                    GO_StoryDialogue.SetActive(StoryDialogueIsShow);
                    CLL.AllHide();
                    IsOption = true;
                    UIDropdown Dropdown = Instantiate(GO_Dropdown).GetComponent<UIDropdown>();
                    Dropdown.transform.SetParent(GO_DropdownPanel.transform, false);
                    // Gathers every consecutive 选项 object into one menu. For example, with options
                    // at indices 4 to 6, stepID ends at 7, which OnOptionSelected uses to find the
                    // choice.
                    while (Step[Step.Count - 1].stepID < Step[Step.Count - 1].storyList.storyObject.Count && Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID].storyType == StoryType.选项)
                    {
                        Dropdown.Add(Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID].storyText);
                        Step[Step.Count - 1].stepID++;
                    }
                    Dropdown.CreateOK();
                    Dropdown.onSelectID = OnOptionSelected;
                    // Skip does not choose an option; it only brings up the outline collected so
                    // far.
                    if (bt_Skip.isOn && tx_OutLine.text != string.Empty)
                    {
                        GO_OutLine.SetActive(true);
                    }
                }
                break;
            case StoryType.条件:
                {
                    // The cursor is advanced before the branch is pushed, so that once the branch
                    // is popped playback resumes after the condition.
                    Step[Step.Count - 1].stepID++;
                    // A leading '!' inverts the test, and every '!' is removed from the key. For
                    // example, "!met" enters the branch when StoryCondition["met"] is false, and
                    // "met" enters it when it is true.
                    if ((SO.storyText.IndexOf('!') != 0 && StoryCondition[SO.storyText.Replace("!", string.Empty)]) || (SO.storyText.IndexOf('!') == 0 && !StoryCondition[SO.storyText.Replace("!", string.Empty)]))
                    {
                        Debug.Log(SO.storyText + " 条件满足");
                        runStoryList.Add(((StoryList)SO).storyStringValue);
                        Step.Add(new StoryStep((StoryList)SO));
                        Next();
                    }
                    else
                    {
                        Debug.Log(SO.storyText + " 条件不满足");
                        Next();
                    }
                }
                break;
            case StoryType.触摸区域:
                {
                    Step[Step.Count - 1].stepID++;
                    IsOption = true;
                    GO_StoryDialogue.SetActive(false);
                    GO_TouchObject.SetActive(true);
                    // Text "x,y,w,h"; for example, "100,200,50,60" places the area at (100,-200)
                    // with size 50 by 60, because y is negated so that larger values go down.
                    string[] Code = SO.storyText.Split(',');
                    int[] TouchTarget = new int[4];
                    try
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            TouchTarget[i] = System.Convert.ToInt32(Code[i]);
                        }
                    }
                    catch
                    {
                        Debug.Log("触摸区域参数错误：" + SO.storyText);
                        OnTouchClick();
                        break;
                    }
                    GO_TouchObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(TouchTarget[0], TouchTarget[1] * -1);
                    GO_TouchObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, TouchTarget[2]);
                    GO_TouchObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TouchTarget[3]);
                }
                break;
            // 好感 and 阴阳 objects are stepped over with no effect here.
            case StoryType.好感:
                {
                    Step[Step.Count - 1].stepID++;
                    Next();
                }
                break;
            case StoryType.阴阳:
                {
                    Step[Step.Count - 1].stepID++;
                    Next();
                }
                break;
            case StoryType.背景图片:
                {
                    // Playback pauses until the new background window reports it is shown, which
                    // calls OnNewBackground.
                    IsOption = true;
                    Texture2D Map = FileManager.wwwLoad.assetBundle.LoadAsset<Texture2D>(SO.storyText.ToLower() + ".png");
                    // SetBackground returns the new background object; storing it makes the next
                    // change start from the object that is currently visible.
                    GO_StoryBackground = GO_StoryBackground.GetComponent<UIStoryBackground>().SetBackground(Sprite.Create(Map, new Rect(0, 0, Map.width, Map.height), Vector2.zero));
                    GO_StoryBackground.GetComponent<UIWindow>().onWindowShowed = OnNewBackground;
                    Step[Step.Count - 1].stepID++;
                }
                break;
            case StoryType.背景音乐:
                {
                    AudioSource myAudio = transform.GetComponent<AudioSource>();
                    myAudio.clip = preloadingAudioList[SO.storyText.ToLower()];
                    myAudio.Play();
                    Step[Step.Count - 1].stepID++;
                    Next();
                }
                break;
            case StoryType.模型状态:
                {
                    // These model cases pause with IsOption set and pass this stage, the skip flag
                    // and, in the last three, whether storyFloatValue is zero to CLL; playback
                    // resumes once something clears IsOption and calls Next.
                    IsOption = true;
                    Step[Step.Count - 1].stepID++;
                    CLL.SetState(this, SO.storySayer, SO.storyText, bt_Skip.isOn);
                }
                break;
            case StoryType.模型坐标:
                {
                    IsOption = true;
                    Step[Step.Count - 1].stepID++;
                    CLL.SetPosition(this, SO.storySayer, SO.storyText, bt_Skip.isOn, SO.storyFloatValue == 0);
                }
                break;
            case StoryType.模型旋转:
                {
                    IsOption = true;
                    Step[Step.Count - 1].stepID++;
                    CLL.SetRotation(this, SO.storySayer, SO.storyText, bt_Skip.isOn, SO.storyFloatValue == 0);
                }
                break;
            case StoryType.模型缩放:
                {
                    IsOption = true;
                    Step[Step.Count - 1].stepID++;
                    CLL.SetScale(this, SO.storySayer, SO.storyText, bt_Skip.isOn, SO.storyFloatValue == 0);
                }
                break;
            case StoryType.模型动作:
                {
                    Step[Step.Count - 1].stepID++;
                    LastIsMotion = true;
                    string[] Code = SO.storyText.Split(',');
                    CheckLive2DModel = CLL.PlayMotion(SO.storySayer, Code[0], System.Convert.ToInt32(Code[1])).transform.GetChild(0).gameObject;
                    // When a dialogue line follows, it starts at once so that it plays alongside
                    // the motion; otherwise Update calls Next when the motion's audio stops.
                    if (Step[Step.Count - 1].stepID < Step[Step.Count - 1].storyList.storyObject.Count && Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID].storyType == StoryType.对话)
                    {
                        Next();
                    }
                }
                break;
            case StoryType.其他:
                {
                    Step[Step.Count - 1].stepID++;
                    // "#探索背景" swaps to OtherBackground and pauses like the 背景图片 case; any other
                    // text is ignored.
                    if (SO.storyText == "#探索背景")
                    {
                        IsOption = true;
                        Texture2D Map = FileManager.wwwLoad.assetBundle.LoadAsset<Texture2D>(OtherBackground.ToLower() + ".png");
                        GO_StoryBackground = GO_StoryBackground.GetComponent<UIStoryBackground>().SetBackground(Sprite.Create(Map, new Rect(0, 0, Map.width, Map.height), Vector2.zero));
                        GO_StoryBackground.GetComponent<UIWindow>().onWindowShowed = OnNewBackground;
                    }
                    else
                    {
                        Next();
                    }
                }
                break;
            case StoryType.梗概:
                {
                    // Outline entries are collected, separated by blank lines, and only shown when
                    // skip is on.
                    tx_OutLine.text += SO.storyText.Replace("[玩家名称]", PlayerName) + "\n\n";
                    Step[Step.Count - 1].stepID++;
                    Next();
                }
                break;
            default:
                {
                    Step[Step.Count - 1].stepID++;
                    Next();
                }
                break;
        }
    }
    /// <summary>
    /// Creates the shared step stack and wires the clicks on the stage, the hide button, the touch
    /// area and the outline.
    /// </summary>
    void Start()
    {
        Step = new List<StoryStep>();
        transform.GetComponent<Button>().onClick.AddListener(OnClick);
        bt_Hide.onClick.AddListener(OnClose);
        GO_TouchObject.GetComponent<Button>().onClick.AddListener(OnTouchClick);
        GO_OutLine.GetComponent<Button>().onClick.AddListener(OnOutLineClick);
    }
    /// <summary>
    /// Typing, motion waiting and auto-advance are exclusive branches; the skip check after them
    /// runs every frame that WaitTime is above zero.
    /// </summary>
    void Update()
    {
        if (!IsPlay)
        {
            return;
        }
        // Characters update even while paused, so pending transitions can finish and fire the
        // callbacks that resume playback.
        CLL.Update(bt_Skip.isOn);
        if (IsOption)
        {
            return;
        }
        if (ShowTextID < ShowText.Length)
        {
            // Skip makes typing ten times faster. For example, a 0.1 s frame adds 1.0, which
            // appends 33 characters at 0.03 each and leaves 0.01 for the next frame.
            ShowTextTime += Time.deltaTime * (bt_Skip.isOn ? 10 : 1);
            while (ShowTextTime >= ShowTextSpeed)
            {
                ShowTextTime -= ShowTextSpeed;
                if (ShowTextID < ShowText.Length)
                {
                    tx_Text.text += ShowText.ToCharArray()[ShowTextID];
                    ShowTextID++;
                }
            }
        }
        else if (LastIsMotion)
        {
            if (CheckLive2DModel != null && !CheckPlaying())
            {
                CheckLive2DModel.GetComponent<LAppModelProxy>().model.InitMotion();
                LastIsMotion = false;
                // A following dialogue was already started by the motion case, so Next is called
                // here only when the next object is something else.
                if (Step[Step.Count - 1].stepID < Step[Step.Count - 1].storyList.storyObject.Count && Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID].storyType != StoryType.对话)
                {
                    Next();
                }
            }
        }
        else if (bt_Auto.isOn && WaitTime > 0)
        {
            WaitTime -= Time.deltaTime;
            if (WaitTime <= 0)
            {
                Next();
            }
        }
        // Skip stops any motion, shows the whole text and advances at once, so each dialogue line
        // takes one frame.
        if (bt_Skip.isOn && WaitTime > 0)
        {
            if (CheckLive2DModel != null)
            {
                CheckLive2DModel.GetComponent<LAppModelProxy>().model.InitMotion();
                CheckLive2DModel = null;
            }
            tx_Text.text = ShowText;
            ShowTextID = ShowText.Length;
            WaitTime = 0;
            Debug.Log("Next");
            Next();
        }
    }
    /// <summary>
    /// True while the motion model's AudioSource has a clip that is still playing.
    /// </summary>
    bool CheckPlaying()
    {
        if (CheckLive2DModel != null)
        {
            AudioSource Audio = CheckLive2DModel.GetComponent<AudioSource>();
            if (Audio.clip != null && Audio.isPlaying == true)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Each click does one thing: it re-shows a hidden dialogue box, or completes the typing, or
    /// advances.
    /// </summary>
    void OnClick()
    {
        if (!IsOption && IsPlay)
        {
            if (!GO_StoryDialogue.activeSelf)
            {
                GO_StoryDialogue.SetActive(true);
            }
            else if (ShowTextID < ShowText.Length)
            {
                tx_Text.text = ShowText;
                ShowTextID = ShowText.Length;
            }
            else
            {
                if (CheckLive2DModel != null)
                {   //暂时解除口型动作
                    CheckLive2DModel.GetComponent<LAppModelProxy>().model.InitMotion();
                    CheckLive2DModel = null;
                }
                Debug.Log("OnNextClick");
                Next();
            }

        }
        else if (IsOption && IsPlay)
        {
            // While paused, a click forces characters through their update as if skip were on.
            CLL.Update(true);
        }
    }
    /// <summary>
    /// Turns off auto and skip so that a hidden dialogue box does not keep advancing.
    /// </summary>
    void OnClose()
    {
        if (IsPlay)
        {
            bt_Auto.isOn = false;
            bt_Skip.isOn = false;
            GO_StoryDialogue.SetActive(!StoryDialogueIsShow);
        }
    }
    /// <summary>
    /// The menu advanced stepID past all Count options, so stepID - (Count - SelectID) indexes the
    /// chosen one. For example, with stepID 7 and Count 3, SelectID 1 gives index 5.
    /// </summary>
    void OnOptionSelected(int SelectID, int Count)                //点击选项回调
    {
        IsOption = false;
        runStoryList.Add(((StoryList)Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID - (Count - SelectID)]).storyStringValue);
        Step.Add(new StoryStep((StoryList)Step[Step.Count - 1].storyList.storyObject[Step[Step.Count - 1].stepID - (Count - SelectID)]));
        Next();
    }
    void OnNewBackground()                        //切换背景回调
    {
        IsOption = false;
        Next();
    }
    /// <summary>
    /// Ignored while LastCharacterID is -1, so window events from before a story start or after it
    /// ends do not call Next.
    /// </summary>
    void OnCharacterShowed()
    {
        if (CLL.LastCharacterID == -1)
        {
            return;
        }
        Debug.Log("OnCharacterShow");
        IsOption = false;
        Next();
    }
    /// <summary>
    /// Deactivates the last character's model and window once its hide finishes, then resumes
    /// playback.
    /// </summary>
    void OnCharacterHided()
    {
        if (CLL.LastCharacterID == -1)
        {
            return;
        }
        CLL.CharacterLive2DModel[CLL.LastCharacterID].SetActive(false);
        CLL.CharacterLive2D[CLL.LastCharacterID].SetActive(false);
        IsOption = false;
        Next();
    }
    /// <summary>
    /// Also reached directly when the touch area text cannot be parsed.
    /// </summary>
    void OnTouchClick()                                 //触摸点回调
    {
        GO_TouchObject.SetActive(false);
        IsOption = false;
        Next();
    }
    void OnOutLineClick()                         //梗概图片点击时回调
    {
        tx_OutLine.text = string.Empty;
        GO_OutLine.SetActive(false);
        // onEnd fires here only when the story has already finished; an outline shown for an
        // option keeps playing afterwards.
        if (Step.Count == 0 && onEnd != null)
        {
            onEnd(runStoryList.ToArray());
        }
    }
}
/// <summary>
/// Each background is its own UIWindow; a change creates a sibling from the prefab and the old one
/// removes itself once it is hidden.
/// </summary>
public class UIStoryBackground : MonoBehaviour
{
    public GameObject Prefab_Background;
    void Start()
    {
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }
    public void HideWindow()
    {
        transform.GetComponent<UIWindow>().HideWindow();
    }

    /// <summary>
    /// The new background is placed under the same parent and shown while this one is hidden, so
    /// the two transitions overlap.
    /// </summary>
    public GameObject SetBackground(Sprite sprite)
    {
        GameObject NewBackground = Instantiate(Prefab_Background);
        NewBackground.name = "SS_Background";
        NewBackground.GetComponent<Image>().sprite = sprite;
        NewBackground.transform.SetParent(transform.parent, false);
        NewBackground.GetComponent<UIWindow>().ShowWindow();
        HideWindow();
        return NewBackground;
    }
    void OnWindowHided()
    {
        // Destroys itself only when it has a sibling, so the last background under the parent is
        // never destroyed.
        if (transform.parent.childCount > 1)
        {
            Destroy(gameObject);
        }
    }
}
/// <summary>
/// Static file helpers that use System.IO.
/// </summary>
public class IOFile
{
    /// <summary>
    /// Creates or overwrites Application.dataPath/Story/FileName with Data. It returns string.Empty
    /// on success and the exception's message on failure, so callers can test the result for
    /// emptiness.
    /// </summary>
    public static string CreateFile(string FileName, string Data)
    {
        try
        {
            StreamWriter objStreamWriter;
            FileInfo objFileInfo = new FileInfo(Application.dataPath + "/Story/" + FileName);
            objStreamWriter = objFileInfo.CreateText();
            objStreamWriter.Write(Data);
            objStreamWriter.Close();
            objStreamWriter.Dispose();
            return string.Empty;
        }
        catch (System.Exception ex)
        {
            return ex.Message;
        }
    }
    /// <summary>
    /// Wraps FileInfo.Exists; it takes the full path as given, unlike CreateFile, which adds the
    /// Story folder.
    /// </summary>
    public static bool IsExists(string FilePath)
    {
        FileInfo objFileInfo = new FileInfo(FilePath);
        return objFileInfo.Exists;
    }
}
