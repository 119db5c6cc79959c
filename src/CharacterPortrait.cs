/*
 * A character entry in a selection list whose click does what WindowType names: open the character
 * detail, make the unit the kanban, put it into a party slot, or toggle it for the drill ground.
 * The server requests go through UpGameDataControl.ugdc.GetData with a callback coroutine that
 * updates Asset data, waits a frame, hides the message box and then hides the parent window.
 * ParentObject must carry MM_UnitySelectCharacter and UIWindow for the cases that use them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 角色头像（选择角色窗口中的一项）
/// </summary>
public class CharacterPortrait : MonoBehaviour, IPointerClickHandler
{
	public GameUnit gameUnit;
	public GameObject ParentObject;
	public string WindowType;
	public Text tx_Level;
	public Text tx_Tx_Sort;
	public Image im_Portrait;
	public Image im_Level;
	public Image im_Attribute;
	public Image im_Background;
	public Sprite Background_Normal;
	public Sprite Background_Select;

	/// <summary>
	/// Set on click and read again in ChangeParty: 1 for normal parties, 2 for build parties.
	/// </summary>
	int PartyType;

	public void OnPointerClick(PointerEventData eventData)
	{
		switch (WindowType)
		{
			case "Character":
				GameObject GO = MainMenu.ShowCharacterDetail ();
				GO.GetComponent<MM_CharacterDetail> ().Parent = ParentObject.GetComponent<MM_UnitySelectCharacter> ();
				GO.GetComponent<MM_CharacterDetail> ().CP_Parent = this;
				GO.GetComponent<MM_CharacterDetail> ().Ini (gameUnit);
				ParentObject.GetComponent<MM_UnitySelectCharacter> ().GO_ShowWindow = GO;
				break;
			case "Appoint":
				StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/unit/kanban", SetKanban, new WWWPost.ChangeParty (0, 0, 0, gameUnit.player_unit_id)));
				break;
			case "UnityNormalAdd":
			case "UnityNormalReplace":
			case "UnityBuildAdd":
			case "UnityBuildReplace":
				// "UnityBuildReplace" gives 2. Add and Replace send the same request; the slot
				// comes from MM_Unity.UnityID and UnitySelectID.
				PartyType = WindowType.StartsWith ("UnityNormal") ? 1 : 2;
				StartCoroutine (UpGameDataControl.ugdc.GetData ("/game/party/change", ChangeParty, new WWWPost.ChangeParty (PartyType, MM_Unity.UnityID, MM_Unity.UnitySelectID, gameUnit.player_unit_id)));
				break;
			case "DrillGround":
				// Toggles the unit while keeping the shared SelectCount within MaxSelectCount; at
				// the limit, selecting another only shows a message.
				if (gameUnit.FJ_IsSelect)
				{
					gameUnit.FJ_IsSelect = false;
					im_Background.sprite = Background_Normal;
					MM_UnitySelectCharacter.SelectCount -= 1;
				}
				else if (MM_UnitySelectCharacter.SelectCount < MM_UnitySelectCharacter.MaxSelectCount)
				{
					gameUnit.FJ_IsSelect = true;
					im_Background.sprite = Background_Select;
					MM_UnitySelectCharacter.SelectCount += 1;
				}
				else
				{
					MsgBox.CreateMsgBox ("最多只能选择" + MM_UnitySelectCharacter.MaxSelectCount + "位角色");
				}
				break;
		}
	}

	IEnumerator SetKanban(WWWPost.Response response, MsgBox msgBox)
	{
		Asset.gamePlayerData.kanban = response.kanban;
		// The key is unit_id padded to three digits, plus "y" when evo_step is 0; the float cast
		// avoids integer division, so friendly 30 of 60 gives 0.5 and "h".
		MainMenu.mainMenu.SetAppoint (Asset.gamePlayerData.kanban.unit_id.ToString ("000") + (Asset.gamePlayerData.kanban.evo_step == 0 ? "y" : string.Empty),
			(float)Asset.gamePlayerData.kanban.friendly / Asset.gamePlayerData.kanban.friendly_max >= 0.5f ? "h" : string.Empty);

		yield return new WaitForEndOfFrame ();

		msgBox.Hide ();
		ParentObject.GetComponent<UIWindow> ().HideWindow ();
	}

	IEnumerator ChangeParty(WWWPost.Response response, MsgBox msgBox)
	{
		GameUnit.UpdateUnit (Asset.gameUnit, response.unit);
		GameParty.UpdateParty (Asset.gameParty, response.party, PartyType);

		yield return new WaitForEndOfFrame ();

		msgBox.Hide ();
		MM_UnitySelectCharacter selectCharacter = ParentObject.GetComponent<MM_UnitySelectCharacter> ();
		if (selectCharacter.onSelectCharacter != null)
		{
			selectCharacter.onSelectCharacter ();
		}
		selectCharacter.GetComponent<UIWindow> ().HideWindow ();
	}
}
