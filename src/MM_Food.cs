/*
 * Builds a list of game items for one category picked by ItemType, where each row is a copy of
 * Prefab_Item whose Food component gets its item and an icon sprite. Start wires both close
 * buttons, places the label and requests item data. The request calls UpGameData, which fills the
 * list, sizes it and hides the loading box. Closing hides this window, or GO_Parent's window if
 * that is set. When this window is hidden, its hide callback destroys this object. OnSelectEnd
 * passes an item id on to onSelectItemEnd if a handler is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MM_Food : MonoBehaviour {
	public OnSelectItemEnd onSelectItemEnd;
	public Button bt_Close, bt_Back;
	public RectTransform GO_Label;
	public GameObject GO_Parent, GO_ItemList;
	public GameObject Prefab_Item;

	/// <summary>
	/// ItemType must be set before Start runs, because both Start and UpGameData branch on it. The
	/// values 1, 2, 3 and 5 choose the food, gift, bait and debris lists. Any other value gives an
	/// empty list and leaves the label where it is.
	/// </summary>
	[HideInInspector] public int ItemType;

	public delegate void OnSelectItemEnd(int itemID);

	// Use this for initialization
	void Start () {
		bt_Close.onClick.AddListener(OnCloseClick);
		bt_Back.onClick.AddListener(OnCloseClick);

		transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

		// Moves the label to a fixed spot for each category; there is no default case, so other
		// types keep the label's current position.
		switch (ItemType) {
		case 1:
			GO_Label.anchoredPosition = new Vector2 (159.7f, -253.1f);
			break;
		case 2:
			GO_Label.anchoredPosition = new Vector2 (-180.4f, -253.1f);
			break;
		case 3:
			GO_Label.anchoredPosition = new Vector2 (-9.7f, -253.1f);
			break;
		case 5:
			GO_Label.anchoredPosition = new Vector2 (329.89f, -253.1f);
			break;
		}

		// UpGameData is passed as the response handler, so the list is built only after the data
		// request finishes.
		StartCoroutine (UpGameDataControl.ugdc.GetData(null, UpGameDataControl.UGD_GameItem, ItemType, UpGameData));
	}

	public void OnSelectEnd(int itemID) {
		if (onSelectItemEnd != null)
			onSelectItemEnd (itemID);
	}

	/// <summary>
	/// When GO_Parent is set, that window is hidden instead of this one, so this window's own hide
	/// callback is not fired by this call.
	/// </summary>
	private void OnCloseClick() {
		if (GO_Parent == null)
			GetComponent<UIWindow> ().HideWindow ();
		else
			GO_Parent.GetComponent<UIWindow> ().HideWindow ();
	}

	private void OnWindowHided() {
		Destroy (this.gameObject);
	}

	private IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox) {
		GameItem[] gameItems;
		switch (ItemType) {
		case 1: gameItems = Asset.gameFoodItem; break;
		case 2: gameItems = Asset.gameGiftItem; break;
		case 3: gameItems = Asset.gameBaitItem; break;
		case 5: gameItems = Asset.gameDebrisItem; break;
		default: gameItems = new GameItem[0]; break;
		}

		// BufferLoadAssetBegin and BufferLoadAssetEnd wrap the whole loop, so every icon loads
		// within the one "Icon" buffer session.
		yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Icon"));
		for (int i = 0; i < gameItems.Length; i++) {
			Food item = Instantiate (Prefab_Item).GetComponent<Food> ();
			item.transform.SetParent (GO_ItemList.transform, false);
			item.GO_Parent = this.gameObject;
			item.gameItem = gameItems [i];
			yield return StartCoroutine (Asset.BufferLoadAssetList (null, gameItems [i].item_id.ToString () + ".png"));
			// The load was given a null list, so the texture is read from the last entry of the
			// shared Asset.BufferLoadGameObjectList, which is the icon just loaded.
			Texture2D T2D = (Texture2D)Asset.BufferLoadGameObjectList [Asset.BufferLoadGameObjectList.Count - 1];
			item.Ini (Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero));
			item.gameObject.SetActive (true);
		}
		Asset.BufferLoadAssetEnd ();

		// Gives 63 units of height per row, with a floor of 315 (five rows). For example, 8 items
		// give 504 and 3 items give 315. Resetting the anchored position then scrolls back to the
		// top.
		GO_ItemList.GetComponent<RectTransform>().sizeDelta = new Vector2 (869, gameItems.Length >= 5 ? 63 * gameItems.Length : 315);
		GO_ItemList.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0, 0);

		msgBox.Hide ();
	}
}
