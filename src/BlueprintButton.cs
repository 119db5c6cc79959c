/*
 * Clicking a blueprint entry passes its gameItem to the onSelectBlueprintEnd callback of the
 * MM_BuildBlueprint on GO_Parent, if one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 图纸按钮
/// </summary>
public class BlueprintButton : MonoBehaviour, IPointerClickHandler
{
	public GameObject GO_Parent;

	public GameItem gameItem;

	public Text tx_BlueprintName;

	public void OnPointerClick(PointerEventData eventData)
	{
		MM_BuildBlueprint buildBlueprint = this.GO_Parent.GetComponent<MM_BuildBlueprint>();
		if (buildBlueprint.onSelectBlueprintEnd != null)
		{
			buildBlueprint.onSelectBlueprintEnd(this.gameItem);
		}
	}
}
