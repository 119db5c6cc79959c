using System;
using UnityEngine;
using UnityEngine.Events;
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
		((UnityEvent)this.bt_Buy.onClick).AddListener(new UnityAction(this.OnBuyClick));
		((UnityEvent)this.bt_Cancel.onClick).AddListener(new UnityAction(this.OnCancelClick));
		base.transform.GetComponent<UIWindow>().onWindowHided = new UIWindow.OnWindowHided(this.OnWindowHided);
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
