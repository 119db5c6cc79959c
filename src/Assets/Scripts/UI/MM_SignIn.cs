/*
 * A sign-in window that hides itself on its back button, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_SignIn : MonoBehaviour
{

    public Button bt_Break;

    void Start()
    {
        bt_Break.onClick.AddListener(OnBreakClick);

        GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    void OnBreakClick()
    {
        GetComponent<UIWindow>().HideWindow();
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

}
