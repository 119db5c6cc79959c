/*
 * Fetches game data from the backend. Each request is AES-encrypted JSON posted with
 * WWWPost.header, and each response is decrypted into a WWWPost.Response whose payload is stored
 * in static fields of Asset. The static UGD_ coroutines report failure only through the shared
 * WWWLoadError and WWWLoadErrorID fields. The instance GetData overload resets those fields, runs
 * the coroutines in order and checks the fields after each one. The path-based GetData and
 * GetIniData hand a successful response to a callback, while ReConnection logs in again after a
 * status of -1. The instance also advances Asset.ServerTime once per real second and runs the
 * registered timers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class UpGameDataControl : MonoBehaviour {
	
	/// <summary>
	/// Callback that receives a successful response and the message box that showed progress, so it
	/// can reuse or hide that box. The first GetData overload passes null as the response.
	/// </summary>
	public delegate IEnumerator OnGetData(WWWPost.Response response, MsgBox msgBox);
	public delegate IEnumerator OnUpData();
	public delegate IEnumerator OnUpItemData(int itemType);
	public delegate void Timer();
	/// <summary>
	/// Run by Update on each frame that crosses at least one second boundary. A timer that throws
	/// is removed from the list.
	/// </summary>
	public static List<Timer> OnTimer = new List<Timer>();

	/// <summary>
	/// Set in Start to the running instance, so it stays null until a component has started.
	/// </summary>
	public static UpGameDataControl ugdc;

	/// <summary>
	/// Empty means no error. The UGD_ coroutines write a message here on failure, and GetData
	/// checks it after each step.
	/// </summary>
	public static string WWWLoadError = string.Empty;
	/// <summary>
	/// Holds the last response status written by the UGD_ coroutines. A value of -1 makes GetData
	/// start ReConnection instead of only showing the message.
	/// </summary>
	public static int WWWLoadErrorID = 0;
	/// <summary>
	/// When true, UGD_GamePlayerData builds an empty GamePlayerData instead of calling the server.
	/// </summary>
	public static bool IsDebug = false;
	/// <summary>
	/// 用于Debug ：模拟操作
	/// </summary>
	public static IEnumerator DebugLogin () {
		//资源Json下载
		Asset.assetDataList = new AssetData [] {
			new AssetData ("Login", "登陆页面", 1000, "http://res.game.example/beta/Login.assetbundle"),
			new AssetData ("Register", "注册页面", 1000, "http://res.game.example/beta/Register.assetbundle"),
			new AssetData ("InputKey", "激活码窗口", 1000, "http://res.game.example/beta/InputKey.assetbundle"),
			new AssetData ("InputName", "姓名窗口", 1000, "http://res.game.example/beta/InputName.assetbundle"),
			new AssetData ("MainMenu", "主界面", 1010, "http://res.game.example/beta/MainMenu.assetbundle"),
			new AssetData ("LoginOrRegister", "选择页面", 1000, "http://res.game.example/beta/LoginOrRegister.assetbundle"),
			new AssetData ("Character", "角色资源", 1000, "http://res.game.example/beta/Character.assetbundle"),
			new AssetData ("StoryStage", "剧情舞台", 1001, "http://res.game.example/beta/StoryStage.assetbundle"),
			new AssetData ("Story", "剧情列表", 1001, "http://res.game.example/beta/Story.assetbundle"),
			new AssetData ("Live2D", "人物模型", 1005, "http://res.game.example/beta/Live2D.assetbundle"),
			new AssetData ("Spine", "Q版模型", 1000, "http://res.game.example/beta/Spine.assetbundle"),
			new AssetData ("Icon", "物品图标", 1001, "http://res.game.example/beta/Icon.assetbundle"),
			new AssetData ("Build", "建筑资源", 1000, "http://res.game.example/beta/Build.assetbundle"),
			new AssetData ("Portrait", "头像资源", 1001, "http://res.game.example/beta/Portrait.assetbundle"),
			new AssetData ("Text", "对象文本", 1001, "http://res.game.example/beta/Text.assetbundle"),
			new AssetData ("UsualBackground", "探索地图", 1000, "http://res.game.example/beta/UsualBackground.assetbundle"),
		};

		//初始化登陆用户信息
		WWWPost.auto_token = PlayerPrefs.GetString ("auto_token");
		WWWPost.auto_username = PlayerPrefs.GetString ("auto_username");
		WWWPost.client_id = PlayerPrefs.GetString ("client_id");

		// Volumes are stored with 5 added, so a stored 0 means nothing was saved and the defaults
		// are used. A stored 5.7 gives a volume of 0.7.
		if (PlayerPrefs.GetFloat ("AudioBGM") == 0) {
			MM_Other.BGM = 0.7f;
			MM_Other.Effect = 0.6f;
			MM_Other.Voice = 1f;
		} else {
			MM_Other.BGM = PlayerPrefs.GetFloat ("AudioBGM") - 5f;
			MM_Other.Effect = PlayerPrefs.GetFloat ("AudioEffect") - 5f;
			MM_Other.Voice = PlayerPrefs.GetFloat ("AudioVoice") - 5f;
		}
		Asset.SetBGMVolume (MM_Other.BGM);
		Asset.SetEffectVolume (MM_Other.Effect);

		//验证账户
		string Send = JsonUtility.ToJson (new WWWPost.PostUser ("YOUR_TEST_USER", "YOUR_TEST_PASSWORD", WWWPost.client_id));
		// Logs in with fixed test credentials. The server login that follows is sent only after
		// getLogin.Update has run, and it uses WWWPost.access_token as it stands at that point.
		WWW wwwLogin = new WWW ("http://lbs1.game.example/auth/login", AES.Encrypt (Send, WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwLogin;
		WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwLogin.text, WWWPost.AESkeybytes, WWWPost.AESiv));
		getLogin.Update ();
		WWW wwwLoginGameServer = new WWW ("http://lbs1.game.example/server/login", AES.Encrypt (JsonUtility.ToJson (new WWWPost.LoginToGameServer ("0", WWWPost.client_id, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwLoginGameServer;
		WWWPost.Response getLoginServer = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwLoginGameServer.text, WWWPost.AESkeybytes, WWWPost.AESiv));
		getLoginServer.Update ();
	}

	/// <summary>
	/// 资源文件各更新换取。
	/// </summary>
    public static IEnumerator UGD_Resource() {
		// Posts no body. A decrypt or parse failure shows a bug message box and leaves
		// Asset.assetDataList as it was.
		WWW wwwResource = new WWW ("http://lbs1.game.example/resource", null, WWWPost.header);
		yield return wwwResource;
		try {
			Resource resource = JsonUtility.FromJson<Resource> (AES.Decrypt (wwwResource.text, WWWPost.AESkeybytes, WWWPost.AESiv));
			Asset.assetDataList = resource.assetbunldes;
		} catch (Exception Err) {
			MsgBox.CreateBUGMsgBox ("/resource 数据错误：" + Err.Message);
		}
    }

    /// <summary>
    /// 更新玩家数据
    /// </summary>
    public static IEnumerator UGD_GamePlayerData() {
        if (IsDebug)
        {
            Asset.gamePlayerData = new GamePlayerData();
        }
        else
        {
            // Sends the player id, client id, auth key and access token. A WWW error goes through
            // CheckWWWLoadIsError, which clears WWWLoadError before setting it.
            WWW wwwGameStart = new WWW("http://lbs1.game.example/game/start", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GameStart(WWWPost.player_id, WWWPost.client_id, WWWPost.auth_key, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
            yield return wwwGameStart;
            try
            {
				if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameStart.error)) {
					Asset.gamePlayerData = JsonUtility.FromJson<GamePlayerData> (AES.Decrypt (wwwGameStart.text, WWWPost.AESkeybytes, WWWPost.AESiv));
					WWWPost.auth_key = Asset.gamePlayerData.auth_key; //登陆的时候auth_key获取1次，游戏数据后台必须一致而已
					// Status 0 records the server message in WWWLoadError but leaves
					// WWWLoadErrorID untouched. Any other status counts as success.
					if (Asset.gamePlayerData.status == 0) {
						WWWLoadError = Asset.gamePlayerData.message;
					} else {
						WWWPost.auth_key = Asset.gamePlayerData.auth_key;
					}
				}
			} catch (Exception Err) {
				// A parse failure shows a bug message box instead of setting WWWLoadError. GetData
				// therefore moves on to its next step, because the earlier CheckWWWLoadIsError
				// call left the error empty.
				MsgBox.CreateBUGMsgBox ("/game/start 数据错误：" + Err.Message);
			}
        }
    }

    /// <summary>
    /// 更新通知
    /// </summary>
    public static IEnumerator UGD_GameNotice() {
        WWW wwwGameNotice = new WWW("http://lbs1.game.example/game/notice", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData(WWWPost.player_id, WWWPost.client_id, WWWPost.auth_key, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameNotice;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameNotice.error)) {
				// Like the other UGD_ fetches, a status other than 1 stores the message as the
				// error, and status 1 stores the payload in Asset.
				WWWPost.Response getNotice = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameNotice.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getNotice.Update ();
				// Recorded before the status check so GetData can see a -1 and start ReConnection.
				WWWLoadErrorID = getNotice.status;
				if (getNotice.status != 1) {
					WWWLoadError = getNotice.message;
				} else {
					Asset.gameNotice = getNotice.notice;
				}
			}
		}catch{
			// Any exception, including a decrypt or parse failure, becomes a generic retry
			// message. WWWLoadErrorID keeps whatever value it already had.
			WWWLoadError = "数据错误，请重试";
		}
    }

    /// <summary>
    /// 更新邮件
    /// </summary>
    public static IEnumerator UGD_GameMail() {
        WWW wwwGameMail = new WWW("http://lbs1.game.example/game/mail", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData(WWWPost.player_id, WWWPost.client_id, WWWPost.auth_key, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameMail;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameMail.error)) {
				WWWPost.Response getMail = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameMail.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getMail.Update ();
				WWWLoadErrorID = getMail.status;
				if (getMail.status != 1) {
					WWWLoadError = getMail.message;
				} else {
					Asset.gameMail = getMail.mails;
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
    }

    /// <summary>
    /// 更新角色数据
    /// </summary>
    public static IEnumerator UGD_GameUnit() {
        // Posts a default WWWPost.GetData body, unlike the notice and mail fetches, which pass the
        // session fields explicitly.
        WWW wwwGameUnit = new WWW("http://lbs1.game.example/game/unit", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData()), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameUnit;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameUnit.error)) {
				WWWPost.Response getUnit = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameUnit.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getUnit.Update ();
				WWWLoadErrorID = getUnit.status;
				if (getUnit.status != 1) {
					WWWLoadError = getUnit.message;
				} else {
					Asset.gameUnit = getUnit.units;
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
    }

	/// <summary>
	/// 更新队伍数据
	/// </summary>
	public static IEnumerator UGD_GameParty(){
		WWW wwwGameParty = new WWW("http://lbs1.game.example/game/party", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData()), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameParty;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameParty.error)) {
				WWWPost.Response getParty = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameParty.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getParty.Update ();
				WWWLoadErrorID = getParty.status;
				if (getParty.status != 1) {
					WWWLoadError = getParty.message;
				} else {
					Asset.gameParty = getParty.parties;
					// The party response also replaces Asset.gameUnit, so running this after
					// UGD_GameUnit overwrites that unit list.
					Asset.gameUnit = getParty.unita;
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
	}

    /// <summary>
    /// 更新物品数据
    /// </summary>
    public static IEnumerator UGD_GameItem(int Type) {
        // Type is passed as the third Request argument. The returned items land in the Asset list
        // that matches Type.
        WWW wwwGameItem = new WWW("http://lbs1.game.example/game/pack", AES.Encrypt(JsonUtility.ToJson(new WWWPost.Request(0, 0, Type, null, 0, 0, 0, 0, 0, 0, 0)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameItem;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameItem.error)) {
                Debug.Log("-------------------------\n" + AES.Decrypt(wwwGameItem.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				WWWPost.Response getItem = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameItem.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getItem.Update ();
				WWWLoadErrorID = getItem.status;
				if (getItem.status != 1) {
					WWWLoadError = getItem.message;
				} else {
					// Types 1 to 5 each pick a list to replace. Any other Type still runs the
					// request and updates the status, but stores nothing.
					switch (Type) {
					case 1:
						Asset.gameFoodItem = getItem.items;
						break;
					case 2:
						Asset.gameGiftItem = getItem.items;
						break;
					case 3:
						Asset.gameBaitItem = getItem.items;
						break;
					case 4:
						Asset.gameBlueprintItem = getItem.items;
						break;
					case 5:
						Asset.gameDebrisItem = getItem.items;
						break;
					}
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
    }

    /// <summary>
    /// 更新建筑数据
    /// </summary>
    public static IEnumerator UGD_GameBuilding() {
        WWW wwwGameBuilding = new WWW("http://lbs1.game.example/game/building", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData()), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameBuilding;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameBuilding.error)) {
				WWWPost.Response getBuilding = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameBuilding.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getBuilding.Update ();
				WWWLoadErrorID = getBuilding.status;
				if (getBuilding.status != 1) {
					WWWLoadError = getBuilding.message;
				} else {
					Asset.gameBuild = getBuilding.player_buildings;
					// Stores the response time in MM_Build.ServerTime along with the building
					// list.
					MM_Build.ServerTime = getBuilding.time;
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
    }

    /// <summary>
    /// 更新剧情
    /// </summary>
    public static IEnumerator UGD_GameStageMap() {
        WWW wwwGameStageMap = new WWW("http://lbs1.game.example/game/stage/map", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData()), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
        yield return wwwGameStageMap;
        try
        {
            if (!UpGameDataControl.CheckWWWLoadIsError(wwwGameStageMap.error))
            {
                WWWPost.Response getStage = JsonUtility.FromJson<WWWPost.Response>(AES.Decrypt(wwwGameStageMap.text, WWWPost.AESkeybytes, WWWPost.AESiv));
                getStage.Update();
                WWWLoadErrorID = getStage.status;
                if (getStage.status != 1)
                {
                    WWWLoadError = getStage.message;
                }
                else
                {
                    Asset.gameDefineMaps = getStage.define_maps;
                    // Cleared before refilling, so stages missing from the new response disappear.
                    // If define_stages is null or Add throws, the catch sets the generic error
                    // after gameDefineMaps has already been replaced.
                    Asset.gameDefineStages.Clear();
                    for (int i = 0; i < getStage.define_stages.Length; i++)
                    {
                        Asset.gameDefineStages.Add(getStage.define_stages[i].id, getStage.define_stages[i]);
                    }
                }
            }
        }
        catch
        {
            WWWLoadError = "数据错误，请重试";
        }
    }

    /// <summary>
    /// 更新剧情
    /// </summary>
    public static IEnumerator UGD_GameStage() {
        WWW wwwGameStage = new WWW("http://lbs1.game.example/game/stage", AES.Encrypt(JsonUtility.ToJson(new WWWPost.GetData()), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameStage;
		try
		{
			if (!UpGameDataControl.CheckWWWLoadIsError (wwwGameStage.error)) {
                Debug.Log(AES.Decrypt(wwwGameStage.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				WWWPost.Response getStage = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameStage.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getStage.Update ();
				WWWLoadErrorID = getStage.status;
				if (getStage.status != 1) {
					WWWLoadError = getStage.message;
				} else {
					// Both the map list and the stage data come from the same response.
					Asset.gameStageMaps = getStage.map;
					Asset.gameStage = getStage.stage;
				}
			}
		}catch{
			WWWLoadError = "数据错误，请重试";
		}
    }

	/// <summary>
	/// 必须重新打码
	/// </summary>
	public IEnumerator GetData(OnUpData[] onUpData, OnUpItemData onUpItemData, int itemType, OnGetData onGetData){
		// Reset so that an error left from an earlier request does not stop this chain, even when
		// no coroutine runs at all.
		WWWLoadErrorID = 0;
		WWWLoadError = string.Empty;
		// The progress text appears only if something will be fetched. Closing the box calls
		// MainMenu.OnIniMainMenu.
		MsgBox msgBox = MsgBox.NewMsgBox (true);
		if (onUpData != null || onUpItemData != null) {
			msgBox.ShowOnlyText ("请求数据中，请稍后...");
		}
		msgBox.onMsgBoxClose = MainMenu.OnIniMainMenu;
		yield return new WaitForEndOfFrame ();
		if (onUpData != null) {
			for (int i = 0; i < onUpData.Length; i++) {
				// A null entry is skipped, but the error check below still runs against whatever
				// the previous step left.
				if (onUpData [i] != null) {
					yield return StartCoroutine (onUpData [i] ());
				}
				// Checked after every step, so the first failure breaks the loop and leaves the
				// box either showing the error or reconnecting.
				if (WWWLoadError != string.Empty) {
					if (WWWLoadErrorID == -1) {
						StartCoroutine (ReConnection (msgBox, WWWLoadError));
					} else {
						msgBox.Show (WWWLoadError);
					}
					break;
				} else {
					yield return new WaitForEndOfFrame ();
				}
			}
		}
		// Skipped when any onUpData step failed, so the item fetch never runs after an error.
		if (WWWLoadError == string.Empty && onUpItemData != null) {
			yield return StartCoroutine (onUpItemData (itemType));
			if (WWWLoadError != string.Empty) {
				if (WWWLoadErrorID == -1) {
					StartCoroutine (ReConnection (msgBox, WWWLoadError));
				} else {
					msgBox.Show (WWWLoadError);
				}
			}
		}
		if (WWWLoadError == string.Empty) {
			// Switches to the loading text and waits a frame so the box can render before
			// onGetData starts.
			msgBox.ShowOnlyText ("正在加载...");
			yield return new WaitForEndOfFrame ();
            if (onGetData != null)
            {
                // Started without waiting, so this coroutine ends while onGetData may still be
                // running.
                StartCoroutine(onGetData(null, msgBox));
            }
            else {
                msgBox.Hide();
            }
		}
	}

    /// <summary>
    /// 用最后的打码窗体，接受新的数据
    /// </summary>
	public IEnumerator GetData(string PostPath, OnGetData onGetData, object objData, MsgBox LastMsgBox = null, bool IsSilent = false, MsgBox.OnMsgBoxClose onMsgBoxClose = null)
    {
        // Posts objData to the given path, or a default WWWPost.GetData when objData is null, and
        // branches on the response status. Status -1 starts ReConnection, 0 shows the message, and
        // any other value goes to onGetData. LastMsgBox lets a chain of requests reuse one box.
        // IsSilent suppresses the progress text and hides the box on network or parse errors
        // instead of showing them.
        MsgBox msgBox = (LastMsgBox == null) ? MsgBox.NewMsgBox(true) : LastMsgBox;
		if (!IsSilent) {
			msgBox.ShowOnlyText ("请求数据中，请稍后...");
		}
		// Without an explicit handler, closing the box falls back to MainMenu.OnIniMainMenu.
		if (onMsgBoxClose == null) {
			msgBox.onMsgBoxClose = MainMenu.OnIniMainMenu;
		} else {
			msgBox.onMsgBoxClose = onMsgBoxClose;
		}
		yield return new WaitForEndOfFrame ();
		Debug.Log("+++++++++++++++++++++++" + JsonUtility.ToJson(objData == null ? new WWWPost.GetData() : objData));
		// PostPath is appended directly to the host, so it has to begin with a slash.
		WWW wwwGameData = new WWW ("http://lbs1.game.example" + PostPath, AES.Encrypt (JsonUtility.ToJson(objData == null ? new WWWPost.GetData() : objData), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameData;
		try{
			if (wwwGameData.error == null) {
				if (!IsSilent) {
					msgBox.ShowOnlyText ("正在加载...");
				}
				Debug.Log ("-------------------------\n" + AES.Decrypt (wwwGameData.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				WWWPost.Response getResponse = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameData.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getResponse.Update ();
				if (getResponse.status == -1) {
					StartCoroutine (ReConnection (msgBox, getResponse.message));
				} else if (getResponse.status == 0) {
					msgBox.Show (getResponse.message);
				} else {
					if (onGetData != null) {
						StartCoroutine (onGetData (getResponse, msgBox));
					} else {
						msgBox.Hide ();
					}
				}
			} else {
				if (IsSilent) {
					msgBox.Hide ();
				} else {
					// Only an error text containing "Timed out" gets the timeout message. Every
					// other WWW error gets the generic network message.
					if (wwwGameData.error.IndexOf ("Timed out") != -1) {
						msgBox.Show ("连接超时");
					} else {
						msgBox.Show ("连接错误，请检查网络或重试操作");
					}
				}
			}
		}catch{
			// Decrypt and parse failures, and exceptions thrown while branching on the status, end
			// up here.
			if (IsSilent) {
				msgBox.Hide ();
			} else {
				msgBox.Show ("数据错误，请重试");
			}
		}
	}

	/// <summary>
	/// Works like the path-based GetData but without a silent mode or reconnection. Status -1 and 0
	/// both just show the message. A null objData sends no body rather than a default GetData.
	/// onMsgBoxClose always replaces the box's handler, even when it is null.
	/// </summary>
	public IEnumerator GetIniData(string PostPath, OnGetData onGetData, object objData, MsgBox.OnMsgBoxClose onMsgBoxClose, MsgBox LastMsgBox = null){
		MsgBox msgBox = (LastMsgBox == null) ? MsgBox.NewMsgBox(true) : LastMsgBox;
		msgBox.onMsgBoxClose = onMsgBoxClose;
		yield return new WaitForEndOfFrame ();
		WWW wwwGameData = new WWW ("http://lbs1.game.example" + PostPath, objData == null ? null : AES.Encrypt (JsonUtility.ToJson (objData), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwGameData;
		try{
			if (wwwGameData.error == null) {
				WWWPost.Response getResponse = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwGameData.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				getResponse.Update ();
				if (getResponse.status == -1) {
					msgBox.Show (getResponse.message);
				} else if (getResponse.status == 0) {
					msgBox.Show (getResponse.message);
				} else {
					if (onGetData != null) {
						StartCoroutine (onGetData (getResponse, msgBox));
					} else {
						msgBox.Hide ();
					}
				}
			} else {
				if (wwwGameData.error.IndexOf ("Timed out") != -1) {
					msgBox.Show ("连接超时");
				} else {
					msgBox.Show ("连接错误，请检查网络");
				}
			}
		}catch{
			msgBox.Show ("数据错误");
		}
	}

	/// <summary>
	/// Logs in again with the saved auto_username and auto_token, then logs into the game server.
	/// MainMenu.alertTime is set to a large negative value at the start and reset to 0 only when
	/// both logins return status 1. Any other status, or a parse failure, shows an OK/Cancel box
	/// whose close goes to OnReConnectionError.
	/// </summary>
	public IEnumerator ReConnection(MsgBox msgBox, string ErrorText){
		bool IsLogin = false;
		MainMenu.alertTime = -10000000;
		msgBox.ShowOnlyText (ErrorText + "\n\n正在尝试重新连接，请稍后...");
		// Keeps the error text on screen for two seconds before the first attempt.
		yield return new WaitForSeconds (2f);
		WWW wwwAutoLogin = new WWW ("http://lbs1.game.example/auth/login", AES.Encrypt (JsonUtility.ToJson (new WWWPost.auto_login (WWWPost.auto_username, WWWPost.auto_token, WWWPost.client_id)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
		yield return wwwAutoLogin;
		try {
			WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwAutoLogin.text, WWWPost.AESkeybytes, WWWPost.AESiv));
			// getLogin.Update is called only on status 1. Only then does the second request run.
			if (getLogin.status == 1) {
				getLogin.Update ();
				IsLogin = true;
			} else {
				msgBox.ShowOKCancel ("重新连接失败\n\n此账号可能从其他设备登陆\n按确定按钮手动登陆或退出游戏");
				msgBox.onMsgBoxClose = OnReConnectionError;
			}
		} catch {
			msgBox.ShowOKCancel ("重新连接失败\n\n此账号可能从其他设备登陆\n按确定按钮手动登陆或退出游戏");
			msgBox.onMsgBoxClose = OnReConnectionError;
		}
		if (IsLogin) {
			// Sent only after the first login succeeded and its Update ran, using the access token
			// as it stands at that point.
			WWW wwwLoginGameServer = new WWW ("http://lbs1.game.example/server/login", AES.Encrypt (JsonUtility.ToJson (new WWWPost.LoginToGameServer ("0", WWWPost.client_id, WWWPost.access_token)), WWWPost.AESkeybytes, WWWPost.AESiv), WWWPost.header);
			yield return wwwLoginGameServer;
			try {
                Debug.Log(AES.Decrypt(wwwLoginGameServer.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				WWWPost.Response getLogin = JsonUtility.FromJson<WWWPost.Response> (AES.Decrypt (wwwLoginGameServer.text, WWWPost.AESkeybytes, WWWPost.AESiv));
				if (getLogin.status == 1) {
					getLogin.Update ();
					msgBox.Show ("已恢复网络连接");
					MainMenu.alertTime = 0;
				} else {
					msgBox.ShowOKCancel ("重新连接失败\n\n此账号可能从其他设备登陆\n按确定按钮手动登陆或退出游戏");
					msgBox.onMsgBoxClose = OnReConnectionError;
				}
			} catch {
				msgBox.ShowOKCancel ("重新连接失败\n\n此账号可能从其他设备登陆\n按确定按钮手动登陆或退出游戏");
				msgBox.onMsgBoxClose = OnReConnectionError;
			}
		}
	}

	/// <summary>
	/// 连接错误时的确认/取消事件
	/// </summary>
	/// <param name="msgBoxType">Message box type.</param>
	private void OnReConnectionError (MsgBoxType msgBoxType) {
		// OK loads the LoginOrRegister asset into GamePanel with MainMenu.GO_MainMenu. Cancel, or
		// any other button type, quits the application.
		if (msgBoxType == MsgBoxType.OK) {
			StartCoroutine(Asset.LoadAsset("LoginOrRegister", "GamePanel", MainMenu.GO_MainMenu));
		} else {
			Application.Quit ();
		}
	}

	// Use this for initialization
	void Start () {
		// The first tick is due one real second after Start. realtimeSinceStartup keeps counting
		// even when timeScale is 0.
		targetTime = Time.realtimeSinceStartup + 1;
		ugdc = this;
	}

	private float targetTime;
	// Update is called once per frame
	void Update () {
		if (targetTime < Time.realtimeSinceStartup) {
			// Catches up after long frames. With targetTime 10 and real time 12.5, ServerTime
			// rises by 3 and targetTime ends at 13. The timers still run only once for that frame.
			while (targetTime < Time.realtimeSinceStartup) {
				Asset.ServerTime += 1;
				targetTime += 1;
			}
			for (int i = 0; i < OnTimer.Count; i++) {
				try {
					OnTimer [i] ();
				} catch {
					// The i-- keeps the next timer from being skipped after a removal. A timer
					// removed here is gone for good, while one that returns normally runs on every
					// later tick.
					OnTimer.RemoveAt (i--);
				}
			}
		}
	}

	public static void AddTimer (Timer timer){
		// Duplicates are allowed, so a timer added twice runs twice per tick.
		OnTimer.Add (timer);
	}

	/// <summary>
	/// 获取数据错误事件
	/// </summary>
	/// <param name="msgBoxType">Message box type.</param>
	private static void OnGetDataErrorMsgBoxClose (MsgBoxType msgBoxType) {
		// Quits the application whichever button closed the box.
		Debug.Log ("Game End");
		Application.Quit ();
	}

    /// <summary>
    /// 数据错误代码
    /// </summary>
	public static bool CheckWWWLoadIsError(string wwwError){
		// Cleared on every call, so a successful request also wipes an error left by an earlier
		// step.
		WWWLoadError = string.Empty;
		if (wwwError == null) {
			return false;
		}
		WWWLoadError = GetErrorText (wwwError);
		return true;
	}


    /// <summary>
    /// 错误替换
    /// </summary>
    public static string GetErrorText(string ErrorText)
    {
        // A message containing "Timed out" is replaced by the timeout text, and anything else is
        // returned unchanged. A null argument would throw, which is why CheckWWWLoadIsError tests
        // for null first.
        if (ErrorText.IndexOf("Timed out") != -1)
        {
            return "连接超时";
        }
        return ErrorText;
    }
}
