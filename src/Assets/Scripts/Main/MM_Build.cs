/*
 * Runs the base-building screen. It draws one floor of plot buttons under GO_Build, with a random
 * tree sprite on each empty plot and a loaded image and a hidden info panel on each occupied one.
 * It also totals hourly gold, soul and the population cap over all floors. A new building, an
 * upgrade or a floor reclaim each go through the same chain: a unit picker, then a server cost
 * query, then a cost dialog. The dialog's handler posts the request, whose response updates Asset
 * state and calls Refresh to redraw through UpGameData. SelectType records which of the three
 * chains the shared dialog handler finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MM_Build : MonoBehaviour
{
	public Button bt_Build;
	public Button bt_Unity;
	public Button bt_Reclaim;
	public Button bt_Complete;
	public Text tx_Reclaim_Time;
	public Button bt_Accomplish;
	public Text tx_Money;
	public Text tx_Soul;
	public Text tx_Area;
	public Text tx_AreaMax;
	public Text tx_Population;
	public Text tx_PopulationMax;

	public Sprite sp_Null;
	public Sprite sp_BK;
	public Sprite[] sp_Tree;
	public GameObject GO_Build;
	public GameObject GO_Accomplish;
	public GameObject GO_Spine;
	public GameObject Prefab_Spine;
	/// <summary>
	/// Seeded from AI.GetRandomNumber and used only to choose tree sprite indices 0 to 2 when
	/// TreeID is first filled.
	/// </summary>
	private System.Random rnd = new System.Random(AI.GetRandomNumber());
	public Button bt_ULadder_1;
	public Button bt_ULadder_2;
	public Button bt_DLadder_1;
	public Button bt_DLadder_2;

	public GameObject Prefab_BuildListWindowNorm;
	public GameObject Prefab_BuildListWindowDrillGround;
	public GameObject Prefab_BuildListWindowVortex;
	public GameObject Prefab_BuildListWindowSmelter;
	public GameObject Prefab_BuildListWindowCornucopia;

	/// <summary>
	/// Three-digit unit ids of the characters shown walking on floor 1, rebuilt on each floor-1
	/// redraw.
	/// </summary>
	private List<string> ShowSpine = new List<string> ();
	/// <summary>
	/// Character objects made by UpGameData; all are destroyed and rebuilt on every redraw,
	/// whatever the floor.
	/// </summary>
	private List<GameObject> SpineList = new List<GameObject> ();
	/// <summary>
	/// Buildings on any floor whose ext.run_event has a story; matched to characters through
	/// run_event.unit_id[0].
	/// </summary>
	private List<Building> EventList = new List<Building> ();

	public static long ServerTime;
	/// <summary>
	/// Current floor, 1-based, so TreeID is indexed with Floor - 1; the ladder handlers keep it
	/// between 1 and info.max_floor.
	/// </summary>
	public int Floor;
	/// <summary>
	/// Five rows of ten tree sprite indices into sp_Tree, one row per floor; an entry is set to 0
	/// where a building stands.
	/// </summary>
	private List<int[]> TreeID = new List<int[]> ();

	public GameObject Prefab_Tip;
	public GameObject GO_ShowWindow = null;

	/// <summary>
	/// Player_building_id of the building with building_id 1, refreshed on each UpGameData.
	/// </summary>
	public static int CornucopiaID;
	private int BuildLayer;

	/// <summary>
	/// Set by Start so that the first UpGameData fills TreeID; UpGameData clears it, so later
	/// redraws keep the same trees.
	/// </summary>
	private bool IsIni = false;

	/// <summary>
	/// Chain being confirmed: 0 new building, 1 upgrade, 2 floor reclaim; read by
	/// OnNeedMsgBoxClose.
	/// </summary>
	private int SelectType = 0;
	private int PlayerBuildingID;
	public int BuildingID;
	/// <summary>
	/// Level sent with the cost query: 1 for a new building, the requested level for an upgrade,
	/// max_floor + 1 for a reclaim.
	/// </summary>
	public int ExtendLevel = 1;
	private GameItem gameItem;
	/// <summary>
	/// True from cost confirmation of a new building until SelectBuildEnd; plot clicks send a build
	/// request only while it holds.
	/// </summary>
	private bool IsSelectBuildPos = false;
	private int UnityID;
	private int BuildPos;

	/// <summary>
	/// IsReclaim and IsAccomplish latch the reclaim button swaps in OnTimer so each swap happens
	/// once; SetReclaimAccomplish resets both.
	/// </summary>
	private bool IsReclaim = false;
	private bool IsAccomplish = false;

	/// <summary>
	/// Index into EventList of the event whose stage was started last; OnEventEnd reports that
	/// building.
	/// </summary>
	private int PlayerEventID;

	/// <summary>
	/// Unit ids whose arrival stages play one after another, with gain_unit_index pointing at the
	/// next to play.
	/// </summary>
	private int[] gain_units;
	private int gain_unit_index;
	private string gain_message;

	/// <summary>
	/// Intro story queued by SelectBuildEnd and played and cleared at the end of the next
	/// UpGameData.
	/// </summary>
	private string RefreshPlayStory;

	/// <summary>
	/// Enters plot-choice mode after a new building's cost is accepted. Plots with fewer than two
	/// child objects get the sp_BK sprite, because UpGameData parents an info panel under each
	/// occupied plot, which raises its child count.
	/// </summary>
	public void SelectBuildPos ()
	{
		IsSelectBuildPos = true;
		for (int i = 0; i < GO_Build.transform.childCount; i++) {
			if (GO_Build.transform.GetChild (i).childCount < 2) {
				GO_Build.transform.GetChild (i).GetComponent<Image> ().sprite = sp_BK;
			}
		}
	}

	/// <summary>
	/// Called from BuildingBuild with the server's new building. It ends plot-choice mode and
	/// merges the building into Asset.gameBuild. Refresh then redraws, which replaces the sp_BK
	/// highlights.
	/// </summary>
	public void SelectBuildEnd (Building building)
	{
		IsSelectBuildPos = false;

		GameBuild.UpdateBuild (Asset.gameBuild, building);
		Refresh ();

		// For the listed building ids, a PlayerPrefs flag (0 when unset) queues the intro story
		// only the first time that type is built. Any unlisted id clears a queued story. A listed
		// id whose flag is already set leaves RefreshPlayStory unchanged.
		switch (building.building_id) {
		case 4:
			if (PlayerPrefs.GetInt ("BuildStory_shenyuankuangmai") == 0) {
				RefreshPlayStory = "xinshou_shenyuankuangmai";
				PlayerPrefs.SetInt ("BuildStory_shenyuankuangmai", 1);
			}
			break;
		case 5:
			if (PlayerPrefs.GetInt ("BuildStory_lianhunlu") == 0) {
				RefreshPlayStory = "xinshou_lianhunlu";
				PlayerPrefs.SetInt ("BuildStory_lianhunlu", 1);
			}
			break;
		case 6:
			if (PlayerPrefs.GetInt ("BuildStory_shouliechang") == 0) {
				RefreshPlayStory = "xinshou_shouliechang";
				PlayerPrefs.SetInt ("BuildStory_shouliechang", 1);
			}
			break;
		case 8:
			if (PlayerPrefs.GetInt ("BuildStory_yuyuechi") == 0) {
				RefreshPlayStory = "xinshou_yuyuechi";
				PlayerPrefs.SetInt ("BuildStory_yuyuechi", 1);
			}
			break;
		case 9:
			if (PlayerPrefs.GetInt ("BuildStory_tiandironglu") == 0) {
				RefreshPlayStory = "xinshou_tiandironglu";
				PlayerPrefs.SetInt ("BuildStory_tiandironglu", 1);
			}
			break;
		case 10:
			if (PlayerPrefs.GetInt ("BuildStory_jingwujiaochang") == 0) {
				RefreshPlayStory = "xinshou_jingwuxiaochang";
				PlayerPrefs.SetInt ("BuildStory_jingwujiaochang", 1);
			}
			break;
		default:
			RefreshPlayStory = string.Empty;
			break;
		}
	}

	public void Refresh ()
	{
		// Unlike Start, passes no OnUpData handlers, so UpGameData redraws from Asset state as the
		// response handlers left it.
		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
	}

	public void RemoveBuild (int BuildID)
	{
		// BuildID is used as a child index here; setting the entry to 0 shows sp_Tree[0] on the
		// freed plot, and the plot again accepts build clicks.
		TreeID [Floor - 1] [BuildID] = 0;
		GO_Build.transform.GetChild (BuildID).GetComponent<Image> ().sprite = sp_Tree [TreeID [Floor - 1] [BuildID]];
		GO_Build.transform.GetChild (BuildID).GetComponent<BuildListButton> ().Ini ();
		GO_Build.transform.GetChild (BuildID).GetComponent<BuildListButton> ().onBuildClick = OnSelectBuildEnd;
	}

	/// <summary>
	/// Starts the upgrade chain: picker, then cost query for buildingID at Level, then
	/// OnNeedMsgBoxClose posts the upgrade for playerBuildingID.
	/// </summary>
	public void Extend (int buildingID, int playerBuildingID, int Level)
	{
		SelectType = 1;
		BuildingID = buildingID;
		PlayerBuildingID = playerBuildingID;
		ExtendLevel = Level;
		GO_ShowWindow = MainMenu.ShowUnity (1);
		GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 2;
		GO_ShowWindow.GetComponent<MM_Unity> ().onSelectUnity = OnSelectUnityEnd;
		GO_ShowWindow.GetComponent<MM_Unity> ().bt_OK.gameObject.SetActive (true);
	}

	void Start ()
	{
		Floor = 1;
		IsSelectBuildPos = false;
		IsReclaim = false;
		IsAccomplish = false;
		// Both up and both down ladder buttons share handlers; UpdateLadder decides which of each
		// pair is visible.
		bt_Build.onClick.AddListener (OnBuildClick);
		bt_Unity.onClick.AddListener (OnUnityClick);
		bt_Reclaim.onClick.AddListener (OnReclaimClick);
		bt_Complete.onClick.AddListener (OnCompleteClick);
		bt_Accomplish.onClick.AddListener (OnAccomplishClick);
		bt_ULadder_1.onClick.AddListener (OnLadderUp);
		bt_ULadder_2.onClick.AddListener (OnLadderUp);
		bt_DLadder_1.onClick.AddListener (OnLadderDown);
		bt_DLadder_2.onClick.AddListener (OnLadderDown);
		// Hiding this window first closes any child window; once hidden, this object is destroyed.
		GetComponent<UIWindow> ().onWindowHide = OnWindowHide;
		GetComponent<UIWindow> ().onWindowHided = OnWindowHided;

		UpGameDataControl.AddTimer (OnTimer);
		// Initial load asks for building and party data before the redraw.
		StartCoroutine (UpGameDataControl.ugdc.GetData (new UpGameDataControl.OnUpData[] {
			UpGameDataControl.UGD_GameBuilding,
			UpGameDataControl.UGD_GameParty
		}, null, 0, UpGameData));

		// Set after the coroutine starts, yet still seen by the first UpGameData, because
		// UpGameData waits for end of frame before reading it.
		IsIni = true;
	}

	void OnSelectBlueprintEnd (GameItem gameItem)
	{
		SelectType = 0;
		ExtendLevel = 1;
		// Blueprint item ids sit 500 above building ids, so item 504 gives BuildingID 4; gameItem
		// is kept because the build request re-derives the id from it.
		BuildingID = gameItem.item_id - 500;
		this.gameItem = gameItem;
		// The blueprint list is closed before the unit picker replaces it in GO_ShowWindow.
		GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
		GO_ShowWindow = MainMenu.ShowUnity (1);
		GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 2;
		GO_ShowWindow.GetComponent<MM_Unity> ().onSelectUnity = OnSelectUnityEnd;
		GO_ShowWindow.GetComponent<MM_Unity> ().bt_OK.gameObject.SetActive (true);
	}

	void OnSelectUnityEnd (bool isClose, int UnityID)
	{
		// The unit is stored even when the picker was closed; only a confirmed pick sends the cost
		// query, which GetUseAsset turns into a cost dialog.
		this.UnityID = UnityID;
		if (isClose == false) {
			StartCoroutine (UpGameDataControl.ugdc.GetData (
				"/game/building/info", 
				GetUseAsset, 
				new WWWPost.BuildingInfo (BuildingID, ExtendLevel, UnityID)));
		}
	}

	void OnNeedMsgBoxClose (bool isCancel)
	{
		if (isCancel == false) {
			// Upgrade and reclaim post at once. A new building first needs a plot, so SelectType 0
			// only enters plot-choice mode, and OnSelectBuildEnd sends the build request.
			if (SelectType == 1) {
				StartCoroutine (UpGameDataControl.ugdc.GetData (
					"/game/building/build/upgrade", 
					BuildingExtend, 
					new WWWPost.Request (PlayerBuildingID, UnityID)));
			} else if (SelectType == 0) {
				SelectBuildPos ();
			} else if (SelectType == 2) {
				// A floor upgrade sends 0 as the building id, matching BuildingID 0 set in
				// OnReclaimClick.
				StartCoroutine (UpGameDataControl.ugdc.GetData (
					"/game/building/floor/upgrade", 
					BuildingFloorUpgrade, 
					new WWWPost.Request (0, UnityID)));
			}
		}
	}

	void OnSelectBuildEnd (int buildID)
	{
		if (IsSelectBuildPos == true) {
			// The clicked value is sent unchanged as the position; UpGameData later shows a
			// building at child i when its pos equals i + 1.
			BuildPos = buildID;
			StartCoroutine (UpGameDataControl.ugdc.GetData (
				"/game/building/build", 
				BuildingBuild, 
				new WWWPost.BuildingBuild (gameItem.item_id - 500, UnityID, Floor, BuildPos)));
		}
	}

	void OnTimer ()
	{
		if (IsAccomplish == false) {
			// Status 2 is treated as a floor reclaim in progress. The first tick swaps Reclaim for
			// Complete and latches IsReclaim.
			if (Asset.gameBuild.info.status == 2) {

				if (IsReclaim != true) {
					bt_Reclaim.gameObject.SetActive (false);
					bt_Complete.gameObject.SetActive (true);
					IsReclaim = true;
				}

				// Example: finished_time 1000 and ServerTime 940 give 60 seconds of countdown.
				// Once ServerTime reaches 1000, the Accomplish button replaces Complete and
				// IsAccomplish stops further checks until SetReclaimAccomplish.
				long s = Asset.gameBuild.info.finished_time - Asset.ServerTime;
				if (s > 0) { //Need Show
					tx_Reclaim_Time.text = Asset.SecondToTimeHour (Asset.gameBuild.info.finished_time - Asset.ServerTime);
				} else {
					bt_Complete.gameObject.SetActive (false);
					bt_Accomplish.gameObject.SetActive (true);
					IsAccomplish = true;
				}
			}
		}
		if (EventList.Count > 0) {
			for (int i = 0; i < EventList.Count; i++) {
				// When an event's time is due, the tip is shown on the character whose unit is the
				// event's first unit. FJ_IsShowTip stops repeats until UpGameData clears it for
				// newly made characters.
				if (Asset.ServerTime >= EventList [i].ext.event_time) {
					if (EventList [i].ext.FJ_IsShowTip == false) {
						EventList [i].ext.FJ_IsShowTip = true;

						for (int j = 0; j < SpineList.Count; j++) {
							AI_WBuild ai_wbuild = SpineList [j].GetComponent<AI_WBuild> ();
							if (ai_wbuild.gameUnit.player_unit_id == EventList [i].ext.run_event.unit_id [0]) {
								ai_wbuild.EventTip.SetActive (true);
								break;
							}
						}
					}
				}
			}
		}
	}

	void OnBuildClick ()
	{
		// Only one child window is tracked, so an open one is closed before the blueprint list
		// opens.
		if (GO_ShowWindow == null) {
			GO_ShowWindow = MainMenu.ShowBuildBlueprint (0);
			GO_ShowWindow.GetComponent<MM_BuildBlueprint> ().onSelectBlueprintEnd = OnSelectBlueprintEnd;
		} else {
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
			GO_ShowWindow = MainMenu.ShowBuildBlueprint (0);
			GO_ShowWindow.GetComponent<MM_BuildBlueprint> ().onSelectBlueprintEnd = OnSelectBlueprintEnd;
		}
	}

	void OnUnityClick ()
	{
		// Opens the unit window in mode 0 with no selection callback, closing any tracked child
		// window first.
		if (GO_ShowWindow == null) {
			GO_ShowWindow = MainMenu.ShowUnity (0);
			GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 2;
		} else {
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
			GO_ShowWindow = MainMenu.ShowUnity (0);
			GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 2;
		}
	}

	void OnReclaimClick ()
	{
		// Floors stop at five, matching TreeID's five rows. Example: max_floor 3 gives ExtendLevel
		// 4 for the cost query.
		if (Asset.gameBuild.info.max_floor < 5) {
			SelectType = 2;
			ExtendLevel = Asset.gameBuild.info.max_floor + 1;
			BuildingID = 0;
			GO_ShowWindow = MainMenu.ShowUnity (1);
			GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 2;
			GO_ShowWindow.GetComponent<MM_Unity> ().onSelectUnity = OnSelectUnityEnd;
			GO_ShowWindow.GetComponent<MM_Unity> ().bt_OK.gameObject.SetActive (true);
		} else {
			MsgBox.CreateMsgBox ("拓荒已达上限");
		}
	}

	void OnCompleteClick ()
	{
		// Asks the fast-finish cost; GetFloorFinishAsset shows it, and a confirm posts the finish
		// request with a second argument of 1.
		StartCoroutine (UpGameDataControl.ugdc.GetData (
			"/game/building/floor/finish/fast", 
			GetFloorFinishAsset, null));
	}

	void OnAccomplishClick ()
	{
		// Normal finish once the countdown ends; sends 0 as the second argument, while the fast
		// path sends 1, and both responses go to SetReclaimAccomplish.
		StartCoroutine (UpGameDataControl.ugdc.GetData (
			"/game/building/floor/finish", 
			SetReclaimAccomplish, 
			new WWWPost.BuildAccomplish (0, 0)));
	}

	void OnLadderUp ()
	{
		// Floor only changes within 1 and max_floor, and each change redraws the plots for the new
		// floor.
		if (Floor < Asset.gameBuild.info.max_floor) {
			Floor++;
			Refresh ();
		}
	}

	void OnLadderDown ()
	{
		if (Floor > 1) {
			Floor--;
			Refresh ();
		}
	}

	void OnFloorFastNeedMsgBoxClose (bool isCancel)
	{
		if (isCancel == false) {
			// Runs only when the fast-finish cost dialog was accepted.
			StartCoroutine (UpGameDataControl.ugdc.GetData (
				"/game/building/floor/finish", 
				SetReclaimAccomplish, 
				new WWWPost.BuildAccomplish (0, 1)));
		}
	}

	void OnWindowHide ()
	{
		if (GO_ShowWindow != null) {
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
		}
	}

	void OnWindowHided ()
	{
		Destroy (gameObject);
	}

	void OnEvent (GameUnit gameUnit)
	{
		// There is no break, so every event whose first unit matches starts a stage, and
		// PlayerEventID keeps the last match. Unit ids are resolved into GameUnit objects for the
		// stage cast.
		for (int i = 0; i < EventList.Count; i++) {
			if (gameUnit.player_unit_id == EventList [i].ext.run_event.unit_id [0]) {
				PlayerEventID = i;
				EventList [i].ext.run_event.units = new GameUnit[EventList [i].ext.run_event.unit_id.Length];
				for (int j = 0; j < EventList [i].ext.run_event.unit_id.Length; j++) {
					EventList [i].ext.run_event.units [j] = GameUnit.GetUnit (Asset.gameUnit, EventList [i].ext.run_event.unit_id [j]);
				}
				StageControl.CreateStage (EventList [i].ext.run_event.story, EventList [i].ext.run_event.units, OnEventEnd);
			}
		}
	}

	void OnEventEnd (string[] RunStoryList)
	{
		// Reports the stories the stage ran, tagged with the player_building_id of the event at
		// PlayerEventID.
		StartCoroutine (UpGameDataControl.ugdc.GetData (
			"/game/building/event/response", 
			BuildEventResponse, 
			new WWWPost.Request (0, RunStoryList, 0, EventList [PlayerEventID].player_building_id)));
	}

	void ShowGetNewUnit (string Message, int[] ShowUnitList)
	{
		// Callers pass a non-empty array. Index 0 plays here, so the next index is 1; stage names
		// are the unit id padded to three digits plus a fixed suffix, e.g. 7 gives
		// "007ydengchang".
		gain_units = ShowUnitList;
		gain_unit_index = 1;
		gain_message = Message;
		StageControl.CreateStage (gain_units [0].ToString ("000") + "ydengchang", null, OnGetNewUnitEnd);
	}

	void OnGetNewUnitEnd (string[] RunStoryList)
	{
		// Chains the arrival stages. With three units it plays 0, then 1 and 2, then shows
		// gain_message if there is one.
		if (gain_unit_index < gain_units.Length) {
			StageControl.CreateStage (gain_units [gain_unit_index].ToString ("000") + "ydengchang", null, OnGetNewUnitEnd);
			gain_unit_index++;
		} else {
			if (gain_message != null) {
				MsgBox.CreateMsgBox (gain_message);
			}
		}
	}

	IEnumerator BuildEventResponse (WWWPost.Response response, MsgBox msgBox)
	{ 
		// Merges the changed building and player data before the frame wait, so the message or
		// arrival stages follow a state that already holds the result.
		GameBuild.UpdateBuild (Asset.gameBuild, response.now_building);
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);

		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
		// New units take precedence; their message is shown after the last arrival stage instead
		// of at once.
		if ((response.gain_units != null) && (response.gain_units.Length > 0)) {
			ShowGetNewUnit (response.message, response.gain_units);
		} else {
			if ((response.message != null) && (response.message != string.Empty)) {
				MsgBox.CreateMsgBox (response.message);
			}
		}
		Refresh ();
	}

	IEnumerator SetReclaimAccomplish (WWWPost.Response response, MsgBox msgBox)
	{
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameParty.UpdateParty (Asset.gameParty, response.single_party, 2);
		// Replaces the floor info wholesale; the ladders update at once because max_floor may have
		// grown.
		Asset.gameBuild.info = response.building_infos;

		//Ladder
		UpdateLadder ();

		// Resetting the latches lets OnTimer react to the next reclaim; the buttons return to
		// Reclaim only.
		IsAccomplish = false;
		IsReclaim = false;
		bt_Reclaim.gameObject.SetActive (true);
		bt_Accomplish.gameObject.SetActive (false);
		bt_Complete.gameObject.SetActive (false);

		yield return new WaitForEndOfFrame ();
		Refresh ();
		msgBox.Hide ();
	}

	IEnumerator BuildingExtend (WWWPost.Response response, MsgBox msgBox)
	{
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameBuild.UpdateBuild (Asset.gameBuild, response.building);
		GameParty.UpdateParty (Asset.gameParty, response.single_party, 2);
		// Hides the wait box before the frame wait, while the other handlers hide it after.
		msgBox.Hide ();
		yield return new WaitForEndOfFrame ();
		Refresh ();
	}

	IEnumerator BuildingBuild (WWWPost.Response response, MsgBox msgBox)
	{
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameParty.UpdateParty (Asset.gameParty, response.single_party, 2);
		// Placing the new building runs through SelectBuildEnd, which also queues any first-build
		// story and refreshes.
		SelectBuildEnd (response.building);
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	IEnumerator BuildingFloorUpgrade (WWWPost.Response response, MsgBox msgBox)
	{
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameParty.UpdateParty (Asset.gameParty, response.single_party, 2);

		Asset.gameBuild.info = response.building_infos;
		// Starting a timed reclaim swaps the buttons and shows the countdown now rather than on
		// the next timer tick. IsReclaim is left false, so OnTimer repeats the same swap once.
		if (response.building_infos.status == 2) {
			bt_Reclaim.gameObject.SetActive (false);
			bt_Complete.gameObject.SetActive (true);
			tx_Reclaim_Time.text = Asset.SecondToTimeHour (Asset.gameBuild.info.finished_time - Asset.ServerTime);
		}
		Refresh ();
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	IEnumerator GetUseAsset (WWWPost.Response response, MsgBox msgBox)
	{
		// The cost dialog replaces the picker in GO_ShowWindow; its close is routed to
		// OnNeedMsgBoxClose with SelectType still set.
		GO_ShowWindow = MainMenu.ShowNeedMsgBox (response.build_info.value.ToString (), Asset.SecondToTimeHour (response.build_info.time), response.build_info.currency, 3);
		GO_ShowWindow.GetComponent<MM_NeedMsgBox> ().onNeedMsgBoxClose = OnNeedMsgBoxClose;

		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	IEnumerator GetFloorFinishAsset (WWWPost.Response response, MsgBox msgBox)
	{
		// The fast-finish dialog always shows a zero time and currency code 2, with the amount
		// from fast_build.need.
		GO_ShowWindow = MainMenu.ShowNeedMsgBox (response.fast_build.need.ToString (), "0:0", 2, 3);
		GO_ShowWindow.GetComponent<MM_NeedMsgBox> ().onNeedMsgBoxClose = OnFloorFastNeedMsgBoxClose;

		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	/// <summary>
	/// Hides all four ladders, then shows at most one down and one up, picking the sprite by floor
	/// parity. Example: floor 2 of 3 shows DLadder_2 and ULadder_1; floor 3 of 3 shows only
	/// DLadder_1; floor 1 of 1 shows none.
	/// </summary>
	void UpdateLadder ()
	{
		//梯子
		bt_ULadder_1.gameObject.SetActive (false);
		bt_ULadder_2.gameObject.SetActive (false);
		bt_DLadder_1.gameObject.SetActive (false);
		bt_DLadder_2.gameObject.SetActive (false);
		if (Floor > 1) {
			if (Floor % 2 == 1) {
				bt_DLadder_1.gameObject.SetActive (true);
				bt_DLadder_2.gameObject.SetActive (false);
			} else {
				bt_DLadder_1.gameObject.SetActive (false);
				bt_DLadder_2.gameObject.SetActive (true);
			}
		}
		if (Floor < Asset.gameBuild.info.max_floor) {
			if (Floor % 2 == 1) {
				bt_ULadder_1.gameObject.SetActive (false);
				bt_ULadder_2.gameObject.SetActive (true);
			} else {
				bt_ULadder_1.gameObject.SetActive (true);
				bt_ULadder_2.gameObject.SetActive (false);
			}
		}
	}

	public void UpdatePopulation ()
	{
		// Population is the count of owned units, not a building figure.
		tx_Population.text = Asset.gameUnit.Length.ToString ();
	}

	IEnumerator UpGameData (WWWPost.Response response, MsgBox msgBox)
	{
		// Sum of ext.population over every building with building_id 3 on all floors.
		int populationMax = 0;

		// Waiting one frame lets Start set IsIni before it is read.
		yield return new WaitForEndOfFrame ();
		if (IsIni) {
			IsIni = false;
			TreeID.Clear ();
			for (int i = 0; i < 5; i++) {
				TreeID.Add (new int[10]);
				for (int j = 0; j < 10; j++) { 
					// rnd.Next(3) yields 0, 1 or 2, one tree variant per plot.
					TreeID [i] [j] = rnd.Next (3);
				}
			}
		}

		//Ladder
		UpdateLadder ();

		// Only current-floor buildings are drawn, but events, the building_id 1 lookup and
		// population span all floors.
		List<Building> gameBuilding = new List<Building> ();
		EventList.Clear ();
		for (int i = 0; i < Asset.gameBuild.buildings.Length; i++) {
			if (Asset.gameBuild.buildings [i].building_id == 3) {
				populationMax += Asset.gameBuild.buildings [i].ext.population;
			}
			if (Asset.gameBuild.buildings [i].ext != null) {
				if (Asset.gameBuild.buildings [i].ext.run_event != null) {
					if (Asset.gameBuild.buildings [i].ext.run_event.story != null) {
						EventList.Add (Asset.gameBuild.buildings [i]);
					}
				}
			}
			if (Asset.gameBuild.buildings [i].building_id == 1) {
				CornucopiaID = Asset.gameBuild.buildings [i].player_building_id;
			}
			if (Asset.gameBuild.buildings [i].floor == Floor) {
				gameBuilding.Add (Asset.gameBuild.buildings [i]);
			}
		}

		for (int n = 0; n < SpineList.Count; n++) {
			Destroy (SpineList [n]);
		}
		SpineList.Clear ();
		List<GameUnit> guList = new List<GameUnit> ();
		// Characters appear only on floor 1. Units of parties with status 2 are preferred; if
		// there are none, the first party with any nonzero slot is used. Zero slots are skipped.
		if (Floor == 1) {
			ShowSpine.Clear ();
			bool IsHaveWorking = false;
			for (int i1 = 0; i1 < Asset.gameParty.build.Length; i1++) {
				if (Asset.gameParty.build [i1].status == 2) {
					IsHaveWorking = true;
					for (int n = 0; n < Asset.gameParty.build [i1].units.Length; n++) {
						if (Asset.gameParty.build [i1].units [n] != 0) {
							guList.Add (GameUnit.GetUnit (Asset.gameUnit, Asset.gameParty.build [i1].units [n]));
							ShowSpine.Add (guList [guList.Count - 1].unit_id.ToString ("000"));
						}
					}
				}
			}

			if (IsHaveWorking == false) {
				for (int i1 = 0; i1 < Asset.gameParty.build.Length; i1++) {
					bool IsNull = true;	 
					for (int n = 0; n < Asset.gameParty.build [i1].units.Length; n++) {
						if (Asset.gameParty.build [i1].units [n] != 0) {
							IsNull = false;
							guList.Add (GameUnit.GetUnit (Asset.gameUnit, Asset.gameParty.build [i1].units [n]));
							ShowSpine.Add (guList [guList.Count - 1].unit_id.ToString ("000"));
						}
					}
					if (IsNull == false) {
						break;
					}
				}
			}
			if (ShowSpine.Count != 0) {
				//LoadSpine
				string[] LoadCharacterList = ShowSpine.ToArray ();
				for (int i = 0; i < LoadCharacterList.Length; i++) {
					// Each id becomes a prefab path such as "007/007.prefab". Loaded objects are
					// paired with guList by index, so the load order must match.
					LoadCharacterList [i] = LoadCharacterList [i] + "/" + LoadCharacterList [i] + ".prefab";
				}
				Debug.Log (LoadCharacterList);
				yield return StartCoroutine (Asset.LoadAssetList ("Spine", null, LoadCharacterList));
				for (int i = 0; i < Asset.LoadGameObjectList.Count; i++) {
					Debug.Log (LoadCharacterList [i].ToString ());
					GameObject GO = Instantiate (Asset.LoadGameObjectList [i]) as GameObject;
					GO.transform.SetParent (GO_Spine.transform, false);
					GO.GetComponent<AI_WBuild> ().gameUnit = guList [i];
					GameObject GOTip = Instantiate (Prefab_Tip);
					GOTip.transform.SetParent (GO.transform, false);
					// Fixed offset placing the event tip over the character.
					GOTip.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (46.37f, 74.41f);
					GOTip.GetComponent<Button> ().onClick.AddListener (GO.GetComponent<AI_WBuild> ().OnTipClick);
					GO.GetComponent<AI_WBuild> ().EventTip = GOTip;
					GO.GetComponent<AI_WBuild> ().onEvent = OnEvent;
					SpineList.Add (GO);
				}
				// Tips are reset after characters are rebuilt so OnTimer shows them again on the
				// new objects.
				for (int i = 0; i < EventList.Count; i++) {
					EventList [i].ext.FJ_IsShowTip = false;
				}
			}
		}

		// An empty floor shows trees on every plot and accepts build clicks on each.
		if (gameBuilding.Count == 0) {
			for (int i = 0; i < GO_Build.transform.childCount; i++) {
				GO_Build.transform.GetChild (i).GetComponent<Image> ().sprite = sp_Tree [TreeID [Floor - 1] [i]];
				GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Ini ();
				GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().onBuildClick = OnSelectBuildEnd;
			}
		} else {
			
			string[] LoadBuildList = new string[gameBuilding.Count];
			for (int i = 0; i < gameBuilding.Count; i++) {
				// A building other than id 2 with status 2 shows a work image. Otherwise the name
				// comes from id and level, or id and style when style is nonzero. Example: id 4,
				// level 2, style 0 gives "4_2.png". Index i matches gameBuilding and
				// buildObjectList.
				if (gameBuilding [i].building_id != 2 && gameBuilding [i].status == 2) {
					LoadBuildList [i] = "Working.png";
				} else {
					if (gameBuilding [i].ext.style == 0) {
						LoadBuildList [i] = gameBuilding [i].building_id + "_" + gameBuilding [i].level + ".png";
					} else {
						LoadBuildList [i] = gameBuilding [i].building_id + "_" + gameBuilding [i].ext.style + ".png";
					}
				}
			}
			List<Object> buildObjectList = new List<Object> ();
			yield return StartCoroutine (Asset.LoadAssetList ("Build", buildObjectList, LoadBuildList));

			// The Icon buffer stays open for panel icons; the case 10 path closes it and reopens
			// it around portrait loading, and the final end is called after the plot loop.
			yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Icon"));

			List<Object> iconObjectList = new List<Object> ();

			for (int i = 0; i < GO_Build.transform.childCount; i++) {
				bool IsHave = false;
				for (int j = 0; j < gameBuilding.Count; j++) {
					// Positions are 1-based, while child indices start at 0.
					if (gameBuilding [j].pos == i + 1) {
						// Clearing the tree entry means a later removal shows sp_Tree[0] there.
						TreeID [Floor - 1] [i] = 0;
						IsHave = true;
						GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Ini ();

						Texture2D T2D = (Texture2D)buildObjectList [j];
						GO_Build.transform.GetChild (i).GetComponent<Image> ().sprite = Sprite.Create (T2D, new Rect (0f, 0f, T2D.width, T2D.height), Vector2.zero);

						string loadIconName = string.Empty;

						// Default panel icon by type; ids 4 and 5 replace it below with the icon
						// of their currency.
						switch (gameBuilding [j].building_id) {
						case 3:
							loadIconName = "house.png";
							break;
						case 4:
							loadIconName = "money.png";
							break;
						case 5:
							loadIconName = "soul.png";
							break;
						case 6:
							loadIconName = "103.png";
							break;
						case 7:
							loadIconName = "402.png";
							break;
						case 8:
							loadIconName = "203.png";
							break;
						}

						switch (gameBuilding [j].building_id) {
						case 1:
							GameObject GO_BLWCornucopia = Instantiate (Prefab_BuildListWindowCornucopia);
							GO_BLWCornucopia.transform.SetParent (GO_Build.transform.GetChild (i), false);
							// Each panel starts transparent and lets clicks through; it is stored
							// as the plot button's Child.
							GO_BLWCornucopia.GetComponent<CanvasGroup> ().blocksRaycasts = false;
							GO_BLWCornucopia.GetComponent<CanvasGroup> ().alpha = 0f;
							GO_BLWCornucopia.GetComponent<MM_MBLW_Cornucopia> ().Ini ("", "", 0); 
							GO_BLWCornucopia.SetActive (true);
							GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Child = GO_BLWCornucopia;
							break;
						case 2:
							GameObject GO_BLWvortex = Instantiate (Prefab_BuildListWindowVortex);
							GO_BLWvortex.transform.SetParent (GO_Build.transform.GetChild (i), false);
							GO_BLWvortex.GetComponent<CanvasGroup> ().blocksRaycasts = false;
							GO_BLWvortex.GetComponent<CanvasGroup> ().alpha = 0f;
							// Status 1 builds the panel without an icon; otherwise the icon is
							// loaded from the buffer by ext.item and taken as the last loaded
							// entry.
							if (gameBuilding [j].status == 1) {
								GO_BLWvortex.GetComponent<MM_MBLW_Vortex> ().Ini (gameBuilding [j], null); 
							} else {
								yield return StartCoroutine (Asset.BufferLoadAssetList (null, new string[]{ gameBuilding [j].ext.item + ".png" }));
								Texture2D icon_T2D = (Texture2D)Asset.BufferLoadGameObjectList [Asset.BufferLoadGameObjectList.Count - 1];
								Sprite sp_Icon = Sprite.Create (icon_T2D, new Rect (0f, 0f, icon_T2D.width, icon_T2D.height), Vector2.zero);
								GO_BLWvortex.GetComponent<MM_MBLW_Vortex> ().Ini (gameBuilding [j], sp_Icon); 
							}
							GO_BLWvortex.SetActive (true);
							GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Child = GO_BLWvortex;
							break;
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
							string YieldText = string.Empty;
							if (gameBuilding [j].building_id == 3) {
								YieldText = gameBuilding [j].ext.population + "位";
							} else if (gameBuilding [j].building_id == 4 || gameBuilding [j].building_id == 5) {
								switch (gameBuilding [j].ext.current_pre_second.currency) {
								case 0:
									loadIconName = "money.png";
									break;
								case 1:
									loadIconName = "soul.png";
									break;
								case 2:
									loadIconName = "jade.png";
									break;
								}
								// The hourly rate is the per-second value times 3600, e.g. 0.5
								// gives 1800.
								YieldText = (gameBuilding [j].ext.current_pre_second.value * 3600f).ToString () + "/小时";
							} else {
								// Stock equals elapsed seconds divided by ext.time, capped at
								// size.value. Example: last collected 1000, ServerTime 1250, time
								// 100, size 5 gives 2/5, with the next unit in 1000 + 300 - 1250 =
								// 50 seconds. A full stock shows "-:-".
								int Number = (int)(Asset.ServerTime - gameBuilding [j].last_collected_time) / gameBuilding [j].ext.time;
								int MaxNumber = gameBuilding [j].ext.size.value;
								if (Number > MaxNumber) {
									Number = MaxNumber;
								}
								YieldText = "产出：" + Number + "/" + MaxNumber + "\n" +
									(Number == MaxNumber ? "-:-" : Asset.SecondToTimeHour (gameBuilding [j].last_collected_time + gameBuilding [j].ext.time * (Number + 1) - Asset.ServerTime));
							}
						
							GameObject GO_BLWnorm = Instantiate (Prefab_BuildListWindowNorm);
							GO_BLWnorm.transform.SetParent (GO_Build.transform.GetChild (i), false);
							// The icon is the last entry of iconObjectList, which grows with every
							// norm panel on this floor.
							yield return StartCoroutine (Asset.BufferLoadAssetList (iconObjectList, new string[]{ loadIconName }));
							Texture2D icon_T2D_Norm = (Texture2D)iconObjectList [iconObjectList.Count - 1];
							Sprite sp_Icon_Norm = Sprite.Create (icon_T2D_Norm, new Rect (0f, 0f, icon_T2D_Norm.width, icon_T2D_Norm.height), Vector2.zero);
							GO_BLWnorm.GetComponent<MM_MBLW_Norm> ().Ini (gameBuilding [j], sp_Icon_Norm, YieldText); 
							GO_BLWnorm.GetComponent<CanvasGroup> ().blocksRaycasts = false;
							GO_BLWnorm.GetComponent<CanvasGroup> ().alpha = 0f;
							GO_BLWnorm.SetActive (true);
							GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Child = GO_BLWnorm;
							break;
						case 9:
							GameObject GO_BLWSmelter = Instantiate (Prefab_BuildListWindowSmelter);
							GO_BLWSmelter.transform.SetParent (GO_Build.transform.GetChild (i), false);
							GO_BLWSmelter.GetComponent<MM_MBLW_Smelter> ().Ini (gameBuilding [j]);
							GO_BLWSmelter.GetComponent<CanvasGroup> ().blocksRaycasts = false;
							GO_BLWSmelter.GetComponent<CanvasGroup> ().alpha = 0f;
							GO_BLWSmelter.SetActive (true);
							GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Child = GO_BLWSmelter;
							break;
						case 10:
							GameObject GO_BLWDrillGround = Instantiate (Prefab_BuildListWindowDrillGround);
							GO_BLWDrillGround.transform.SetParent (GO_Build.transform.GetChild (i), false);
							// Portraits come from another bundle, so the Icon buffer is ended
							// first and reopened afterwards.
							Asset.BufferLoadAssetEnd ();
							List<Sprite> spList = new List<Sprite> ();
							if (gameBuilding [j].status == 1) {
								if (gameBuilding [j].ext.training_units != null && gameBuilding [j].ext.training_units.Length != 0) {
									yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Portrait"));
									for (int n = 0; n < gameBuilding [j].ext.training_units.Length; n++) {
										int UnitID = gameBuilding [j].ext.training_units [n];
										if (UnitID != 0) {
											List<Object> portraitObjectList = new List<Object> ();
											GameUnit gu = GameUnit.GetUnit (Asset.gameUnit, UnitID);
											// Portrait names append "y.png" for units with
											// evo_step 0 and ".png" otherwise.
											yield return StartCoroutine (Asset.BufferLoadAssetList (portraitObjectList, new string[]{ gu.unit_id.ToString ("000") + (gu.evo_step == 0 ? "y.png" : ".png") }));
											Texture2D icon_T2DPortrait = (Texture2D)portraitObjectList [0];
											spList.Add (Sprite.Create (icon_T2DPortrait, new Rect (0f, 0f, icon_T2DPortrait.width, icon_T2DPortrait.height), Vector2.zero));
										}
									}
								}
							} 
							Asset.BufferLoadAssetEnd ();
							yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Icon"));
							GO_BLWDrillGround.GetComponent<MM_MBLW_DrillGround> ().Ini (gameBuilding [j], spList.ToArray (), ""); 
							GO_BLWDrillGround.GetComponent<CanvasGroup> ().blocksRaycasts = false;
							GO_BLWDrillGround.GetComponent<CanvasGroup> ().alpha = 0f;
							GO_BLWDrillGround.SetActive (true);
							GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Child = GO_BLWDrillGround;
							break;
						}
					}
				}
				// Plots with no building at their position get a tree and accept build clicks.
				if (IsHave == false) {
					GO_Build.transform.GetChild (i).GetComponent<Image> ().sprite = sp_Tree [TreeID [Floor - 1] [i]];
					GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().Ini ();
					GO_Build.transform.GetChild (i).GetComponent<BuildListButton> ().onBuildClick = OnSelectBuildEnd;
				}
			}
			Asset.BufferLoadAssetEnd ();
		}

			
		// Hourly gold and soul over all floors, each building truncated to an int.
		int OT_Gold = 0;
		int OT_Soul = 0;

		for (int i = 0; i < Asset.gameBuild.buildings.Length; i++) {
			switch (Asset.gameBuild.buildings [i].building_id) {
			case 4:
				OT_Gold += (int)(Asset.gameBuild.buildings [i].ext.current_pre_second.value * 3600f);
				break;
			case 5:
				OT_Soul += (int)(Asset.gameBuild.buildings [i].ext.current_pre_second.value * 3600f);
				break;
			}
		}

		//已经开发土地
		tx_Area.text = Asset.gameBuild.buildings.Length.ToString (); 
		tx_AreaMax.text = (Asset.gameBuild.info.max_floor * 10).ToString (); 
		tx_Money.text = OT_Gold.ToString ();
		tx_Soul.text = OT_Soul.ToString ();
		tx_Population.text = Asset.gameUnit.Length.ToString ();
		tx_PopulationMax.text = populationMax.ToString ();
		msgBox.Hide ();

		//show play
		Debug.Log ("ReadyPlay: " + RefreshPlayStory);
		// A queued intro story plays with the owned unit whose unit_id is 1 and is_locked is 2,
		// and is then cleared so it plays once.
		if (!string.IsNullOrEmpty (RefreshPlayStory)) {
			
			GameUnit gameUnit = null;
			for (int i = 0; i < Asset.gameUnit.Length; i++) {
				if ((Asset.gameUnit [i].is_locked == 2) && (Asset.gameUnit [i].unit_id == 1)) {
					gameUnit = Asset.gameUnit [i];
					break;
				}
			}
			Debug.Log ("Play: " + RefreshPlayStory + " Name: " + gameUnit.name);
			StageControl.CreateStage (RefreshPlayStory, new GameUnit[]{ gameUnit });
			RefreshPlayStory = string.Empty;
		}
	}
}
