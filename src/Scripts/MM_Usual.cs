/*
 * Drives a map-selection window. Start wires the buttons and window-hide callbacks, then asks
 * UpGameDataControl for stage data, plus map definitions when Asset.gameDefineMaps is empty, with
 * UpGameData as the completion coroutine. UpGameData redraws the map at the static index MapID: it
 * clears the active site markers and loads that map's background. It then shows the lock panel or
 * spawns an ExplorePoint per stage, and on its first pass opens the scene window for a status-2
 * stage. Left and Right step MapID and redraw; Refresh refetches stage data and is called by
 * GameStageNew and by MM_UsualScene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MM_Usual : MonoBehaviour {

	public GameObject GO_Parent;
	public GameObject GO_SiteList;
	public GameObject Prefab_ExplorePoint;
	public Button bt_Close;
	public Button bt_Unity;
	public Button bt_Left;
	public Button bt_Right;
	/// <summary>
	/// Shown when the selected map has no entry in Asset.gameStageMaps or its entry has status 5;
	/// site markers are spawned only while it is hidden.
	/// </summary>
	public GameObject GO_LockPanel;
	/// <summary>
	/// Most recent child window opened from here; OnWindowHide hides it along with this one.
	/// MM_UsualScene.ExploreFinish also assigns it.
	/// </summary>
	public GameObject GO_ShowWindow;
	/// <summary>
	/// True only until the first UpGameData pass, which is the only pass that can auto-open a stage
	/// scene.
	/// </summary>
	private bool IsIni;
	/// <summary>
	/// Index into Asset.gameDefineMaps, not a map id; being static, it survives this window being
	/// destroyed and reopened.
	/// </summary>
	public static int MapID = 0;

	/// <summary>
	/// Refetches only the stage list, then redraws through UpGameData.
	/// </summary>
	public void Refresh () {
		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			new UpGameDataControl.OnUpData[] {
				UpGameDataControl.UGD_GameStage
			},
			null,
			0,
			UpGameData
		));
	}

	private void Start () {
		IsIni = true;

		GetComponent<UIWindow> ().onWindowHide = OnWindowHide;
		GetComponent<UIWindow> ().onWindowHided = OnWindowHided;

		bt_Unity.onClick.AddListener (OnUnityClick);
		bt_Close.onClick.AddListener (OnCloseClick);
		bt_Left.onClick.AddListener (OnLeftClick);
		bt_Right.onClick.AddListener (OnRightClick);



		StartCoroutine (
			UpGameDataControl.ugdc.GetData (
			new UpGameDataControl.OnUpData[] {
				(Asset.gameDefineMaps == null || Asset.gameDefineMaps.Length == 0) ? UpGameDataControl.UGD_GameStageMap : null,
				UpGameDataControl.UGD_GameStage
			},
			null,
			0,
			UpGameData
		));

	}

	private void OnUnityClick () {
		GO_ShowWindow = MainMenu.ShowUnity (1);
		GO_ShowWindow.GetComponent<MM_Unity> ().party_type = 1;
	}

	private void OnCloseClick () {
		GO_Parent.GetComponent<UIWindow> ().HideWindow ();
	}

	private void OnLeftClick () {
		// Lower bound is 0, where the click does nothing. GetData gets null in place of an update
		// list and still ends in UpGameData.
		if (MapID > 0) {
			MapID--;
			StartCoroutine (
				UpGameDataControl.ugdc.GetData (
				null,
				null,
				0,
				UpGameData
			));
		}
	}

	private void OnRightClick () {
		// Upper bound is the last index of Asset.gameDefineMaps; with 3 maps, MapID stops at 2.
		if (MapID < Asset.gameDefineMaps.Length - 1) {
			MapID++;
			StartCoroutine (
				UpGameDataControl.ugdc.GetData (
				null,
				null,
				0,
				UpGameData
			));
		}
	}

	private void OnWindowHide () {
		if (GO_ShowWindow != null) {
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
		}
	}

	private void OnWindowHided () {
		Destroy (gameObject);
	}

	private IEnumerator UpGameData (WWWPost.Response response, MsgBox msgBox) {






		// Only active children are destroyed, so inactive ones stay. Destroy is deferred to the
		// end of the frame, so childCount does not change while this loop runs.
		for (int i = 0; i < GO_SiteList.transform.childCount; i++) {
			if (GO_SiteList.transform.GetChild (i).gameObject.activeSelf) {
				Destroy (GO_SiteList.transform.GetChild (i).gameObject);
			}
		}


		if (Asset.gameStageMaps.Length > 0) {
			// The loaded texture is read back from Asset.LoadGameObjectList[0] once this coroutine
			// finishes.
			yield return StartCoroutine (Asset.LoadAssetList ("UsualBackground", null,
				new string[] {
					Asset.gameDefineMaps[MapID].display.background+".png"
				}
			));
			Texture2D t2D = (Texture2D)Asset.LoadGameObjectList [0];
			GO_SiteList.GetComponent<Image> ().sprite = Sprite.Create (t2D, new Rect (0.0f, 0.0f, t2D.width, t2D.height), Vector2.zero);
			yield return new WaitForEndOfFrame ();


			bool IsLockMap = true;
			int MapIndex = -1;
			// Finds this map's entry by id; a map with no entry stays locked and MapIndex stays
			// -1.
			for (int i = 0; i < Asset.gameStageMaps.Length; i++) {
				if (Asset.gameStageMaps[i].map_id == Asset.gameDefineMaps[MapID].id) {
					IsLockMap = false;
					MapIndex = i;

					// An entry with status 5 posts /game/stage/new for the map, without yielding;
					// its reply goes to GameStageNew.
					if (Asset.gameStageMaps[i].status == 5) {
						StartCoroutine (
							UpGameDataControl.ugdc.GetData (
							"/game/stage/new",
							GameStageNew,
							new WWWPost.Request (
								0,
								0,
								0,
								null,
								0,
								0,
								0,
								0,
								0,
								Asset.gameStageMaps[i].map_id
							)
						)
						);
					}

					break;
				}

			}




			// When IsLockMap is true the || short-circuits, so a MapIndex of -1 is never used as
			// an index.
			GO_LockPanel.SetActive (IsLockMap || Asset.gameStageMaps[MapIndex].status == 5);



			if (!IsLockMap && Asset.gameStageMaps [MapIndex].status != 5) {
				// Spawns one marker per stage of this map with nonzero status. Its defined pos is
				// used with y negated, so pos [120, 80] gives anchoredPosition (120, -80); a
				// missing or wrong-length pos falls back to (0, 0).
				for (int i = 0; i < Asset.gameStage.Length; i++) {
					if (Asset.gameStage [i].map_id == Asset.gameDefineMaps [MapID].id && Asset.gameStage [i].status != 0) {
						ExplorePoint ep = Instantiate<GameObject> (Prefab_ExplorePoint).GetComponent<ExplorePoint> ();
						ep.transform.SetParent (GO_SiteList.transform, false);
						ep.GO_Parent = this;
						ep.Ini (Asset.gameStage [i]);
						int[] Pos = Asset.gameDefineStages [Asset.gameStage [i].stage_id].pos;
						if (Pos != null && Pos.Length == 2) {
							ep.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Pos [0], -Pos [1]);
						} else {
							ep.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);
						}
						ep.gameObject.SetActive (true);
					}
				}
			}

		} else {
			GO_SiteList.GetComponent<Image> ().sprite = null;
		}




		// On the first redraw only, the first stage with status 2 opens its scene window. IsBOSS
		// is set when that stage definition's type is 2.
		if (IsIni) {
			IsIni = false;
			for (int i = 0; i < Asset.gameStage.Length; i++) {
				if (Asset.gameStage[i].status == 2) {
					GO_ShowWindow = MainMenu.ShowUsualScene ();
					GO_ShowWindow.GetComponent<MM_UsualScene> ().Ini (Asset.gameStage [i]);
					GO_ShowWindow.GetComponent<MM_UsualScene> ().GO_Parent = this;
					GO_ShowWindow.GetComponent<MM_UsualScene> ().IsBOSS = (Asset.gameDefineStages[Asset.gameStage[i].stage_id].type == 2);
					break;
				}
			}
		}

		// The message box handed in by GetData is hidden only after the redraw has finished.
		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
	}

	/// <summary>
	/// Plays the returned event story, if any, over the current map's background, then redraws
	/// through Refresh.
	/// </summary>
	private IEnumerator GameStageNew (WWWPost.Response response, MsgBox msgBox) {
		if (response.event_result.run_event != null) {
			StoryStage.OtherBackground = Asset.gameDefineMaps[MapID].display.background;
			StageControl.CreateStage (response.event_result.run_event.story, response.event_result.run_event.units);
		}

		yield return new WaitForEndOfFrame ();
		msgBox.Hide ();
		Refresh ();
	}

}
