/*
 * Keeps a character-selection window open alongside this window. The first time this window
 * finishes showing, it opens one through MainMenu.ShowUnitySelectCharacter and points it back
 * here. Hiding this window also hides that child, and then the object destroys itself.
 */
using UnityEngine;

public class MM_Character : MonoBehaviour
{
	private GameObject GO_ShowWindow;

	private bool IsShow;

	private bool IsDestroy;

	private void Start()
	{
		base.GetComponent<UIWindow>().onWindowShowed = this.OnWindowShowed;
		base.GetComponent<UIWindow>().onWindowHide = this.OnWindowHide;
		base.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
	}

	private void OnWindowShowed()
	{
		Debug.Log(this.IsShow);
		// IsDestroy stops a late show callback from opening a child after hiding has begun.
		if (!this.IsShow && !this.IsDestroy)
		{
			this.IsShow = true;
			this.GO_ShowWindow = MainMenu.ShowUnitySelectCharacter(1, "Character");
			this.GO_ShowWindow.GetComponent<MM_UnitySelectCharacter>().GO_Parent = base.gameObject;
		}
	}

	private void OnWindowHide()
	{
		this.IsDestroy = true;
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
