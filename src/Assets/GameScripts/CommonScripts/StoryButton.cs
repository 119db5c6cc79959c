/*
 * List button for one story event. Ini fills in the level, yin-yang bar, name and portrait. A
 * click plays each stage in storyEvent.ext.story_list in order through StageControl.CreateStage,
 * and each finished stage returns further story names that are collected. After the last stage the
 * collected list is posted to the finish endpoint. StoryFinish then shows any server message,
 * hides the wait box and refreshes the parent list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryButton : MonoBehaviour
{
    public GameUnit gameUnit;
    public StoryEvent storyEvent;
    public YinYang yinyang;
    public Image im_Portrait;
    public Text tx_Level, tx_StoryName;
    public MM_Story Parent;
    int StoryPlayID;
    /// <summary>
    /// Holds the stage names in play order, each followed by the names that stage returned. It is
    /// cleared on each new click.
    /// </summary>
    List<string> runStoryList=new List<string>();

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnStoryClick);
    }

    public void Ini(StoryEvent storyEvent, GameUnit gameUnit, Sprite sp)
    {
        this.storyEvent = storyEvent;
        this.gameUnit = gameUnit;
        tx_Level.text = "Level: "+gameUnit.level.ToString();
        yinyang.Value = gameUnit.yinyang;
        tx_StoryName.text = storyEvent.story_name;
        im_Portrait.sprite = sp;
        gameObject.SetActive(true);
    }

    void OnStoryClick()
    {
        StoryPlayID = 0;
        // An empty story list makes the click do nothing.
        if(storyEvent.ext.story_list.Length>0)
        {
            runStoryList.Clear();
            runStoryList.Add(storyEvent.ext.story_list[StoryPlayID]);
            StageControl.CreateStage(storyEvent.ext.story_list[StoryPlayID], null, OnStoryEnd);
        }
    }

    void OnStoryEnd(string[] RunStoryList)
    {
        for(int i=0;i<RunStoryList.Length;i++)
        {
            runStoryList.Add(RunStoryList[i]);
        }
        // Example with a list of two: the click plays index 0, the first callback plays index 1,
        // and the second callback reaches 2 and posts the list.
        StoryPlayID++;
        if(StoryPlayID<storyEvent.ext.story_list.Length)
        {
            runStoryList.Add(storyEvent.ext.story_list[StoryPlayID]);
            StageControl.CreateStage(storyEvent.ext.story_list[StoryPlayID], null, OnStoryEnd);
        }
        else
        {
            StartCoroutine(UpGameDataControl.ugdc.GetData("/game/story/finish", StoryFinish, new WWWPost.Request(storyEvent.player_story_id, runStoryList.ToArray(), 0, 0),null,false,null));
        }
    }

    IEnumerator StoryFinish(WWWPost.Response response, MsgBox msgBox)
    {
        yield return new WaitForEndOfFrame();
        Debug.Log(response.message);
        if (response.message != null && response.message != string.Empty)
        {
            MsgBox.CreateMsgBox(response.message);
        }
        // msgBox comes from GetData and is hidden after the frame ends, whether or not a server
        // message was shown.
        msgBox.Hide();
        Parent.Refresh();
    }
}
