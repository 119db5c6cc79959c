/*
 * Runs the game's main menu screen: it loads player and alert data from the server, fills the
 * currency labels and places the Live2D assistant character. It then forwards touches to that
 * character and opens one feature window at a time under the "MainMenuWindow" object. Start must
 * run first, because it sets the static GO_MainMenu that every static Show method reads its window
 * prefabs from. A repeating timer counts up to a heartbeat request, and the alert list that comes
 * back decides which notification bubbles are lit. Closing the screen destroys the character and
 * every child window, and the Android home and back keys hide windows or ask whether to quit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Holds the window prefabs as Inspector fields and keeps static references, so other windows can
/// open siblings through the static Show methods without looking this component up.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Labels refreshed from Asset.gamePlayerData.player by UpGameData and UpdateGamePlayerData.
    /// </summary>
    public Text tx_PlayerName;
    public Text tx_Money;
    public Text tx_Soul;
    public Text tx_Jade;
    public Button bt_Build;
    public Button bt_Explore;
    public Button bt_WareHouse;
    public Button bt_Character;
    public Button bt_Friend;
    public Button bt_EMail;
    public Button bt_Task;
    public Button bt_Appoint;
    public Button bt_Event;
    public Button bt_Bulletin;
    public Button bt_Shop;
    public Button bt_HandBook;
    public Button bt_Set;

    /// <summary>
    /// Bubble objects keyed by their GameObject name, built from BubbleList in Start, so alert type
    /// strings such as "mail" can look up their bubble directly.
    /// </summary>
    public Dictionary<string, GameObject> Bubble;
    /// <summary>
    /// Every object here needs a distinct name, since Dictionary.Add throws on a duplicate key
    /// while Start builds Bubble.
    /// </summary>
    public GameObject[] BubbleList;

    /// <summary>
    /// Window prefabs; each is cloned by the matching static Show method rather than shown in
    /// place.
    /// </summary>
    public GameObject MMW_Build;
    public GameObject MMW_Smelter;
    public GameObject MMW_SignIn;
    public GameObject MMW_BuildBlueprint;
    public GameObject MMW_BuyBlueprint;
    public GameObject MMW_NeedMsgBox;
    public GameObject MMW_Unity;
    public GameObject MMW_UnitySelectCharacter;
    public GameObject MMW_UnityCharacterDetail;
    public GameObject MMW_CharacterDetail;
    public GameObject MMW_Friend;
    public GameObject MMW_FriendList;
    public GameObject MMW_Explore;
    public GameObject MMW_Usual;
    public GameObject MMW_UsualScene;
    public GameObject MMW_ModeMsgBox;
    public GameObject MMW_WarCommunique;
    public GameObject MMW_WareHouse;
    public GameObject MMW_Food;
    public GameObject MMW_BuyFood;
    public GameObject MMW_BuyFoodNumber;
    public GameObject MMW_Character;
    public GameObject MMW_EMail;
    public GameObject MMW_Task;
    public GameObject MMW_Bulletin;
    public GameObject MMW_StoryEvent;
    public GameObject MMW_Shop;
    public GameObject MMW_Other;

    /// <summary>
    /// Prefab for the assistant character; UpGameData instantiates it and takes the Live2D model
    /// from the object at child 1, child 0.
    /// </summary>
    public GameObject Prefab_Appoint;

    /// <summary>
    /// Set in Start and read by all static Show methods and by Show/Hide, so these fail with a null
    /// reference before Start has run.
    /// </summary>
    public static GameObject GO_MainMenu;
    /// <summary>
    /// The single window opened from a menu button; opening another hides this one first, and while
    /// it is non-null Update and OnCheckAlert return early.
    /// </summary>
    public static GameObject GO_ShowWindow;
    public static MainMenu mainMenu;
    /// <summary>
    /// Static flag read by OnWindowHided: while false a hide only arms it, while true a hide
    /// destroys the menu; Hide() clears it so that its own hide does not destroy.
    /// </summary>
    static bool IsDestroy = false;
    /// <summary>
    /// Model object inside the instantiated Prefab_Appoint; its grandparent is the prefab's root,
    /// which SetEnable toggles and UpGameData and OnDestroy destroy.
    /// </summary>
    GameObject GO_Appoint;

    /// <summary>
    /// Last pointer position sent to Live2D; -1 means no press is in progress.
    /// </summary>
    float lastX = -1, lastY = -1;

    /// <summary>
    /// Timer tick counter driving alert checks and the heartbeat; it is set to a large negative
    /// number while a heartbeat request is pending.
    /// </summary>
    public static int alertTime = 0;

    void Start()
    {
        // alertTime is static and outlives the scene, so it is reset here to restart the heartbeat
        // countdown.
        alertTime = 0;
        bt_Build.onClick.AddListener(OnBuildClick);
        bt_Explore.onClick.AddListener(OnExploreClick);
        bt_WareHouse.onClick.AddListener(OnWareHouseClick);
        bt_Character.onClick.AddListener(OnCharacterClick);
        bt_Friend.onClick.AddListener(OnFriendClick);
        bt_EMail.onClick.AddListener(OnEMailClick);
        bt_Task.onClick.AddListener(OnTaskClick);
        bt_Appoint.onClick.AddListener(OnAppointClick);
        bt_Event.onClick.AddListener(OnEventClick);
        bt_Bulletin.onClick.AddListener(OnBulletinClick);
        bt_Shop.onClick.AddListener(OnShopClick);
        bt_HandBook.onClick.AddListener(OnHandBookClick);
        bt_Set.onClick.AddListener(OnSetClick);

        // UIWindow invokes these callbacks after showing or hiding this screen; OnWindowHided uses
        // them to decide when the menu destroys itself.
        transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

        //显示界面时将Android方法返回添加到记录中
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onHome = OnHomeClick;
        // Both handlers are static, so they keep working through the static GO_ fields rather than
        // through this instance.
        GameObject.Find("AndroidKey").GetComponent<AndroidKey>().onReturn = OnReturnClick;

        // These statics must be set before UpGameData starts, because the static Show methods and
        // SetEnable reach the menu through GO_MainMenu.
        GO_MainMenu = this.gameObject;
        mainMenu = this;
        Bubble = new Dictionary<string, GameObject>();
        // Any bubble whose name matches no alert type stays as it is; an alert type with no bubble
        // of that name makes Bubble[...] throw in OnCheckAlert.
        for (int i = 0; i < BubbleList.Length; i++)
        {
            Bubble.Add(BubbleList[i].name, BubbleList[i]);
        }
        // Data loading runs as a coroutine so the progress box can update between requests;
        // OnTimer is registered afterwards for the repeating heartbeat.
        StartCoroutine(UpGameData());
        UpGameDataControl.AddTimer(OnTimer);
    }

    /// <summary>
    /// Forwards left-button or touch input to the Live2D manager as began, moved and ended events,
    /// but only when no tutorial, window or disabled state blocks it.
    /// </summary>
    void Update()
    {
        //阻挡状态 新手养成
        if (Asset.gamePlayerData.player.status == 2)
        {
            return;
        }

        // A feature window opened from the menu covers the character, so touches are not passed
        // through.
        if (GO_ShowWindow != null)
        {
            return;
        }

        //非可操作状态不能触摸角色
        if (!GetComponent<CanvasGroup>().blocksRaycasts)
        {
            return;
        }

        // Remembers the press position so that a held button that has not moved sends no move
        // event.
        if(Input.GetMouseButtonDown(0))
        {
            lastX = Input.mousePosition.x;
            lastY = Input.mousePosition.y;
            LAppLive2DManager.Instance.TouchesBegan(Input.mousePosition);
        }
        else if(Input.GetMouseButton(0))
        {
            // Exact float comparison is enough here because an unmoved pointer reports the same
            // coordinates each frame.
            if(lastX == Input.mousePosition.x && lastY == Input.mousePosition.y)
            {
                return;
            }
            lastX = Input.mousePosition.x;
            lastY = Input.mousePosition.y;
            LAppLive2DManager.Instance.TouchesMoved(Input.mousePosition);
        }
        else if(Input.GetMouseButtonUp(0))
        {
            // Resetting to -1 makes the first held frame of the next press count as movement even
            // at the same screen spot as before.
            lastX = -1;
            lastY = -1;
            LAppLive2DManager.Instance.TouchesEnded(Input.mousePosition);
        }
    }

    /// <summary>
    /// 定时器，心跳包更新提醒
    /// </summary>
    void OnTimer()
    {
        // Example: the check runs at ticks 5, 15, 25 and so on up to 175; past 180 the heartbeat
        // is sent.
        alertTime++;
        Debug.Log(alertTime);
        // While alertTime is negative, C# remainder is zero or negative, so it cannot equal 5 and
        // no checks run until AlertData resets the counter.
        if (alertTime % 10 == 5)
        {
            OnCheckAlert();
        }
        if (alertTime > 180)
        {
            // Pushes the counter far below zero so that the next ticks do not trigger a second
            // heartbeat before AlertData replies and sets it back to 0.
            alertTime = -10000000;
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/heartbeat", AlertData, new WWWPost.GetData(), null));
        }
    }

    /// <summary>
    /// 检查提示是否显示
    /// </summary>
    void OnCheckAlert()
    {
        // Bubbles are left unchanged while a window is open; the next tick or heartbeat after it
        // closes updates them.
        if (GO_ShowWindow != null)
        {
            return;
        }
        // With no alert data from the server, every bubble is turned off.
        if (Asset.gameAlert == null)
        {
            for (int i = 0; i < BubbleList.Length; i++)
            {
                BubbleList[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < Asset.gameAlert.Length; i++)
            {
                // A bubble lights only when its alert has a non-zero next time and the server time
                // has passed it; next = 0, set by SetAlert after a click, keeps it off until new
                // data arrives.
                if (Asset.gameAlert[i].next != 0 && Asset.ServerTime > Asset.gameAlert[i].next)
                {
                    Bubble[Asset.gameAlert[i].type].SetActive(true);
                }
                else
                {
                    Bubble[Asset.gameAlert[i].type].SetActive(false);
                }
            }
        }
    }

    void GetGameObject(GameObject go)
    {
        go = this.gameObject;
    }

    /// <summary>
    /// Shows a text-only box, waits one frame so it can draw, loads the Live2D asset bundle by the
    /// url and version from AssetName, and then hides the box.
    /// </summary>
    IEnumerator LoadLive2D()
    {
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        MsgBox.ShowOnlyText("正在初始化...");
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(FileManager.StartLoadModelAssetBundle(AssetName.GetAsset("Live2D").url, AssetName.GetAsset("Live2D").version));
        MsgBox.Hide();
    }

    /// <summary>
    /// Shows the existing menu object again; it does not create a new one.
    /// </summary>
    public static void Show()
    {
        GO_MainMenu.GetComponent<UIWindow>().ShowWindow();
    }

    public static void Hide()
    {
        // Clearing the flag lets this hide through OnWindowHided without destroying the menu.
        IsDestroy = false;
        GO_MainMenu.GetComponent<UIWindow>().HideWindow();
    }

    //重载界面
    public void SetEnable(bool IsEnable)
    {
        // Disabling makes the menu invisible and unclickable and also hides the assistant
        // character; GO_Appoint must already exist, which UpGameData ensures.
        GO_MainMenu.GetComponent<CanvasGroup>().alpha = IsEnable ? 1 : 0;
        GO_MainMenu.GetComponent<CanvasGroup>().blocksRaycasts = IsEnable;
        GO_Appoint.transform.parent.parent.gameObject.SetActive(IsEnable);
    }

    /// <summary>
    /// Stores the new player data and refreshes the four labels; a null result leaves both the
    /// stored data and the labels unchanged.
    /// </summary>
    public void UpdateGamePlayerData(Player gamePlayerData)
    {
        if (gamePlayerData == null) 
        {
            return;
        }
        Asset.gamePlayerData.player = gamePlayerData;
        tx_PlayerName.text = Asset.gamePlayerData.player.info.name;
        tx_Money.text = Asset.gamePlayerData.player.currency.gold.ToString();
        tx_Soul.text = Asset.gamePlayerData.player.currency.soul.ToString();
        tx_Jade.text = Asset.gamePlayerData.player.currency.jade.ToString();
    }

    /// <summary>
    /// The click handlers that open a window all follow one pattern: hide the current window, open
    /// the new one and store it in GO_ShowWindow.
    /// </summary>
    void OnBuildClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowBuild();

        // Setting next to 0 marks the alert as seen, so OnCheckAlert keeps the bubble off until a
        // later heartbeat sends a new time.
        SetAlert("building", 0);
        Bubble["building"].SetActive(false);
    }

    void OnExploreClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowExplore();

        SetAlert("explore", 0);
        Bubble["explore"].SetActive(false);
    }

    void OnWareHouseClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowWareHouse(false);
    }

    void OnCharacterClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowCharacter();
    }

    /// <summary>
    /// Friend, task, shop and handbook buttons only show a "not yet open" message.
    /// </summary>
    void OnFriendClick()
    {
        MsgBox.CreateMsgBox("暂未开放");
    }

    void OnEMailClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowEMail();

        SetAlert("mail", 0);
        Bubble["mail"].SetActive(false);
    }

    void OnTaskClick()
    {
        MsgBox.CreateMsgBox("暂未开放");
    }

    void OnAppointClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowUnitySelectCharacter(1, "Appoint");
    }

    void OnEventClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowStoryEvent();

        SetAlert("event", 0);
        Bubble["event"].SetActive(false);
    }

    void OnBulletinClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowBulletin();

        SetAlert("notice", 0);
        Bubble["notice"].SetActive(false);
    }

    void OnShopClick()
    {
        MsgBox.CreateMsgBox("暂未开放");
    }

    void OnHandBookClick()
    {
        MsgBox.CreateMsgBox("暂未开放");
    }

    void OnSetClick()
    {
        if (GO_ShowWindow != null)
        {
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
        GO_ShowWindow = ShowOther();
    }

    /// <summary>
    /// Each Show method clones its prefab from the menu component and parents it under
    /// "MainMenuWindow". It then activates it and calls ShowWindow, returning the new object so the
    /// caller can track or hide it.
    /// </summary>
    public static GameObject ShowBuild()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Build);
        // Passing false keeps the prefab's local layout under the new parent instead of preserving
        // its world position.
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowBuildBlueprint(int IsHaveLabel)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_BuildBlueprint);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        return TempWindow;
    }

    public static GameObject ShowSmelter()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Smelter);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowSignIn()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_SignIn);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowBuyBlueprint(int IsHaveLabel)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_BuyBlueprint);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        return TempWindow;
    }

    /// <summary>
    /// Ini is called after ShowWindow, so the values are applied once the window is already
    /// showing.
    /// </summary>
    public static GameObject ShowNeedMsgBox(string value1, string value2, int N_1, int N_2)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_NeedMsgBox);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        TempWindow.GetComponent<MM_NeedMsgBox>().Ini(value1, value2, N_1, N_2);
        return TempWindow;
    }
    public static GameObject ShowUnity(int IsHaveLabel)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Unity);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        return TempWindow;
    }
    /// <summary>
    /// WindowType tells the select-character window its purpose; OnAppointClick passes "Appoint",
    /// and the value is assigned after ShowWindow has run.
    /// </summary>
    public static GameObject ShowUnitySelectCharacter(int IsHaveLabel, string WindowType)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_UnitySelectCharacter);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        Debug.Log("IsHaveLabel: " + IsHaveLabel.ToString());
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        TempWindow.GetComponent<MM_UnitySelectCharacter>().WindowType = WindowType;
        return TempWindow;
    }
    public static GameObject ShowCharacterDetail()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_CharacterDetail);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowUnityCharacterDetail()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_UnityCharacterDetail);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowFriend()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Friend);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowFriendList(int IsHaveLabel)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_FriendList);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        
        return TempWindow;
    }

    public static GameObject ShowExplore()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Explore);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowUsual()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Usual);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowModeMsgBox()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_ModeMsgBox);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowUsualScene()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_UsualScene);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowWarCommunique()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_WarCommunique);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    /// <summary>
    /// IsForBuy is set on MM_WareHouse before ShowWindow and also passed to ShowWindow as 1 or 0.
    /// </summary>
    public static GameObject ShowWareHouse(bool IsForBuy)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_WareHouse);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<MM_WareHouse>().IsForBuy = IsForBuy;
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsForBuy", IsForBuy ? 1 : 0);
        return TempWindow;
    }

    /// <summary>
    /// Uses the food prefab for any item list; ItemType is set before the object is activated.
    /// </summary>
    public static GameObject ShowItem(int IsHaveLabel, int ItemType)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Food);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.GetComponent<MM_Food>().ItemType = ItemType;
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);

        return TempWindow;
    }
    public static GameObject ShowBuyFood(int IsHaveLabel)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_BuyFood);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow("IsHaveLabel", IsHaveLabel);
        return TempWindow;
    }
    /// <summary>
    /// Price and quantity are set on MM_BuyFoodNumber before ShowWindow is called.
    /// </summary>
    public static GameObject ShowBuyFoodNumber(int UnitPrice, int Number)
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_BuyFoodNumber);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<MM_BuyFoodNumber>().UnitPrice = UnitPrice;
        TempWindow.GetComponent<MM_BuyFoodNumber>().Number = Number;
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowCharacter()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Character);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    public static GameObject ShowEMail()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_EMail);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowTask()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Task);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowBulletin()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Bulletin);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowStoryEvent()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_StoryEvent);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowShop()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Shop);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }
    public static GameObject ShowOther()
    {
        GameObject TempWindow = Instantiate(MainMenu.GO_MainMenu.GetComponent<MainMenu>().MMW_Other);
        TempWindow.transform.SetParent(GameObject.Find("MainMenuWindow").transform, false);
        TempWindow.SetActive(true);
        TempWindow.GetComponent<UIWindow>().ShowWindow();
        return TempWindow;
    }

    /// <summary>
    /// Points the character's Live2D proxy at a model file, loads it, preloads its audio and
    /// applies the voice volume from MM_Other.Voice.
    /// </summary>
    public void SetAppoint(string Name, string Friendly)
    {
        try
        {
            // Example: Name "012y" and Friendly "h" give
            // "Assets/Resources/Live2D/012y/012y_zhuh.model.json".
            string ModelPath = "Assets/Resources/Live2D/" + Name + "/" + Name + "_zhu" + Friendly + ".model.json";
            GO_Appoint.GetComponent<LAppModelProxy>().path = ModelPath;
            GO_Appoint.GetComponent<LAppModelProxy>().Load();
            GO_Appoint.GetComponent<LAppModelProxy>().model.StartPreloadingAudio();
            GO_Appoint.GetComponent<AudioSource>().volume = MM_Other.Voice;
        }
        catch
        {
            // Any exception during loading shows a failure box; closing it with OK hides the
            // current window through OnIniMainMenu.
            MsgBox MsgBox = MsgBox.NewMsgBox(false);
            MsgBox.Show("任命失败");
            MsgBox.onMsgBoxClose = OnIniMainMenu;            
        }
    }


    /// <summary>
    /// Loads player data and then the heartbeat alerts, in that order. Then it rebuilds the
    /// assistant character, fills the labels and either starts the tutorial stages or closes the
    /// loading scene. Failures offer a retry.
    /// </summary>
    public IEnumerator UpGameData()
    {
        MsgBox msgBox = MsgBox.NewMsgBox(false);
        // When the loading scene is already on screen, the box stays without text so the two do
        // not overlap.
        if (!LoadScene.IsShow)
        {
            msgBox.ShowOnlyText("正在获取资源数据...");
        }
        // Each yield waits for its request to finish, so the heartbeat is only sent after player
        // data has arrived.
        yield return StartCoroutine(UpGameDataControl.UGD_GamePlayerData());
        yield return StartCoroutine(UpGameDataControl.ugdc.GetData("/game/heartbeat", AlertData, new WWWPost.GetData(), null));

        try
        {
            // The shared game background is hidden while the menu is up; OnDestroy shows it again.
            GameInitialize.SGO_GameBackground.SetActive(false);

            // A reload destroys the previous character's whole prefab before creating a new one,
            // so only one exists.
            if (GO_Appoint != null)
                Destroy(GO_Appoint.transform.parent.parent.gameObject);
            GameObject GO = Instantiate(Prefab_Appoint);

            GO.SetActive(true);
            GO_Appoint = GO.transform.GetChild(1).GetChild(0).gameObject;//设置预制体的位置
            // Example: unit_id 12 with evo_step 0 gives "012y"; friendly 60 of friendly_max 100
            // gives 0.6, which is at least 0.5, so the suffix is "h".
            SetAppoint(Asset.gamePlayerData.kanban.unit_id.ToString("000") + (Asset.gamePlayerData.kanban.evo_step == 0 ? "y" : string.Empty),
            (float)Asset.gamePlayerData.kanban.friendly / Asset.gamePlayerData.kanban.friendly_max >= 0.5f ? "h" : string.Empty);
            // An empty WWWLoadError means the requests above succeeded; any other value leads to
            // the retry prompt.
            if (UpGameDataControl.WWWLoadError == string.Empty)
            {
                if (!LoadScene.IsShow)
                {
                    msgBox.tx_Message.text = "正在初始化主界面...";
                }
                tx_PlayerName.text = Asset.gamePlayerData.player.info.name;
                tx_Money.text = Asset.gamePlayerData.player.currency.gold.ToString();
                tx_Soul.text = Asset.gamePlayerData.player.currency.soul.ToString();
                tx_Jade.text = Asset.gamePlayerData.player.currency.jade.ToString();
                // Status 2 runs the "qianzhi" stage and then, through OnQianZhiEnd, the "xinshou"
                // stage; Update ignores touches during this status.
                if (Asset.gamePlayerData.player.status == 2)
                {
                    StageControl.CreateStage("qianzhi", null, OnQianZhiEnd); //阻止主界面点击
                }
                else
                {
                    if (LoadScene.IsShow)
                    {
                        LoadScene.Hide();
                    }//过场动画关闭
                }
                msgBox.Hide();
            }
            else
            {
                // OK retries the whole load, and Cancel returns to login through OnIniErrorClose.
                msgBox.ShowOKCancel("角色数据拉取失败，尝试重获取吗？");
                msgBox.onMsgBoxClose = OnIniErrorClose;
                if (LoadScene.IsShow)
                {
                    LoadScene.Hide();
                }
            }
        }
        catch
        {
            // Same retry prompt for any exception thrown while building the menu, such as missing
            // player data.
            msgBox.ShowOKCancel("角色数据拉取失败，尝试重获取吗？");
            msgBox.onMsgBoxClose = OnIniErrorClose;
            if (LoadScene.IsShow)
            {
                LoadScene.Hide();
            }
        }




    }

    /// <summary>
    /// OK starts UpGameData again; any other choice loads the "LoginOrRegister" panel from this
    /// object.
    /// </summary>
    void OnIniErrorClose(MsgBoxType msgBoxType)
    {
        if (msgBoxType == MsgBoxType.OK)
        {
            StartCoroutine(UpGameData());
        }
        else
        {
            StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", this.gameObject));
        }
    }

    //请求结束
    IEnumerator XinShouEnd(WWWPost.Response response, MsgBox msgBox)
    {
        // Called with the reply to "/game/pass/default" after the tutorial; it refreshes player
        // data, waits a frame and then closes the request's box.
        UpdateGamePlayerData(response.player);
        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

    //请求结束
    IEnumerator AlertData(WWWPost.Response response, MsgBox msgBox)
    {
        // A reply resets the counter to 0, which ends the negative wait set in OnTimer and
        // restarts the countdown to the next heartbeat.
        alertTime = 0;
        Asset.gameAlert = response.alert;
        OnCheckAlert();
        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

    /// <summary>
    /// Sets next on the first alert whose type equals name; a null alert list or an unknown name
    /// changes nothing.
    /// </summary>
    void SetAlert(string name, int next)
    {
        if (Asset.gameAlert == null)
        {
            return;
        }
        for (int i = 0; i < Asset.gameAlert.Length; i++)
        {
            if (Asset.gameAlert[i].type == name)
            {
                Asset.gameAlert[i].next = next;
                break;
            }
        }
    }

    /// <summary>
    /// Chains the second tutorial stage once the first one ends; the list of stories it ran is not
    /// used.
    /// </summary>
    void OnQianZhiEnd(string[] RunStoryList)
    {
        StageControl.CreateStage("xinshou", null, OnXinShouEnd); //阻止主界面点击
    }

    void OnXinShouEnd(string[] RunStoryList)
    {
        // Reports the tutorial as finished to the server; the reply goes to XinShouEnd.
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/pass/default", XinShouEnd, new WWWPost.GetData(), null, false, null));
    }

    /// <summary>
    /// Starts a full data reload, as in Start.
    /// </summary>
    void OnWindowEnable()
    {
        StartCoroutine(UpGameData());
    }

    void OnWindowShowed()
    {
    }

    /// <summary>
    /// Destroys the menu on a hide only when the flag was already armed; it then arms the flag for
    /// the next hide.
    /// </summary>
    void OnWindowHided()
    {
        if(IsDestroy)
        {
            Destroy(this.gameObject);
        }
        IsDestroy = true;
    }

    void OnDestroy()
    {
        Debug.Log("DestroyMainMenu");
        // Destroys the whole character prefab, because GO_Appoint is only a child inside it.
        if (GO_Appoint != null)
            Destroy(GO_Appoint.transform.parent.parent.gameObject);
        GameInitialize.SGO_GameBackground.SetActive(true);
        //主界面的窗体随主界面关闭（场景卸载时已找不到）
        GameObject GO_Window = GameObject.Find("MainMenuWindow");
        // The null check covers scene unloading, when "MainMenuWindow" may no longer be found.
        for (int i = 0; GO_Window != null && i < GO_Window.transform.childCount; i++)
        {
            Destroy(GO_Window.transform.GetChild(i).gameObject);
        }
    }

    //创建回到主界面时全部窗体隐藏
    public static void OnHomeClick()
    {
        // Hides every active window under "MainMenuWindow"; inactive ones are skipped because they
        // are already hidden.
        Transform TempTransform = GameObject.Find("MainMenuWindow").transform;
        for (int i = 0; i < TempTransform.childCount; i++)
        {
            if (TempTransform.GetChild(i).gameObject.activeSelf)
            {
                TempTransform.GetChild(i).GetComponent<UIWindow>().HideWindow();
            }
        }
    }

    //创建不同场景的返回时的不同情况
    public static void OnReturnClick()
    {
        //如果TopPanel不为空  则不处理
       if(GameObject.Find("TopPanel").transform.childCount != 0)
        {
            return;
        }

        //如果按游戏界面界面不为空  则隐藏
        Transform TempTransform = GameObject.Find("MainMenuWindow").transform;
        // Only the last child, the most recently added window, is checked; if it is inactive, the
        // quit prompt appears even when an earlier window is still active.
        if (TempTransform.childCount > 0 && TempTransform.GetChild(TempTransform.childCount - 1).gameObject.activeSelf)
        {
            TempTransform.GetChild(TempTransform.childCount - 1).GetComponent<UIWindow>().HideWindow();
            return;
        }

        // With no open window, the back key asks for confirmation before quitting.
        MsgBox msgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        msgBox.ShowOKCancel("确定要离开游戏吗？");
        msgBox.onMsgBoxClose = OnMsgBoxClose;
    }

    /// <summary>
    /// Quits the application only on OK; cancelling just closes the box.
    /// </summary>
    static void OnMsgBoxClose(MsgBoxType msgBoxType)
    {
        if (msgBoxType == MsgBoxType.OK)
        {
            Debug.Log("Game Over");
            Application.Quit();
        }
    }

    //任命失败后确认时关闭当前窗体
    public static void OnIniMainMenu(MsgBoxType msgBoxType)
    {
        // Used after SetAppoint fails; it hides the current window only on OK and when one is
        // open.
        if (msgBoxType == MsgBoxType.OK && GO_ShowWindow != null)
        {
            
            GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
        }
    }
}
