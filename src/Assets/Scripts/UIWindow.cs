/*
 * Shows and hides a popup window by setting the Animator bool IsShow, and controls whether the
 * window takes input through a CanvasGroup's blocksRaycasts. Each change can fire an optional
 * delegate callback. The show and hide calls set the animator first and then fire onWindowShow or
 * onWindowHide. The close button fires onClose before the window hides. The Animator and
 * CanvasGroup are looked up on the same GameObject at each call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIWindow : MonoBehaviour {

	/// <summary>
	/// Optional. When assigned, Start hooks its click to OnCloseClick, so a button assigned after
	/// Start has run is never hooked.
	/// </summary>
	public Button bt_Close;
	/// <summary>
	/// 窗口弹起前，调用执行的方法。
	/// </summary>
	public OnWindowShow onWindowShow;
	public OnWindowShowed onWindowShowed;
	/// <summary>
	/// 窗口降下前，调用执行的方法。
	/// </summary>
	public OnWindowHide onWindowHide;
	public OnWindowHided onWindowHided;
	public OnEnable onEnable;
	public OnDisable onDisable;
	public OnClose onClose;

	// Use this for initialization
	void Start () {
		if (bt_Close != null) {
			bt_Close.onClick.AddListener (OnCloseClick);
		}
	}

	/// <summary>
	/// Runs onClose while IsShow is still true, then hides through HideWindow, which also fires
	/// onWindowHide.
	/// </summary>
	private void OnCloseClick (){
		if (onClose != null) {
			onClose ();
		}
		HideWindow ();
	}

	/// <summary>
	/// Reports the IsShow flag last set by ShowWindow or HideWindow, not whether any animation has
	/// finished.
	/// </summary>
	public bool IsShow(){
		return transform.GetComponent<Animator> ().GetBool ("IsShow");
	}

	public void ShowWindow (){
		transform.GetComponent<Animator> ().SetBool ("IsShow", true);
		if (onWindowShow != null) {
			onWindowShow ();
		}
	}

	/// <summary>
	/// Sets the named integer before IsShow, so both values are on the Animator before onWindowShow
	/// runs.
	/// </summary>
	public void ShowWindow(string VarName, int VarInteger){
		transform.GetComponent<Animator> ().SetInteger (VarName, VarInteger);
		transform.GetComponent<Animator> ().SetBool ("IsShow", true);
		if (onWindowShow != null) {
			onWindowShow ();
		}
	}

	public void HideWindow(){
		transform.GetComponent<Animator> ().SetBool ("IsShow", false);
		if (onWindowHide != null) {
			onWindowHide ();
		}
	}

	/// <summary>
	/// Same order as the ShowWindow overload: the integer first, then IsShow false, then
	/// onWindowHide.
	/// </summary>
	public void HideWindow(string VarName, int VarInteger){
		transform.GetComponent<Animator> ().SetInteger (VarName, VarInteger);
		transform.GetComponent<Animator> ().SetBool ("IsShow", false);
		if (onWindowHide != null) {
			onWindowHide ();
		}
	}

	private void WindowShowedEvent (){
		if (onWindowShowed != null) {
			onWindowShowed ();
		}
	}

	private void WindowHidedEvent(){
		if (onWindowHided != null) {
			onWindowHided ();
		}
	}

	public bool WindowEnable{
		get{
			return transform.GetComponent<CanvasGroup> ().blocksRaycasts;
		}
		// Fires onEnable or onDisable before blocksRaycasts changes, so a handler that reads
		// WindowEnable still sees the old value. With false and no onDisable, only the flag
		// changes.
		set{
			if (value) {
				if (onEnable != null) {
					onEnable ();
				}
			} else if (onDisable != null) {
				onDisable ();
			}
			transform.GetComponent<CanvasGroup> ().blocksRaycasts = value;
		}
	}

	public delegate void OnWindowShow ();
	public delegate void OnWindowShowed ();
	public delegate void OnWindowHide ();
	public delegate void OnWindowHided ();
	public delegate void OnEnable ();
	public delegate void OnDisable ();
	public delegate void OnClose ();
}
