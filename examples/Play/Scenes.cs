using UnityEngine;
using Headless = UnityEngine.Headless.Player;

/// <summary>
/// The game's scenes as the editor would have saved them: the root objects the scripts find by name,
/// the scene-level views from Resources, and the fields a scene wires. Tests build scenes through these too.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each builder is registered under the scene name that scripts load, so these strings must
    /// match those loads exactly.
    /// </summary>
    public static void Register()
    {
        Headless.RegisterScene("Advice", BuildAdvice);
        Headless.RegisterScene("Login", BuildLogin);
        StoryEditorScene.Register();
    }

    /// <summary>Splash: Advice waits three seconds, then loads "Login".</summary>
    public static void BuildAdvice()
    {
        new GameObject("Advice").AddComponent<Advice>();
    }

    /// <summary>The game's one playing scene: loading window first, then every window comes from the bundles.</summary>
    public static void BuildLogin()
    {
        new GameObject("Main Camera").AddComponent<Camera>().orthographic = true;
        new GameObject("GameBGM").AddComponent<AudioSource>();
        new GameObject("GameAudio").AddComponent<AudioSource>();
        new GameObject("AndroidKey").AddComponent<AndroidKey>();

        Transform canvas = new GameObject("Canvas").transform;
        GameObject background = Child("GameBackground", canvas);
        Transform gamePanel = Child("GamePanel", canvas).transform;
        Child("MainMenuWindow", canvas);
        Child("TopPanel", canvas);

        GameObject initialize = new GameObject("GameInitialize");
        GameInitialize gameInitialize = initialize.AddComponent<GameInitialize>();
        gameInitialize.audioSource = initialize.AddComponent<AudioSource>();
        gameInitialize.GameBackground = background;
        new GameObject("UpGameDataControl").AddComponent<UpGameDataControl>();

        // StageControl sits on Live2DModelList: a story's Live2D cameras are its children, cleared when the story ends.
        GameObject stage = new GameObject("Live2DModelList");
        // The object stays inactive while the fields are set, so StageControl's Awake and OnEnable
        // run only once both prefabs are assigned.
        stage.SetActive(false);
        StageControl stageControl = stage.AddComponent<StageControl>();
        stageControl.Live2D_Canvas = Resources.Load("Tool/Live2DCanvas") as GameObject;
        stageControl.Live2D_Panel = Resources.Load("Tool/Live2DPanel") as GameObject;
        stage.SetActive(true);

        // Scene/Loading must exist in Resources. If it is missing, the cast yields nothing to
        // instantiate.
        GameObject loading = Object.Instantiate(Resources.Load("Scene/Loading")) as GameObject;
        // Instantiate appends "(Clone)" to the name, and scripts find this object by its plain
        // name.
        loading.name = "Loading";
        // Passing false keeps the prefab's local layout under GamePanel instead of its world
        // position.
        loading.transform.SetParent(gamePanel, false);
    }

    /// <summary>
    /// Creates an empty named object under parent, keeping its local transform.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }
}
