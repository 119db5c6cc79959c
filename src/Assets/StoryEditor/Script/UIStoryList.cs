/*
 * Builds the editor's list of story commands. Add copies a StoryObject into the concrete type its
 * storyType calls for, appends the copy to the bound storyList and creates a row from a template.
 * Option and condition entries become StoryList objects, and their rows get a UIStoryOption that
 * links the row to the nested list and to this list, so a sub-panel can be built later. Clear
 * destroys the active rows and empties the bound list.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑器指令列表，每一项为一行
/// </summary>
public class UIStoryList : MonoBehaviour
{
    // 绑定的剧情列表
    public StoryList storyList;
    // 行模板（带Text）
    public GameObject Prefab_Story;
    // 选项 / 条件行模板（带Text与UIStoryOption）
    public GameObject Prefab_StoryOption;

    /// <summary>
    /// 追加剧情项，返回其行
    /// </summary>
    public GameObject Add(StoryObject storyObject)
    {
        StoryObject SO;
        switch (storyObject.storyType)
        {
            case StoryType.对话:
                SO = new StoryDialogue(storyObject.storyText, storyObject.storySayer, storyObject.storyExpression, storyObject.playAudioName);
                break;
            case StoryType.选项:
            case StoryType.条件:
                SO = new StoryList(storyObject.storyType, storyObject.storyText, storyObject.playAudioName);
                break;
            case StoryType.阴阳:
            case StoryType.好感:
            case StoryType.模型状态:
            case StoryType.模型坐标:
            case StoryType.模型旋转:
            case StoryType.模型缩放:
            case StoryType.模型动作:
                SO = new StoryTarget(storyObject.storyType, storyObject.storyText, storyObject.storySayer);
                break;
            default:
                SO = new StoryNormal(storyObject.storyType, storyObject.storyText);
                break;
        }
        SO.storyStringValue = storyObject.storyStringValue;
        SO.storyFloatValue = storyObject.storyFloatValue;
        storyList.storyObject.Add(SO);

        GameObject GO_Row = Instantiate(SO is StoryList ? Prefab_StoryOption : Prefab_Story);
        GO_Row.transform.SetParent(transform, false);
        // The row text is the type, a full-width colon, an optional sayer plus a space, then the
        // text; for example, a dialogue by A saying hi reads 对话：A hi.
        GO_Row.GetComponent<Text>().text = SO.storyType + "：" + (SO.storySayer == null ? string.Empty : SO.storySayer + " ") + SO.storyText;
        if (SO is StoryList)
        {
            GO_Row.GetComponent<UIStoryOption>().storyList = (StoryList)SO;
            GO_Row.GetComponent<UIStoryOption>().parentList = this;
        }
        GO_Row.SetActive(true);
        return GO_Row;
    }

    /// <summary>
    /// 清空列表
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only active children are destroyed. Add activates every row it makes, so all of
            // those go, while any inactive child stays.
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
        storyList.Clear();
    }
}
