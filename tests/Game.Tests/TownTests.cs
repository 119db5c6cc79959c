/*
 * Plays the regular player's town through the console: building from a blueprint, upgrading,
 * harvesting, dismantling, reclaiming floors, ladders, and party editing. Assertions check the
 * screen and the server's live player record, read through P and At. It then calls the server
 * handlers directly to check refusals, and tests the static update and sort rules of the
 * buildings, parties and units. SetAsset and AssetT reach the game's internal Asset class by
 * reflection. The update rules write their results back into Asset's fields.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>The town (floors, building) and the parties, played through the console; then the rules they rest on.</summary>
public class TownTests
{
	// Asset is internal to the game assembly.
	static readonly Type AssetT = typeof(MsgBox).Assembly.GetType("Asset");
	/// <summary>
	/// Writes a public static field of Asset, seeding the state that the update rules work on.
	/// </summary>
	static void SetAsset(string field, object value) => AssetT.GetField(field).SetValue(null, value);

	static Building B(int id, int floor, int pos) => new Building { player_building_id = id, floor = floor, pos = pos };
	/// <summary>
	/// Star and level default to 1.
	/// </summary>
	static GameUnit U(int id, int unitId, int star = 1, int level = 1) => new GameUnit { player_unit_id = id, unit_id = unitId, star = star, level = level };

	// The regular player's town (opened twice: the first opening may lose MM_Build's timer to a tick before /game/building answers).
	static TestGame Town()
	{
		TestGame g = new TestGame();
		g.Login("player", "player123");
		g.WaitFor("MainMenu(Clone)/bt_Build");
		g.Do("click MainMenu/bt_Build");
		// Waiting for Plot10 confirms that the building data arrived and the plots were drawn.
		g.WaitFor("GO_Build/Plot10");
		g.Do("click MM_Build/bt_Close", "click MainMenu/bt_Build");
		g.WaitFor("GO_Build/Plot10");
		return g;
	}

	/// <summary>
	/// Returns the server's live record, so changes made through the UI show up here.
	/// </summary>
	static PlayerState P(TestGame g) => g.Server.State.Account("player").player;
	static Building At(TestGame g, int floor, int pos) => P(g).town.buildings.FirstOrDefault(b => b.floor == floor && b.pos == pos);
	/// <summary>
	/// The trailing newline makes the sprite match exactly, so "8" cannot match "8_1".
	/// </summary>
	static string Plot(int n, string sprite) => "GO_Build/Plot" + n + " [Image,Button] sprite=" + sprite + "\n";
	/// <summary>
	/// A regular expression: the tree sprite's single digit is left open.
	/// </summary>
	static string Tree(int n) => "GO_Build/Plot" + n + @" \[Image,Button\] sprite=Tree_\d";

	// Skips the first-build story and closes it on its outline; returns what was shown.
	static string SkipStory(TestGame g)
	{
		string seen = g.WaitFor("StoryStage");
		// At most 20 rounds: click Skip while it is off, then the outline to close the story,
		// otherwise wait a second.
		for (int i = 0; i < 20 && g.Screen.Contains("StoryStage"); i++)
		{
			string s = g.Screen;
			seen += s;
			g.Do(s.Contains("bt_Skip [Toggle] isOn=False") ? "click bt_Skip" : s.Contains("/OutLine") ? "click OutLine" : "wait 1");
		}
		return seen;
	}

	[Fact]
	public void BuildFromBlueprintOntoChosenPlotThenFinishByTime()
	{
		using TestGame g = Town();
		// Blueprint 3 costs 100 gold and takes 10 seconds. After confirming, plot 8 shows the BK
		// sprite, and clicking it places the building there.
		g.Do("click MM_Build/bt_Build", "click Blueprint#3", "click MM_Unity/bt_OK");
		string need = g.Screen;
		Assert.Contains("MM_NeedMsgBox(Clone)/tx_Money [Text] \"100\"", need);
		Assert.Contains("\"00:00:10\"", need);
		Assert.Contains(Plot(8, "BK"), g.Do("click MM_NeedMsgBox/bt_OK", "screen"));
		g.Do("click Plot8");
		Building b = At(g, 1, 8);
		Assert.Equal(8, b.building_id);
		Assert.Equal(2, b.status);
		// 5000 gold minus the 100 cost leaves 4900. Item 508 drops to 0, and the building party's
		// status becomes 2 while it works.
		Assert.Equal(4900, P(g).profile.currency.gold);
		Assert.Equal(0, P(g).Item(508).count);
		Assert.Equal(2, P(g).parties.build[0].status);
		Assert.Contains("鱼跃池落成", SkipStory(g));
		// Once time runs out, the building and its party both return to status 1.
		g.WaitFor(Plot(8, "8_1"));
		Assert.Equal(1, b.status);
		Assert.Equal(1, P(g).parties.build[0].status);
		Assert.Contains("Plot8/Norm(Clone)/tx_Title [Text] \"鱼跃池\"", g.Do("click Plot8", "screen"));
	}

	[Fact]
	public void UpgradeThenFinishFast()
	{
		using TestGame g = Town();
		// The upgrade takes 20 seconds and costs 200 gold, so 5000 becomes 4800. Finishing fast
		// spends jade and brings plot 4 to level 2.
		g.Do("click Plot4", "click Plot4/Norm/bt_Extend", "click MsgBox/bt_OK", "click MM_Unity/bt_OK");
		Assert.Contains("\"00:00:20\"", g.Do("screen"));
		Assert.Contains(Plot(4, "Working"), g.Do("click MM_NeedMsgBox/bt_OK", "screen"));
		Assert.Equal(4800, P(g).profile.currency.gold);
		g.Do("click Plot4", "click Plot4/Norm/bt_Complete");
		Assert.Contains("MM_NeedMsgBox(Clone)/N_1/Jade", g.Screen);
		Assert.Contains(Plot(4, "4_2"), g.Do("click MM_NeedMsgBox/bt_OK", "screen"));
		Assert.Equal(2, At(g, 1, 4).level);
		Assert.True(P(g).profile.currency.jade < 200);
		Assert.Contains("Level [Text] \"等级：     2\"", g.Do("click Plot4", "screen"));
		g.Server.Skew += 60; // past the upgrade's first countdown: the closed window's timer is gone with it
		g.Do("click MM_Build/bt_Unity", "click MM_Unity/bt_Close", "wait 2");
		// A single finish request, the fast one, shows that no request was sent for the old
		// countdown.
		Assert.Single(g.Server.Requests, r => r.EndsWith("/game/building/build/finish")); // the fast one
	}

	[Fact]
	public void HarvestCurrencyAndItemsThenDismantle()
	{
		using TestGame g = Town();
		// Plot 4 yields gold and plot 5 yields item 101. After harvesting, plot 5's gain button is
		// gone, and dismantling it leaves a tree with no building stored on the server.
		Assert.Contains("\\n金币：", g.Do("click Plot4/bt_Gain", "screen"));
		Assert.True(P(g).profile.currency.gold > 5000);
		Assert.Contains("小片鼠肉：", g.Do("click MsgBox/bt_OK", "click Plot5/bt_Gain", "screen"));
		Assert.True(P(g).Item(101).count > 10);
		Assert.DoesNotContain("Plot5/bt_Gain", g.Do("click MsgBox/bt_OK", "screen"));
		Assert.Contains("确定要拆除此建筑吗", g.Do("click Plot5", "click Plot5/Norm/bt_Dismantle", "screen"));
		Assert.Matches(Tree(5), g.Do("click MsgBox/bt_OK", "screen"));
		Assert.Null(At(g, 1, 5));
	}

	[Fact]
	public void ReclaimFloorsFastAndByTimeThenClimbTheLadder()
	{
		using TestGame g = Town();
		// The right-hand party has no captain and is refused. The left-hand party starts a
		// 30-second reclaim, and town status 2 marks it in progress.
		Assert.Contains("该队伍并未指派队长", g.Do("click MM_Build/bt_Reclaim", "click MM_Unity/bt_Right", "click MM_Unity/bt_OK", "screen"));
		g.Do("click MsgBox/bt_OK", "click MM_Unity/bt_Left", "click MM_Unity/bt_OK");
		Assert.Contains("\"00:00:30\"", g.Screen);
		Assert.Contains("bt_Complete/tx_Reclaim_Time", g.Do("click MM_NeedMsgBox/bt_OK", "screen"));
		Assert.Equal(2, P(g).town.info.status);
		// Finishing fast raises max_floor to 2, and the area maximum shows 20.
		g.Do("click MM_Build/bt_Complete", "click MM_NeedMsgBox/bt_OK");
		Assert.Equal(2, P(g).town.info.max_floor);
		Assert.Contains("tx_AreaMax [Text] \"20\"", g.Screen);

		g.Do("click MM_Build/bt_Reclaim", "click MM_Unity/bt_OK", "click MM_NeedMsgBox/bt_OK");
		// Moving the server clock 60 seconds forward lets the second reclaim finish by time, which
		// raises the floor to 3 and frees the party.
		g.Server.Skew += 60;
		g.Do("click MM_Build/bt_Unity", "click MM_Unity/bt_Close");
		g.WaitFor("MM_Build(Clone)/bt_Accomplish");
		g.Do("click MM_Build/bt_Accomplish");
		Assert.Equal(3, P(g).town.info.max_floor);
		Assert.Equal(1, P(g).parties.build[0].status);

		// Climbing shows the upper floor with a tree at plot 8 and none of floor 1's buildings.
		// The top floor shows no up ladder, and going down twice brings back plot 1.
		Assert.Matches(Tree(8), g.Do("click bt_ULadder_2", "screen"));
		Assert.DoesNotContain("sprite=1_1", g.Screen);
		Assert.Contains("bt_DLadder_1", g.Do("click bt_ULadder_1", "screen"));
		Assert.DoesNotContain("bt_ULadder", g.Screen);
		Assert.Contains(Plot(1, "1_1"), g.Do("click bt_DLadder_1", "click bt_DLadder_2", "screen"));
	}

	[Fact]
	public void PartyAddReplaceRemoveDissolveAndCaptainRules()
	{
		using TestGame g = Town();
		Party p1 = P(g).parties.build[0], p2 = P(g).parties.build[1];
		// Marking party 1 as working on the server locks it in the window and makes dissolving it
		// refused.
		p1.status = 2;
		g.Do("click MM_Build/bt_Unity");
		Assert.Contains("MM_Unity(Clone)/GO_Lock", g.Screen);
		Assert.Contains("队伍在工作中", g.Do("click MM_Unity/bt_Dissolve", "screen"));
		Assert.Contains("\"队伍 2\"", g.Do("click MsgBox/bt_OK", "click MM_Unity/bt_Right", "screen"));
		Assert.Contains("请先设置队长！", g.Do("click GO_UnityList/Slot2", "screen"));
		g.Do("click MsgBox/bt_OK", "click GO_UnityList/Slot1", "click CharacterList/Unit");
		int first = p2.units[0];
		// The first listed unit is 3 or 4. Replace picks the other one, and 7 - first maps 3 to 4
		// and 4 to 3. The replaced unit returns to status 1.
		Assert.Contains(first, new[] { 3, 4 });
		g.Do("click GO_UnityList/Slot1", "click Slot1/Menu/bt_Replace", "click CharacterList/Unit");
		int second = p2.units[0];
		Assert.Equal(7 - first, second);
		Assert.Equal(1, P(g).Unit(first).status);
		g.Do("click GO_UnityList/Slot2", "click CharacterList/Unit");
		Assert.Equal(new[] { second, first, 0, 0 }, p2.units);
		// HP reads 160 with two members, 80 with one, and 0 after dissolving.
		Assert.Contains("tx_HP [Text] \"160\"", g.Screen);
		// The captain slot's leave button is not interactable.
		Assert.Contains("not interactable", g.Do("click GO_UnityList/Slot1", "click Slot1/Menu/bt_Leave"));
		g.Do("click GO_UnityList/Slot1", "click GO_UnityList/Slot2", "click Slot2/Menu/bt_Leave");
		Assert.Equal(new[] { second, 0, 0, 0 }, p2.units);
		Assert.Contains("tx_HP [Text] \"80\"", g.Screen);
		Assert.Contains("\"小心谨慎\"", g.Screen);
		g.Do("click MM_Unity/bt_Dissolve");
		Assert.Equal(new[] { 0, 0, 0, 0 }, p2.units);
		Assert.True(P(g).units.TrueForAll(u => u.unit_id != 10 || u.status == 1));
		Assert.Contains("tx_HP [Text] \"0\"", g.Screen);
	}

	// The server's answer to a town or party request, as JSON.
	static System.Text.Json.Nodes.JsonNode Ask(GameServer s, string path, object q) => System.Text.Json.JsonSerializer.SerializeToNode(
		s.Handlers[path](System.Text.Json.JsonSerializer.SerializeToNode(q).AsObject(), s.State.Account("player")), GameServer.Json);

	[Fact]
	public void ServerRefusals()
	{
		// A new server with default state. Its handlers are called directly, without HTTP, and the
		// order matters: once the floor upgrade succeeds, party 1 is working, so emptying it is
		// refused.
		GameServer s = new GameServer();
		Assert.Equal("该位置不能建筑", (string)Ask(s, "/game/building/build", new { building_id = 5, party_id = 1, floor = 1, pos = 4 })["message"]);
		Assert.Equal("没有该建筑的图纸", (string)Ask(s, "/game/building/build", new { building_id = 9, party_id = 1, floor = 1, pos = 8 })["message"]);
		Assert.Equal("该队伍并未指派队长", (string)Ask(s, "/game/building/info", new { building_id = 5, level = 1, party_id = 2 })["message"]);
		Assert.Equal("暂无可收获的产出", (string)Ask(s, "/game/building/harvest", new { player_building_id = 3 })["message"]);
		Assert.Equal("建筑已完成", (string)Ask(s, "/game/building/build/finish", new { player_building_id = 4, fast = 1 })["message"]);
		Assert.Equal("请先设置队长！", (string)Ask(s, "/game/party/change", new { party_type = 2, party_id = 2, position = 2, player_unit_id = 3 })["message"]);
		Assert.Equal(1, (int)Ask(s, "/game/party/change", new { party_type = 2, party_id = 1, position = 2, player_unit_id = 3 })["status"]);
		Assert.Equal("队长不能离队", (string)Ask(s, "/game/party/change", new { party_type = 2, party_id = 1, position = 1, player_unit_id = 0 })["message"]);
		Assert.Equal("该角色不能加入队伍", (string)Ask(s, "/game/party/change", new { party_type = 2, party_id = 1, position = 3, player_unit_id = 1 })["message"]);
		Assert.Equal(1, (int)Ask(s, "/game/building/floor/upgrade", new { party_id = 1 })["status"]);
		Assert.Equal("队伍在工作中", (string)Ask(s, "/game/party/empty", new { party_type = 2, party_id = 1 })["message"]);
		Assert.Equal("拓荒尚未完成", (string)Ask(s, "/game/building/floor/finish", new { fast = 0 })["message"]);
	}

	[Fact]
	public void BuildUpdatesReplaceByPlotAppendNewAndRemove()
	{
		// UpdateBuild replaces the building at the same floor and position even under a new ID (2
		// becomes 7) and appends a building on a new plot. RemoveBuild removes by
		// player_building_id.
		GameBuild town = new GameBuild { buildings = new[] { B(1, 1, 1), B(2, 1, 2) } };
		SetAsset("gameBuild", town);
		GameBuild.UpdateBuild(town, new Building { player_building_id = 7, floor = 1, pos = 2, level = 2 });
		GameBuild.UpdateBuild(town, B(3, 2, 2));
		Assert.Equal(new[] { 1, 7, 3 }, town.buildings.Select(b => b.player_building_id));
		GameBuild.RemoveBuild(town, 7);
		Assert.Equal(new[] { 1, 3 }, town.buildings.Select(b => b.player_building_id));
	}

	[Fact]
	public void PartyAndUnitUpdates()
	{
		GameParty parties = new GameParty { normal = new Party[2], build = new Party[2] };
		// The third argument picks the array, 2 for build and 1 for normal, and party_no 2 lands
		// at index 1.
		GameParty.UpdateParty(parties, new Party { party_no = 2, units = new[] { 5, 0, 0, 0 } }, 2);
		GameParty.UpdateParty(parties, new Party { party_no = 1 }, 1);
		Assert.Equal(5, parties.build[1].units[0]);
		Assert.NotNull(parties.normal[0]);
		Assert.Null(parties.build[0]);

		GameUnit[] units = { U(1, 1), U(2, 2) };
		SetAsset("gameUnit", units);
		// UpdateUnit replaces by player_unit_id (unit 2 becomes unit_id 10) and appends units 3
		// and 4. The grown array is read back from Asset's field. RemoveUnit drops player unit 1,
		// and GetUnit returns null for an unknown ID.
		GameUnit.UpdateUnit(units, new[] { U(2, 10), U(3, 1), U(4, 2) });
		GameUnit[] now = (GameUnit[])AssetT.GetField("gameUnit").GetValue(null);
		Assert.Equal(new[] { 1, 10, 1, 2 }, now.Select(u => u.unit_id));
		GameUnit.RemoveUnit(now, 1);
		Assert.Equal(new[] { 2, 3, 4 }, ((GameUnit[])AssetT.GetField("gameUnit").GetValue(null)).Select(u => u.player_unit_id));
		Assert.Null(GameUnit.GetUnit(now, 9));
	}

	[Theory]
	[InlineData("ID", new[] { 1, 2, 3 })]
	[InlineData("Star", new[] { 2, 1, 3 })]
	[InlineData("Level", new[] { 3, 1, 2 })]
	public void SortUnit(string by, int[] order)
	{
		// ID sorts ascending to 1, 2, 3. Star sorts stars 4, 3, 1 descending, giving 2, 1, 3.
		// Level sorts levels 20, 5, 3 descending, giving 3, 1, 2.
		GameUnit[] units = { U(3, 10, 1, 20), U(1, 1, 3, 5), U(2, 2, 4, 3) };
		var sort = AssetT.GetMethod("SortUnit");
		var sorted = (GameUnit[])sort.Invoke(null, new[] { units, Enum.Parse(AssetT.GetNestedType("SortType"), by) });
		Assert.Equal(order, sorted.Select(u => u.player_unit_id));
	}
}
