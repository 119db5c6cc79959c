/*
 * Shows one party of the kind picked by party_type, lets the user step through the parties with
 * the left and right buttons, totals the members' stats, and edits members or dissolves the party
 * through server posts. Every change ends by running UpGameData through
 * UpGameDataControl.ugdc.GetData, which rebuilds gameUnit from Asset.gameParty for the current
 * UnityID, loads portraits and rewrites the texts. The click handlers then index into that
 * gameUnit array. The static UnityID and UnitySelectID hold the shown party and the clicked slot,
 * and the ChangeParty posts read them. OK and Close report through onSelectUnity and hide the
 * window, and the hidden window destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Live2D;

public class MM_Unity : MonoBehaviour
{
	/// <summary>
	/// isClose is true with -1 when the window is closed, and false with the one-based party number
	/// when it is confirmed.
	/// </summary>
	public delegate void OnSelectUnity(bool isClose,int UnityID);
	public OnSelectUnity onSelectUnity;

	/// <summary>
	/// 1 reads Asset.gameParty.normal and any other value reads build; it also picks the
	/// select-window mode strings and is sent in every ChangeParty post.
	/// </summary>
	public int party_type = 0;

	public GameObject GO_Lock;
	public GameObject GO_UnityList;
	public Sprite[] CharacterBackground;
	public Image[] Portrait;
	public Text tx_HP;
	public Text tx_ATKP;
	public Text tx_MEATKP;
	public Text tx_DEFP;
	public Text tx_MEDEFP;
	public Text tx_SPD;
	public Text tx_BuildP;
	public Text tx_SkillName;
	public Text tx_UnityName;
	public Button bt_Left;
	public Button bt_Right;
	public Button bt_Skill;
	public Button bt_OK;
	public Button bt_Close;
	public Button bt_Dissolve;
	/// <summary>
	/// Zero-based index into the party array of the current type.
	/// </summary>
	public static int UnityID;
	/// <summary>
	/// Sibling index of the last clicked slot, or -1 before any click.
	/// </summary>
	public static int UnitySelectID;
	int MaxPartyNumber;

	/// <summary>
	/// One entry per Portrait slot, null for an empty slot, and null itself until the first
	/// UpGameData runs.
	/// </summary>
	GameUnit[] gameUnit;
	/// <summary>
	/// Slot whose child-1 sub-window is open, or -1 when none is.
	/// </summary>
	int ClickIndex = 0;
	GameObject GO_ShowWindow;

	/// <summary>
	/// True only when party.status is 1; it gates slot editing and dissolving.
	/// </summary>
	bool partyStatus;

	public void Refresh()
	{
		StartCoroutine (UpGameDataControl.ugdc.GetData (new UpGameDataControl.OnUpData[]{ UpGameDataControl.UGD_GameParty }, null, 0, UpGameData));
	}

	void Start()
	{
		UnityID = 0;
		UnitySelectID = -1;
		MaxPartyNumber = 0;
		ClickIndex = -1;

		this.transform.GetComponent<UIWindow>().onWindowHide = OnWindowHide;
		this.transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

		bt_Left.onClick.AddListener(OnLeftButtonClick);
		bt_Right.onClick.AddListener(OnRightButtonClick);
		bt_Skill.onClick.AddListener(OnSkillClick);
		bt_OK.onClick.AddListener(OnOKClick);
		bt_Close.onClick.AddListener(OnCloseClick);
		bt_Dissolve.onClick.AddListener(OnDissolveClick);

		// GO_UnityList needs at least Portrait.Length children in slot order, each with an
		// ObjectData whose bt_Button holds the detail, replace and leave buttons at indices 0, 1
		// and 2.
		for (int i = 0; i < Portrait.Length; i++)
		{
			EventTriggerListener.Get(GO_UnityList.transform.GetChild(i).gameObject).onClick = OnCharacterButtonClick;
			EventTriggerListener.Get(GO_UnityList.transform.GetChild(i).GetComponent<ObjectData>().bt_Button [0].gameObject).onClick = OnCharacterDetailClick;
			EventTriggerListener.Get(GO_UnityList.transform.GetChild(i).GetComponent<ObjectData>().bt_Button [1].gameObject).onClick = OnCharacterReplaceClick;
			EventTriggerListener.Get(GO_UnityList.transform.GetChild(i).GetComponent<ObjectData>().bt_Button [2].gameObject).onClick = OnCharacterLeaveClick;
		}

		StartCoroutine (UpGameDataControl.ugdc.GetData (new UpGameDataControl.OnUpData[]{ UpGameDataControl.UGD_GameParty }, null, 0, UpGameData));
	}

	void OnCharacterButtonClick(GameObject GO)
	{
		if(!partyStatus)
		{
			MsgBox.CreateMsgBox("该队伍正在进行工作，暂时不能指定队员");
		}
		else
		{
			// The slot index comes from sibling order, so the children of GO_UnityList must line
			// up with gameUnit and Portrait.
			UnitySelectID = GO.transform.GetSiblingIndex ();

			if (gameUnit [UnitySelectID] != null)
			{
				// The leader in slot 0 can only leave once every other slot is empty; for example,
				// with a member in slot 2 the leave button on slot 0 is disabled.
				if (UnitySelectID == 0)
				{
					bool IsOther = false;
					for (int i = 1; i < gameUnit.Length; i++)
					{
						if (gameUnit [i] != null)
						{
							IsOther = true;
							break;
						}
					}

					if (IsOther)
					{
						GO_UnityList.transform.GetChild (0).GetComponent<ObjectData> ().bt_Button [2].interactable = false;
					}
					else
					{
						GO_UnityList.transform.GetChild (0).GetComponent<ObjectData> ().bt_Button [2].interactable = true;
					}
				}

				for (int i = 0; i < Portrait.Length; i++)
				{
					GO_UnityList.transform.GetChild (i).GetChild (1).GetComponent<UIWindow> ().ShowWindow ("SelectIndex",GO.GetComponent<ObjectData>().Int[0]);
				}

				// A second click on the same slot hides its sub-window and clears ClickIndex, so
				// slot clicks toggle.
				if (ClickIndex == UnitySelectID)
				{
					GO.transform.GetChild (1).GetComponent<UIWindow> ().HideWindow ();
					ClickIndex = -1;
					return;
				}
				else
				{
					ClickIndex = UnitySelectID;
				}
			}
			else 
			{
				// An empty slot other than slot 0 can't be filled while there is no leader.
				if (UnitySelectID != 0 && gameUnit [0] == null)
				{ 
					MsgBox.CreateMsgBox("请先设置队长！");
					return;
				}
				else
				{
					if (ClickIndex != -1)
					{
						GO_UnityList.transform.GetChild (ClickIndex).GetChild (1).GetComponent<UIWindow> ().HideWindow ();
					}
					ClickIndex = -1;
					// Opens the picker in add mode, and its callback reloads this view.
					GO_ShowWindow = MainMenu.ShowUnitySelectCharacter (1, party_type == 1 ? "UnityNormalAdd" : "UnityBuildAdd");
					GO_ShowWindow.GetComponent<MM_UnitySelectCharacter> ().onSelectCharacter = OnSelectCharacterEnd;
				}
			}
		}
	}

	void OnCharacterDetailClick(GameObject GO)
	{
		GO_ShowWindow = MainMenu.ShowCharacterDetail ();
		// Relies on UnitySelectID from the last slot click to pick the unit.
		GO_ShowWindow.GetComponent<MM_CharacterDetail> ().Ini (gameUnit[UnitySelectID]);
		GO_ShowWindow.GetComponent<MM_CharacterDetail> ().U_Parent = this;
	}

	void OnCharacterReplaceClick(GameObject GO)
	{
		GO_ShowWindow = MainMenu.ShowUnitySelectCharacter (1, party_type == 1 ? "UnityNormalReplace" : "UnityBuildReplace");
		GO_ShowWindow.GetComponent<MM_UnitySelectCharacter> ().onSelectCharacter = OnSelectCharacterEnd;
	}

	void OnCharacterLeaveClick(GameObject GO)
	{
		// The leader's leave button is turned off while others remain, so this check stops the
		// removal.
		if (GO.GetComponent<Button> ().interactable)
		{
			// Sends the party type, the party index and the slot index, with zeros in the other
			// fields.
			StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/party/change", Leave, new WWWPost.ChangeParty(party_type, UnityID, UnitySelectID, 0, 0, 0)));
		}
	}

	IEnumerator Leave(WWWPost.Response response,MsgBox msgBox)
	{
		// Merges the returned unit and party into the Asset caches before OnSelectCharacterEnd
		// rebuilds the view from them.
		GameUnit.UpdateUnit(Asset.gameUnit,response.unit);
		GameParty.UpdateParty(Asset.gameParty,response.party,party_type);

		yield return new WaitForEndOfFrame ();

		OnSelectCharacterEnd ();

		msgBox.Hide ();
	}
//End Leave

	IEnumerator Empty(WWWPost.Response response, MsgBox msgBox)
	{
		// Dissolving returns effect_units rather than unit, and those are merged the same way.
		GameUnit.UpdateUnit(Asset.gameUnit,response.effect_units);
		GameParty.UpdateParty(Asset.gameParty,response.party,party_type);

		yield return new WaitForEndOfFrame ();

		msgBox.Hide ();

		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
	}

	/// <summary>
	/// Shared end step: closes every slot sub-window, clears ClickIndex and rebuilds from the
	/// cached data without asking for an update.
	/// </summary>
	void OnSelectCharacterEnd()
	{
		for (int i = 0; i < Portrait.Length; i++)
		{
			GO_UnityList.transform.GetChild (i).GetChild (1).GetComponent<UIWindow> ().HideWindow ();
		}

		ClickIndex = -1;

		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
	}

	/// <summary>
	/// Wraps backwards; with MaxPartyNumber 3, index 0 goes to 2. With 0 parties the index stays as
	/// it is.
	/// </summary>
	void OnLeftButtonClick()
	{
		Debug.Log (MaxPartyNumber);
		if(UnityID > 0)
		{
			UnityID -= 1;
		}
		else if (MaxPartyNumber > 0)
		{
			UnityID = MaxPartyNumber - 1;
		}
		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
	}

	/// <summary>
	/// Wraps forwards; with MaxPartyNumber 3, index 2 goes to 0.
	/// </summary>
	void OnRightButtonClick()
	{
		Debug.Log (MaxPartyNumber);
		if(UnityID < MaxPartyNumber - 1)
		{
			UnityID += 1;
		}
		else
		{
			UnityID = 0;
		}
		StartCoroutine (UpGameDataControl.ugdc.GetData (null, null, 0, UpGameData));
	}

	void OnSkillClick()
	{
		if (gameUnit != null && gameUnit [0] != null)
		{
			// The skill text is looked up by the leader's unit_id minus one.
			MsgBox.CreateMsgBox (Asset.objectText.GetSkillText(gameUnit[0].unit_id - 1));
		}
	}

	void OnOKClick()
	{
		if (gameUnit == null)
		{
			return;
		}
		if(gameUnit[0] == null)
		{
			MsgBox.CreateMsgBox ("该队伍并未指派队长");
			return;
		}

		if (onSelectUnity != null)
		{
			// Passes the one-based party number.
			onSelectUnity (false,UnityID + 1);
		}
		this.GetComponent<UIWindow> ().HideWindow ();
	}

	void OnCloseClick()
	{
		if (onSelectUnity != null)
		{
			onSelectUnity (true,-1);
		}
		this.GetComponent<UIWindow> ().HideWindow ();
	}

	void OnDissolveClick()
	{
		if(partyStatus)
		{
			StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/party/empty", Empty, new WWWPost.ChangeParty (party_type, UnityID, 0, 0, 0, 0)));
		}
		else
		{
			MsgBox.CreateMsgBox("队伍在工作中");
		}
	}

	/// <summary>
	/// Hiding this window also hides any child window opened from it.
	/// </summary>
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

	IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
	{
		int hp = 0;
		int atkp = 0;
		int meatkp = 0;
		int defp = 0;
		int medefp = 0;
		int spd = 0;
		int buildp = 0;

		// Recounted on every rebuild, so the left and right bounds follow the latest party data.
		MaxPartyNumber = party_type == 1 ? Asset.gameParty.normal.Length : Asset.gameParty.build.Length;

		Debug.Log (MaxPartyNumber);

		Party party = party_type == 1 ? Asset.gameParty.normal[UnityID] : Asset.gameParty.build[UnityID];

		partyStatus = party.status == 1;

		// Empty slots keep null names. A name is the zero-padded unit_id plus "y" when evo_step is
		// 0; for example, unit 7 unevolved gives "Unity/007y.png".
		string[] bufferUnitID = new string[Portrait.Length];

		gameUnit = new GameUnit[Portrait.Length];
	
		// Fills only as many slots as party.units has, and this index is also used into gameUnit.
		for (int i = 0; i < party.units.Length; i++)
		{
			Debug.Log ("party.units[i]: " + party.units [i]);
			if (party.units [i] != 0)
			{
				Debug.Log (party.units [i]);
				gameUnit [i] = GameUnit.GetUnit (Asset.gameUnit, party.units [i]);
				bufferUnitID [i] = "Unity/" + gameUnit [i].unit_id.ToString ("000") + (gameUnit [i].evo_step == 0 ? "y" : string.Empty) + ".png";
			}
			else
			{
				gameUnit [i] = null;
			}
		}

		System.Collections.Generic.List<UnityEngine.Object> unitList = new System.Collections.Generic.List<UnityEngine.Object> ();
		// Waits for the textures; unitList is read below by slot index, so it has to line up with
		// bufferUnitID.
		yield return StartCoroutine (Asset.LoadAssetList ("Character", unitList, bufferUnitID));

		Debug.Log (unitList.Count);
		for (int i = 0; i < Portrait.Length; i++)
		{
			if (gameUnit [i] == null)
			{
				// An empty slot gets background 0 and its portrait is hidden.
				GO_UnityList.transform.GetChild (i).GetComponent<Image> ().sprite = CharacterBackground [0];
				Portrait [i].enabled = false;
			}
			else
			{
				// element indexes CharacterBackground directly.
				GO_UnityList.transform.GetChild (i).GetComponent<Image> ().sprite = CharacterBackground [gameUnit[i].element];

				Texture2D T2D = (Texture2D)unitList [i];
				Portrait [i].sprite = Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero);
				Portrait [i].enabled = true;

				hp += gameUnit[i].hp;
				// atkp goes to the physical total for atk_type 1 and to the magic total for
				// atk_type 2; units with atkp 30 of type 1 and 20 of type 2 give 30 and 20.
				atkp += gameUnit[i].atk_type == 1 ? gameUnit[i].atkp : 0;
				meatkp += gameUnit[i].atk_type == 2 ? gameUnit[i].atkp : 0;
				defp += gameUnit[i].defp;
				medefp += gameUnit[i].mdefp;
				spd += gameUnit[i].spd;
				buildp += gameUnit[i].buildp;
			}
		}

		// The lock overlay shows only for status 2, while any status other than 1 already blocks
		// editing through partyStatus.
		GO_Lock.SetActive (party.status == 2);

		if (gameUnit [0] == null)
		{
			tx_SkillName.text = string.Empty;
		}
		else
		{
			tx_SkillName.text = Asset.objectText.GetSkillName (gameUnit [0].unit_id - 1);
		}

		tx_HP.text = hp.ToString ();
		tx_ATKP.text = atkp.ToString ();
		tx_MEATKP.text = meatkp.ToString ();
		tx_DEFP.text = defp.ToString ();
		tx_MEDEFP.text = medefp.ToString ();
		tx_SPD.text = spd.ToString ();
		tx_BuildP.text = buildp.ToString ();

		tx_UnityName.text = "队伍 " + (UnityID + 1).ToString ();

		// Hidden only after all the texts are set.
		msgBox.Hide ();
	}
//End UpGameData
}
