/*
 * Destroys its own object when its UIWindow reports that it has been hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_FriendList : MonoBehaviour {
	// Use this for initialization
	void Start () {
		transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
	}

	private void OnWindowHided() {
		Destroy (this.gameObject);
	}
}
