/*
 * Scrolls a UI Image to the left each frame at Speed units per second, in one of two modes chosen
 * by Ini. Mode 0 keeps one texture, widens the rect while moving it left, and pulls both values
 * back by one texture width so they stay bounded. Mode 1 moves a randomly chosen texture across;
 * once it is fully past the left limit, it picks a new one by calling Ini again. Update does
 * nothing until Ini has succeeded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RollObject : MonoBehaviour
{
    private bool IsOpen = false;
    private RectTransform RT;
    private Vector2 PosV2, SizeV2;
    System.Random rnd = new System.Random(AI.GetRandomNumber());
    //=========================
    public float Speed = 60;
    //0-front image, 1-back images
    public int Type = 0;
    //front image-0, back images-1
    public Texture2D t2D;
    public Texture2D[] t2DList;

    public void Ini(int type,Texture2D t2D, Texture2D[] t2DList)
    {
        Type = type;
        RT = GetComponent<RectTransform>();
        if (type == 0)
        {
            this.t2D = t2D;
            GetComponent<Image>().sprite = Sprite.Create(t2D, new Rect(0, 0, t2D.width, t2D.height), Vector2.zero);
            // The width is fixed at 895, the visible span that Update's limits also use.
            RT.sizeDelta = new Vector2(895, t2D.height);
            IsOpen = true;
        }
        else if (type == 1)
        {
            if (t2DList != null && t2DList.Length > 0)
            {
                this.t2DList = t2DList;
                // Picks an index from 0 to Length-1. A null or empty list leaves IsOpen false and
                // the object stays still.
                this.t2D = t2DList[rnd.Next(t2DList.Length)];
                GetComponent<Image>().sprite = Sprite.Create(this.t2D, new Rect(0, 0, this.t2D.width, this.t2D.height), Vector2.zero);
                RT.sizeDelta = new Vector2(this.t2D.width, this.t2D.height);
                // Restarts at the anchored origin, so each new image scrolls in from the same
                // place.
                RT.anchoredPosition = Vector2.zero;
                IsOpen = true;
            }
        }
        PosV2 = RT.anchoredPosition;
        SizeV2 = RT.sizeDelta;
    }

    void Update()
    {
        if (IsOpen)
        {
            float Dis = Time.deltaTime * Speed;
            switch (Type)
            {
                case 0:
                    PosV2.x -= Dis;
                    SizeV2.x += Dis;
                    // Example with a 300-wide texture: once the width passes 1195, the position
                    // moves right by 300 and the width shrinks by 300.
                    if (SizeV2.x > t2D.width + 895)
                    {
                        PosV2.x += t2D.width;
                        SizeV2.x -= t2D.width;
                    }
                    RT.anchoredPosition = PosV2;
                    RT.sizeDelta = SizeV2;
                    break;
                case 1:
                    PosV2.x -= Dis;
                    // When this fires, Ini sets PosV2 to zero from the reset anchoredPosition, and
                    // the next line writes that zero back.
                    if (PosV2.x < -895 - t2D.width)
                    {
                        Ini(1, null, t2DList);
                    }
                    RT.anchoredPosition = PosV2;
                    break;
            }
        }
    }
}
