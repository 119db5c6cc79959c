/*
 * Friend window: Search and Apply only show a fixed message box. The first time the window is
 * shown, it opens the friend list. Hiding the window destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_Friend : MonoBehaviour {
	public Button bt_Friend, bt_Search, bt_Apply;
	private GameObject GO_FriendList;

	private bool IsShow;

	// Use this for initialization
	void Start () {
		bt_Friend.onClick.AddListener (OnFriendClick);
		bt_Search.onClick.AddListener (OnSearchClick);
		bt_Apply.onClick.AddListener (OnApplyClick);

		transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
		transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
	}

	private void OnFriendClick() {
	}

	private void OnSearchClick() {
		MsgBox.CreateMsgBox ("暂未开放");
	}

	private void OnApplyClick() {
		MsgBox.CreateMsgBox ("暂未开放");
	}

	/// <summary>
	/// IsShow ensures MainMenu.ShowFriendList runs only on the first show, even if the window is
	/// shown again.
	/// </summary>
	private void OnWindowShowed() {
		if (!IsShow) {
			IsShow = true;
			GO_FriendList = MainMenu.ShowFriendList(0);
		}
	}

	private void OnWindowHided() {
		Destroy (this.gameObject);
	}
}
