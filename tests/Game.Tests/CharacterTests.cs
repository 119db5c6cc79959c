/*
 * xUnit tests that play the character screens through the text console. Each test gets a fresh
 * TestGame from Open, which can change server state before login, logs in as the provisioned
 * player, chooses a sort and opens the detail panel of the first unit listed. The tests then click
 * detail buttons and check two things: the text the screen shows, read with First or plain
 * Contains, and the server's stored state, read with Unit or Account.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The character list and its sorts, the detail, lock, dismiss, evolve, gift and the mascot, played through the console.</summary>
public class CharacterTests
{
	/// <summary>
	/// Prefix for controls of the instantiated detail panel. Click paths match trailing hierarchy
	/// segments, so this prefix ties a button such as bt_Close to that panel and not to another
	/// object with the same name.
	/// </summary>
	const string Detail = "MM_CharacterDetail(Clone)/";

	// The regular player's list (Character or Appoint), sorted by a sort-panel button; then the first unit clicked.
	static TestGame Open(string sort, string button = "bt_Character", System.Action<TestGame> setup = null)
	{
		TestGame g = new TestGame();
		// Runs before Login, so changes to the server's state are already in place when the client
		// first loads them.
		setup?.Invoke(g);
		g.Login("player", "player123");
		// The button only appears once the main menu has loaded after login, so it must be waited
		// for before it can be clicked.
		g.WaitFor(button);
		// The sort is chosen before any unit is opened, so the unit clicked is whichever comes
		// first in that sort.
		g.Do("click " + button, "click SortPanel/" + sort, "click CharacterList/Unit(Clone)");
		return g;
	}

	/// <summary>
	/// Reads the server's stored state, not the screen. Dismiss expects null here once the unit is
	/// gone.
	/// </summary>
	static GameUnit Unit(TestGame g, int id) => g.Server.State.Account("player").player.Unit(id);

	// The first text shown for a path ending, e.g. the first portrait's level.
	static string First(string screen, string path) => Regex.Match(screen, Regex.Escape(path) + @" \[Text\] ""([^""]*)""").Groups[1].Value;

	[Fact]
	public void SortByEveryType()
	{
		using TestGame g = Open("ID");
		// Closes the detail panel that Open left up, then opens the sort panel again.
		g.Do("click " + Detail + "bt_Close", "click bt_Sort");
		// A parallel array: texts[i] is the label the sort button must show after types[i] is
		// chosen.
		string[] types = { "ID", "Element", "GetTime", "Star", "Friendly", "Level", "Childhood", "Adult" };
		string[] texts = { "编号", "元素属性", "入手顺序", "稀有度", "好感度", "等级", "幼年", "成年" };
		for (int i = 0; i < types.Length; i++)
		{
			g.Do("click SortPanel/" + types[i]);
			Assert.Equal(texts[i], First(g.Screen, "bt_Sort/Label"));
		}
		// Each sort changes what the first portrait shows: with Level its level is 20, and with
		// Friendly its sort text is 40.
		g.Do("click SortPanel/Level");
		Assert.Equal("20", First(g.Screen, "Unit(Clone)/tx_Level"));
		g.Do("click SortPanel/Friendly");
		Assert.Equal("40", First(g.Screen, "Unit(Clone)/tx_Tx_Sort"));
	}

	[Fact]
	public void LockedOrInPartyIsNotDismissed()
	{
		using TestGame g = Open("Level");
		// With the Level sort the first unit is unit 3, the one the later state checks look up.
		Assert.Equal("耳鼠  Level:20", First(g.Screen, Detail + "tx_Name"));
		g.Do("click " + Detail + "bt_Lock");
		// The lock is checked on the server, where is_locked becomes 1, as well as on the screen,
		// where the button becomes bt_unLock.
		Assert.Equal(1, Unit(g, 3).is_locked);
		Assert.Contains(Detail + "bt_unLock", g.Screen);
		g.Do("click " + Detail + "bt_Dismiss");
		Assert.Contains("\"角色已锁定\"", g.Screen);
		// Closes the refusal box, reopens the list sorted by Friendly and tries to dismiss its
		// first unit, which must be refused for being in the party.
		g.Do("click MsgBox(Clone)/bt_OK", "click " + Detail + "bt_Close", "click SortPanel/Friendly", "click CharacterList/Unit(Clone)", "click " + Detail + "bt_Dismiss");
		Assert.Contains("\"角色在队伍中，无法遣散\"", g.Screen);
		// Neither refusal may remove a unit from the server's state.
		Assert.NotNull(Unit(g, 2));
		Assert.NotNull(Unit(g, 3));
	}

	[Fact]
	public void Dismiss()
	{
		using TestGame g = Open("Level");
		g.Do("click " + Detail + "bt_Dismiss");
		Assert.Contains("确定要遣散吗", g.Screen);
		g.Do("click MsgBox(Clone)/bt_OK");
		// The dismissal finishes only after its farewell message appears. WaitFor returns the
		// screen showing it, and that screen is used for the count below.
		string screen = g.WaitFor("耳鼠离开了城镇");
		Assert.Null(Unit(g, 3));
		// Counts the list entries left after the dismissal; the pattern needs the " [" that
		// follows a shown object's path.
		Assert.Equal(3, Regex.Matches(screen, @"Unit\(Clone\) \[").Count);
	}

	[Fact]
	public void EvolveAsksThenPlaysTheAppearanceStory()
	{
		using TestGame g = Open("Level");
		g.Do("click " + Detail + "bt_Evolution");
		Assert.Contains("可以进化", g.Screen);
		g.Do("click MsgBox(Clone)/bt_OK");
		Assert.Contains("谢谢你一直照顾我", g.WaitFor("tx_Text [Text] \"我、我变得更强了……测试玩家，谢谢你一直照顾我。\""));
		Assert.Equal(1, Unit(g, 3).evo_step);
		// The trailing \s keeps a longer sprite name that begins with 010 from passing.
		Assert.Matches(Regex.Escape(Detail + "im_Character [Image] sprite=010") + @"\s", g.Screen);
	}

	[Fact]
	public void GiftRaisesFriendliness()
	{
		using TestGame g = Open("Level");
		// Opens the gift list and picks its first food entry, which raises the confirmation asked
		// about below.
		g.Do("click " + Detail + "bt_Gift", "click MM_Food(Clone)/GO_ItemList/Food(Clone)");
		Assert.Contains("确定要将 檀木雕像 送给耳鼠吗？", g.Screen);
		g.Do("click MsgBox(Clone)/bt_OK");
		Assert.Equal("10", First(g.WaitFor("好感度提升了10"), Detail + "tx_Friendly"));
		Assert.Equal(10, Unit(g, 3).friendly);
		// The gifted item must have left exactly one behind in the server's inventory.
		Assert.Equal(1, g.Server.State.Account("player").player.Item(1).count);
	}

	[Fact]
	public void AppointLoadsTheNewMascot()
	{
		using TestGame g = Open("Friendly", "bt_Appoint", t => t.Server.State.Account("player").player.Unit(2).friendly = 60);
		Assert.Equal(2, g.Server.State.Account("player").player.kanban);
		// GO_Appoint is a non-public instance field, so it is read through reflection from the
		// MainMenu singleton.
		GameObject appoint = (GameObject)typeof(MainMenu).GetField("GO_Appoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainMenu.mainMenu);
		Assert.Equal("Assets/Resources/Live2D/002y/002y_zhuh.model.json", appoint.GetComponent<LAppModelProxy>().path);
		Assert.DoesNotContain("任命失败", g.Screen);
		// Neither a failure message nor a character-select dialog may be left on the screen.
		Assert.DoesNotContain("MM_UnitySelectCharacter", g.Screen);
	}
}
