/*
 * Shows a loading overlay with rotating tips: Show creates it from a resource prefab, and its
 * coroutine finishes only once the window reports it is shown. Hide hides it so that its hide
 * callback destroys it. The static IsShow flag links the static calls to the instance callbacks,
 * and loadScene keeps only the most recently created overlay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载中提示
/// </summary>
public class LoadScene : MonoBehaviour
{
    /// <summary>
    /// 提示文本
    /// </summary>
    public Text tx_Tips;

    /// <summary>
    /// 是否开启
    /// </summary>
    public static bool IsShow;

    /// <summary>
    /// 提示间隔时间
    /// </summary>
    public int CutTime = 10;

    /// <summary>
    /// 相应间隔时间
    /// </summary>
    private int cutTime;

    /// <summary>
    /// 随机数
    /// </summary>
    private System.Random rnd = new System.Random(AI.GetRandomNumber());

    /// <summary>
    /// 加载提示
    /// </summary>
    private static GameObject loadScene;

    public static IEnumerator Show()
    {
        loadScene = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Tool/LoadScene") as GameObject);
        loadScene.SetActive(true);
        // Start resets IsShow to false and only OnWindowShowed sets it true, so a caller waiting
        // on this coroutine resumes after the window reports it is shown.
        while (!IsShow)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 提供其他程序路径关闭加载提示
    /// </summary>
    public static void Hide()
    {
        if (loadScene == null)
        {
            return;
        }
        IsShow = false;
        loadScene.GetComponent<UIWindow>().HideWindow();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {
        IsShow = false;
        transform.GetComponent<UIWindow>().onWindowShowed = OnWindowShowed;
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;
        transform.SetParent(GameObject.Find("TopPanel").transform, false);
        transform.GetComponent<UIWindow>().ShowWindow();
        UpGameDataControl.AddTimer(OnTimer);
        // Picks a random tip from Asset.objectText, so the text table must be loaded before this
        // overlay is created.
        StartCoroutine(ShowText(Asset.objectText.Tips[rnd.Next(Asset.objectText.Tips.Length)]));
    }

    /// <summary>
    /// 显示文本
    /// </summary>
    private IEnumerator ShowText(string text)
    {
        tx_Tips.text = string.Empty;
        foreach (char c in text)
        {
            // Appends one character every 0.01 seconds, so a 50-character tip takes about half a
            // second to type out.
            tx_Tips.text += c;
            yield return new WaitForSeconds(0.01F);
        }
    }

    /// <summary>
    /// 播放计时器
    /// </summary>
    private void OnTimer()
    {
        cutTime++;
        // With CutTime 10, every tenth timer call resets the counter and starts typing a new
        // random tip.
        if (cutTime >= CutTime)
        {
            cutTime = 0;
            StartCoroutine(ShowText(Asset.objectText.Tips[rnd.Next(Asset.objectText.Tips.Length)]));
        }
    }

    /// <summary>
    /// 显示之后
    /// </summary>
    private void OnWindowShowed()
    {
        IsShow = true;
    }

    /// <summary>
    /// 隐藏之后
    /// </summary>
    private void OnWindowHided()
    {
        Destroy(gameObject);
    }
}
