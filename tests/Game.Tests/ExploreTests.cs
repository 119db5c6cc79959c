/*
 * xUnit tests that play the explore screens as the provisioned player through the console. Open
 * can change the player's server state before login, then waits for the main menu and opens the
 * explore map. Explore starts the first stage point with a chosen time and party 1. Play clicks
 * through story screens until a given text appears. Each test then checks both the shown screens
 * and the server's PlayerState.
 */
using Xunit;

// Explore, played as the regular provisioned player.
public class ExploreTests
{
    static TestGame Open(System.Action<PlayerState> setup = null)
    {
        var g = new TestGame();
        // The setup edits the server's PlayerState before login, so the client sees those maps and
        // stages from the start.
        setup?.Invoke(g.Server.State.Account("player").player);
        g.Login("player", "player123");
        g.WaitFor("测试玩家");
        g.Do("click bt_Explore");
        // Waits until at least one stage point's name is shown, so the map is ready to be clicked.
        g.WaitFor("ExplorePoint(Clone)/tx_Name");
        return g;
    }

    // Clicks the first stage point, picks the time (none: unlimited) and party 1.
    static string Explore(TestGame g, string mode = null)
    {
        // Paths match their trailing segments in hierarchy order, so this clicks the first stage
        // point listed.
        g.Do("click ExplorePoint");
        g.WaitFor("48小时");
        // With no mode given, the dialog's default choice is kept.
        if (mode != null) g.Do("click " + mode);
        g.Do("click MM_ModeMsgBox(Clone)/bt_OK");
        g.WaitFor("队伍 1");
        g.Do("click MM_Unity(Clone)/bt_OK");
        return g.WaitFor("MM_UsualScene(Clone)/tx_Name", "战斗胜利");
    }

    // Plays stories by clicking (options: the first) until the screen shows the text; returns every screen seen.
    static string Play(TestGame g, string until)
    {
        string seen = "";
        // Stops after 60 rounds at most. Each round adds the current screen to seen, so the text
        // also counts if it showed on a screen that has since gone.
        for (int i = 0; i < 60 && !seen.Contains(until); i++)
        {
            string s = g.Screen;
            seen += s;
            // Checks in order: an option (the first is clicked), an outline, then the story stage
            // button, and otherwise waits one second for the story to advance.
            g.Do(s.Contains("/Option") ? "click Option" : s.Contains("/OutLine") ? "click OutLine" : s.Contains("StoryStage(Clone) [Button]") ? "click StoryStage" : "wait 1");
        }
        // If 60 rounds were not enough, the search falls back to WaitFor.
        return seen.Contains(until) ? seen : g.WaitFor(until);
    }

    [Fact]
    public void MapsSwitchAndLockedMap()
    {
        // Opens the second map and stage 4 before login.
        using var g = Open(p => { p.maps[1].status = 1; p.Stage(4).status = 1; });
        string s = g.WaitFor("青丘溪边");
        Assert.Contains("GO_SiteList [Image] sprite=qingqiu", s);
        g.Do("click bt_TimeLimit1");
        g.WaitFor("暂未开放");
        // "MsgBox" also matches the instantiated "MsgBox(Clone)", because path segments match with
        // or without the (Clone) suffix.
        g.Do("click MsgBox/bt_OK", "click bt_Right");
        s = g.WaitFor("昆仑山口");
        Assert.DoesNotContain("青丘溪边", s);
        g.Do("click bt_Right");
        s = g.WaitFor("尚未开放");
        Assert.Contains("sprite=penglai", s);
        // The third map shows its sprite and a not-open notice, but no stage points.
        Assert.DoesNotContain("ExplorePoint", s);
        g.Do("click bt_Left");
        Assert.DoesNotContain("尚未开放", g.WaitFor("昆仑山口"));
    }

    [Fact]
    public void NewMapPlaysItsEvent()
    {
        using var g = Open();
        var p = g.Server.State.Account("player").player;
        g.Do("click bt_Right");
        // Moving to the second map plays its opening event. The event's screens must show that
        // map's background, and the server then marks the map open.
        Assert.Contains("sprite=kunlun", Play(g, "通往昆仑的山路打开了"));
        Assert.Equal(1, p.maps[1].status);
        Play(g, "昆仑山口");
        Assert.DoesNotContain("尚未开放", g.Screen);
    }

    [Fact]
    public void StartWithTimeAndParty()
    {
        using var g = Open();
        string s = Explore(g, "Mode3");
        Assert.Contains("\"青丘山脚\"", s);
        Assert.Contains("tx_Time [Text] \"00:00:", s);
        // The party's unit must have been instantiated in the scene once the stage started.
        Assert.NotNull(UnityEngine.GameObject.Find("U001(Clone)"));
        var p = g.Server.State.Account("player").player;
        var st = p.Stage(1);
        // One tuple compares the stage's status, mode, party number and the span between
        // started_at and finished_at.
        Assert.Equal((2, 1, 1, 30L), (st.status, st.mode, st.party_no, st.finished_at - st.started_at));
        // Party 1 is marked busy with status 2 while it explores.
        Assert.Equal(2, p.parties.normal[0].status);
    }

    [Fact]
    public void StageEvent()
    {
        using var g = Open();
        Explore(g);
        g.WaitFor("GO_Tip");
        g.Do("click GO_Tip");
        Assert.Contains("上前查看", Play(g, "获得金币：100"));
        var p = g.Server.State.Account("player").player;
        // 5100 is the starting 5000 gold plus the 100 the event gave. The stage's pending
        // run_event is then cleared.
        Assert.Equal(5100, p.profile.currency.gold);
        Assert.Null(p.Stage(1).ext.run_event);
    }

    [Fact]
    public void RecallWithWarReportSpoilsAndStories()
    {
        using var g = Open();
        Explore(g, "Mode1");
        // The recall asks for confirmation in a separate box, whose OK leads to the war report.
        g.Do("click bt_ReSummon");
        g.WaitFor("MM_NeedMsgBox");
        g.Do("click MM_NeedMsgBox(Clone)/bt_OK");
        string s = g.WaitFor("战斗胜利");
        Assert.Contains("一群小狐妖拦住去路", s);
        // The report lists its lines joined by an escaped \n, as the console prints text on one
        // line.
        Assert.Contains("经验：50\\n金币：200\\n妖魂：20\\n道具：小片鼠肉\\n道具：卷曲虾米\\n妖怪：耳鼠", s);
        s = Play(g, "我是耳鼠");
        Assert.Contains("我们探索回来啦", s);
        var p = g.Server.State.Account("player").player;
        // Gold is 5000 plus the report's 200. The count is of units with unit_id 10, which the
        // report lists among its spoils.
        Assert.Equal((199, 5200, 3), (p.profile.currency.jade, p.profile.currency.gold, p.units.FindAll(u => u.unit_id == 10).Count));
        // After the recall, stage 1 and party 1 are back to status 1, and stage 3 also has status
        // 1.
        Assert.Equal((1, 1, 1), (p.Stage(1).status, p.parties.normal[0].status, p.Stage(3).status));
    }

    [Fact]
    public void BossStageFinishesAtOnce()
    {
        // Before login, stages 1 and 2 get status 0 and stage 3 status 1. The test then expects
        // the boss fight's report right after the stage starts.
        using var g = Open(p => { p.Stage(1).status = p.Stage(2).status = 0; p.Stage(3).status = 1; });
        g.WaitFor("九尾狐穴");
        Explore(g);
        string s = g.WaitFor("战斗胜利");
        Assert.Contains("九尾狐现身", s);
        Assert.Contains("妖怪：天狗", s);
    }
}
