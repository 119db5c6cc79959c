/*
 * Friend row whose properties read and write their Text labels directly, so the labels are the
 * only storage for these values.
 */
using UnityEngine;
using UnityEngine.UI;

public class Friend : MonoBehaviour
{
	public Image im_Portrait;
	public Text tx_Name;
	public Text tx_Level;
	public Text tx_Introduction;
	public Text tx_LastLogin;
	public Button bt_See;
	public Button bt_Break;

	// Use this for initialization
	void Start()
	{
		
	}

    public string Name
    {
        set
        {
            this.tx_Name.text = value;
        }
        get
        {
            return this.tx_Name.text;
        }
    }

    /// <summary>
    /// The getter parses the label with Convert.ToInt32, so any text that is not an integer, such
    /// as an empty label, throws FormatException. Values set through the setter read back
    /// unchanged.
    /// </summary>
    public int Level
    {
        set
        {
            this.tx_Level.text = value.ToString();
        }
        get
        {
            return System.Convert.ToInt32(this.tx_Level.text);
        }
    }

    public string Introduction
    {
        set
        {
            this.tx_Introduction.text = value;
        }
        get
        {
            return this.tx_Introduction.text;
        }
    }

    public string LastLogin
    {
        set
        {
            this.tx_LastLogin.text = value;
        }
        get
        {
            return this.tx_LastLogin.text;
        }
    }
}
