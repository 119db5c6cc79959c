/*
 * Drives a headless game client against a test server to check the town's buildings at work. Every
 * test opens a logged-in game on the build screen, sometimes changing server rules or buildings
 * first. It then clicks scene objects by path and waits for on-screen text. Asserts check both the
 * screen and the player stored on the server. Helpers read buildings straight from server state,
 * so checks see what requests stored rather than what the UI draws.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Console = UnityEngine.Headless.Player;

// The town's buildings at work: cornucopia, vortex, smelter, drill ground, building events, wandering characters.
public class WorksTests
{
    /// <summary>
    /// Setup runs before login, so changed rules and buildings are already in the state the client
    /// loads. Waiting until tx_AreaMax reads 10 means the build screen is open before any test
    /// clicks.
    /// </summary>
    static TestGame Open(System.Action<TestGame> setup = null)
    {
        var g = new TestGame();
        setup?.Invoke(g);
        g.Login("player", "player123");
        g.WaitFor("测试玩家");
        g.Do("click bt_Build");
        g.WaitFor("tx_AreaMax [Text] \"10\"");
        return g;
    }

    static PlayerState P(TestGame g) => g.Server.State.Account("player").player;
    /// <summary>
    /// First throws when the player has no building of that kind. Plot names the scene object from
    /// the building's pos, so pos 7 gives Plot7.
    /// </summary>
    static Building B(TestGame g, int kind) => P(g).town.buildings.First(b => b.building_id == kind);
    static string Plot(TestGame g, int kind) => "Plot" + B(g, kind).pos;

    // Clicks through stories (the first option where there is one) until the screen shows the text and no story.
    static string Play(TestGame g, string until)
    {
        string seen = "";
        // Stops once the text is shown with no story button left, or after 30 steps. Each step
        // prefers an option, then advancing the story, and otherwise waits a second.
        for (int i = 0; i < 30 && !(g.Screen.Contains(until) && !g.Screen.Contains("StoryStage(Clone) [Button]")); i++)
        {
            // Screens are gathered so callers can assert on dialogue that has already been
            // replaced.
            seen += g.Screen;
            g.Do(g.Screen.Contains("/Option") ? "click Option" : g.Screen.Contains("StoryStage(Clone) [Button]") ? "click StoryStage" : "wait 1");
        }
        return seen + g.WaitFor(until);
    }

    [Fact]
    public void CornucopiaGift()
    {
        using var g = Open();
        string plot = Plot(g, 1);
        g.Do("click " + plot, "click " + plot + "/Cornucopia/Use");
        string s = g.WaitFor("签到成功！第3天的礼物已收下");
        Assert.Contains("Gifts/Day1/Count [Text] \"×100\"", s);
        // Counts lines holding a stamp image; exactly three are expected.
        Assert.Equal(3, s.Split('\n').Count(l => l.Contains("/Stamp [Image]")));
        Assert.Equal(13, P(g).Item(101).count);
        // After both panels close, a second use must give the already-claimed message instead of a
        // gift.
        g.Do("click MsgBox/bt_OK", "click MM_SignIn/bt_Break", "click " + plot + "/Cornucopia/Use");
        g.WaitFor("今天已经领取过了");
    }

    [Fact]
    public void FishingWithBaitBringsANewUnit()
    {
        // Shortening the fishing time lets the gain button appear within the test.
        using var g = Open(t => t.Server.State.rules["fishing_seconds"] = 2);
        string plot = Plot(g, 2);
        g.Do("click " + plot, "click " + plot + "/Vortex/Use");
        g.WaitFor("GO_ItemList/Food(Clone)/tx_Name");
        g.Do("click MM_Food/GO_ItemList/Food");
        g.WaitFor("确定使用 硬肉脯 吗？");
        g.Do("click MsgBox/bt_OK");
        // Read from the server right after confirming the bait, before the gain button shows.
        Assert.Equal(2, B(g, 2).status);
        g.WaitFor(plot + "/bt_Gain");
        g.Do("click " + plot + "/bt_Gain");
        Assert.Contains("你、你好……我是耳鼠", Play(g, "GO_Spine/002(Clone)"));
        // The caught unit is appended, so it is the last one in the list.
        Assert.Equal(5, P(g).units.Count);
        Assert.Equal(10, P(g).units.Last().unit_id);
        Assert.Equal(2, P(g).Item(151).count);
    }

    [Fact]
    public void SmelterRefusesFewerThanThreeThenCooks()
    {
        using var g = Open();
        string plot = Plot(g, 9);
        g.Do("click " + plot, "click " + plot + "/Smelter/Use");
        g.WaitFor("SmelterItem(Clone)/tx_Name [Text] \"小片鼠肉\"");
        g.Do("click MM_Smelter/bt_OK");
        // With nothing added, confirming must be refused.
        g.WaitFor("至少添加三个材料到熔炉中");
        g.Do("click MsgBox/bt_OK");
        // Three adds reach the minimum the refusal asked for.
        for (int i = 0; i < 3; i++) g.Do("click SmelterItem/bt_Add");
        g.Do("click MM_Smelter/bt_OK");
        Assert.DoesNotContain("MM_Smelter", g.WaitFor("硬肉脯：1"));
        Assert.Equal(7, P(g).Item(101).count);
        Assert.Equal(4, P(g).Item(151).count);
    }

    [Fact]
    public void DrillGroundTrainsAndGivesExp()
    {
        // Moving building kinds 10 and 6 to pos 7 and 8 fixes their plot names, so Plot8 can be
        // clicked directly.
        using var g = Open(t => { t.Server.State.rules["train_hour_seconds"] = 2; B(t, 10).pos = 7; B(t, 6).pos = 8; });
        string plot = Plot(g, 10);
        g.Do("click " + plot, "click " + plot + "/DrillGround/Use");
        g.WaitFor("CharacterList/Unit(Clone)/tx_Level [Text] \"2\"");
        g.Do("click CharacterList/Unit", "click MM_UnitySelectCharacter/bt_OK");
        Assert.Contains("Plot8/Norm(Clone)/tx_Title", g.Do("click Plot8", "screen")); // drawn after the trainees' portraits
        // The chosen unit 4 is stored as a trainee, and its status changes on the server.
        Assert.Equal(new[] { 4 }, B(g, 10).ext.training_units);
        Assert.Equal(3, P(g).Unit(4).status);
        g.WaitFor(plot + "/bt_Gain");
        g.Do("click " + plot + "/bt_Gain");
        string screen = g.WaitFor("耳鼠 Lv.2：");
        int exp = P(g).Unit(4).exp; // 100 a training hour; a slow machine may let two pass
        // With 2-second hours, one hour gives 100 and two give 200; both pass.
        Assert.True(exp > 0 && exp % 100 == 0);
        Assert.Contains("耳鼠 Lv.2：" + exp + "经验", screen);
    }

    [Fact]
    public void BuildingEventStoryThenResponse()
    {
        using var g = Open();
        g.WaitFor("002(Clone)/Tip(Clone)");
        string plot = Plot(g, 2); // fishing refreshes the town: the walker is new, and so is its bubble
        // Feeds bait in one chain so the building enters status 2.
        g.Do("click " + plot, "click " + plot + "/Vortex/Use", "click MM_Food/GO_ItemList/Food", "click MsgBox/bt_OK");
        Assert.Equal(2, B(g, 2).status);
        g.WaitFor("002(Clone)/Tip(Clone)");
        // Unity's == null is true for destroyed objects, so this finds timer callbacks still held
        // by discarded windows.
        Assert.DoesNotContain(UpGameDataControl.OnTimer, t => t.Target is BuildListWindow w && w == null); // the old plots' windows
        Assert.DoesNotContain("refused", g.Do("click 002/Tip"));
        Assert.Contains("原来是一只迷路的耳鼠", Play(g, "新的妖怪加入了城镇"));
        // Answering the event clears it from building 3.
        Assert.Null(B(g, 3).ext.run_event);
        Assert.Equal(10, P(g).units.Last().unit_id);
        Assert.Contains(g.Server.Requests, r => r.EndsWith("/game/building/event/response"));
    }

    [Fact]
    public void WanderingCharacterSaysHelloThenGetsAgitated()
    {
        // With building 3's event cleared, no bubble appears and taps reach the walker.
        using var g = Open(t => P(t).Building(3).ext.run_event = null);
        g.WaitFor("GO_Spine/002(Clone) [Button]");
        var ai = GameObject.Find("002(Clone)").GetComponent<AI_WBuild>();
        Assert.DoesNotContain("Tip(Clone)", g.Screen);
        var seen = new System.Collections.Generic.List<string>();
        // At most 10 taps; stops once blackline plays. Track 2 may be empty, hence the null check.
        for (int i = 0; i < 10 && !seen.Contains("blackline"); i++)
        {
            ai.GetComponent<Button>().onClick.Invoke();
            Console.RunFrames(0.2F);
            seen.Add(ai.SpineList[0].AnimationState.GetCurrent(2)?.Animation);
            Console.RunFrames(1);
        }
        Assert.Equal("tap", seen[0]);
        Assert.Equal("blackline", seen.Last());
        // More than five taps, so the walker needs repeated taps before it changes.
        Assert.True(seen.Count > 5);
    }
}
