/*
 * Shows the story list, filled on Start and again whenever Refresh is called. The reply replaces
 * the cached units, clears the old story rows, and builds one StoryButton per story with a
 * portrait of its unit loaded from the Portrait bundle. The list is then sized to its rows and the
 * loading box hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MM_Story : MonoBehaviour
{
    public GameObject GO_StoryList, Prefab_Story;

    public void Refresh()
    {
        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/story",
        UpGameData, new WWWPost.GetData()));
    }

    void Start()
    {
        transform.GetComponent<UIWindow>().onWindowHided = OnWindowHided;

        StartCoroutine(UpGameDataControl.ugdc.GetData("/game/story",
        UpGameData, new WWWPost.GetData()));
    }

    void OnWindowHided()
    {
        Destroy(this.gameObject);
    }

    IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
    {
        // The cached units are replaced first because GetUnit below looks up each story's unit in
        // them.
        Asset.gameUnit = response.units;

        //清空故事列表
        for (int i = 0; i < GO_StoryList.transform.childCount; i++)
        {
            // Only active children are destroyed, so an inactive child such as a template is kept.
            if (GO_StoryList.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy(GO_StoryList.transform.GetChild(i).gameObject);
            }
        }

        yield return StartCoroutine(Asset.BufferLoadAssetBegin("Portrait"));

        for (int i = 0; i < response.stories.Length; i++)
        {
            GameUnit gu = GameUnit.GetUnit(Asset.gameUnit, response.stories[i].player_unit_id);
            // The file name is the unit id padded to three digits plus "y.png" when evo_step is 0,
            // so unit 12 at step 0 gives "012y.png".
            yield return StartCoroutine(Asset.BufferLoadAssetList(null, new string[] { gu.unit_id.ToString("000") + (gu.evo_step == 0 ? "y.png" : ".png") }));
            Texture2D T2D = (Texture2D)Asset.BufferLoadGameObjectList[Asset.BufferLoadGameObjectList.Count - 1];
            StoryButton story = Instantiate(Prefab_Story).GetComponent<StoryButton>();
            story.transform.SetParent(GO_StoryList.transform, false);
            story.Parent = this;
            story.Ini(response.stories[i], gu, Sprite.Create(T2D, new Rect(0, 0, T2D.width, T2D.height), Vector2.zero));
        }
        Asset.BufferLoadAssetEnd();

        // Rows are 125 high with a minimum of 375, three rows: 5 stories give 625.
        GO_StoryList.GetComponent<RectTransform>().sizeDelta = new Vector2(870, response.stories.Length >= 3 ? 125 * response.stories.Length : 375);
        GO_StoryList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        yield return new WaitForEndOfFrame();
        msgBox.Hide();
    }

}
