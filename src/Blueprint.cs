/*
 * Binds a UI row of image, name, unit price and quantity field, with properties that read and
 * write the text controls. The add and minus buttons are optional and step the quantity within 1
 * to 99.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class Blueprint : MonoBehaviour
{
    public Image im_Item;
    public Text tx_Name;
    public Text tx_UnitPrice;
    public InputField tx_Number;
    public Button bt_Add;
    public Button bt_Minus;
    public Button bt_More;
    /// <summary>名称</summary>
    public string Name
    {
        get
        {
            return tx_Name.text;
        }
        set
        {
            tx_Name.text = value;
        }
    }
    /// <summary>单价</summary>
    public int UnitPrice
    {
        get
        {
            // Throws when the price text is empty or not a number.
            return Convert.ToInt32(tx_UnitPrice.text);
        }
        set
        {
            tx_UnitPrice.text = value.ToString();
        }
    }
    /// <summary>数量</summary>
    public int Number
    {
        get
        {
            int number;
            // Unparsable or empty text yields 0, which Add turns into 1 and Minus leaves at 0.
            int.TryParse(tx_Number.text, out number);
            return number;
        }
        set
        {
            tx_Number.text = value.ToString();
        }
    }

    // Use this for initialization
    void Start()
    {
        if (bt_Add != null)
        {
            bt_Add.onClick.AddListener(OnAddClick);
        }
        if (bt_Minus != null)
        {
            bt_Minus.onClick.AddListener(OnMinusClick);
        }
        if (bt_More != null)
        {
            bt_More.onClick.AddListener(OnMoreClick);
        }
    }
    void OnAddClick()
    {
        if (Number < 99)
        {
            Number++;
        }
    }
    void OnMinusClick()
    {
        if (Number > 1)
        {
            Number--;
        }
    }
    void OnMoreClick()
    {

    }
}
