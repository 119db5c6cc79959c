/*
 * Drives one task row: the title and text properties pass through to their Text labels, and
 * IsAccomplish shows the done marker and enables the prize button together. Clicking the text
 * opens a message box, and clicking the prize when done shows a notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class Task : MonoBehaviour {

    public Text Tx_TaskTitle;
    public Text Tx_TaskText;
    public GameObject GO_IsAccomplish;
    public Button Bt_TaskText;
    public Button Bt_Prize;

    public string TaskTitle {
        set { Tx_TaskTitle.text = value; }
        get { return Tx_TaskTitle.text; }
    }
    public string TaskText {
        set { Tx_TaskText.text = value; }
        get { return Tx_TaskText.text; }
    }
    public bool IsAccomplish {
        set {
            GO_IsAccomplish.SetActive(value);
            Bt_Prize.interactable = value;
        }
        // The state is read from the marker alone, not from the button.
        get { return GO_IsAccomplish.activeSelf; }
    }
    
    void Start() {
        Bt_TaskText.onClick.AddListener(OnTaskTextClick);
        Bt_Prize.onClick.AddListener(OnPrizeClick);
    }
    void OnTaskTextClick() {
        MsgBox msg = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
        msg.Show("大师兄！老妖怪被妖怪抓走了！\n大师兄！二师兄说的对啊！\n\n小妖怪交给你照顾了！");
    }
    void OnPrizeClick() {
        if (IsAccomplish) {
            MsgBox msg = Instantiate(Resources.Load("Tool/MsgBox") as GameObject).GetComponent<MsgBox>();
            // Clearing the state hides the marker and disables the button, so the prize is claimed
            // once.
            IsAccomplish = false;
            msg.Show("已收取奖励");
        }
    }
}
