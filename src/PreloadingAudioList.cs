/*
 * Holds preloaded clips under case-ignoring names: Add replaces a clip of the same name, and the
 * indexer gives null rather than throwing for an unknown name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 预加载声音列表（名称不区分大小写）
/// </summary>
public class PreloadingAudioList
{
    Dictionary<string, AudioClip> audioList = new Dictionary<string, AudioClip>(System.StringComparer.OrdinalIgnoreCase);

    public AudioClip this[string name]
    {
        get
        {
            AudioClip clip;
            audioList.TryGetValue(name, out clip);
            return clip;
        }
    }

    public void Add(string name, AudioClip clip)
    {
        audioList[name] = clip;
    }

    public void Clear()
    {
        audioList.Clear();
    }
}
