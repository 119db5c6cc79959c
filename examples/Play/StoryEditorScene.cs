using UnityEngine;
using Headless = UnityEngine.Headless.Player;

/// <summary>
/// The story editor's scene (its own Unity scene): the editor panel, a StoryStage named "StoryStage" for the preview,
/// and the StoryControl that places the characters; it works on the files in Application.dataPath/Story/.
/// </summary>
public static class StoryEditorScene
{
    public static void Register()
    {
        Headless.RegisterScene("StoryEditor", Build);
    }

    public static void Build()
    {
        new GameObject("Main Camera").AddComponent<Camera>().orthographic = true;
        new GameObject("Live2DModelList");

        GameObject control = new GameObject("StoryControl");
        control.SetActive(false);
        StoryControl storyControl = control.AddComponent<StoryControl>();
        storyControl.Live2D_Canvas = Resources.Load("Tool/Live2DCanvas") as GameObject;
        storyControl.Live2D_Panel = Resources.Load("StoryEditor/Live2DPanel") as GameObject;
        control.SetActive(true);

        Transform canvas = new GameObject("Canvas").transform;
        View("StoryStage/StoryStage", "StoryStage", canvas);
        View("StoryEditor/StoryEdit", "StoryEdit", canvas);
    }

    static void View(string path, string name, Transform parent)
    {
        GameObject go = Object.Instantiate(Resources.Load(path)) as GameObject;
        go.name = name;
        go.transform.SetParent(parent, false);
    }
}
