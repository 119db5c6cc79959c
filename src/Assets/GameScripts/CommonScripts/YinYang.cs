/*
 * Shows a signed value as a vertical bar whose height scale is the absolute value divided by
 * MaxValue. The bar is white for positive values and black for zero or negative ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class YinYang : MonoBehaviour
{
    public Image im_Value;

    public int MaxValue=10;

    int value;
    //正为阳，负为阴
    public int Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
            // Example with MaxValue 10: Value -4 gives a y scale of 0.4, and sizes above MaxValue
            // scale past 1.
            im_Value.transform.localScale = new Vector3(1, (float)Mathf.Abs(this.value) / MaxValue, 1);
            if(this.value>0)
                im_Value.color=Color.white;
            else
                im_Value.color = Color.black;
        }
    }

    //==================================================
}
