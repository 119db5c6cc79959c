/*
 * An explore menu window. It opens an MM_Usual child window when it first finishes showing and
 * reopens it when the usual button is clicked. The four time-limited buttons just show a message
 * box. Hiding the window marks it as being destroyed and hides the child, and the object destroys
 * itself once the hide finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_Explore : MonoBehaviour
{
	public Button bt_Usual;

	public Button bt_TimeLimit1;

	public Button bt_TimeLimit2;

	public Button bt_TimeLimit3;

	public Button bt_TimeLimit4;

	private GameObject GO_ShowWindow;

	private bool IsShow;

	private bool IsDestroy;

	private void Start()
	{
		this.bt_Usual.onClick.AddListener(this.OnUsualClick);
		this.bt_TimeLimit1.onClick.AddListener(this.OnTimeLimitClick);
		this.bt_TimeLimit2.onClick.AddListener(this.OnTimeLimitClick);
		this.bt_TimeLimit3.onClick.AddListener(this.OnTimeLimitClick);
		this.bt_TimeLimit4.onClick.AddListener(this.OnTimeLimitClick);
		base.transform.GetComponent<UIWindow>().onWindowHide = this.OnWindowHide;
		base.transform.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
		base.transform.GetComponent<UIWindow>().onWindowShowed = this.OnWindowShowed;
	}

	private void OnUsualClick()
	{
		// If a child is already open, a click hides it and opens a fresh one, so only one child is
		// tracked at a time.
		if (this.GO_ShowWindow == null)
		{
			this.GO_ShowWindow = MainMenu.ShowUsual();
			this.GO_ShowWindow.GetComponent<MM_Usual>().GO_Parent = base.gameObject;
		}
		else
		{
			this.GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
			this.GO_ShowWindow = MainMenu.ShowUsual();
			this.GO_ShowWindow.GetComponent<MM_Usual>().GO_Parent = base.gameObject;
		}
	}

	private void OnTimeLimitClick()
	{
		MsgBox.CreateMsgBox("暂未开放");
	}

	private void OnWindowShowed()
	{
		// Opens the child only on the first show, and never after hiding has started.
		if (!this.IsShow && !this.IsDestroy)
		{
			this.IsShow = true;
			this.GO_ShowWindow = MainMenu.ShowUsual();
			this.GO_ShowWindow.GetComponent<MM_Usual>().GO_Parent = base.gameObject;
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
