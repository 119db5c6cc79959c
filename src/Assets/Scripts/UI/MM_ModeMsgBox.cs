/*
 * Shows a modal choice box that turns the selected toggle into a number of hours and hands it to
 * the caller through onModeMsgBoxClose, then hides and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_ModeMsgBox : MonoBehaviour
{

    public delegate void OnModeMsgBoxClose(bool isCancel, int SelectID);
    public OnModeMsgBoxClose onModeMsgBoxClose;

    public Button bt_OK, bt_Cancel;

    public GameObject toggleGroup;
    /// <summary>
    /// Toggle child index maps to hours, so the third toggle (index 2) yields 3.
    /// </summary>
    int[] ReturnHours = { 0, 1, 3, 12, 48 };

    void Start()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);

        GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    /// <summary>
    /// The first toggle that is on wins; when none is on, Hours stays 0. The callback gets false as
    /// isCancel.
    /// </summary>
    void OnOKClick()
    {
        int Hours = 0;
        for (int i = 0; i < toggleGroup.transform.childCount; i++)
        {
            if (toggleGroup.transform.GetChild(i).GetComponent<Toggle>().isOn)
            {
                Hours = ReturnHours[i];
                break;
            }
        }
        if (onModeMsgBoxClose != null)
        {
            onModeMsgBoxClose(false, Hours);
        }

        transform.GetComponent<UIWindow>().HideWindow();
    }

    void OnCancelClick()
    {
        if (onModeMsgBoxClose != null)
        {
            onModeMsgBoxClose(true,0);
        }

        transform.GetComponent<UIWindow>().HideWindow();
    }

    /// <summary>
    /// Destroying only after the hide finishes lets the hide run before the object is removed.
    /// </summary>
    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

}
