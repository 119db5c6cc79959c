/*
 * Building-list panel for the cornucopia. Ini fills the level and yield texts and sets the window
 * state. Use posts a gift request for MM_Build.CornucopiaID. SignIn then updates player data,
 * opens the sign-in window, records it as MM_Build's GO_ShowWindow, and fills its reward slots
 * with icons, counts and claimed markers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MM_MBLW_Cornucopia : BuildListWindow {
	public Text Level;
	public Button Use;
	public Text Yield;

	public int StateID;

	public void Ini(string level, string state, int stateID) {
		Level.text = level;
		Yield.text = state;
		StateID = stateID;
		SetWindowState (StateID);
	}

	public override void Start () {
		base.Start ();
		Use.onClick.AddListener(OnUse);
	}

	private void OnUse() {
		StartCoroutine (UpGameDataControl.ugdc.GetData("/game/building/gift", SignIn, new WWWPost.BuildAccomplish(MM_Build.CornucopiaID, 0)));
	}

	private IEnumerator SignIn(WWWPost.Response response, MsgBox msgBox) {
		MainMenu.mainMenu.UpdateGamePlayerData (response.player);
		GameObject GO = MainMenu.ShowSignIn ();
		// Storing the opened window on MM_Build lets the build screen keep track of the window
		// currently shown.
		transform.parent.GetComponent<BuildListButton> ().Parent.GetComponent<MM_Build> ().GO_ShowWindow = GO;

		yield return StartCoroutine (Asset.BufferLoadAssetBegin ("Icon"));
		// The sign-in window always has 15 slots; slots past gifts.Length are hidden. For example,
		// with 7 gifts and day 3, slots 0–6 are shown, slots 0–2 get the marker, and slots 7–14
		// are hidden.
		for (int i = 0; i < 15; i++) {
			if (i < response.gifts.Length) {
				// A new list for each gift makes oj[0] this gift's texture and not an earlier one.
				System.Collections.Generic.List<Object> oj = new System.Collections.Generic.List<Object> ();
				Texture2D T2D;
				// Type 0 is currency: currency 0, 1 or 2 selects an image, and any other value
				// falls back to money.png. Other types load an asset named by the item id.
				if (response.gifts [i].type == 0) {
					string LoadImage = "money.png";
					switch (response.gifts [i].value.currency) {
					case 0: LoadImage = "money.png"; break;
					case 1: LoadImage = "soul.png"; break;
					case 2: LoadImage = "jade.png"; break;
					}
					yield return StartCoroutine (Asset.BufferLoadAssetList (oj, LoadImage));
					T2D = (Texture2D)oj [0];
				} else {
					yield return StartCoroutine (Asset.BufferLoadAssetList (oj, response.gifts [i].value.item_id.ToString()));
					T2D = (Texture2D)oj [0];
				}
				GO.transform.GetChild (0).GetChild (i).GetComponent<Image>().sprite = Sprite.Create (T2D, new Rect (0, 0, T2D.width, T2D.height), Vector2.zero);
				GO.transform.GetChild (0).GetChild (i).GetChild (1).GetComponent<Text>().text = "×" + response.gifts [i].value.value.ToString ();
				if (i < response.day)
					GO.transform.GetChild (0).GetChild (i).GetChild (2).GetComponent<Image> ().enabled = true;
				GO.transform.GetChild (0).GetChild (i).gameObject.SetActive (true);
			} else {
				GO.transform.GetChild (0).GetChild (i).gameObject.SetActive (false);
			}
		}
		Asset.BufferLoadAssetEnd ();

		msgBox.Hide ();

		// The server message is shown only after the loading box is hidden, and only if the
		// message is non-empty.
		if (response.message != null && response.message != string.Empty)
			MsgBox.CreateMsgBox (response.message);
	}
}
