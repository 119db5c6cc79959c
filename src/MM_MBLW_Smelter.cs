/*
 * Building-list panel for the smelter. Ini sets the level and derives StateID as status minus 1.
 * OnTimer, added in Start and removed in OnDestroy, counts down to finished_time and calls the
 * parent button's Accomplish once. Use opens the smelter window, gives it this panel's
 * item-selection callback, and records the window as MM_Build's GO_ShowWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_MBLW_Smelter : BuildListWindow {
	public Text Level;
	public Button Use;
	public Text Yield;

	public int StateID;

	private bool IsBuildAccomplish;

	public void Ini(Building gamebuilding) {
		IsBuildAccomplish = false;
		this.gamebuilding = gamebuilding;
		Level.text = "等级：     " + gamebuilding.level;
		StateID = gamebuilding.status - 1;
		SetWindowState (StateID);
	}

	public override void Start () {
		base.Start ();
		UpGameDataControl.AddTimer (OnTimer);
		Use.onClick.AddListener (OnUse);
	}

	void OnDestroy () {
		UpGameDataControl.OnTimer.Remove (OnTimer);
	}

	private void OnTimer() {
		// Counts down only in StateID 1; IsBuildAccomplish keeps Accomplish from being called
		// again after the time has run out.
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

	private void OnUse() {
		GameObject GO = MainMenu.ShowSmelter ();
		// The smelter window reports the chosen items back through this callback.
		GO.GetComponent<MM_Smelter> ().onSelectItemEnd = OnSelectItemEnd;

		transform.parent.GetComponent<BuildListButton> ().Parent.GetComponent<MM_Build> ().GO_ShowWindow = GO;
	}

	private void OnSelectItemEnd(GameItem[] item) {
	}
}
