/*
 * One row of the cast list, which shows its Name on start; Delete destroys the character's stage
 * panel and model along with the row itself.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 出场角色（出场角色滚动面板中的一项）
/// </summary>
public class Character : MonoBehaviour
{
    // 角色名
    public string Name;
    public Text tx_Name;
    // 舞台上的角色面板
    public GameObject Live2DPanel;
    // Live2D模型（摄像机）
    public GameObject Live2DModel;

    void Start()
    {
        tx_Name.text = Name;
    }

    /// <summary>
    /// 删除角色
    /// </summary>
    public void Delete()
    {
        Destroy(Live2DPanel);
        Destroy(Live2DModel);
        Destroy(gameObject);
    }
}
