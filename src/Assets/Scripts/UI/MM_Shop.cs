/*
 * A shop window whose buttons open the warehouse in buy mode or view mode. Showing the window
 * opens buy mode right away, starting to hide it brings the main menu back, and once it is hidden
 * it destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_Shop : MonoBehaviour
{
    public Button bt_Buy, bt_Deposit, bt_SeeWareHouse;

    void Start()
    {
        bt_Buy.onClick.AddListener(OnBuyClick);
        bt_Deposit.onClick.AddListener(OnDepositClick);
        bt_SeeWareHouse.onClick.AddListener(OnSeeWareHouseClick);

        transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
        transform.GetComponent<UIWindow>().onWindowHide = OnWindowHide;
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    void OnBuyClick()//购买
    {
        MainMenu.ShowWareHouse(true);
    }

    void OnDepositClick()//存取
    {

    }

    void OnSeeWareHouseClick()//查看仓库
    {
        MainMenu.ShowWareHouse(false);
    }

    /// <summary>
    /// Buy mode is opened as soon as the shop is shown, the same as pressing the buy button.
    /// </summary>
    void OnWindowShowed()
    {
        OnBuyClick();
    }

    void OnWindowHide()
    {
        MainMenu.Show();
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

}
