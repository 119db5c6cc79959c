/*
 * Editor-side tool for placing characters. Awake publishes the prefab references through static
 * fields and sets the Live2D touch mode from the main camera's projection. A static method builds
 * one camera rig and UI panel per character and attaches them to a Character. The static storyList
 * starts out as the top-level 指令 list.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryControl : MonoBehaviour
{
    public static GameObject SLive2D_Canvas;
    public GameObject Live2D_Canvas;
    public static GameObject SLive2D_Panel;
    public GameObject Live2D_Panel;
    //剧本编辑器使用，用于排列摆放角色
    public static bool IsEditor = false;
    /// <summary>
    /// Each rig moves 20 units further along its left axis than the previous one, starting at 1000
    /// for the initial value 50.
    /// </summary>
    private static int CreateID = 50;
    private float lastX = -1;
    private float lastY = -1;
    public static StoryList storyList = new StoryList(StoryType.指令, "主列表", string.Empty);
    private void Awake()
    {
        SLive2D_Canvas = Live2D_Canvas;
        SLive2D_Panel = Live2D_Panel;
        //将角色的摆放方式调节为2D
        GameObject mainCamera = GameObject.Find("Main Camera");
        if (mainCamera != null)
        {
            if (mainCamera.GetComponent<Camera>().orthographic)
            {
                LAppLive2DManager.Instance.SetTouchMode2D(true);
            }
            else
            {
                Debug.Log("\"Main Camera\" Projection : Perspective");
                LAppLive2DManager.Instance.SetTouchMode2D(false);
            }
        }
    }
    //用于制作角色摆放
    public static GameObject CreateCharacter(string Name, Vector2 CharacterPosition, Character character)
    {
        // Unlike the StageControl version, this runs without yielding, renders into a smaller
        // 480×640 texture, stores both objects on the given Character and returns the panel.
        GameObject Live2DCamera = Instantiate(SLive2D_Canvas);
        Live2DCamera.transform.Translate(Vector3.left * 20.0f * CreateID);
        CreateID++;
        RenderTexture targetTexture = new RenderTexture(480, 640, 0);
        Live2DCamera.GetComponent<Camera>().targetTexture = targetTexture;
        Live2DCamera.transform.GetChild(0).GetComponent<LAppModelProxy>().path = Asset.Live2DCharacterPath(Name);
        Live2DCamera.transform.GetChild(0).GetComponent<LAppModelProxy>().Load();
        Live2DCamera.transform.SetParent(GameObject.Find("Live2DModelList").transform, false);
        GameObject Live2DPanel = Instantiate(SLive2D_Panel);
        Live2DPanel.transform.SetParent(GameObject.Find("Live2DCharacterStage").transform, false);
        Live2DPanel.GetComponent<RectTransform>().anchoredPosition = CharacterPosition;
        Live2DPanel.GetComponent<RawImage>().texture = targetTexture;
        character.Live2DPanel = Live2DPanel;
        character.Live2DModel = Live2DCamera;
        // In the editor the panel is shown as a window so it can be arranged; otherwise both
        // objects stay inactive.
        if (IsEditor)
        {
            Live2DPanel.GetComponent<UIWindow>().ShowWindow();
        }
        else
        {
            Live2DCamera.SetActive(false);
            Live2DPanel.SetActive(false);
        }
        return Live2DPanel;
    }
}
