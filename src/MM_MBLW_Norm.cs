/*
 * Generic building-list panel for producing buildings. One Ini overload takes a ready icon and
 * yield text; the other works out the yield from the building data. OnTimer, added in Start and
 * removed in OnDestroy, tracks harvestable output when StateID is 0 and counts down to
 * finished_time when StateID is 1. The gain button posts a harvest. GainItem applies the result,
 * re-runs Ini with the new building and lists what was gained.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MM_MBLW_Norm : BuildListWindow {
	public Text Level;
	public Image Icon;
	public Text Yield;
	public GameObject BuildButton;

	public bool IsGain;

	private int StateID;
	private string buildYield;
	private bool IsBuildAccomplish;

	public void Ini(Building gamebuilding, Sprite sprite, string buildYield) {
		IsBuildAccomplish = false;
		this.gamebuilding = gamebuilding;
		tx_Title.text = Asset.objectText.GetBuildName(gamebuilding.building_id);
		Level.text = "等级：     " + gamebuilding.level;
		Icon.sprite = sprite;
		this.buildYield = buildYield;
		if (gamebuilding.status == 1)
			Yield.text = buildYield;

		StateID = gamebuilding.status - 1;
		SetWindowState (StateID);
	}

	public void Ini(Building gamebuilding) {
		IsBuildAccomplish = false;
		this.gamebuilding = gamebuilding;
		tx_Title.text = Asset.objectText.GetBuildName(gamebuilding.building_id);
		Level.text = "等级：     " + gamebuilding.level;
		// Buildings 4 and 5 produce at a steady rate per second, shown per hour; for example, 0.5
		// per second displays as 1800 per hour.
		if (gamebuilding.building_id == 4 || gamebuilding.building_id == 5)
			buildYield = (gamebuilding.ext.current_pre_second.value * 3600).ToString () + "/小时";
		else {
			// Other buildings produce one unit every ext.time seconds, capped at size. For
			// example, ext.time 600, 1500 seconds elapsed and size 5 give count 2, and the next
			// unit is due at last_collected_time + 1800, shown as HH:mm.
			int count = ((int)Asset.ServerTime - (int)gamebuilding.last_collected_time) / gamebuilding.ext.time;
			int MaxSize = gamebuilding.ext.size.value;
			if (count > MaxSize)
				count = MaxSize;
			buildYield = "产出：" + count + "/" + MaxSize + "\n时间：" + (count == MaxSize ? "-:-" : Asset.UnixTimestampToDateTime (gamebuilding.last_collected_time + gamebuilding.ext.time * (count + 1)).ToString ("HH:mm"));
		}
		// The yield text is written only when status is 1; in other states the box keeps its
		// current text.
		if (gamebuilding.status == 1)
			Yield.text = buildYield;

		StateID = gamebuilding.status - 1;
		SetWindowState (StateID);
	}

	public override void Start () {
		base.Start ();
		UpGameDataControl.AddTimer (OnTimer);
		transform.parent.GetComponent<BuildListButton> ().bt_Gain.onClick.AddListener (OnGainClick);
	}

	void OnDestroy () {
		UpGameDataControl.OnTimer.Remove (OnTimer);
	}

	private void OnTimer() {
		if (StateID == 0) {
			float count;
			switch (gamebuilding.building_id) {
			case 4:
			case 5:
				// For rate buildings, the gain button appears as soon as at least one whole unit
				// has accrued.
				count = (Asset.ServerTime - gamebuilding.last_collected_time) * gamebuilding.ext.current_pre_second.value;
				if (count >= 1) {
					if (!IsGain)
						transform.parent.GetComponent<BuildListButton> ().bt_Gain.gameObject.SetActive (true);
					IsGain = true;
				}
				break;
			case 6:
			case 7:
			case 8:
				count = (Asset.ServerTime - gamebuilding.last_collected_time) / gamebuilding.ext.time;
				int MaxSize = gamebuilding.ext.size.value;
				if (count > MaxSize)
					count = MaxSize;
				// Recomputed on every tick so the display shows the remaining time until the next
				// unit, or "-:-" once storage is full.
				buildYield = "产出：" + count + "/" + MaxSize + "\n" + (count == MaxSize ? "-:-" : Asset.SecondToTimeHour(gamebuilding.last_collected_time + gamebuilding.ext.time * ((long)count + 1) - Asset.ServerTime));
				Yield.text = buildYield;
				if (count >= 1) {
					Debug.Log(gamebuilding.last_collected_time + gamebuilding.ext.time * ((long)count + 1) - Asset.ServerTime);
					if (!IsGain)
						transform.parent.GetComponent<BuildListButton> ().bt_Gain.gameObject.SetActive (true);
					IsGain = true;
				}
				break;
			}
		} else {
			if (!IsBuildAccomplish && StateID == 1) {
				long time = gamebuilding.finished_time - Asset.ServerTime;
				if (time > 0) {
					Yield.text = Asset.SecondToTimeHour (time);
				} else {
					Yield.text = "-:-:-";
					IsBuildAccomplish = true;
					transform.parent.GetComponent<BuildListButton> ().Accomplish (gamebuilding.player_building_id);
				}
			}
		}
	}

	private void OnGainClick() {
		StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/building/harvest", GainItem, new WWWPost.Request (gamebuilding.player_building_id, 0, 0, null, 0, 0, 0, 0, 0, 0, 0)));
	}

	/// <summary>
	/// Public so it can be bound from the inspector; it only hides this panel.
	/// </summary>
	public void OnBuildClick() {
		Hide ();
	}

	private IEnumerator GainItem(WWWPost.Response response, MsgBox msgBox) {
		switch (gamebuilding.building_id) {
		case 4:
		case 5:
			MainMenu.mainMenu.UpdateGamePlayerData (response.player);
			break;
		case 6:
		case 7:
		case 8:
			// Blueprint buildings replace the whole cached blueprint list with the server's items.
			Asset.gameBlueprintItem = response.items;
			break;
		}
		GameBuild.UpdateBuild (Asset.gameBuild, response.building);
		// Re-running Ini with the harvested building recomputes the yield from the new
		// last_collected_time.
		this.Ini (response.building);

		string GainItemList = "共收获\n-------------------------------------";
		for (int i = 0; i < response.gain_items.Length; i++) {
			// Type 0 lists a currency with its value truncated to int, and type 1 lists an item
			// name; entries of any other type are skipped.
			if (response.gain_items [i].type == 0) {
				GainItemList += "\n" + Asset.objectText.GetCurrency (response.gain_items [i].value.currency) + "：" + (int)response.gain_items [i].value.value;
			} else if (response.gain_items [i].type == 1) {
				GainItemList += "\n" + Asset.objectText.GetItemName (response.gain_items [i].value.item_id) + "：" + response.gain_items [i].value.value;
			}
		}
		MsgBox.CreateMsgBox (GainItemList + "\n-------------------------------------");

		IsGain = false;
		yield return new WaitForEndOfFrame ();
		transform.parent.GetComponent<BuildListButton> ().bt_Gain.gameObject.SetActive (false);
		msgBox.Hide ();
	}
}
