/*
 * Shows a battle report built from gameStage.battle_log, which Ini splits into blocks at blank
 * lines and shows as one text object each. Ini must be called first and picks one of two modes. An
 * in-progress report reveals a share of blocks in proportion to elapsed time. A final report shows
 * all blocks, lists the rewards and plays a story, chaining arrival stories for gained units
 * through OnStoryEnd. Start wires the OK button, and the window destroys itself once hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MM_WarCommunique : MonoBehaviour {
	
	public GameUsableStage gameStage;
	public Text tx_WarState;
	public Text tx_WarSpoils;
	public Button bt_OK;
	public GameObject GO_TextList;
	public GameObject Prefab_WarText;
	/// <summary>
	/// Battle log blocks; SetWarText shows the first N of them.
	/// </summary>
	private string[] warText;
	private float allTime;
	private float useTime;
	private bool IsEnd;
	private ExploreResult exploreResult;

	/// <summary>
	/// Replaced from the Live2D config file in the final report and indexed by padded unit id to
	/// get names.
	/// </summary>
	private CharacterName CN = new CharacterName ();

	/// <summary>
	/// Index of the next gained unit whose arrival story OnStoryEnd plays.
	/// </summary>
	private int PlayUnitID;

	public void Ini (bool IsEnd, bool IsWin, GameUsableStage gameStage, ExploreResult exploreResult, Party party, EventResult eventResult) {
		this.IsEnd = IsEnd;
		tx_WarSpoils.text = string.Empty;
		this.exploreResult = exploreResult;
		this.gameStage = gameStage;
		PlayUnitID = 0;

		// Splits on the literal two-newline separator, so a log of a, b and c separated by blank
		// lines gives three blocks.
		warText = System.Text.RegularExpressions.Regex.Split (gameStage.battle_log, "\n\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

		if (IsEnd) {
			tx_WarState.text = IsWin ? "战斗胜利" : "战斗失败";
			SetWarText (warText.Length);

			// Reward lines are added only for positive amounts; every item and every gained unit
			// gets a line.
			if (exploreResult.exp > 0) {
				tx_WarSpoils.text += ("经验：" + exploreResult.exp + "\n");
			}
			if (exploreResult.gold > 0) {
				tx_WarSpoils.text += ("金币：" + exploreResult.gold + "\n");
			}
			if (exploreResult.soul > 0) {
				tx_WarSpoils.text += ("妖魂：" + exploreResult.soul + "\n");
			}
			for (int i = 0; i < exploreResult.items.Length; i++) {
				tx_WarSpoils.text += ("道具：" + Asset.objectText.GetItemName (exploreResult.items[i].item_id) + "\n");
			}
			CN = JsonUtility.FromJson<CharacterName> (FileManager.LoadString ("Assets/Resources/Live2D/config.json"));
			for (int i = 0; i < exploreResult.unit.Length; i++) {
				tx_WarSpoils.text += ("妖怪：" + CN[false, exploreResult.unit[i].ToString ("000")] + "\n");
			}
			// Looks up the map by id for the story background; with no match, index 0 is used.
			int MapID = 0;
            for (int i = 0; i < Asset.gameDefineMaps.Length; i++) {
				if (gameStage.map_id == Asset.gameDefineMaps [i].id) {
                    MapID = i;
					break;
				}
			}

			StoryStage.OtherBackground = Asset.gameDefineMaps[MapID].display.background;
			// The first party unit is taken as the captain. Its return story name is its id padded
			// to three digits plus one of two suffixes, chosen by whether evo_step is 0.
			GameUnit CaptainUnit = GameUnit.GetUnit (Asset.gameUnit, party.units[0]);
			// When units were gained, the first story's end starts the arrival chain in
			// OnStoryEnd; otherwise no callback is passed. A server event story, if present,
			// replaces the captain's story.
			if (exploreResult.unit.Length > 0) {
				if (eventResult == null || eventResult.run_event == null || eventResult.run_event.story == null) {
					Debug.Log ("----------------------1----------------------");
					StageControl.CreateStage (CaptainUnit.unit_id.ToString ("000") + ((CaptainUnit.evo_step == 0) ? "yguilai" : "guilai"), null, OnStoryEnd);
				} else {
					Debug.Log (JsonUtility.ToJson(eventResult));
					Debug.Log ("----------------------2----------------------");
					StageControl.CreateStage (eventResult.run_event.story, eventResult.run_event.units, OnStoryEnd);
				}
			} else {
				if (eventResult == null || eventResult.run_event == null || eventResult.run_event.story == null) {
					Debug.Log ("---------------------3----------------------");
					StageControl.CreateStage (CaptainUnit.unit_id.ToString ("000") + ((CaptainUnit.evo_step == 0) ? "yguilai" : "guilai"), null);
				} else {
					Debug.Log ("----------------------4----------------------");
					StageControl.CreateStage (eventResult.run_event.story, eventResult.run_event.units);
				}
			}

		} else {
			tx_WarState.text = "战斗中";
			// Elapsed share of the battle, capped at the full duration. With 10 blocks, 600 s in
			// total and 150 s elapsed, (int)(0.25 * 10) gives 2 blocks.
			allTime = gameStage.finished_at - gameStage.started_at;
			useTime = Asset.ServerTime - gameStage.started_at;
			if (useTime > allTime) {
				useTime = allTime;
			}
			int TextID = (int)(useTime / allTime * warText.Length);
			Debug.Log (gameStage.battle_log.Length);
			if (TextID > 0) {
				SetWarText (TextID);
			}
		}
	}

	/// <summary>
	/// Instantiates one text object for each of the first ID blocks; an ID above the block count
	/// shows them all.
	/// </summary>
	private void SetWarText (int ID) {
		for (int i = 0; i < warText.Length; i++) {
			if (i < ID) {
				Text tx_WarText = Instantiate<GameObject> (Prefab_WarText).GetComponent<Text> ();
				tx_WarText.text += (warText[i] + "\n\n");
				tx_WarText.transform.SetParent (GO_TextList.transform, false);
				tx_WarText.gameObject.SetActive (true);
			} else {
				break;
			}
		}
	}

	private void OnStoryEnd (string[] RunStoryList) {
		// Plays the next unit's arrival story with this method as its completion handler, stopping
		// after the last unit.
		if (PlayUnitID < exploreResult.unit.Length) {
			StageControl.CreateStage (exploreResult.unit[PlayUnitID].ToString ("000") + "ydengchang", null, OnStoryEnd);
			PlayUnitID++;
		}
	}

	private void Start () {
		GetComponent<UIWindow> ().onWindowHided = OnWindowHided;
		bt_OK.onClick.AddListener (OnOKClick);
	}

	private void OnOKClick () {
		GetComponent<UIWindow> ().HideWindow ();
	}

	private void OnWindowHided () {
		Destroy (gameObject);
	}
}
