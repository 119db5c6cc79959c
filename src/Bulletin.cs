/*
 * Shows one notice: Ini copies gameNotice's title, description and content into the texts and its
 * from-to span as dates into tx_Time, so gameNotice must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 公告
/// </summary>
public class Bulletin : MonoBehaviour
{
	public GameNotice gameNotice;

	public Text tx_Title;

	public Text tx_Description;

	public Text tx_Content;

	public Text tx_Time;

	public void Ini()
	{
		this.tx_Title.text = this.gameNotice.title;
		this.tx_Description.text = this.gameNotice.description;
		this.tx_Content.text = this.gameNotice.content;
		this.tx_Time.text = Asset.UnixTimestampToDateTime(this.gameNotice.from_time).ToString("yyyy-MM-dd") + " ~ " + Asset.UnixTimestampToDateTime(this.gameNotice.to_time).ToString("yyyy-MM-dd");
	}
}
