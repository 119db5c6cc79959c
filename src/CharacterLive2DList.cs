/*
 * Tracks the characters shown on a story stage in three parallel lists: a name, a panel whose
 * RawImage shows the character, and a Live2D model object. Story commands look characters up by
 * name. While StoryStage.IsAutoEvoStep is set, names are compared with the "（幼）" substring
 * removed. Commands can light the speaker and dim the rest, set expressions or motions, show or
 * hide characters, and move, rotate or scale panels. Instant changes finish a step by clearing
 * SS.IsOption and calling SS.Next(). A gradual change stores a target and a mode in IsCheck, and
 * Update, called each frame, eases toward that target and then advances the story.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterLive2DList
{
    /// <summary>
    /// Index i in CharacterName, CharacterLive2D and CharacterLive2DModel describes the same
    /// character. Add, Remove and Clear change all three lists together so they keep the same
    /// length.
    /// </summary>
    public List<string> CharacterName;
    public List<GameObject> CharacterLive2D;
    public List<GameObject> CharacterLive2DModel;
    /// <summary>
    /// Stored by SetPosition, SetRotation and SetScale so that Update can advance this stage once a
    /// gradual change ends.
    /// </summary>
    private StoryStage SS_Parent;



    /// <summary>
    /// Holds the panel and target for the one gradual change in progress. A new gradual call
    /// overwrites them, even if an earlier change has not finished.
    /// </summary>
    private RectTransform ControlModel;
    private Vector2 V2_Target;
    private Vector3 V3_Target;
    private float Rotate_Target;

    /// <summary>
    /// Gradual-change mode read by Update: -1 means none, 0 means position, 10 means rotation and
    /// 20 means scale.
    /// </summary>
    private int IsCheck = -1;

    public CharacterLive2DList()
    {
        CharacterName = new List<string>();
        CharacterLive2D = new List<GameObject>();
        CharacterLive2DModel = new List<GameObject>();
    }

    /// <summary>
    /// Does a linear search and returns the panel (or the model when IsModel is true) of the first
    /// matching entry. Returns null when nothing matches. In auto-evo mode "X（幼）" matches a stored
    /// "X".
    /// </summary>
    public GameObject this[string Name, bool IsModel = false]
    {
        get
        {
            for (int i = 0; i < CharacterName.Count; i++)
            {
                if ((StoryStage.IsAutoEvoStep && Name.Replace("（幼）", string.Empty) == CharacterName[i].Replace("（幼）", string.Empty)) || (!StoryStage.IsAutoEvoStep && Name == CharacterName[i]))
                {
                    if (IsModel)
                    {
                        return CharacterLive2DModel[i];
                    }
                    else
                    {
                        return CharacterLive2D[i];
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Sets the speaker to full brightness and dims every other character to 0.3 grey. The
    /// expression file name comes from the enum value, so a value of 3 loads "F03.exp.json".
    /// </summary>
    public void Say(string Name, DialogueExpression Expression)
    {
        for (int i = 0; i < CharacterName.Count; i++)
        {
            if ((StoryStage.IsAutoEvoStep && Name.Replace("（幼）", string.Empty) == CharacterName[i].Replace("（幼）", string.Empty)) || (!StoryStage.IsAutoEvoStep && Name == CharacterName[i]))
            {
                CharacterLive2D[i].GetComponent<RawImage>().color = new Color(1, 1, 1, 1);

                // Moves the speaker's panel to the end of its parent's children so it draws above
                // the other panels.
                CharacterLive2D[i].transform.SetSiblingIndex(CharacterLive2D[i].transform.parent.childCount);

                // The LAppModelProxy is expected on the first child of the model object.
                CharacterLive2DModel[i].transform.GetChild(0).GetComponent<LAppModelProxy>().model.SetExpression("F0" + ((int)Expression) + ".exp.json");
            }
            else
            {
                CharacterLive2D[i].GetComponent<RawImage>().color = new Color(0.3f, 0.3f, 0.3f, 1);
            }
        }
    }

    /// <summary>
    /// Only dims the panels; they stay active and visible.
    /// </summary>
    public void AllHide()
    {
        for (int i = 0; i < CharacterName.Count; i++)
        {
            CharacterLive2D[i].GetComponent<RawImage>().color = new Color(0.3f, 0.3f, 0.3f, 1);
        }
    }

    /// <summary>
    /// Duplicate names are not rejected. Lookups and the indexer return the first match, while Say
    /// and PlayMotion act on every match.
    /// </summary>
    public void Add(string Name, GameObject Live2DPanel, GameObject Live2DModel)
    {
        if (StoryStage.IsAutoEvoStep)
        {
            CharacterName.Add(Name.Replace("（幼）", string.Empty));
        }
        else
        {
            CharacterName.Add(Name);
        }

        CharacterLive2D.Add(Live2DPanel);
        CharacterLive2DModel.Add(Live2DModel);
    }

    /// <summary>
    /// "正常" sets the panel bright and shows it, "变暗" sets it dim and shows it, "显示" only shows it,
    /// and "隐藏" hides it. Any other State does nothing, and the story does not advance.
    /// </summary>
    public void SetState(StoryStage SS, string Name, string State, bool IsSkip)
    {
        Debug.Log(State);
        switch (State)
        {
            case "正常":

                this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RawImage>().color = new Color(1, 1, 1, 1);

                CharacterShow(SS, StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name, IsSkip);

                break;
            case "变暗":

                this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RawImage>().color = new Color(0.3f, 0.3f, 0.3f, 1);

                CharacterShow(SS, StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name, IsSkip);

                break;
            case "显示":

                CharacterShow(SS, StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name, IsSkip);

                break;
            case "隐藏":

                CharacterHide(SS, StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name, IsSkip);

                break;
        }
    }

    /// <summary>
    /// Lights and raises the named character and dims the others, like Say. An empty MotionName
    /// calls InitMotion instead of starting a motion. Returns the model of the last matching entry,
    /// or null if none matched.
    /// </summary>
    public GameObject PlayMotion(string Name, string MotionName, int ID)
    {
        int OutID = -1;

        for (int i = 0; i < CharacterName.Count; i++)
        {
            if ((StoryStage.IsAutoEvoStep && Name.Replace("（幼）", string.Empty) == CharacterName[i].Replace("（幼）", string.Empty)) || (!StoryStage.IsAutoEvoStep && Name == CharacterName[i]))
            {
                OutID = i;
                CharacterLive2D[i].GetComponent<RawImage>().color = new Color(1, 1, 1, 1);

                CharacterLive2D[i].transform.SetSiblingIndex(CharacterLive2D[i].transform.parent.childCount);

                if (MotionName == string.Empty)
                {
                    CharacterLive2DModel[i].transform.GetChild(0).GetComponent<LAppModelProxy>().model.InitMotion();
                }
                else
                {
                    CharacterLive2DModel[i].transform.GetChild(0).GetComponent<LAppModelProxy>().model.StartMotion(MotionName, ID, 2);
                }
            }
            else
            {
                CharacterLive2D[i].GetComponent<RawImage>().color = new Color(0.3f, 0.3f, 0.3f, 1);
            }
        }

        if (OutID == -1)
        {
            return null;
        }
        else
        {
            return CharacterLive2DModel[OutID];
        }
    }

    /// <summary>
    /// Set to -1 when a show or hide finished at once and the story has already advanced. Otherwise
    /// it holds the index whose window animation was started.
    /// </summary>
    public int LastCharacterID = -1;

    /// <summary>
    /// Hides the character at once when skipping or when the panel is already inactive: it
    /// deactivates both objects and advances the story. Otherwise it records the index and starts
    /// HideWindow, leaving both objects active and the story not advanced here.
    /// </summary>
    public void CharacterHide(StoryStage SS, string Name, bool IsSkip)
    {
        for (int i = 0; i < CharacterName.Count; i++)
        {
            if ((StoryStage.IsAutoEvoStep && Name.Replace("（幼）", string.Empty) == CharacterName[i].Replace("（幼）", string.Empty)) || (!StoryStage.IsAutoEvoStep && Name == CharacterName[i]))
            {
                bool IsView = false;

                if (!CharacterLive2D[i].activeSelf)
                {
                    IsView = true;
                }

                if (IsSkip || IsView)
                {
                    LastCharacterID = -1;
                    CharacterLive2D[i].SetActive(false);
                    CharacterLive2DModel[i].SetActive(false);
                    SS.IsOption = false;
                    SS.Next();
                }
                else
                {
                    LastCharacterID = i;

                    if (CharacterLive2D[i].activeSelf)
                    {
                        CharacterLive2D[i].GetComponent<UIWindow>().HideWindow();
                    }
                }
            }
        }
    }

    /// <summary>
    /// An already active panel needs no animation, so the story advances at once. When skipping,
    /// the story also advances, but an inactive character is still activated and ShowWindow is
    /// started. Otherwise the index is recorded and the story waits.
    /// </summary>
    public void CharacterShow(StoryStage SS, string Name, bool IsSkip)
    {
        Debug.Log(CharacterName.Count);
        for (int i = 0; i < CharacterName.Count; i++)
        {
            Debug.Log($"{Name} - {CharacterName[i]}");

            if ((StoryStage.IsAutoEvoStep && Name.Replace("（幼）", string.Empty) == CharacterName[i].Replace("（幼）", string.Empty)) || (!StoryStage.IsAutoEvoStep && Name == CharacterName[i]))
            {
                bool IsView = false;

                Debug.Log(CharacterLive2D[i].activeSelf);
                if (CharacterLive2D[i].activeSelf)
                {
                    IsView = true;
                }

                if (IsSkip || IsView)
                {
                    LastCharacterID = -1;
                    SS.IsOption = false;
                    SS.Next();
                }
                else
                {
                    LastCharacterID = i;
                }

                if (!IsView)
                {
                    Debug.Log(LastCharacterID);
                    CharacterLive2DModel[i].SetActive(true);
                    CharacterLive2D[i].SetActive(true);
                    CharacterLive2D[i].GetComponent<UIWindow>().ShowWindow();
                }
            }
        }
    }

    /// <summary>
    /// vector2 must be "x,y"; for example " 120,-40 " places the panel at (120, -40). Input with
    /// any other number of parts is ignored. Errors inside the try are caught and leave the story
    /// step unfinished.
    /// </summary>
    public void SetPosition(StoryStage SS, string Name, string vector2, bool IsSkip, bool IsGradual)
    {
        SS_Parent = SS;

        string[] Vector2Value = vector2.Trim().Split(',');

        if (Vector2Value.Length == 2)
        {
            try
            {
                if (IsSkip || !IsGradual)
                {
                    this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>().anchoredPosition = new Vector2(Convert.ToSingle(Vector2Value[0]), Convert.ToSingle(Vector2Value[1]));

                    SS_Parent.IsOption = false;
                    SS_Parent.Next();
                }
                else
                {
                    // Update will move ControlModel toward V2_Target and advance the story when it
                    // arrives.
                    IsCheck = 0;

                    ControlModel = this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>();
                    V2_Target = new Vector2(Convert.ToSingle(Vector2Value[0]), Convert.ToSingle(Vector2Value[1]));
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// rotateZ is an angle in degrees about the Z axis. Errors are caught and leave the step
    /// unfinished.
    /// </summary>
    public void SetRotation(StoryStage SS, string Name, string rotateZ, bool IsSkip, bool IsGradual)
    {
        SS_Parent = SS;

        try
        {
            if (IsSkip || !IsGradual)
            {
                this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, Convert.ToSingle(rotateZ));

                SS_Parent.IsOption = false;
                SS_Parent.Next();
            }
            else
            {
                IsCheck = 10;

                ControlModel = this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>();
                Rotate_Target = Convert.ToSingle(rotateZ);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Takes two comma-separated values, x and y; the z scale is always 1. For example "2,2" gives
    /// (2, 2, 1).
    /// </summary>
    public void SetScale(StoryStage SS, string Name, string vector3, bool IsSkip, bool IsGradual)
    {
        SS_Parent = SS;

        string[] Vector3Value = vector3.Trim().Split(',');

        if (Vector3Value.Length == 2)
        {
            try
            {
                if (IsSkip || !IsGradual)
                {
                    this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>().localScale = new Vector3(Convert.ToSingle(Vector3Value[0]), Convert.ToSingle(Vector3Value[1]), 1);

                    SS_Parent.IsOption = false;
                    SS_Parent.Next();
                }
                else
                {
                    IsCheck = 20;

                    ControlModel = this[StoryStage.IsAutoEvoStep ? Name.Replace("（幼）", string.Empty) : Name].GetComponent<RectTransform>();
                    V3_Target = new Vector3(Convert.ToSingle(Vector3Value[0]), Convert.ToSingle(Vector3Value[1]), 1);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Removes index ID from all three lists. An index out of range throws from the first RemoveAt.
    /// </summary>
    public void Remove(int ID)
    {
        CharacterName.RemoveAt(ID);
        CharacterLive2D.RemoveAt(ID);
        CharacterLive2DModel.RemoveAt(ID);
    }

    public void Clear()
    {
        CharacterName.Clear();
        CharacterLive2D.Clear();
        CharacterLive2DModel.Clear();
    }

    public int Count
    {
        get { return CharacterName.Count; }
    }

    /// <summary>
    /// Call once per frame. Position and scale move 20% of the remaining gap each call, so a
    /// 100-unit move goes 20, then 36, then 48.8, and reaches the 0.1 snap threshold after 31
    /// calls. Rotation moves 10% per call and snaps within 1 degree. In every mode, IsSkip jumps
    /// straight to the target.
    /// </summary>
    public void Update(bool IsSkip)
    {
        // Finishing resets IsCheck to -1 before calling Next, so this change cannot advance the
        // story twice.
        if (IsCheck == 0)
        {
            if (IsSkip)
            {
                IsCheck = -1;
                ControlModel.anchoredPosition = V2_Target;
                SS_Parent.IsOption = false;
                SS_Parent.Next();
                return;
            }

            ControlModel.anchoredPosition = Vector2.Lerp(ControlModel.anchoredPosition, V2_Target, 0.2f);

            if (Vector2.Distance(ControlModel.anchoredPosition, V2_Target) < 0.1f)
            {
                IsCheck = -1;
                ControlModel.anchoredPosition = V2_Target;
                SS_Parent.IsOption = false;
                SS_Parent.Next();
            }
        }
        else if (IsCheck == 10)
        {
            if (IsSkip)
            {
                IsCheck = -1;
                ControlModel.localRotation = Quaternion.Euler(0, 0, Rotate_Target);
                SS_Parent.IsOption = false;
                SS_Parent.Next();
                return;
            }

            ControlModel.localRotation = Quaternion.Lerp(ControlModel.localRotation, Quaternion.Euler(0, 0, Rotate_Target), 0.1f);

            Debug.Log(Quaternion.Angle(ControlModel.localRotation, Quaternion.Euler(0, 0, Rotate_Target)));

            if (Quaternion.Angle(ControlModel.localRotation, Quaternion.Euler(0, 0, Rotate_Target)) < 1f)
            {
                IsCheck = -1;
                ControlModel.localRotation = Quaternion.Euler(0, 0, Rotate_Target);
                SS_Parent.IsOption = false;
                SS_Parent.Next();
            }
        }
        else if (IsCheck == 20)
        {
            if (IsSkip)
            {
                IsCheck = -1;
                ControlModel.localScale = V3_Target;
                SS_Parent.IsOption = false;
                SS_Parent.Next();
                return;
            }

            ControlModel.localScale = Vector3.Lerp(ControlModel.localScale, V3_Target, 0.2f);

            if (Vector3.Distance(ControlModel.localScale, V3_Target) < 0.1f)
            {
                IsCheck = -1;
                ControlModel.localScale = V3_Target;
                SS_Parent.IsOption = false;
                SS_Parent.Next();
            }
        }
    }
}
