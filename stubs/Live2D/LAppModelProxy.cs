// Stand-in for the Live2D sample framework's LAppModelProxy and LAppModel (the game's modified copies): Load reads the
// model file through FileManager and keeps its motions' sounds; the model records expression and motion and plays a
// motion's preloaded sound on the proxy's AudioSource. Nothing is drawn.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class LAppModelProxy : MonoBehaviour
{
    public string path;
    public LAppModel model { get; private set; }

    /// <summary>Loads the model file at path; throws when it is missing or not a model file.</summary>
    public void Load()
    {
        model = new LAppModel(this, FileManager.LoadString(path));
    }
}

public class LAppModel
{
    public PreloadingAudioList preloadingAudioList = new PreloadingAudioList();
    public string Expression;
    public string Motion;
    public int MotionIndex = -1;
    readonly LAppModelProxy proxy;
    readonly Dictionary<string, List<string>> motionSounds = new Dictionary<string, List<string>>();

    public LAppModel(LAppModelProxy proxy, string modelJson)
    {
        this.proxy = proxy;
        using JsonDocument doc = JsonDocument.Parse(modelJson);
        if (doc.RootElement.TryGetProperty("motions", out JsonElement motions))
            foreach (JsonProperty group in motions.EnumerateObject())
            {
                List<string> sounds = motionSounds[group.Name] = new List<string>();
                foreach (JsonElement motion in group.Value.EnumerateArray())
                    sounds.Add(motion.TryGetProperty("sound", out JsonElement sound) ? sound.GetString() : null);
            }
    }

    public void SetExpression(string name) { Expression = name; }

    public void PreloadingAudio(string motion, int index)
    {
        if (motionSounds.TryGetValue(motion, out List<string> sounds) && index < sounds.Count && sounds[index] != null)
            preloadingAudioList.Add(motion + "_" + index, FileManager.LoadAssetsSound(Path.GetDirectoryName(proxy.path) + "/" + sounds[index]));
    }

    public void StartPreloadingAudio()
    {
        foreach (KeyValuePair<string, List<string>> group in motionSounds)
            for (int i = 0; i < group.Value.Count; i++)
                PreloadingAudio(group.Key, i);
    }

    public void StartMotion(string motion, int index, int priority)
    {
        Motion = motion;
        MotionIndex = index;
        AudioClip clip = preloadingAudioList[motion + "_" + index];
        if (clip != null)
        {
            AudioSource audio = proxy.GetComponent<AudioSource>();
            audio.clip = clip;
            audio.Play();
        }
    }

    public void InitMotion()
    {
        Motion = null;
        MotionIndex = -1;
    }
}
