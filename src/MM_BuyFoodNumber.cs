/*
 * Lets the player pick a quantity from 1 to 99 and shows the unit price and total price. All three
 * values live in the UI text fields rather than in fields of this class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MM_BuyFoodNumber : MonoBehaviour
{
	public InputField tx_Number;

	public Text tx_UnitPrice;

	public Text tx_TotalPrice;

	public Button bt_OK;

	public Button bt_Add;

	public Button bt_Minus;

	/// <summary>
	/// Setting the quantity writes the text, then parses it back and multiplies it by UnitPrice.
	/// This means tx_UnitPrice must already hold an integer.
	/// </summary>
	public int Number
	{
		get
		{
			return Convert.ToInt32(this.tx_Number.text);
		}
		set
		{
			this.tx_Number.text = value.ToString();
			this.TotalPrice = this.Number * this.UnitPrice;
		}
	}

	public int UnitPrice
	{
		get
		{
			return Convert.ToInt32(this.tx_UnitPrice.text);
		}
		set
		{
			this.tx_UnitPrice.text = value.ToString();
		}
	}

	private int TotalPrice
	{
		get
		{
			return Convert.ToInt32(this.tx_TotalPrice.text);
		}
		set
		{
			this.tx_TotalPrice.text = value.ToString();
		}
	}

	private void Start()
	{
		this.bt_OK.onClick.AddListener(this.OnOKClick);
		this.bt_Add.onClick.AddListener(this.OnAddClick);
		this.bt_Minus.onClick.AddListener(this.OnMinusClick);
		this.tx_Number.onEndEdit.AddListener(this.OnNumberEndEdit);
		base.transform.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
	}

	private void OnNumberEndEdit(string Text)
	{
		int number;
		// Typed input is clamped to 1..99: "150" becomes 99, "0" becomes 1, and text that does not
		// parse becomes 1.
		this.Number = int.TryParse(Text, out number) ? Math.Min(Math.Max(number, 1), 99) : 1;
	}

	private void OnOKClick()
	{
		base.transform.GetComponent<UIWindow>().HideWindow();
	}

	private void OnAddClick()
	{
		if (this.Number < 99)
		{
			// The increment goes through the setter, so the total price is recomputed as well.
			this.Number++;
		}
	}

	private void OnMinusClick()
	{
		if (this.Number > 1)
		{
			this.Number--;
		}
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
