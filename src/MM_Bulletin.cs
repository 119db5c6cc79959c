/*
 * Shows the game notices in a scrolling list. Start asks UpGameDataControl to refresh notice data.
 * The callback then creates one Bulletin per entry in Asset.gameNotice, sizes the list and hides
 * the message box. The object destroys itself once its window has finished hiding.
 */
using System.Collections;
using UnityEngine;

public class MM_Bulletin : MonoBehaviour
{
	public GameObject GO_NoticeList;

	public GameObject Prefab_Notice;

	private void Start()
	{
		base.transform.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
		base.StartCoroutine(UpGameDataControl.ugdc.GetData(new UpGameDataControl.OnUpData[]
		{
			UpGameDataControl.UGD_GameNotice
		}, null, 0, this.UpGameData));
	}

	private IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
	{
		int i = 0;
		while (i < Asset.gameNotice.Length)
		{
			Bulletin bulletin = UnityEngine.Object.Instantiate<GameObject>(this.Prefab_Notice).GetComponent<Bulletin>();
			bulletin.transform.SetParent(this.GO_NoticeList.transform, false);
			bulletin.gameNotice = Asset.gameNotice[i];
			bulletin.Ini();
			i++;
		}
		// Each notice adds 125 units of height, with a minimum of 375. For example, 5 notices give
		// 625 and 2 notices give 375.
		this.GO_NoticeList.GetComponent<RectTransform>().sizeDelta = new Vector2(870f, (Asset.gameNotice.Length >= 3) ? (125 * Asset.gameNotice.Length) : 375);
		this.GO_NoticeList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
