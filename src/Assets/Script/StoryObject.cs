/*
 * Data model for stories. StoryObject is the flat, JSON-serializable entry, and its subclasses add
 * constructors for each kind of entry. StoryList nests entries and offers reordering, and
 * StorySave is the file layout of characters, positions and top-level entries. CharacterName maps
 * between character names and IDs. JsonUtility writes list elements as their declared StoryObject
 * type, so subclass fields such as a StoryList's children are not saved, and StageControl loads a
 * 选项 or 条件 entry's children from the file named by its storyStringValue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The counts bound the string-to-enum searches in StoryNormal and StoryTarget, so StoryTypeCount
/// must cover every StoryType value or later values never match by name.
/// </summary>
public class Story
{
    //剧情类型，注意其Index
    public const int StoryTypeCount = 16;

    //表情，注意其Index
    public const int ExpressionCount = 24;
}

[Serializable]
public class StorySave
{
    public List<string> Character;
    public List<Vector2> ChaTransform;
    public List<StoryObject> storyList;
    public StorySave()
    {

    }
    /// <summary>
    /// Each GameObject's RectTransform anchoredPosition becomes its saved position, in the same
    /// order as the character names. A null list gives an empty position list, and storyList's
    /// entry list is stored by reference.
    /// </summary>
    public StorySave(List<string> character, List<GameObject> chaTransform, StoryList storyList)
    {
        Character = character;
        ChaTransform = new List<Vector2>();
        if (chaTransform != null)
        {
            for (int i = 0; i < chaTransform.Count; i++)
            {
                ChaTransform.Add(chaTransform[i].GetComponent<RectTransform>().anchoredPosition);
            }
        }
        this.storyList = storyList.storyObject;
    }
}

[Serializable]
public class StoryObject
{
    //通用
    public StoryType storyType;
    public string storyText;
    public string storyStringValue;
    public float storyFloatValue;
    public string playAudioName;
    //陈述
    public string storySayer;
    public DialogueExpression storyExpression;
}

public class StoryNormal : StoryObject
{
    public StoryNormal(StoryType storyType, string storyText)
    {
        this.storyType = storyType;
        this.storyText = storyText;
    }
    /// <summary>
    /// Picks the enum value whose name equals the text; if none matches, storyType keeps its
    /// default, the first enum value.
    /// </summary>
    public StoryNormal(string storyType, string storyText)
    {
        this.storyText = storyText;
        for (int i = 0; i < Story.StoryTypeCount; i++)
        {
            if (storyType == ((StoryType)i).ToString())
            {
                this.storyType = (StoryType)i;
            }
        }
    }
}
public class StoryTarget : StoryObject
{
    public StoryTarget(StoryType storyType, string storyText, string storySayer)
    {
        this.storyType = storyType;
        this.storyText = storyText;
        this.storySayer = storySayer;
    }
    public StoryTarget(string storyType, string storyText, string storySayer)
    {
        this.storyText = storyText;
        this.storySayer = storySayer;
        for (int i = 0; i < Story.StoryTypeCount; i++)
        {
            if (storyType == ((StoryType)i).ToString())
            {
                this.storyType = (StoryType)i;
            }
        }
    }
}

public class StoryDialogue : StoryObject
{
    public StoryDialogue(string storyText, string storySayer, DialogueExpression storyExpression, string playAudioName)
    {
        storyType = StoryType.对话;
        this.storyText = storyText;
        this.storySayer = storySayer;
        this.storyExpression = storyExpression;
        this.playAudioName = playAudioName;
    }
}

public class StoryList : StoryObject
{
    public List<StoryObject> storyObject;
    public StoryList(StoryType storyType, string storyText, string playAudioName)
    {
        storyObject = new List<StoryObject>();
        this.storyType = storyType;
        this.storyText = storyText;
        this.playAudioName = playAudioName;
    }
    /// <summary>
    /// Swaps entries M-1 and M, so M = 3 swaps indices 2 and 3. M must be at least 1 and below
    /// Count, or List.Reverse throws.
    /// </summary>
    public void MoveUp(int M)
    {
        storyObject.Reverse(M - 1, 2);
    }
    /// <summary>
    /// Swaps entries M and M+1, so M must be below Count-1.
    /// </summary>
    public void MoveDown(int M)
    {
        storyObject.Reverse(M, 2);
    }
    /// <summary>
    /// Swaps two entries and returns false without any change when either index is out of range.
    /// </summary>
    public bool ExChange(int A, int B)
    {
        if (A >= 0 && B >= 0)
        {
            if (A < storyObject.Count && B < storyObject.Count)
            {
                StoryObject S = storyObject[A];
                storyObject[A] = storyObject[B];
                storyObject[B] = S;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Moves entry A to position B and shifts the rest. For [a,b,c,d], A=3 and B=1 inserts d at 1
    /// and removes the old copy, now at 4, giving [a,d,b,c]. A=0 and B=2 inserts a at 3 and then
    /// removes index 0, giving [b,c,a,d]. Equal or out-of-range indices return false.
    /// </summary>
    public bool SetSibling(int A, int B)
    {
        if (A >= 0 && B >= 0)
        {
            if (A < storyObject.Count && B < storyObject.Count)
            {
                if (A > B)
                {
                    storyObject.Insert(B, storyObject[A]);
                    storyObject.RemoveAt(A + 1);
                    return true;
                }
                else if (A < B)
                {
                    storyObject.Insert(B + 1, storyObject[A]);
                    storyObject.RemoveAt(A);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    public void Clear()
    {
        storyObject.Clear();
    }
    public void DebugLog()
    {
        for (int i = 0; i < storyObject.Count; i++)
        {
            Debug.Log(JsonUtility.ToJson(storyObject[i]));
        }
    }
}

[Serializable]
public class CharacterName
{
    //序号为ID
    public string[] C_Name;
    //序号为角色类型
    public string[] C_ID;
    /// <summary>
    /// Looks Name up in C_Name and then in C_ID, which are parallel arrays. Target true yields the
    /// matching ID and false the matching name, while a name found in neither array gives an empty
    /// string. A match in C_ID overrides one in C_Name. With C_Name {A,B} and C_ID {001,002},
    /// [false, "002"] gives B and [true, "A"] gives 001.
    /// </summary>
    public string this[bool Target, string Name]
    {
        get
        {
            string Value = string.Empty;
            for (int i = 0; i < C_Name.Length; i++)
            {
                if (C_Name[i] == Name)
                {
                    if (Target)
                    {
                        Value = C_ID[i];
                    }
                    else
                    {
                        Value = C_Name[i];
                    }
                    break;
                }
            }
            for (int i = 0; i < C_ID.Length; i++)
            {
                if (C_ID[i] == Name)
                {
                    if (Target)
                    {
                        Value = C_ID[i];
                    }
                    else
                    {
                        Value = C_Name[i];
                    }
                    break;
                }
            }
            return Value;
        }
        // Uses the same lookup and overwrites the ID (Target true) or the name at the matched
        // index. Both loops can write when Name appears in both arrays, and an unknown Name
        // changes nothing.
        set
        {
            for (int i = 0; i < C_Name.Length; i++)
            {
                if (C_Name[i] == Name)
                {
                    if (Target)
                    {
                        C_ID[i] = value;
                    }
                    else
                    {
                        C_Name[i] = value;
                    }
                    break;
                }
            }
            for (int i = 0; i < C_ID.Length; i++)
            {
                if (C_ID[i] == Name)
                {
                    if (Target)
                    {
                        C_ID[i] = value;
                    }
                    else
                    {
                        C_Name[i] = value;
                    }
                    break;
                }
            }
        }
    }
}
