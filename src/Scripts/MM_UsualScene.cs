/*
 * Runs the exploration scene for one stage. MM_Usual calls Ini with the stage, and Ini fetches
 * party data so UpGameData can load the scrolling background layers and spawn one Spine object per
 * party member. OnTimer counts down to finished_at and shows GO_Tip once a pending event story is
 * due. Clicking the tip plays the story and posts its result to the event-response endpoint, whose
 * reply, EventFinish, updates the stage and may play arrival stories for gained units. The
 * re-summon button goes through the fast-finish endpoint, which either finishes at once or asks
 * for confirmation with a cost. ExploreFinish then opens the report on the parent, refreshes the
 * parent and hides this window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MM_UsualScene : MonoBehaviour {

	public GameUsableStage gameStage;
	public RollObject RO_Sky;
	public RollObject RO_Other;
	public RollObject RO_Ground;
	public Text tx_Name;
	public Text tx_Time;
	public Button bt_WarCommunique;
	public Button bt_ReSummon;
	public Button bt_Close;
	public GameObject GO_Tip;
	public GameObject GO_SpineList;
	private GameObject GO_ShowWindow;
	public MM_Usual GO_Parent;
	/// <summary>
	/// When set, EventFinish copies the updated stage into it.
	/// </summary>
	public ExplorePoint EP_Parent;
	private bool IsHaveEvent;

	/// <summary>
	/// Read at the end of UpGameData. MM_Usual sets it right after Ini, before that point is
	/// reached, because UpGameData yields while loading.
	/// </summary>
	public bool IsBOSS;

	/// <summary>
	/// Unit ids whose arrival stories are still to play, and the next index to play; ShowGetNewUnit
	/// plays entry 0 and starts the index at 1.
	/// </summary>
	private int[] gain_units;
	private int gain_unit_index;

	/// <summary>
	/// Shown in a message box after the last arrival story, if not null.
	/// </summary>
	private string gain_message;

	/// <summary>
	/// Filled in the same order as the Spine load list, so UpGameData and EventFinish pair entry i
	/// with the i-th loaded prefab or child of GO_SpineList.
	/// </summary>
	private List<GameUnit> ShowUnit = new List<GameUnit> ();

	private void Start () {
		IsHaveEvent = false;

		bt_WarCommunique.onClick.AddListener (OnWarCommunique);
		bt_ReSummon.onClick.AddListener (OnReSummon);

		bt_Close.onClick.AddListener (OnCloseClick);

		GO_Tip.GetComponent<Button> ().onClick.AddListener (OnTipClick);

		GetComponent<UIWindow> ().onWindowHide = OnWindowHide;
		GetComponent<UIWindow> ().onWindowHided = OnWindowHided;

		// OnTimer reads gameStage, which the opener sets through Ini before Start runs.
		UpGameDataControl.AddTimer (OnTimer);

		Asset.SetBGM ("explore");
	}

	/// <summary>
	/// Only stores the stage and starts the fetch; the rest of the setup happens in UpGameData.
	/// </summary>
	public void Ini (GameUsableStage gameStage) {
		this.gameStage = gameStage;
		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			new UpGameDataControl.OnUpData[] {
				UpGameDataControl.UGD_GameParty
			},
			null,
			0,
			UpGameData
		));
	}

	private void OnTimer () {
		// Shows the time left until finished_at while it is positive; after that the placeholder
		// is written once and not reassigned.
		if (gameStage.finished_at - Asset.ServerTime > 0) {
			tx_Time.text = Asset.SecondToTimeHour (gameStage.finished_at - Asset.ServerTime);
		} else {
			if (tx_Time.text != "-:-:-") {
				tx_Time.text = "-:-:-";
			}
		}
		// The tip appears only when an event story exists and server time has reached
		// ext.event_time; UpGameData and EventFinish hide it again.
		if (!GO_Tip.activeSelf && gameStage.ext != null && gameStage.ext.run_event != null && gameStage.ext.run_event.story != null && Asset.ServerTime >= gameStage.ext.event_time) {
			GO_Tip.SetActive (true);
		}
	}

	private void OnTipClick () {
		// If no map id matches, StoryStage.OtherBackground keeps its previous value.
		for (int i = 0; i < Asset.gameDefineMaps.Length; i++) {
			if (Asset.gameDefineMaps[i].id == gameStage.map_id) {
				StoryStage.OtherBackground = Asset.gameDefineMaps[i].display.background;
				break;
			}
		}

		StageControl.CreateStage (gameStage.ext.run_event.story, gameStage.ext.run_event.units, OnEventEnd);
	}

	/// <summary>
	/// Posts the explore-finish request for this stage. UpGameData calls it for BOSS stages with an
	/// empty list, and the list is not used.
	/// </summary>
	public void OnBOSSEventEnd (string[] RunStoryList) {
		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			"/game/stage/explore/finish",
			ExploreFinish,
			new WWWPost.Request (
				0,
				0,
				0,
				null,
				0,
				gameStage.stage_id
			)
		)
		);
	}

	private void OnEventEnd (string[] RunStoryList) {
		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			"/game/stage/explore/event/response",
			EventFinish,
			new WWWPost.Request (
				0,
				RunStoryList,
				gameStage.stage_id
			)
		)
		);
	}

	private void OnGetNewUnitEnd (string[] RunStoryList) {
		// Plays each remaining gained unit's arrival story in turn, with this method as its own
		// completion handler. The name is the id padded to three digits plus a suffix, so id 7
		// gives 007ydengchang. After the last one the stored message is shown.
		if (gain_unit_index < gain_units.Length) {
			StageControl.CreateStage (gain_units[gain_unit_index].ToString ("000") + "ydengchang", null, OnGetNewUnitEnd);
			gain_unit_index++;
		} else {
			if (gain_message != null) {
				MsgBox.CreateMsgBox (gain_message);
			}
		}
	}

	private void OnWarCommunique () {
		// In mode 2 only a message box is shown; otherwise the report opens in its in-progress
		// form, with IsEnd false.
		if (gameStage.mode == 2) {
			MsgBox.CreateMsgBox ("无限时模式将在召回后取得战报");
		} else {
			GO_ShowWindow = MainMenu.ShowWarCommunique ();
			GO_ShowWindow.GetComponent<MM_WarCommunique> ().Ini (false, false, gameStage, null, null, null);
		}
	}

	/// <summary>
	/// FinishFast decides from the reply whether to finish at once or ask first.
	/// </summary>
	private void OnReSummon () {
		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			"/game/stage/explore/finish/fast",
			FinishFast,
			new WWWPost.Request (
				0,
				0,
				0,
				null,
				0,
				gameStage.stage_id
			)
		)
		);
	}

	private void OnCloseClick () {
		// Closing goes through the main menu rather than hiding this window directly.
		MainMenu.OnIniMainMenu (MsgBoxType.OK);
	}

	private void OnWindowHide () {
		if (GO_ShowWindow != null) {
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
		}
	}

	private void OnWindowHided () {
		Asset.SetBGM ("maininterface");
		Destroy (gameObject);
	}

	/// <summary>
	/// On confirmation, sends the same finish request as FinishFast with one extra trailing
	/// argument set to 1.
	/// </summary>
	private void OnExploreFastNeedMsgBoxClose (bool isCancel) {
		if (!isCancel) {
			StartCoroutine (
				UpGameDataControl.ugdc.GetData (
				"/game/stage/explore/finish",
				ExploreFinish,
				new WWWPost.Request (
					0,
					0,
					0,
					null,
					0,
					gameStage.stage_id,
					0,
					0,
					1
				)
			)
			);
		}
	}

	/// <summary>
	/// The array must not be empty: entry 0 plays at once and OnGetNewUnitEnd walks through the
	/// rest.
	/// </summary>
	private void ShowGetNewUnit (string Message, int[] ShowUnitList) {
		gain_units = ShowUnitList;
		gain_unit_index = 1;
		gain_message = Message;
		StageControl.CreateStage (gain_units[0].ToString ("000") + "ydengchang", null, OnGetNewUnitEnd);
	}

	private IEnumerator FinishFast (WWWPost.Response response, MsgBox msgBox) {
		// A need of 0 finishes straight away; any other value opens a confirmation box showing it,
		// closed through OnExploreFastNeedMsgBoxClose.
		if (response.fast_build.need == 0) {
			StartCoroutine (
				UpGameDataControl.ugdc.GetData (
				"/game/stage/explore/finish",
				ExploreFinish,
				new WWWPost.Request (
					0,
					0,
					0,
					null,
					0,
					gameStage.stage_id
				)
			)
			);
		} else {
			GO_ShowWindow = MainMenu.ShowNeedMsgBox (response.fast_build.need.ToString (), "0:0", 2, 3);
			GO_ShowWindow.GetComponent<MM_NeedMsgBox> ().onNeedMsgBoxClose = OnExploreFastNeedMsgBoxClose;
		}

		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	private IEnumerator UpGameData (WWWPost.Response response, MsgBox msgBox) {

		if (gameStage.finished_at - Asset.ServerTime > 0) {
			tx_Time.text = Asset.SecondToTimeHour (gameStage.finished_at - Asset.ServerTime);
		} else {
			tx_Time.text = "-:-:-";
		}

		string MapName = string.Empty;

		// Finds the map's background folder and the stage's display name; the loop does not break,
		// so a later duplicate map id wins.
		for (int i = 0; i < Asset.gameDefineMaps.Length; i++) {
			if (gameStage.map_id == Asset.gameDefineMaps [i].id) {
				MapName = Asset.gameDefineMaps [i].display.background;
				tx_Name.text = Asset.gameDefineStages [gameStage.stage_id].name;
			}
		}


		// The textures are read back by position, so this order must match the indexes below: 0
		// ground, 1 sky, 2 to 4 the other layer.
		yield return StartCoroutine (Asset.LoadAssetList ("UsualBackground", null,
			new string[] {
				MapName+"/Ground.png",
				MapName+"/Sky.png",
				MapName+"/Other_1.png",
				MapName+"/Other_2.png",
				MapName+"/Other_3.png"
			}
		));

		RO_Ground.Ini (0, (Texture2D)Asset.LoadGameObjectList[0], null);
		RO_Sky.Ini (0, (Texture2D)Asset.LoadGameObjectList[1], null);
		RO_Other.Ini (1, null, new Texture2D[] {
			(Texture2D)Asset.LoadGameObjectList[2],
			(Texture2D)Asset.LoadGameObjectList[3],
			(Texture2D)Asset.LoadGameObjectList[4]
		});

		yield return new WaitForEndOfFrame ();

		// Fetches party data again and waits for it before the party is read below.
		yield return StartCoroutine (UpGameDataControl.UGD_GameParty ());

		int EventSpineID = -1;
		// Resolves the event's unit ids into GameUnit objects for the story and keeps the first
		// id, so the tip can be attached to that unit's Spine object.
		if (gameStage.ext != null && gameStage.ext.run_event != null && gameStage.ext.run_event.story != null) {
			if (gameStage.ext.run_event.unit_id != null) {
				EventSpineID = gameStage.ext.run_event.unit_id[0];
				gameStage.ext.run_event.units = new GameUnit[gameStage.ext.run_event.unit_id.Length];
				for (int i = 0; i < gameStage.ext.run_event.unit_id.Length; i++) {
					gameStage.ext.run_event.units[i] = GameUnit.GetUnit (Asset.gameUnit, gameStage.ext.run_event.unit_id[i]);
				}
			}
		}
		GO_Tip.SetActive (false);

		List<string> ShowSpine = new List<string> ();

		ShowUnit.Clear ();

		// party_no is 1-based, so party_no 1 reads normal[0]. Slots holding 0 are skipped, and
		// each prefab path becomes id/Uid.prefab, e.g. 012/U012.prefab.
		for (int i = 0; i < Asset.gameParty.normal[gameStage.party_no-1].units.Length; i++) {
			if (Asset.gameParty.normal[gameStage.party_no-1].units[i] != 0) {
				ShowUnit.Add (GameUnit.GetUnit (Asset.gameUnit, Asset.gameParty.normal[gameStage.party_no-1].units[i]));
				ShowSpine.Add (ShowUnit[ShowUnit.Count-1].unit_id.ToString ("000"));
			}
		}

		string[] LoadCharacterList = ShowSpine.ToArray ();
		for (int i = 0; i < LoadCharacterList.Length; i++) {
			LoadCharacterList[i] += "/U" + LoadCharacterList[i] + ".prefab";
		}
		Debug.Log (LoadCharacterList);
		yield return StartCoroutine (Asset.LoadAssetList ("Spine", null, LoadCharacterList));

		// Spawns each loaded prefab under GO_SpineList and moves GO_Tip onto the one whose
		// player_unit_id matches the event unit.
		for (int i = 0; i < Asset.LoadGameObjectList.Count; i++) {
			Debug.Log (LoadCharacterList[i]);
			GameObject GO = Instantiate<GameObject> ((GameObject)Asset.LoadGameObjectList[i]);
			GO.transform.SetParent (GO_SpineList.transform, false);
			if (EventSpineID == ShowUnit[i].player_unit_id) {
				GO_Tip.transform.SetParent (GO.transform, false);
			}
		}

		msgBox.Hide ();
		// BOSS stages send the finish request at once, without waiting for a tip click.
		if (IsBOSS) {
			OnBOSSEventEnd (new string[0]);
		}
	}

	private IEnumerator ExploreFinish (WWWPost.Response response, MsgBox msgBox) {
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameParty.UpdateParty (Asset.gameParty, response.single_party, 1);
		// The report window is stored on the parent so the parent's hide closes it. It gets the
		// stage held before this reply, and only then is now_stage swapped in and the parent
		// refreshed.
		GO_Parent.GO_ShowWindow = MainMenu.ShowWarCommunique ();
		GO_Parent.GO_ShowWindow.GetComponent<MM_WarCommunique> ().Ini (true, (response.now_stage.battle_result != 0), gameStage, response.explore_result, response.single_party, response.event_result);
		gameStage = response.now_stage;

		GO_Parent.Refresh ();
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();

		GetComponent<UIWindow> ().HideWindow ();
	}

	private IEnumerator EventFinish (WWWPost.Response response, MsgBox msgBox) {
		// Writes the new stage into the shared Asset.gameStage list, into the ExplorePoint if
		// there is one, and into this window, then re-resolves the event units as UpGameData does.
		GameUsableStage.UpdateStage (Asset.gameStage, response.now_stage);
		if (response.player != null) {
			MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		}
		if (EP_Parent != null) {
			EP_Parent.gameStage = response.now_stage;
		}

		gameStage = response.now_stage;

		int EventSpineID = -1;
		if (gameStage.ext != null && gameStage.ext.run_event != null && gameStage.ext.run_event.story != null) {
			if (gameStage.ext.run_event.unit_id != null) {
				EventSpineID = gameStage.ext.run_event.unit_id[0];
				gameStage.ext.run_event.units = new GameUnit[gameStage.ext.run_event.unit_id.Length];
				for (int i = 0; i < gameStage.ext.run_event.unit_id.Length; i++) {
					gameStage.ext.run_event.units[i] = GameUnit.GetUnit (Asset.gameUnit, gameStage.ext.run_event.unit_id[i]);
				}
			}
		}
		GO_Tip.SetActive (false);
		// Reattaches GO_Tip to the Spine child at the same index as the matching party unit.
		for (int i = 0; i < ShowUnit.Count; i++) {
			if (EventSpineID == ShowUnit[i].player_unit_id) {
				GO_Tip.transform.SetParent (GO_SpineList.transform.GetChild (i), false);
			}
		}


		yield return new WaitForEndOfFrame ();

		// Gained units take precedence, and the server message is then shown after their stories
		// instead of now.
		if (response.gain_units != null && response.gain_units.Length > 0) {
			ShowGetNewUnit (response.message, response.gain_units);
		} else {
			if (response.message != null && response.message != string.Empty) {
				MsgBox.CreateMsgBox (response.message);
			}
		}
		msgBox.Hide ();
	}

}
