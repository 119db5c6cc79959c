/*
 * A cost confirmation box: Ini fills in two amounts and marks one image in each of two groups. OK
 * reports false and Cancel reports true through onNeedMsgBoxClose, and the box then hides and
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_NeedMsgBox : MonoBehaviour
{

    public delegate void OnNeedMsgBoxClose(bool isCancel);
    public OnNeedMsgBoxClose onNeedMsgBoxClose;

    public Text tx_Money, tx_Population;
    public Button bt_OK, bt_Cancel;


    public GameObject N_1, N_2;

    void Start()
    {
        bt_OK.onClick.AddListener(OnOKClick);
        bt_Cancel.onClick.AddListener(OnCancelClick);

        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    /// <summary>
    /// n_1 and n_2 are child indices into N_1 and N_2, and only the image at each index is enabled.
    /// </summary>
    public void Ini(string value1, string value2, int n_1, int n_2)
    {
        tx_Money.text = value1;
        tx_Population.text = value2;

        N_1.transform.GetChild(n_1).GetComponent<Image>().enabled = true;
        N_2.transform.GetChild(n_2).GetComponent<Image>().enabled = true;
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The callback runs before hiding, so the caller acts while the box is still on screen.
    /// </summary>
    void OnOKClick()//确定
    {
        if (onNeedMsgBoxClose != null)
        {
            onNeedMsgBoxClose(false);
        }

        transform.GetComponent<UIWindow>().HideWindow();
    }

    void OnCancelClick()//取消
    {
        if (onNeedMsgBoxClose != null)
        {
            onNeedMsgBoxClose(true);
        }

        transform.GetComponent<UIWindow>().HideWindow();
    }

}
