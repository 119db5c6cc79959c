/*
 * Shows one GameUnit's stats, skill, portrait and lock state, and sends the dismiss, lock,
 * evolution and gift requests for it. Ini must be called with the unit: it sets the buttons and
 * starts a fetch whose callback, UpGameData, fills the texts and loads the portrait. Each server
 * action goes through UpGameDataControl.ugdc.GetData with a path and a ChangeParty carrying
 * player_unit_id. Its callback merges the returned unit into Asset.gameUnit, updates this view,
 * and refreshes whichever parent (Parent, U_Parent or CP_Parent) is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MM_CharacterDetail : MonoBehaviour
{
	public GameUnit gameUnit;

	public Image im_Physics;

	public Image im_Magic;

	public Image im_Star;

	/// <summary>
	/// Indexed by the unit's star count minus one, so a 3-star unit uses Star[2].
	/// </summary>
	public Sprite[] Star;

	public Text tx_Name;

	public Text tx_HP;

	public Text tx_ATK;

	public Text tx_DEFP;

	public Text tx_MEDEFP;

	public Text tx_SPD;

	public Text tx_BuildP;

	public Text tx_SkillName;

	public Text tx_SkillText;

	public Image im_Character;

	public Text tx_Address;

	public YinYang yingyang;

	public Text tx_Friendly;

	public Button bt_Dismiss;

	public Button bt_Lock;

	public Button bt_unLock;

	public Button bt_Evolution;

	public Button bt_Gift;

	public GameObject im_lock;

	public GameObject im_unlock;

	public MM_UnitySelectCharacter Parent;

	public MM_Unity U_Parent;

	public CharacterPortrait CP_Parent;

	public GameObject GO_ShowWindow;

	/// <summary>
	/// The item chosen in the gift window, kept until the confirmation box closes.
	/// </summary>
	private int GiftID;

	/// <summary>
	/// Indexed by unit_id minus one, so unit_id 1 reads the first of these 23 entries.
	/// </summary>
	public string[] address = new string[]
	{
		"中国",
		"中国",
		"中国",
		"中国",
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		"中国",
		"中国",
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		"日本",
		"日本",
		string.Empty,
		"中国",
		string.Empty,
		"中国"
	};

	private void Start()
	{
		this.bt_Dismiss.onClick.AddListener(this.OnDismissClick);
		this.bt_Lock.onClick.AddListener(this.OnLockClick);
		this.bt_unLock.onClick.AddListener(this.OnUnLockClick);
		this.bt_Evolution.onClick.AddListener(this.OnEvolutionClick);
		this.bt_Gift.onClick.AddListener(this.OnGiftClick);
		base.GetComponent<UIWindow>().onWindowHide = this.OnWindowHide;
		base.GetComponent<UIWindow>().onWindowHided = this.OnWindowHided;
	}

	public void Ini(GameUnit gameUnit)
	{
		this.gameUnit = gameUnit;
		// An is_locked value of 0 shows the lock button. Any other value shows the unlock button
		// instead, which is disabled when the value is 2. LockCharacter repeats these rules and
		// must stay in step with them.
		this.bt_Lock.gameObject.SetActive(gameUnit.is_locked == 0);
		this.bt_unLock.gameObject.SetActive(gameUnit.is_locked != 0);
		this.bt_unLock.interactable = (gameUnit.is_locked != 2);
		this.im_lock.SetActive(gameUnit.is_locked != 0);
		this.im_unlock.SetActive(gameUnit.is_locked == 0);
		// Evolution is offered only while evo_step is 0.
		this.bt_Evolution.interactable = (gameUnit.evo_step == 0);
		base.StartCoroutine(UpGameDataControl.ugdc.GetData(null, null, 0, this.UpGameData));
	}

	private void OnDismissClick()
	{
		// Dismissal needs an unlocked unit with status 1. Otherwise a message box explains the
		// refusal. When allowed, a confirmation box decides whether the destroy request is sent.
		if (this.gameUnit.is_locked == 0)
		{
			if (this.gameUnit.status == 1)
			{
				MsgBox msgBox = MsgBox.NewMsgBox(false);
				msgBox.ShowOKCancel("遣散后将会消除数据无法找回，确定要遣散吗？");
				msgBox.onMsgBoxClose = this.OnDismissMsgBoxClose;
			}
			else
			{
				MsgBox.CreateMsgBox("角色在队伍中，无法遣散");
			}
		}
		else
		{
			MsgBox.CreateMsgBox("角色已锁定");
		}
	}

	private void OnDismissMsgBoxClose(MsgBoxType msgBoxType)
	{
		if (msgBoxType == MsgBoxType.OK)
		{
			base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/destroy", this.Dismiss, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 0, 0), null, false, null));
		}
	}

	private void OnLockClick()
	{
		// The fifth ChangeParty argument is 1 for locking, while OnUnLockClick sends 0. Both
		// responses are handled by LockCharacter.
		base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/lock", this.LockCharacter, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 1, 0), null, false, null));
	}

	private void OnUnLockClick()
	{
		base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/lock", this.LockCharacter, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 0, 0), null, false, null));
	}

	private void OnEvolutionClick()
	{
		// Evolution takes two requests: first this check, then, after the player confirms the
		// server's message, the upgrade itself in OnUpgrade.
		base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/upgrade/check", this.UpgradeCheck, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 0, 0), null, false, null));
	}

	private void OnGiftClick()
	{
		// The item window is kept in GO_ShowWindow so that confirming a gift or hiding this window
		// can close it.
		this.GO_ShowWindow = MainMenu.ShowItem(1, 2);
		this.GO_ShowWindow.GetComponent<MM_Food>().onSelectItemEnd = this.OnSelectGiftEnd;
	}

	private void OnSelectGiftEnd(int itemID)
	{
		this.GiftID = itemID;
		MsgBox msgBox = MsgBox.NewMsgBox(false);
		msgBox.ShowOKCancel(this.gameUnit.name + "正睁大眼睛看着你\n确定要将 " + Asset.objectText.GetItemName(this.GiftID) + " 送给" + this.gameUnit.name + "吗？");
		msgBox.onMsgBoxClose = this.OnGiftMsgBoxClose;
	}

	private void OnGiftMsgBoxClose(MsgBoxType msgBoxType)
	{
		if (msgBoxType == MsgBoxType.OK)
		{
			// The item window is closed before the request is sent. GiftID travels as the sixth
			// ChangeParty argument.
			this.GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
			base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/gift", this.Gift, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 0, this.GiftID), null, false, null));
		}
	}

	private void OnUpgrade(MsgBoxType msgBoxType)
	{
		if (msgBoxType == MsgBoxType.OK)
		{
			base.StartCoroutine(UpGameDataControl.ugdc.GetData("/game/unit/upgrade", this.Upgrade, new WWWPost.ChangeParty(0, 0, 0, this.gameUnit.player_unit_id, 0, 0), null, false, null));
		}
	}

	private IEnumerator UpgradeCheck(WWWPost.Response response, MsgBox msgBox)
	{
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
		// When upgrade_able is false, the server message is only shown and nothing more is sent.
		if (response.upgrade_able)
		{
			MsgBox mb = MsgBox.NewMsgBox(false);
			mb.ShowOKCancel(response.message);
			mb.onMsgBoxClose = this.OnUpgrade;
		}
		else
		{
			MsgBox.CreateMsgBox(response.message);
		}
	}

	private IEnumerator Upgrade(WWWPost.Response response, MsgBox msgBox)
	{
		GameUnit.UpdateUnit(Asset.gameUnit, new GameUnit[]
		{
			response.single_unit
		});
		// For the kanban unit, the main menu image is rebuilt. For example, unit 7 before
		// evolution with friendly 60 of 100 gives "007y" and "h", since 0.6 ≥ 0.5.
		if (response.single_unit.is_kanban == 1)
		{
			Asset.gamePlayerData.kanban = response.single_unit;
			MainMenu.mainMenu.SetAppoint(Asset.gamePlayerData.kanban.unit_id.ToString("000") + ((Asset.gamePlayerData.kanban.evo_step == 0) ? "y" : string.Empty), ((float)Asset.gamePlayerData.kanban.friendly / Asset.gamePlayerData.kanban.friendly_max >= 0.5f) ? "h" : string.Empty);
		}
		// Re-running Ini refreshes the buttons and reloads the portrait, whose file name depends
		// on the new evo_step.
		this.Ini(response.single_unit);
		// Parent takes precedence; U_Parent is refreshed only when Parent is null.
		if (this.Parent != null)
		{
			this.Parent.Refresh(false);
		}
		else if (this.U_Parent != null)
		{
			this.U_Parent.Refresh();
		}
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
		StageControl.CreateStage(response.single_unit.unit_id.ToString("000") + "dengchang", null, null);
	}

	private IEnumerator Dismiss(WWWPost.Response response, MsgBox msgBox)
	{
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
		// The window is hidden before the parents refresh. A non-empty server message is shown
		// afterwards.
		base.GetComponent<UIWindow>().HideWindow();
		if (this.Parent != null)
		{
			this.Parent.Refresh(false);
		}
		else if (this.U_Parent != null)
		{
			this.U_Parent.Refresh();
		}
		if (response.message != null && response.message != string.Empty)
		{
			MsgBox.CreateMsgBox(response.message);
		}
	}

	private IEnumerator Gift(WWWPost.Response response, MsgBox msgBox)
	{
		GameUnit.UpdateUnit(Asset.gameUnit, new GameUnit[]
		{
			response.single_unit
		});
		// Only the friendly value is redrawn here; the other stats stay as shown.
		this.gameUnit = response.single_unit;
		this.tx_Friendly.text = this.gameUnit.friendly.ToString();
		if (this.Parent != null)
		{
			this.Parent.Refresh(true);
		}
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
		if (response.message != null && response.message != string.Empty)
		{
			MsgBox.CreateMsgBox(response.message);
		}
	}

	private IEnumerator LockCharacter(WWWPost.Response response, MsgBox msgBox)
	{
		GameUnit.UpdateUnit(Asset.gameUnit, new GameUnit[]
		{
			response.change_unit
		});
		this.gameUnit = response.change_unit;
		if (this.CP_Parent != null)
		{
			// The portrait keeps its own GameUnit reference, so it is replaced with the returned
			// one.
			this.CP_Parent.gameUnit = this.gameUnit;
		}
		if (this.U_Parent != null)
		{
			this.U_Parent.Refresh();
		}
		this.bt_Lock.gameObject.SetActive(this.gameUnit.is_locked == 0);
		this.bt_unLock.gameObject.SetActive(this.gameUnit.is_locked != 0);
		this.bt_unLock.interactable = (this.gameUnit.is_locked != 2);
		this.im_lock.SetActive(this.gameUnit.is_locked != 0);
		this.im_unlock.SetActive(this.gameUnit.is_locked == 0);
		yield return new WaitForEndOfFrame();
		msgBox.Hide();
	}

	private IEnumerator UpGameData(WWWPost.Response response, MsgBox msgBox)
	{
		this.im_Physics.gameObject.SetActive(this.gameUnit.atk_type == 1);
		this.im_Magic.gameObject.SetActive(this.gameUnit.atk_type != 1);
		this.im_Star.sprite = this.Star[this.gameUnit.star - 1];
		this.tx_Name.text = this.gameUnit.name + "  Level:" + this.gameUnit.level;
		this.tx_HP.text = this.gameUnit.hp.ToString();
		this.tx_ATK.text = this.gameUnit.atkp.ToString();
		this.tx_DEFP.text = this.gameUnit.defp.ToString();
		this.tx_MEDEFP.text = this.gameUnit.mdefp.ToString();
		this.tx_SPD.text = this.gameUnit.spd.ToString();
		this.tx_BuildP.text = this.gameUnit.buildp.ToString();
		// The skill texts and the address are indexed by unit_id minus one.
		this.tx_SkillName.text = Asset.objectText.GetSkillName(this.gameUnit.unit_id - 1);
		this.tx_SkillText.text = Asset.objectText.GetSkillText(this.gameUnit.unit_id - 1);
		this.tx_Address.text = this.address[this.gameUnit.unit_id - 1];
		this.tx_Friendly.text = this.gameUnit.friendly.ToString();
		this.yingyang.Value = this.gameUnit.yinyang;
		// The file name gets a "y" suffix before evolution. For example, unit 7 with evo_step 0
		// loads "Detail/007y.png", and after evolution it loads "Detail/007.png".
		yield return base.StartCoroutine(Asset.LoadAssetList("Character", null, new string[]
		{
			"Detail/" + this.gameUnit.unit_id.ToString("000") + ((this.gameUnit.evo_step == 0) ? "y" : string.Empty) + ".png"
		}));
		Texture2D T2D = (Texture2D)Asset.LoadGameObjectList[0];
		// Crops the top of the texture to a 345 by 370 aspect ratio. For example, a 690×1000
		// texture gives a 690×740 rect starting at y = 260, because sprite rects count from the
		// bottom.
		this.im_Character.sprite = Sprite.Create(T2D, new Rect(0f, T2D.height - T2D.width / 345f * 370f, T2D.width, T2D.width / 345f * 370f), Vector2.zero);
		msgBox.Hide();
	}

	private void OnWindowHide()
	{
		// Closes an open gift window together with this one.
		if (this.GO_ShowWindow != null)
		{
			this.GO_ShowWindow.GetComponent<UIWindow>().HideWindow();
		}
	}

	private void OnWindowHided()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
