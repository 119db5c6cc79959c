/*
 * Wires the buy and cancel buttons of a purchase window. Cancel hides the window, and the object
 * destroys itself once the hide has finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MM_BuyBlueprint : MonoBehaviour
{
	public Text tx_Money;

	public Text tx_Jade;

	public Button bt_Buy;

	public Button bt_Cancel;

	public GameObject BlueprintList;

	private void Start()
	{
		this.bt_Buy.onClick.AddListener(this.OnBuyClick);
		this.bt_Cancel.onClick.AddListener(this.OnCancelClick);
		base.transform.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
	}

	private void OnBuyClick()
	{
	}

	private void OnCancelClick()
	{
		base.transform.GetComponent<UIWindow>().HideWindow();
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
