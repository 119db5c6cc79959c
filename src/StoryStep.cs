/*
 * Pairs a story list with a step index that starts at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryStep
{
    public StoryList storyList;
    public int stepID;
    public StoryStep(StoryList storyList)
    {
        this.stepID = 0;
        this.storyList = storyList;
    }
}
