/*
 * Fills a blueprint window with one button per entry in Asset.gameBlueprintItem once item data has
 * been fetched. Its lifetime follows UIWindow callbacks. Start registers the hide callbacks and
 * starts the fetch, and UpGameData builds the buttons and sizes the list. Hiding the window first
 * closes any child window held in GO_ShowWindow, and when the hide finishes the object destroys
 * itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MM_BuildBlueprint : MonoBehaviour
{
	public delegate void OnSelectBlueprintEnd(GameItem gameItem);

	public MM_BuildBlueprint.OnSelectBlueprintEnd onSelectBlueprintEnd;

	public Button bt_Close;

	public GameObject GO_Parent;

	public GameObject BuildBlueprintList;

	public GameObject Prefab_Blueprint;

	public int SelectButtonIndex;

	public GameObject GO_ShowWindow;

	private void Start()
	{
		// Minus one means no blueprint button is selected yet.
		this.SelectButtonIndex = -1;
		this.bt_Close.onClick.AddListener(this.OnCloseClick);
		base.GetComponent<UIWindow>().onWindowHide = this.OnWindowHide;
		base.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
		base.StartCoroutine(UpGameDataControl.ugdc.GetData(null, UpGameDataControl.UGD_GameItem, 4, this.UpGameData));
	}

	private IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
	{
		int i = 0;
		while (i < Asset.gameBlueprintItem.Length)
		{
			BlueprintButton BB = UnityEngine.Object.Instantiate<GameObject>(this.Prefab_Blueprint).GetComponent<BlueprintButton>();
			BB.transform.SetParent(this.BuildBlueprintList.transform, false);
			// Each button gets this window's object as its parent.
			BB.GO_Parent = base.gameObject;
			BB.gameItem = Asset.gameBlueprintItem[i];
			BB.tx_BlueprintName.text = Asset.objectText.GetItemName(BB.gameItem.item_id);
			BB.gameObject.SetActive(true);
			i++;
		}
		// Buttons are counted in pairs. For example, 11 blueprints give ceil(5.5) = 6 pairs, so
		// the width is 6 × 174 = 1044. Seven blueprints give 4 pairs, which is below 5, so the
		// width stays at 870. The height is always 353.
		this.BuildBlueprintList.GetComponent<RectTransform>().sizeDelta = new Vector2((Mathf.CeilToInt(Asset.gameBlueprintItem.Length / 2f) >= 5) ? (174 * Mathf.CeilToInt(Asset.gameBlueprintItem.Length / 2f)) : 870, 353f);
		this.BuildBlueprintList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
	}

	private void OnCloseClick()
	{
		// When a parent window is set, closing hides that parent instead of this window.
		if (this.GO_Parent == null)
		{
			base.GetComponent<UIWindow>().HideWindow();
		}
		else
		{
			this.GO_Parent.GetComponent<UIWindow>().HideWindow();
		}
	}

	private void OnWindowHide()
	{
		if (this.GO_ShowWindow != null)
		{
			this.GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
		}
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
