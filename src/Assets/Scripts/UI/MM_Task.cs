/*
 * A task window that only destroys itself once it has been hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class MM_Task : MonoBehaviour
{

    void Start()
    {
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

}
