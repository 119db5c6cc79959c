/*
 * Lists the player's units as portrait cards for picking, sorted by a static sortType that
 * outlasts each window and filtered by WindowType. UpGameData destroys the active cards, loads
 * portrait, level and attribute textures through the Asset buffer, then creates a card from
 * Prefab_Character for each unit that passes the filter. In "DrillGround" mode the units in
 * training_units start selected, and OK gathers the player_unit_id of each active selected card
 * for onDrillGroundInput. Closing hides GO_Parent when it is set, otherwise this window, and the
 * hidden window destroys itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MM_UnitySelectCharacter : MonoBehaviour
{
	public delegate void OnDrillGroundInput(int[] InputID);
	public delegate void OnSelectCharacter();
	public OnSelectCharacter onSelectCharacter;
	public OnDrillGroundInput onDrillGroundInput;

	public GameObject GO_Parent;
	public GameObject Prefab_Character;
	public GameObject CharacterList;
	public GameObject SortPanel;
	public Button bt_OK;
	public Button bt_Close;
	public Button bt_Sort;
	public Button[] bt_SortType;
	public int SelectButtonIndex;
	public string WindowType;
	public GameObject GO_ShowWindow;
	/// <summary>
	/// player_unit_ids already training; read only in DrillGround mode, where it must not be null.
	/// </summary>
	public int[] training_units;

	public static int MaxSelectCount;
	/// <summary>
	/// Reset and counted again on every rebuild, and shared by all instances.
	/// </summary>
	public static int SelectCount;

	/// <summary>
	/// Static, so the chosen order carries over to the next window.
	/// </summary>
	static Asset.SortType sortType;

	void Start()
	{
		this.transform.GetComponent<UIWindow>().onWindowHide = OnWindowHide;
		this.transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

		bt_Close.onClick.AddListener (OnCloseClick);
		bt_Sort.onClick.AddListener (OnSortClick);
		bt_OK.onClick.AddListener (OnOKClick);

		for (int i = 0; i < bt_SortType.Length; i++)
		{
			EventTriggerListener.Get (bt_SortType[i].gameObject).onClick = OnSortTypeClick;
		}

		StartCoroutine (UpGameDataControl.ugdc.GetData (new UpGameDataControl.OnUpData[]{UpGameDataControl.UGD_GameUnit}, null, 0, UpGameData));

		// The label casts sortType to SortTypeText, so the two enums need matching numbering.
		bt_Sort.transform.GetChild (0).GetComponent<Text> ().text = ((Asset.SortTypeText)sortType).ToString ();
	}

	/// <summary>
	/// With IsBuffer true, rebuilds from the cached Asset data without asking for a unit update.
	/// </summary>
	public void Refresh(bool IsBuffer = false)
	{
		if (IsBuffer)
		{
			StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
		}
		else
		{
			StartCoroutine (UpGameDataControl.ugdc.GetData (new UpGameDataControl.OnUpData[]{UpGameDataControl.UGD_GameUnit}, null, 0, UpGameData));
		}
	}


	void OnOKClick()
	{
		if (WindowType == "DrillGround")
		{
			List<int> SelectID = new List<int> ();

			for (int i = 0; i < CharacterList.transform.childCount; i++)
			{
				CharacterPortrait cp = CharacterList.transform.GetChild (i).GetComponent<CharacterPortrait> ();
				// Inactive children are skipped both here and in the destroy loop.
				if (cp.gameObject.activeSelf && cp.gameUnit.FJ_IsSelect)
				{
					SelectID.Add (cp.gameUnit.player_unit_id);
				}
			}

			if (onDrillGroundInput != null)
			{
				onDrillGroundInput (SelectID.ToArray ());
			}
		}
		// Every OK path closes the window, whatever the mode.
		OnCloseClick ();
	}

	void OnSortClick()
	{
		SortPanel.GetComponent<Animator> ().SetBool ("IsShow",!SortPanel.GetComponent<Animator>().GetBool("IsShow"));
	}

	void OnSortTypeClick(GameObject GO)
	{
		bt_Sort.transform.GetChild (0).GetComponent<Text> ().text = ((Asset.SortTypeText)GO.transform.GetSiblingIndex ()).ToString();
		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
		// The sort type number is the clicked button's sibling index.
		sortType = (Asset.SortType)GO.transform.GetSiblingIndex ();
		SortPanel.GetComponent<Animator> ().SetBool ("IsShow",false);
	}

	void OnCloseClick()
	{
		Debug.Log ("CloseClick");
		if (GO_Parent == null)
		{
			this.GetComponent<UIWindow> ().HideWindow ();
		}
		else
		{
			GO_Parent.GetComponent<UIWindow> ().HideWindow ();
		}
	}

	void OnWindowHide()
	{
		if (GO_ShowWindow != null)
		{
			GO_ShowWindow.GetComponent<UIWindow> ().HideWindow ();
		}
	}

	void OnWindowHided()
	{
		Destroy (this.gameObject);
	}

	IEnumerator UpGameData(WWWPost.Response response,MsgBox msgBox)
	{
		for (int i = 0; i < CharacterList.transform.childCount; i++)
		{
			if (CharacterList.transform.GetChild (i).gameObject.activeSelf)
			{
				Destroy (CharacterList.transform.GetChild (i).gameObject);
			}
		}

		// Destroy takes effect later in the frame, so this wait lets the old cards go before new
		// ones are added.
		yield return new WaitForEndOfFrame ();

		// An empty error string means the load succeeded.
		if (UpGameDataControl.WWWLoadError == string.Empty)
		{
			GameUnit[] gameUnit = Asset.SortUnit (Asset.gameUnit,sortType);
			int showCharacterNumber = 0;
			if (gameUnit.Length > 0)
			{
				List<UnityEngine.Object> portraitList = new List<UnityEngine.Object> ();
				List<UnityEngine.Object> levelList = new List<UnityEngine.Object> ();
				List<UnityEngine.Object> attributeList = new List<UnityEngine.Object> ();

				yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Portrait"));

				string[] loadPortrait = new string[gameUnit.Length];

				for (int i = 0; i < gameUnit.Length; i++)
				{
					// The same name pattern as the party view, without a folder prefix.
					loadPortrait [i] = gameUnit [i].unit_id.ToString ("000") + (gameUnit [i].evo_step == 0 ? "y" : string.Empty) + ".png";
				}

				// portraitList is read by unit position i, so it follows gameUnit's sorted order.
				yield return StartCoroutine (Asset.BufferLoadAssetList (portraitList, loadPortrait));
				Debug.Log (portraitList.Count);

				// Read by star minus one, so star must be 1 to 6; the attribute list below is read
				// by element minus one, 1 to 5.
				yield return StartCoroutine (Asset.BufferLoadAssetList (levelList, new string[]{ "Level_1.png", "Level_2.png", "Level_3.png", "Level_4.png", "Level_5.png", "Level_6.png" }));

				yield return StartCoroutine (Asset.BufferLoadAssetList (attributeList, new string[]{ "Attribute_fire.png", "Attribute_wind.png", "Attribute_water.png", "Attribute_light.png", "Attribute_dark.png" }));

				Asset.BufferLoadAssetEnd ();

				SelectCount = 0;

				for (int i = 0; i < gameUnit.Length; i++)
				{
					bool IsInDrillGround = false;
					if (WindowType == "DrillGround")
					{
						for (int j = 0; j < training_units.Length; j++)
						{
							if (gameUnit [i].player_unit_id == training_units [j])
							{
								IsInDrillGround = true;
								break;
							}
						}
					}
					// Character and Appoint list every unit; other modes list status 1 units plus,
					// in DrillGround, training units. DrillGround also needs level below
					// max_level, so a training unit at max level is hidden.
					if (IsInDrillGround || WindowType == "Character" || WindowType == "Appoint" || gameUnit [i].status == 1)
					{
						if (WindowType != "DrillGround" || gameUnit [i].level < gameUnit [i].max_level)
						{
							showCharacterNumber += 1;
							CharacterPortrait cportrait = Instantiate (Prefab_Character).GetComponent<CharacterPortrait> ();
							cportrait.transform.SetParent (CharacterList.transform, false);
							cportrait.ParentObject = this.gameObject;
							cportrait.WindowType = WindowType;
							cportrait.gameUnit = gameUnit [i];
							cportrait.tx_Level.text = gameUnit [i].level.ToString ();
			
							Texture2D T2D = (Texture2D)portraitList [i];
							cportrait.im_Portrait.sprite = Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero);

							T2D = (Texture2D)levelList [gameUnit [i].star - 1];
							cportrait.im_Level.sprite = Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero);

							T2D = (Texture2D)attributeList [gameUnit [i].element - 1];
							cportrait.im_Attribute.sprite = Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero);

							if (sortType == Asset.SortType.Friendly)
							{
								cportrait.tx_Tx_Sort.text = gameUnit [i].friendly.ToString ();
							}
							else
							{
								cportrait.tx_Tx_Sort.text = string.Empty;
							}

							if (IsInDrillGround)
							{
								// Marks the unit selected so OK collects it even if the user never
								// touches it.
								gameUnit [i].FJ_IsSelect = true;
								cportrait.im_Background.sprite = cportrait.Background_Select;
								SelectCount += 1;
							}

							cportrait.gameObject.SetActive (true);
						}
					}
				}
			}

			// Width is 174 per column of two cards, at least 870 for five columns; 13 cards give 7
			// columns and 1218, and 8 cards give 870.
			CharacterList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Mathf.CeilToInt (showCharacterNumber / 2f) >= 5 ? 174 * Mathf.CeilToInt (showCharacterNumber / 2f) : 870, 353);

			// Scrolls back to the start after the rebuild.
			CharacterList.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);

			msgBox.Hide ();
		}
		else
		{
			// On a load error the message is shown, and closing it returns to the main menu.
			msgBox.Show (UpGameDataControl.WWWLoadError);
			msgBox.onMsgBoxClose = MainMenu.OnIniMainMenu;
		}
	}
//End UpGameData
}
