/*
 * Holds arrays of values and buttons set in the editor, for other scripts to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectData : MonoBehaviour {
    public int[] Int;
    public bool[] Bool;
    public float[] Float;
    public string[] String;
    public Button[] bt_Button;
}
