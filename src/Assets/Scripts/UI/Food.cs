/*
 * Item row that fills its labels from gameItem through Asset.objectText and reports its item_id to
 * the MM_Food on GO_Parent when clicked; gameItem must be set before Ini is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Food : MonoBehaviour
{
	public Image im_Item;
	public Text tx_Name;
	public Text tx_Describe;
	public Text tx_Number;
	public GameObject GO_Parent;
    //对应物品信息ID
	public GameItem gameItem;

	void Start()
	{
		transform.GetComponent<Button>().onClick.AddListener(OnClick);
	}


	public void Ini(Sprite icon)
	{
		tx_Name.text = Asset.objectText.GetItemName (gameItem.item_id);
		tx_Describe.text = Asset.objectText.GetItemText (gameItem.item_id);
		tx_Number.text = gameItem.count.ToString();
		im_Item.sprite = icon;
	}

	public void SetFoodImage(Sprite image)
	{
		im_Item.sprite = image;
	}

	public void OnClick()
	{
        GO_Parent.GetComponent<MM_Food>().OnSelectEnd(gameItem.item_id);
	}
}
