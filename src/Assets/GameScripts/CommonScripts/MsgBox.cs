/*
 * Creates and shows a modal message prefab loaded from Resources. It has three layouts, chosen by
 * the integer passed to UIWindow.ShowWindow under the key "MsgBoxType": text only (0), a single OK
 * button (1), or OK and Cancel (2). Callers use CreateMsgBox or CreateBUGMsgBox, or call
 * NewMsgBox, then a Show method, and optionally set onMsgBoxClose. With IsDelay set, the first
 * Show call starts a one-second coroutine, and the window appears only if Hide has not cleared
 * IsDelay by then. Closing by OK, Cancel or Hide runs onMsgBoxClose at most once, and the UIWindow
 * hide callback destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MsgBox : MonoBehaviour
{
    /// <summary>
    /// Receives the button that closed the box; Hide reports MsgBoxType.Cancel.
    /// </summary>
    public delegate void OnMsgBoxClose(MsgBoxType msgBoxType);
    /// <summary>
    /// Set to null after its first call, so a handler runs once even if OK, Cancel and Hide all
    /// happen.
    /// </summary>
    public OnMsgBoxClose onMsgBoxClose;

    public Text tx_Message;
    public Button bt_OK;
    public Button bt_Cancel;
    /// <summary>
    /// Set by CreateBUGMsgBox; pressing OK on such a box quits the application.
    /// </summary>
    private bool IsBUG = false;

    /// <summary>
    /// Every Show method sets this before the delay starts, so DelayShow uses the layout of the
    /// latest call.
    /// </summary>
    int type;//0-text only,1-OK,2-OK-Cancel
    //============================
    public bool IsDelay = false;
    /// <summary>
    /// True once DelayShow has started. A later Show call on a delayed box then updates the text
    /// without starting a second coroutine.
    /// </summary>
    public bool IsDelayBegin = false;

    /// <summary>
    /// Returns the box without showing it, so the caller can attach onMsgBoxClose around the Show
    /// call.
    /// </summary>
    public static MsgBox NewMsgBox(bool isDelay)
    {
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        MsgBox.IsDelay = isDelay;
        return MsgBox;
    }
    
    public static void CreateMsgBox(string Text)
    {
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        MsgBox.Show(Text);
    }

    public static void CreateBUGMsgBox(string Text)
    {
        MsgBox MsgBox = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        MsgBox.IsBUG = true;
        MsgBox.Show(Text);
    }

    public void OnTimer()
    {
    }

    /// <summary>
    /// If Hide runs during the one-second wait, it resets IsDelay to false and the window is never
    /// shown. An operation that ends within a second therefore leaves no visible box.
    /// </summary>
    public IEnumerator DelayShow()
    {
        IsDelayBegin = true;
        yield return new WaitForSeconds(1);
        if (IsDelay)
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType", type);
        }
    }

    public void ShowOnlyText(string Text)
    {
        tx_Message.text = Text;
        tx_Message.alignment = TextAnchor.MiddleCenter;
        type = 0;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        // For a delayed box whose coroutine is already running, the window is redrawn only if it
        // is already visible; otherwise DelayShow shows it when the wait ends.
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType", 0);
        }
    }
    //============================
    public void ShowOnlyText(string Text, TextAnchor textAnchor)
    {
        tx_Message.text = Text;
        tx_Message.alignment = textAnchor;
        type = 0;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType",0);
        }
    }
    //============================
    public void Show(string Text)
    {
        tx_Message.text = Text;
        tx_Message.alignment = TextAnchor.MiddleCenter;
        type = 1;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType", 1);
        }
    }
    //============================
    public void Show(string Text, TextAnchor textAnchor)
    {
        tx_Message.text = Text;
        tx_Message.alignment = textAnchor;
        type = 1;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType", 1);
        }
    }
    //============================
    public void ShowOKCancel(string Text)
    {
        tx_Message.text = Text;
        tx_Message.alignment = TextAnchor.MiddleCenter;
        type = 2;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType", 2);
        }
    }
    //============================
    public void ShowOKCancel(string Text, TextAnchor textAnchor)
    {
        tx_Message.text = Text;
        tx_Message.alignment = textAnchor;
        type = 2;
        if (IsDelay && !IsDelayBegin)
        {
            StartCoroutine(DelayShow());
            return;
        }
        if (!IsDelay || GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().ShowWindow("MsgBoxType",2);
        }
    }

    /// <summary>
    /// Reports Cancel to any pending handler. If the window is visible it is hidden; if it was
    /// never shown, as during the delay, onWindowHided is called directly so the object is still
    /// destroyed.
    /// </summary>
    public void Hide()
    {
        IsDelay = false;
        IsDelayBegin = false;
        if(onMsgBoxClose!=null)
        {
            onMsgBoxClose(MsgBoxType.Cancel);
            onMsgBoxClose=null;
        }
        if (GetComponent<UIWindow>().IsShow())
        {
            transform.GetComponent<UIWindow>().HideWindow();
        }
        else if(GetComponent<UIWindow>().onWindowHided!=null)
        {
            GetComponent<UIWindow>().onWindowHided();
        }
    }

    void Start()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
        // GameObject.Find needs an active object named TopPanel in the scene. Passing false keeps
        // the prefab's local layout under the new parent.
        transform.SetParent(GameObject.Find("TopPanel").transform, false);
    }

    /// <summary>
    /// Hiding starts before the handler runs, so the handler may open another box. Destruction
    /// follows when UIWindow reports that the hide has finished.
    /// </summary>
    void OnOKClick()
    {
        transform.GetComponent<UIWindow>().HideWindow();
        if(onMsgBoxClose!=null)
        {
            onMsgBoxClose(MsgBoxType.OK);
            onMsgBoxClose=null;
        }
        if (IsBUG)
        {
            Application.Quit();
        }
    }

    void OnCancelClick()
    {
        transform.GetComponent<UIWindow>().HideWindow();
        if(onMsgBoxClose!=null)
        {
            onMsgBoxClose(MsgBoxType.Cancel);
            onMsgBoxClose=null;
        }
    }

    /// <summary>
    /// Runs after HideWindow completes, or directly from Hide, so each box is used only once.
    /// </summary>
    void OnWindowHided()
    {
        Destroy(gameObject);
    }
}
