/*
 * Turns a UI pointer click on its object into a call of onClick that passes that object, so one
 * handler can serve many buttons and tell them apart.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 点击事件监听，点击时传回被点击的物体
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void OnClick(GameObject go);
    public OnClick onClick;

    /// <summary>
    /// 获取物体上的监听，没有则添加
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        // Reuses an existing listener, so repeated Get calls on one object never stack components.
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
