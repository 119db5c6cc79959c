using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

class Asset : MonoBehaviour
{
    /// <summary>
    /// 产生全部资源
    /// </summary>
    #region 
    public const string AssetType = ".assetbundle";
    public const string AudioVoiceType = ".mp3";
    public const string AudioBGMType = ".ogg";
    public const string ImageBackgroundType = ".png";
    /// <summary>
    /// 用于获取的基本地址
    /// </summary>
    /// 测试服务器
     public const string ServerPath = "http://res.game-cdn.example/beta/";

    /// <summary>
    /// 校验服务器的登陆情况
    /// </summary>
    public const string CheckLoginPath = "file://F:/Unity3D 5.0/资源/checklogin.html";
    #endregion

    /// <summary>
    /// 资源--文本加载
    /// </summary>
    #region
    public static string LastLoadAssetText;
    /// <summary>
    /// Set by the Target overload of LoadAsset to the object it instantiated.
    /// </summary>
    public static GameObject LastLoadGameObject;
    /// <summary>
    /// Bundle request held open between BufferLoadAssetBegin and BufferLoadAssetEnd; null means no
    /// pool is loaded.
    /// </summary>
    public static WWW wwwBufferLoad;
    /// <summary>
    /// 资源--检测是否需要加载
    /// </summary>
    public static bool GameError = false;

    /// <summary>
    /// Game data slots; none of the loaders in this class write them.
    /// </summary>
    public static AssetData[] assetDataList;
    public static ObjectText objectText;
    public static long ServerTime;
    public static GamePlayerData gamePlayerData;
    public static GameNotice[] gameNotice;
    public static GameMail[] gameMail;
    public static GameUnit[] gameUnit;
    public static GameParty gameParty;
    public static GameItem[] gameBlueprintItem;
    public static GameItem[] gameGiftItem;
    public static GameItem[] gameBaitItem;
    public static GameItem[] gameFoodItem;
    public static GameItem[] gameDebrisItem;
    public static GameBuild gameBuild;
    public static GameStageMapDefineMaps[] gameDefineMaps;
    /// <summary>
    /// Starts empty rather than null, so entries can be added without setup.
    /// </summary>
    public static Dictionary<int, GameStageMapDefineStages> gameDefineStages = new Dictionary<int, GameStageMapDefineStages>();
    public static GameUsableMap[] gameStageMaps;
    public static GameUsableStage[] gameStage;
    public static GameAlert[] gameAlert;

    /// <summary>
    /// Set to i/n before the i-th asset, so four assets give 0, 0.25, 0.5 and 0.75; these loaders
    /// never set it to 1.
    /// </summary>
    public static float AssetLoadProgress = 0;//量化进度条
    #endregion

    /// <summary>
    /// Replaced on every LoadAssetList call that downloads, with one entry per requested name.
    /// </summary>
    public static List<UnityEngine.Object> LoadGameObjectList = new List<UnityEngine.Object>();//保存的物体集合
    /// <summary>
    /// Accumulates across BufferLoadAssetList calls and is cleared only when a new pool begins.
    /// </summary>
    public static List<UnityEngine.Object> BufferLoadGameObjectList = new List<UnityEngine.Object>();//保存的物体集合

    /// <summary>
    /// Empty means no pool is open; BufferLoadAssetBegin refuses to start while this holds a name.
    /// </summary>
    public static string BufferAssetName=string.Empty;

    /// <summary>
    /// 已经开启的海报
    /// </summary>
    public static string[] BuildBlueprintList;
    /// <summary>
    /// 剩余灵魂
    /// </summary>
    public static int BuildMoney = 0;
    /// <summary>
    /// 当前派对灵魂
    /// </summary>
    public static int BuildSoul = 0;
    /// <summary>
    /// 派对总容量
    /// </summary>
    public static int BuildArea = 0;
    /// <summary>
    /// 当前人口数
    /// </summary>
    public static int BuildPopulation = 0;
    /// <summary>
    /// 最大人口数
    /// </summary>
    public static int BuildPopulationMax = 0;
    /// <summary>
    /// 派对等级
    /// </summary>
    public static int BuildHouse_Level = 0;
    /// <summary>
    /// 派对家数
    /// </summary>
    public static int BuildHouse_Home = 0;
    /// <summary>
    /// 派对灵魂
    /// </summary>
    public static int BuildHouse_Soul = 0;
    /// <summary>
    /// 海报区域数×5＝单元段数※每次挂海报区域由小到大依次开启
    /// </summary>
    public static int BuildBaitArea_Induce_Level = 0;
    /// <summary>
    /// 海报区域挂海报的时间
    /// </summary>
    public static float BuildBaitArea_Induce_Time = 0;

    /// <summary>
    /// The listener gets the fraction before each asset; both LoadAsset overloads drop it when
    /// loading ends, so it has to be set again before each one.
    /// </summary>
    public delegate void OnAssetLoading(float progress);
    /// <summary>
    /// 下载进度监听器
    /// </summary>
    public static OnAssetLoading onAssetLoading;

    /// <summary>
    /// Live2D角色配置文件路径
    /// </summary>
    /// <param name="Name">角色名</param>
    public static string Live2DCharacterPath(string Name)
    {
        // For a name X the path is Assets/Resources/Live2D/X/X.model.json.
        return "Assets/Resources/Live2D/" + Name + "/" + Name + ".model.json";
    }

    /// <summary>
    /// 请求预设
    /// </summary>
    /// <param name="assetName">资源目录名</param>
    public static IEnumerator LoadAsset(string assetName, GameObject Source)
    {
        // assetName must be in assetDataList, since GetAsset returns null otherwise and reading
        // url throws; the version lets a cached copy be reused while it matches.
        AssetLoadProgress = 0;
        WWW wwwLoad = WWW.LoadFromCacheOrDownload(AssetName.GetAsset(assetName).url, AssetName.GetAsset(assetName).version);
        yield return wwwLoad;
        // On failure a message box is shown and the coroutine ends, so Source survives and nothing
        // is instantiated.
        if (wwwLoad.error != null)
        {
            MsgBox.CreateBUGMsgBox(wwwLoad.error);
            yield break;
        }
        string[] AssetList = wwwLoad.assetBundle.GetAllAssetNames();
        for (int i = 0; i < AssetList.Length; i++)
        {
            AssetLoadProgress = (float)i / AssetList.Length;
            if (onAssetLoading != null)
            {
                onAssetLoading(AssetLoadProgress);
            }
            wwwLoad.assetBundle.LoadAsset(AssetList[i]);
            // Yielding after each asset spreads loading over frames so listeners can redraw
            // progress.
            yield return new WaitForEndOfFrame();
        }
        onAssetLoading = null;
        GameObject NextObject = (GameObject)Instantiate(wwwLoad.assetBundle.mainAsset);//生成加载的另一个场景
        NextObject.SetActive(true);
        // Source is destroyed only after its replacement has been instantiated and activated.
        if (Source != null)
        {
            Destroy(Source);
        }
        // Unload(false) frees the bundle but keeps objects already loaded from it.
        wwwLoad.assetBundle.Unload(false);
    }
    /// <summary>
    /// 请求预设，指定加载位置
    /// </summary>
    /// <param name="assetName">资源目录名</param>
    public static IEnumerator LoadAsset(string assetName, string Target, GameObject Source)
    {        
        Debug.Log("LoadAsset:"+assetName);
        AssetLoadProgress = 0;
        WWW wwwLoad = WWW.LoadFromCacheOrDownload(AssetName.GetAsset(assetName).url, AssetName.GetAsset(assetName).version);
        yield return wwwLoad;
        if (wwwLoad.error != null)
        {
            MsgBox.CreateBUGMsgBox(wwwLoad.error);
            yield break;
        }
        string[] AssetList = wwwLoad.assetBundle.GetAllAssetNames();
        for (int i = 0; i < AssetList.Length; i++)
        {
            AssetLoadProgress = (float)i / AssetList.Length;
            if (onAssetLoading != null)
            {
                onAssetLoading(AssetLoadProgress);
            }
            wwwLoad.assetBundle.LoadAsset(AssetList[i]);
            yield return new WaitForEndOfFrame();
        }
        onAssetLoading = null;
        // Instantiates the asset named assetName + ".Prefab" rather than the main asset.
        GameObject NextObject = (GameObject)Instantiate(wwwLoad.assetBundle.LoadAsset(assetName + ".Prefab"));//生成加载的另一个场景
        NextObject.SetActive(true);
        // GameObject.Find(Target) must find an active object or this throws; false keeps the
        // prefab's local layout under the new parent.
        NextObject.transform.SetParent(GameObject.Find(Target).transform, false);
        LastLoadGameObject = NextObject;
        if (Source != null)
        {
            Destroy(Source);
        }
        wwwLoad.assetBundle.Unload(false);
    }
    /// <summary>
    /// 读取预设的同时读取文本
    /// </summary>
    /// <param name="assetName">读取预设的名称</param>
    /// <param name="ObjectName">读取文本的名</param>
    public static IEnumerator LoadAssetText(string assetName, string ObjectName)
    {
        WWW wwwLoad = WWW.LoadFromCacheOrDownload(AssetName.GetAsset(assetName).url, AssetName.GetAsset(assetName).version);
        yield return wwwLoad;
        if (wwwLoad.error != null)
        {
            MsgBox.CreateBUGMsgBox(wwwLoad.error);
            yield break;
        }
        // The path Assets/Resources/assetName/ObjectName is lowercased to match the bundle's
        // stored names; callers read LastLoadAssetText after the coroutine finishes, and progress
        // is not touched.
        LastLoadAssetText = wwwLoad.assetBundle.LoadAsset<TextAsset>(("Assets/Resources/" + assetName + "/" + ObjectName).ToLower()).text;
        wwwLoad.assetBundle.Unload(false);
    }
    #region LoadAssetList
    /// <summary>
    /// 加载一个AssetBundle资源包内的多个资源
    /// </summary>
    /// <param name="assetName">资源包名</param>
    /// <param name="gameObjectList">可选指定加载物品填入的物体保存列表</param>
    /// <param name="ObjectName">各个资源名填入null跳过赋值</param>
    /// <returns></returns>
    public static IEnumerator LoadAssetList(string assetName, List<UnityEngine.Object> gameObjectList, params string[] ObjectName)
    {
        // With no names nothing is downloaded and LoadGameObjectList keeps its previous contents.
        if (ObjectName.Length > 0)
        {
            AssetLoadProgress = 0;
            WWW wwwLoad = WWW.LoadFromCacheOrDownload(AssetName.GetAsset(assetName).url, AssetName.GetAsset(assetName).version);//任务更新此处有修改

            yield return wwwLoad;
            if (wwwLoad.error != null)
            {
                MsgBox.CreateBUGMsgBox(wwwLoad.error);
                yield break;
            }
            string[] AssetList = wwwLoad.assetBundle.GetAllAssetNames();

            // Cleared only after a successful download, so a failed call leaves the last results
            // in place.
            LoadGameObjectList.Clear();
            for (int i = 0; i < ObjectName.Length; i++)
            {
                AssetLoadProgress = (float)i / ObjectName.Length;
                if (onAssetLoading != null)
                {
                    onAssetLoading(AssetLoadProgress);
                }
                // A null name adds a null entry so list indexes match name indexes: for names A,
                // null, B the list holds A's asset, null, B's asset.
                if (ObjectName[i] == null)
                {
                    LoadGameObjectList.Add(null);
                    // The caller's list is appended to, never cleared, and gets its own LoadAsset
                    // result for each name.
                    if (gameObjectList != null)
                    {
                        gameObjectList.Add(null);
                    }
                }
                else
                {
                    LoadGameObjectList.Add(wwwLoad.assetBundle.LoadAsset(("Assets/Resources/" + assetName + "/" + ObjectName[i]).ToLower()));
                    if (gameObjectList != null)
                    {
                        gameObjectList.Add(wwwLoad.assetBundle.LoadAsset(("Assets/Resources/" + assetName + "/" + ObjectName[i]).ToLower()));
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            wwwLoad.assetBundle.Unload(false);
        }
    }
    #endregion

    #region 缓冲池
    /// <summary>
    /// 启动缓冲池
    /// </summary>
    /// <param name="assetName"></param>
    public static IEnumerator BufferLoadAssetBegin(string assetName)
    {
        // A non-empty name means the last pool was not ended with BufferLoadAssetEnd; the call
        // then only shows a message.
        if (BufferAssetName != string.Empty)
        {
            MsgBox.CreateBUGMsgBox("缓冲池尚未初始化");
        }
        else
        {
            BufferLoadGameObjectList.Clear();
            BufferAssetName = assetName;
            // wwwBufferLoad is assigned before the download finishes, so BufferLoadAssetList must
            // wait until this coroutine completes.
            wwwBufferLoad = WWW.LoadFromCacheOrDownload(AssetName.GetAsset(assetName).url, AssetName.GetAsset(assetName).version);//任务更新此处有修改
            yield return wwwBufferLoad;
            if (wwwBufferLoad.error != null)
            {
                Debug.LogError(wwwBufferLoad.error);
                MsgBox.CreateBUGMsgBox(wwwBufferLoad.error);
                // Clearing the name on failure lets a new pool begin.
                BufferAssetName = string.Empty;


                if (wwwBufferLoad.assetBundle != null)
                    wwwBufferLoad.assetBundle.Unload(false);
            }
        }
    }
    /// <summary>
    /// 加载一个AssetBundle资源包内的多个资源(仅在缓冲池初始化之后使用)
    /// </summary>
    /// <param name="bufferGameObjectList">可选指定加载物品填入的物体保存列表</param>
    /// <param name="ObjectName">各个资源名填入null跳过赋值</param>
    /// <returns></returns>
    public static IEnumerator BufferLoadAssetList(List<UnityEngine.Object> bufferGameObjectList, params string[] ObjectName)
    {
        // Names are resolved under the BufferAssetName folder set by Begin; this check only
        // confirms that a request exists.
        if (wwwBufferLoad == null)
        {
            MsgBox.CreateBUGMsgBox("缓冲池尚未加载任何资源");
        }
        else
        {
            for (int i = 0; i < ObjectName.Length; i++)
            {
                // Null names add null placeholders so indexes line up, as in LoadAssetList.
                if (ObjectName[i] == null)
                {
                    BufferLoadGameObjectList.Add(null);
                    if (bufferGameObjectList != null)
                    {
                        bufferGameObjectList.Add(null);
                    }
                }
                else
                {
                    BufferLoadGameObjectList.Add(wwwBufferLoad.assetBundle.LoadAsset(("Assets/Resources/" + BufferAssetName + "/" + ObjectName[i]).ToLower()));
                    if (bufferGameObjectList != null)
                    {
                        bufferGameObjectList.Add(wwwBufferLoad.assetBundle.LoadAsset(("Assets/Resources/" + BufferAssetName + "/" + ObjectName[i]).ToLower()));
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
    public static void BufferLoadAssetEnd()
    {
        // The name is reset before unloading, and any exception from the unload is swallowed while
        // the request is still dropped, so BufferLoadAssetBegin can run again.
        BufferAssetName = string.Empty;
            try
            {
                if (wwwBufferLoad!=null)
                {
                    wwwBufferLoad.assetBundle.Unload(false);
                    wwwBufferLoad = null;
                }
            }
            catch
            {
                wwwBufferLoad=null;
            }
    }
    #endregion
    /// <summary>
    /// 校验输入是否全是字母或数字
    /// </summary>
    /// <param name="UserName"></param>
    /// <param name="UserPWD"></param>
    /// <returns></returns>
    public static bool CheckUser(string UserName, string UserPWD)
    {
        // The username needs at least 3 characters and the password at least 6, and every
        // character of both must be an ASCII digit or letter; "abc" with "12345!" fails on '!',
        // which is logged. Null arguments throw.
        if (UserName.Length < 3)
        {
            return false;
        }
        if (UserPWD.Length < 6)
        {
            return false;
        }
        foreach (var c in (UserName + UserPWD))
        {
            if (((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
            {

            }
            else
            {
                Debug.LogError(c);
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 查看WWW加载包里边的所有文件
    /// </summary>
    /// <param name="DebugWWW"></param>
    public static void DebugAllAssetName(WWW DebugWWW)
    {
        // Re-reads the name array each iteration and logs every entry.
        for (int i = 0; i < DebugWWW.assetBundle.GetAllAssetNames().Length; i++)
        {
            Debug.Log(DebugWWW.assetBundle.GetAllAssetNames()[i]);
        }
    }
    /// <summary>
    /// 设置背景音乐(只有GameBGM有AudioSource组件)
    /// </summary>
    /// <param name="AudioName"></param>
    public static void SetBGM(string AudioName)
    {
        // Finds the object named GameBGM on every call; if none is active, Find returns null and
        // the call throws.
        AudioSource BGM = GameObject.Find("GameBGM").GetComponent<AudioSource>();
        // The clip comes from FileManager.LoadAssetsSound and is played at once.
        BGM.clip = FileManager.LoadAssetsSound(AudioName);
        BGM.Play();
    }
    public static void PlayBGM()
    {
        AudioSource BGM = GameObject.Find("GameBGM").GetComponent<AudioSource>();
        BGM.Play();
    }
    public static void StopBGM()
    {
        AudioSource BGM = GameObject.Find("GameBGM").GetComponent<AudioSource>();
        BGM.Stop();
    }
    public static void SetBGMVolume(float v)
    {
        AudioSource BGM = GameObject.Find("GameBGM").GetComponent<AudioSource>();
        BGM.volume = v;
    }
    public static void SetEffectVolume(float v)
    {
        // Effects use the separate GameAudio object, not GameBGM.
        AudioSource Effect = GameObject.Find("GameAudio").GetComponent<AudioSource>();
        Effect.volume = v;
    }


    /// <summary>
    /// DateTime时间格式转换为Unix时间戳格式
    /// </summary>
    /// <param name="dateTime"> DateTime时间格式</param>
    /// <returns>Unix时间戳格式</returns>
    public static Int64 DateTimeToUnixTimestamp(DateTime dateTime)
    {
        // The epoch is the start of 1970 shifted to 08:00, in the input's Kind, so that instant
        // gives 0 and one hour later gives 3600; Convert.ToInt64 rounds fractional seconds to the
        // nearest whole.
        var start = new DateTime(1970, 1, 1, 8, 0, 0, dateTime.Kind);
        return Convert.ToInt64((dateTime - start).TotalSeconds);
    }
    /// <summary>
    /// Unix时间戳格式转DateTime时间格式
    /// </summary>
    /// <param name="timestamp">Unix时间戳格式</param>
    /// <returns>DateTime时间格式</returns>
    public static DateTime UnixTimestampToDateTime(long timestamp)
    {
        // Inverse of DateTimeToUnixTimestamp with the same 08:00 epoch and Unspecified kind; 3600
        // gives 09:00 on the epoch day.
        var start = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Unspecified);
        return start.AddSeconds(timestamp);
    }
    public static string SecondToTimeMinute(long second)
    {
        // Minutes are not wrapped at 60: 125 gives 02:05 and 3725 gives 62:05.
        return ((int)(second / 60)).ToString("00") + ":" + (second % 60).ToString("00");
    }
    public static string SecondToTimeHour(long second)
    {
        // 3725 gives 01:02:05; hours above 99 print with more digits.
        return ((int)(second / 3600)).ToString("00") + ":" + ((int)((second % 3600) / 60)).ToString("00") + ":" + (second % 60).ToString("00");
    }

    #region Sort
    /// <summary>能被排序的参数</summary>
    public enum SortType
    {
        /// <summary>按照编码大小</summary>
        ID,
        /// <summary>按照元素属性</summary>
        Element,
        /// <summary>按照入手顺序</summary>
        GetTime,
        /// <summary>按照稀有度</summary>
        Star,
        /// <summary>按照好感度</summary>
        Friendly,
        /// <summary>按照等级</summary>
        Level,
        /// <summary>按照幼年状态</summary>
        Childhood,
        /// <summary>按照成年状态</summary>
        Adult
    }
    /// <summary>能被排序的参数</summary>
    public enum SortTypeText
    {
        /// <summary>按照编码大小</summary>
        编号,
        /// <summary>按照元素属性</summary>
        元素属性,
        /// <summary>按照入手顺序</summary>
        入手顺序,
        /// <summary>按照稀有度</summary>
        稀有度,
        /// <summary>按照好感度</summary>
        好感度,
        /// <summary>按照等级</summary>
        等级,
        /// <summary>按照幼年状态</summary>
        幼年,
        /// <summary>按照成年状态</summary>
        成年
    }
    /// <summary>对单位数组元素进行排序</summary>
    /// <param name="sortType">排序类型</param>
    public static GameUnit[] SortUnit(GameUnit[] sourceUnit,SortType sortType) {
        // Sorts the passed array in place and returns that same array. ID, Element, GetTime and
        // Childhood sort ascending, while Star, Friendly, Level and Adult swap the operands to
        // sort descending. Array.Sort is not stable, so equal keys may change order.
        switch (sortType)
        {
            case SortType.ID:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU1.unit_id.CompareTo(GU2.unit_id));
                break;
            case SortType.Element:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU1.element.CompareTo(GU2.element));
                break;
            case SortType.GetTime:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU1.finished_at.CompareTo(GU2.finished_at));
                break;
            case SortType.Star:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU2.star.CompareTo(GU1.star));
                break;
            case SortType.Friendly:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU2.friendly.CompareTo(GU1.friendly));
                break;
            case SortType.Level:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU2.level.CompareTo(GU1.level));
                break;
            case SortType.Childhood:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU1.evo_step.CompareTo(GU2.evo_step));
                break;
            case SortType.Adult:
                Array.Sort(sourceUnit, (GameUnit GU1, GameUnit GU2) => GU2.evo_step.CompareTo(GU1.evo_step));
                break;
        }
        return sourceUnit;
    }
    #endregion
}
