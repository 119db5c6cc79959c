/*
 * Shows one mail and claims its attachment: Ini fills the texts from gameMail, and the receive
 * button posts the mail id to the server. On reply the player data is updated, the parent list is
 * told through DeleteMail, the message box hides and this entry is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 邮件
/// </summary>
public class EMail : MonoBehaviour
{
	public GameMail gameMail;

	public MM_EMail parent;

	public Text tx_Name;

	public Text tx_Content;

	public Text tx_Time;

	public Text tx_Item;

	public Button bt_Receive;

	private void Start()
	{
		this.bt_Receive.onClick.AddListener(this.OnReceiveClick);
	}

	public void Ini()
	{
		this.tx_Name.text = this.gameMail.name;
		this.tx_Content.text = this.gameMail.content;
		this.tx_Time.text = Asset.UnixTimestampToDateTime(this.gameMail.time).ToString("yyyy-MM-dd HH:mm");
		string item = string.Empty;
		// The index passed to GetCurrency is the position here (0 gold, 1 soul, 2 jade); amounts
		// of 0 or less are left out.
		int[] currency = new int[] { this.gameMail.gold, this.gameMail.soul, this.gameMail.jade };
		for (int i = 0; i < currency.Length; i++)
		{
			if (currency[i] > 0)
			{
				item += Asset.objectText.GetCurrency(i) + "×" + currency[i] + " ";
			}
		}
		if (this.gameMail.have_item != 0)
		{
			item += Asset.objectText.GetItemName(this.gameMail.item_id) + "×" + this.gameMail.item_count;
		}
		// Trim drops the trailing space left when there is no item.
		this.tx_Item.text = item.Trim();
	}

	private void OnReceiveClick()
	{
		base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/mail/receive", this.Receive, new WWWPost.SetMail(WWWPost.player_id, WWWPost.client_id, WWWPost.auth_key, WWWPost.access_token, this.gameMail.mail_id), null, false, null));
	}

	private IEnumerator Receive(WWWPost.Response response, MsgBox msgBox)
	{
		MainMenu.mainMenu.UpdateGamePlayerData(response.player);
		this.parent.DeleteMail();
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
