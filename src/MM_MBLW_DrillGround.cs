/*
 * Building-list panel for the drill ground. Ini stores the building, fills the texts and icons,
 * and derives StateID as status minus 1. Start adds OnTimer to the shared timer list, which
 * OnDestroy removes it from, and hooks the parent BuildListButton's gain button. Use opens a unit
 * picker whose OnChange posts the chosen unit ids for training. Training and GainItem compare the
 * returned unit experience with the cached Asset.gameUnit values to list the gains, then overwrite
 * the cache.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MM_MBLW_DrillGround : BuildListWindow {
	public Text Level;
	public Image[] Icon;
	public Text Yield;
	public Button Use;
	public GameObject UseImage;

	/// <summary>
	/// A latch, so the gain button is activated once per cycle; GainItem clears it after
	/// collecting.
	/// </summary>
	public bool IsGain;

	private int StateID;
	private bool IsBuildAccomplish;

	public void Ini(Building gamebuilding, Sprite[] sprite, string buildYield) {
		this.gamebuilding = gamebuilding;
		IsBuildAccomplish = false;
		Level.text = "等级：     " + gamebuilding.level;
		// A null sprite array leaves the icons as they are. Otherwise any extra icons are
		// disabled: 4 icons and 2 sprites set icons 0 and 1 and disable icons 2 and 3.
		if (sprite != null) {
			for (int i = 0; i < Icon.Length; i++) {
				if (i < sprite.Length) {
					Icon [i].enabled = true;
					Icon [i].sprite = sprite [i];
				} else {
					Icon [i].enabled = false;
				}
			}
		}
		Yield.text = buildYield;

		// StateID 0 (status 1) enables the hourly gain check, and StateID 1 (status 2) drives the
		// finished_time countdown in OnTimer.
		StateID = gamebuilding.status - 1;
		// The UseImage is shown only while no units are training.
		UseImage.SetActive (gamebuilding.ext.training_units.Length == 0);
		SetWindowState (StateID);
	}

	public override void Start () {
		base.Start ();
		Use.onClick.AddListener(OnUseClick);
		UpGameDataControl.AddTimer (OnTimer);
		transform.parent.GetComponent<BuildListButton> ().bt_Gain.onClick.AddListener (OnGainClick);
	}

	void OnDestroy () {
		UpGameDataControl.OnTimer.Remove (OnTimer);
	}

	private void OnUseClick() {
		Debug.Log ("OnUseClick");
		MM_UnitySelectCharacter msc = MainMenu.ShowUnitySelectCharacter (1, "DrillGround").GetComponent<MM_UnitySelectCharacter>();
		// MaxSelectCount is static, so this size limit applies to the picker class as a whole, not
		// only to this instance.
		MM_UnitySelectCharacter.MaxSelectCount = gamebuilding.ext.size.value;
		msc.training_units = gamebuilding.ext.training_units;
		msc.bt_OK.gameObject.SetActive (true);
		msc.onDrillGroundInput = OnChange;

		transform.parent.GetComponent<BuildListButton> ().Parent.GetComponent<MM_Build> ().GO_ShowWindow = msc.gameObject;
	}

	private void OnChange(int[] InputID) {
		Debug.Log ("++++++++++++++++++++++++\n" + JsonUtility.ToJson (new WWWPost.Request (gamebuilding.player_building_id, InputID)));
		StartCoroutine(UpGameDataControl.ugdc.GetData("/game/building/training", Training, new WWWPost.Request(gamebuilding.player_building_id, InputID)));
	}

	private void OnTimer() {
		// A gain becomes available once units are training and 3600 seconds have passed since
		// last_collected_time. For example, last collection at 1000 and server time 4600 turns on
		// the gain button.
		if (StateID == 0 && gamebuilding.ext.training_units.Length > 0 && Asset.ServerTime >= gamebuilding.last_collected_time + 3600) {
			if (!IsGain)
				transform.parent.GetComponent<BuildListButton> ().bt_Gain.gameObject.SetActive (true);
			IsGain = true;
		}

		// IsBuildAccomplish makes Accomplish fire only once when the countdown reaches zero,
		// rather than on every timer tick after that.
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

	private void OnGainClick() {
		StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/building/training/exp", GainItem, new WWWPost.Request (gamebuilding.player_building_id, 0, 0, null, 0, 0, 0, 0, 0, 0, 0)));
	}

	private IEnumerator Training(WWWPost.Response response, MsgBox msgBox) {
		GameBuild.UpdateBuild (Asset.gameBuild, response.building);
		if (response.old_units.Length > 0 || response.new_units.Length > 0) {
			string GainItemList = "共收获\n-------------------------------------";
			int changeExpCount = 0, changeExp = 0;
			for (int i = 0; i < response.old_units.Length; i++) {
				// The experience delta must be taken from the cached unit before UpdateUnit below
				// overwrites it; otherwise every delta would be 0.
				changeExp = response.old_units [i].exp - GameUnit.GetUnit (Asset.gameUnit, response.old_units [i].player_unit_id).exp;
				Debug.Log ("changeExp : " + changeExp);
				if (changeExp != 0) {
					changeExpCount += changeExp;
					GainItemList += "\n" + response.old_units [i].name + " Lv." + response.old_units [i].level + " ：" + changeExp + "经验";
				}
			}
			for (int i = 0; i < response.new_units.Length; i++) {
				changeExp = response.new_units [i].exp - GameUnit.GetUnit (Asset.gameUnit, response.new_units [i].player_unit_id).exp;
				Debug.Log ("changeExp : " + changeExp);
				if (changeExp != 0) {
					changeExpCount += changeExp;
					GainItemList += "\n" + response.new_units [i].name + " Lv." + response.new_units [i].level + "：" + changeExp + "经验";
				}
			}
			if (changeExpCount != 0)
				MsgBox.CreateMsgBox (GainItemList + "\n-------------------------------------");
			if (response.old_units != null)
				GameUnit.UpdateUnit (Asset.gameUnit, response.old_units);
			if (response.new_units != null)
				GameUnit.UpdateUnit (Asset.gameUnit, response.new_units);
		}

		// Waits until the end of the frame before hiding the loading box and asking MM_Build to
		// refresh its list.
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
		transform.parent.GetComponent<BuildListButton> ().Parent.GetComponent<MM_Build> ().Refresh ();
	}

	private IEnumerator GainItem(WWWPost.Response response, MsgBox msgBox) {
		GameBuild.UpdateBuild (Asset.gameBuild, response.building);
		// Keeping the returned building resets last_collected_time, so OnTimer waits another hour
		// before offering the next gain.
		gamebuilding = response.building;

		if (response.old_units.Length > 0) {
			string GainItemList = "共收获\n-------------------------------------";
			int changeExpCount = 0, changeExp = 0;
			for (int i = 0; i < response.old_units.Length; i++) {
				changeExp = response.old_units [i].exp - GameUnit.GetUnit (Asset.gameUnit, response.old_units [i].player_unit_id).exp;
				if (changeExp != 0) {
					changeExpCount += changeExp;
					GainItemList += "\n" + response.old_units [i].name + " Lv." + response.old_units [i].level + "：" + changeExp + "经验";
				}
			}
			// Updating the cache comes after the deltas are computed, for the same reason as in
			// Training.
			GameUnit.UpdateUnit (Asset.gameUnit, response.old_units);
			if (changeExpCount != 0)
				MsgBox.CreateMsgBox (GainItemList + "\n-------------------------------------");
		}

		IsGain = false;
		yield return new WaitForEndOfFrame ();
		transform.parent.GetComponent<BuildListButton> ().bt_Gain.gameObject.SetActive (false);
		msgBox.Hide ();
	}
}
