/*
 * Polls every frame for the Escape and Home keys and calls whichever handler another script
 * assigned to that key; a key with no handler does nothing.
 */
using UnityEngine;

/// <summary>
/// 手机按键：返回键（Escape）与Home键
/// </summary>
public class AndroidKey : MonoBehaviour
{
    public delegate void OnReturn();
    public delegate void OnHome();
    public OnReturn onReturn;
    public OnHome onHome;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && onReturn != null)
        {
            onReturn();
        }
        if (Input.GetKeyDown(KeyCode.Home) && onHome != null)
        {
            onHome();
        }
    }
}
