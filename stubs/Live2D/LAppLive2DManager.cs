// Stand-in for the Live2D sample framework's LAppLive2DManager (the game's modified copy): records what it is told.
using UnityEngine;

namespace Live2D
{
}

public class LAppLive2DManager
{
    static LAppLive2DManager instance;
    public static LAppLive2DManager Instance
    {
        get
        {
            if (instance == null)
                instance = new LAppLive2DManager();
            return instance;
        }
    }

    public bool TouchMode2D;
    /// <summary>The last touch: "Began", "Moved" or "Ended" and its position.</summary>
    public string LastTouch;
    public int ChangeModelCount;

    public void SetTouchMode2D(bool value) { TouchMode2D = value; }
    public void TouchesBegan(Vector3 position) { LastTouch = "Began " + position; }
    public void TouchesMoved(Vector3 position) { LastTouch = "Moved " + position; }
    public void TouchesEnded(Vector3 position) { LastTouch = "Ended " + position; }
    public void ChangeModel() { ChangeModelCount++; }
}
