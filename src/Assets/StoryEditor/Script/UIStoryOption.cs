/*
 * Builds a child panel, shown or hidden, with its own UIStoryList. The panel reuses the parent
 * list's row templates and is bound to this row's nested StoryList, so rows added to the panel go
 * into that sub-list.
 */
using UnityEngine;

/// <summary>
/// 选项 / 条件行，可展开子列表
/// </summary>
public class UIStoryOption : MonoBehaviour
{
    // 该项的子列表
    public StoryList storyList;
    // 所在列表
    public UIStoryList parentList;

    /// <summary>
    /// 创建绑定子列表的面板
    /// </summary>
    public GameObject CreateStoryListPanel(bool IsShow)
    {
        GameObject GO_Panel = new GameObject("StoryListPanel");
        GO_Panel.transform.SetParent(transform, false);
        UIStoryList uiStoryList = GO_Panel.AddComponent<UIStoryList>();
        uiStoryList.Prefab_Story = parentList.Prefab_Story;
        uiStoryList.Prefab_StoryOption = parentList.Prefab_StoryOption;
        uiStoryList.storyList = storyList;
        GO_Panel.SetActive(IsShow);
        return GO_Panel;
    }
}
