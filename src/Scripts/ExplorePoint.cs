/*
 * A stage point on the explore map. Clicking a stage already being explored (status 2) opens its
 * scene at once. Otherwise it chains windows: a mode box picks the explore time, then the MM_Unity
 * window picks a unit, then /game/stage/explore is called with the stage, unit, time and map. The
 * reply updates the shared stage list and this point's label before the scene opens. Each window
 * it opens is stored in the parent's GO_ShowWindow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 探索地图上的关卡点
/// </summary>
public class ExplorePoint : MonoBehaviour, IPointerClickHandler {

	public MM_Usual GO_Parent;
	public GameUsableStage gameStage;
	public Text tx_Name;
	private int ExploreTime;

	public void Ini (GameUsableStage gameStage) {
		this.gameStage = gameStage;
		// The name gains 探索中 while the status is 2.
		tx_Name.text = Asset.gameDefineStages [gameStage.stage_id].name + (gameStage.status == 2 ? "（探索中）" : string.Empty);
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (gameStage.status == 2) {
			ShowUsualScene ();
		} else {
			GO_Parent.GO_ShowWindow = MainMenu.ShowModeMsgBox ();
			GO_Parent.GO_ShowWindow.GetComponent<MM_ModeMsgBox> ().onModeMsgBoxClose = OnModeMsgBoxClose;
		}
	}

	private void OnModeMsgBoxClose (bool isCancel, int SelectID) {
		if (!isCancel) {
			ExploreTime = SelectID;
			GO_Parent.GO_ShowWindow = MainMenu.ShowUnity (1);
			GO_Parent.GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 1;
			GO_Parent.GO_ShowWindow.GetComponent<MM_Unity> ().onSelectUnity = OnSelectUnityEnd;
			GO_Parent.GO_ShowWindow.GetComponent<MM_Unity> ().bt_OK.gameObject.SetActive (true);
		}
	}

	private void OnSelectUnityEnd (bool isClose, int UnityID) {
		if (!isClose) {
			StartCoroutine (
				UpGameDataControl.ugdc.GetData (
				"/game/stage/explore",
				StageExplore,
				new WWWPost.Request (
					0,
					0,
					0,
					null,
					0,
					gameStage.stage_id,
					UnityID,
					ExploreTime,
					0,
					gameStage.map_id
				)
			)
			);
		}
	}

	private IEnumerator StageExplore (WWWPost.Response response, MsgBox msgBox) {
		GameUsableStage.UpdateStage (Asset.gameStage, response.now_stage);
		Ini (response.now_stage);
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
		ShowUsualScene ();
	}

	private void ShowUsualScene () {
		GO_Parent.GO_ShowWindow = MainMenu.ShowUsualScene ();
		MM_UsualScene usualScene = GO_Parent.GO_ShowWindow.GetComponent<MM_UsualScene> ();
		usualScene.GO_Parent = GO_Parent;
		usualScene.EP_Parent = this;
		// A stage whose defined type is 2 is shown as a boss stage.
		usualScene.IsBOSS = (Asset.gameDefineStages [gameStage.stage_id].type == 2);
		usualScene.Ini (gameStage);
	}
}
