/*
 * Lists the player's mail. Start requests mail data. UpGameData then builds one EMail per entry in
 * Asset.gameMail, gives each one a back-reference to this window, sizes the list and hides the
 * message box. The object destroys itself when its window finishes hiding.
 */
using System.Collections;
using UnityEngine;

public class MM_EMail : MonoBehaviour
{
	public GameObject GO_EMailList;

	public GameObject Prefab_Email;

	/// <summary>
	/// Starts at the number of mails loaded; DeleteMail lowers it by one.
	/// </summary>
	public int MailCount;

	private void Start()
	{
		base.transform.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
		base.StartCoroutine(UpGameDataControl.ugdc.GetData(new UpGameDataControl.OnUpData[]
		{
			UpGameDataControl.UGD_GameMail
		}, null, 0, this.UpGameData));
	}

	public void DeleteMail()
	{
		this.MailCount--;
	}

	private IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
	{
		this.MailCount = Asset.gameMail.Length;
		int i = 0;
		while (i < Asset.gameMail.Length)
		{
			EMail email = UnityEngine.Object.Instantiate<GameObject>(this.Prefab_Email).GetComponent<EMail>();
			email.transform.SetParent(this.GO_EMailList.transform, false);
			email.gameMail = Asset.gameMail[i];
			email.parent = this;
			email.Ini();
			i++;
		}
		// Height is 125 per mail with a minimum of 375, so 4 mails give 500. It is set only here,
		// so later DeleteMail calls do not resize the list.
		this.GO_EMailList.GetComponent<RectTransform>().sizeDelta = new Vector2(870f, (this.MailCount >= 3) ? (125 * this.MailCount) : 375);
		this.GO_EMailList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
