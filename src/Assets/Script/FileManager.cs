/*
 * Holds one downloaded asset bundle in the static wwwLoad. StartLoadModelAssetBundle must run as a
 * coroutine to completion before LoadString or LoadAssetsSound read from it. A new load replaces
 * the earlier bundle for all later reads.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Live2D模型包加载
/// </summary>
public static class FileManager
{
    /// <summary>
    /// 模型包下载
    /// </summary>
    public static WWW wwwLoad;

    /// <summary>
    /// 载入模型包
    /// </summary>
    public static IEnumerator StartLoadModelAssetBundle(string url, int version)
    {
        wwwLoad = WWW.LoadFromCacheOrDownload(url, version);
        yield return wwwLoad;
    }

    /// <summary>
    /// 读取模型包内的文本（路径不区分大小写）
    /// </summary>
    public static string LoadString(string assetPath)
    {
        return wwwLoad.assetBundle.LoadAsset<TextAsset>(assetPath).text;
    }

    /// <summary>
    /// 读取模型包内的声音，名称可带或不带扩展名，不存在时返回null
    /// </summary>
    public static AudioClip LoadAssetsSound(string name)
    {
        return wwwLoad.assetBundle.LoadAsset<AudioClip>(name);
    }
}
