/*
 * Drives the logged-in regular player through the warehouse tabs, mail, notices and a story event
 * with console commands. Each test checks two things: the rendered screen text and the test
 * server's stored state. Open gives every test the same starting point, the main menu after login,
 * and each test disposes its own game with using.
 */
using Xunit;

// Warehouse, mail, notices and story events, played as the regular provisioned player.
public class InboxTests
{
    /// <summary>
    /// Returns only once the player's display name is on screen, so callers can click main-menu
    /// buttons straight away.
    /// </summary>
    static TestGame Open()
    {
        var g = new TestGame();
        g.Login("player", "player123");
        g.WaitFor("测试玩家");
        return g;
    }

    [Fact]
    public void WarehouseTabsShowEachKind()
    {
        using var g = Open();
        g.Do("click bt_WareHouse");
        string s = g.WaitFor("早稻田图纸");
        Assert.Contains("鱼跃池图纸", s);
        // Each tuple holds a tab button, an item name to wait for, a second item on the same tab,
        // and a quoted count that must appear. The blueprint's absence proves the tab replaced the
        // list rather than adding to it.
        foreach (var (tab, name, more, count) in new[] { ("bt_Gift", "檀木雕像", "枣泥绿豆糕", "\"3\""), ("bt_Bait", "硬肉脯", "鲜味球", "\"2\""),
            ("bt_Food", "小片鼠肉", "小粒豆子", "\"10\""), ("bt_Debris", "灵丹碎片", "祸斗沉睡的记忆", "\"5\"") })
        {
            g.Do("click " + tab);
            s = g.WaitFor(name);
            Assert.Contains(more, s);
            Assert.Contains(count, s);
            Assert.DoesNotContain("早稻田图纸", s);
        }
        // Requests holds one entry per request path, so joining them lets Contains find the pack
        // call inside any one of them.
        Assert.Contains("/game/pack", string.Join(" ", g.Server.Requests));
    }

    [Fact]
    public void BlueprintCannotBeUsedInWarehouse()
    {
        using var g = Open();
        g.Do("click bt_WareHouse");
        g.WaitFor("早稻田图纸");
        g.Do("click Blueprint(Clone)");
        g.WaitFor("不可以直接在仓库内使用蓝图");
    }

    [Fact]
    public void MailListAndReceive()
    {
        using var g = Open();
        // p refers to the server's own player record, so later assertions see what the receive
        // request changed there.
        var p = g.Server.State.Account("player").player;
        g.Do("click bt_EMail");
        string s = g.WaitFor("欢迎来到百妖乡");
        Assert.Contains("金币×500 玉×10 手工毛衣套装×1", s);
        Assert.Contains("乡里最近来了不少新面孔", s);
        g.Do("click EMail(Clone)/bt_Receive");
        // Waiting for the new gold figure confirms the UI refreshed after receiving. The main menu
        // shows 5000 gold and 200 jade, and the ×500 and ×10 attachment turns them into 5500 and
        // 210.
        s = g.WaitFor("\"5500\"");
        Assert.Contains("\"210\"", s);
        Assert.DoesNotContain("欢迎来到百妖乡", s);
        // Of the two mails listed, only the one not received is left on the server.
        Assert.Single(p.mails);
        // The server credited item 2 with a count of 1 from the attachment.
        Assert.Equal(1, p.Item(2).count);
    }

    [Fact]
    public void NoticesListed()
    {
        using var g = Open();
        g.Do("click bt_Bulletin");
        string s = g.WaitFor("开服公告");
        Assert.Contains("欢迎各位乡长", s);
        Assert.Contains("维护预告", s);
        Assert.Contains("例行维护", s);
    }

    [Fact]
    public void StoryEventPlayedAndFinished()
    {
        using var g = Open();
        // The story record is taken before playing. The loop below keeps going while its status is
        // 1, and the test expects 2 once the story is finished.
        var story = g.Server.State.Account("player").player.stories[0];
        g.Do("click bt_Event");
        Assert.Contains("Level: 3", g.WaitFor("天狗的心事"));
        g.Do("click StoryButton(Clone)");
        string seen = "";
        UnityEngine.Texture model = null;
        // The loop is capped at 40 rounds so that a stuck story fails the test instead of hanging
        // it. Each round clicks the stage when it is clickable and otherwise waits a second, and
        // every screen is added to seen because the dialogue lines pass by.
        for (int i = 0; i < 40 && story.status == 1; i++)
        {
            string s = g.Screen;
            seen += s;
            UnityEngine.Transform models = UnityEngine.GameObject.Find("Live2DModelList").transform;
            // Keeps the first Live2D model camera's render texture so the test can later check it
            // was destroyed.
            if (models.childCount > 0) model = models.GetChild(0).GetComponent<UnityEngine.Camera>().targetTexture;
            g.Do(s.Contains("StoryStage(Clone) [Button]") ? "click GamePanel/StoryStage(Clone)" : "wait 1");
        }
        Assert.Contains("大家都说我是猫", seen);
        Assert.Contains("谢谢你", seen);
        string end = g.WaitFor("剧情事件「天狗的心事」完成");
        Assert.DoesNotContain("StoryButton(Clone)", end);
        Assert.Equal(2, story.status);
        Assert.NotNull(model);
        // Unity's overloaded == reports a destroyed object as null while the C# reference itself
        // is still set, which is why NotNull and == null both hold.
        Assert.True(model == null); // the story's render texture went with it

        // The same server record is reused for a second run, so resetting status to 1 makes the
        // event playable again.
        story.status = 1;
        story.ext.story_list[0] = "wu"; // a story the bundle lacks: an error, and nothing plays
        // Dismisses the completion message, closes windows with Home, then reopens the event list
        // and starts the story again.
        g.Do("click MsgBox/bt_OK", "key Home", "click bt_Event", "click StoryButton(Clone)");
        g.WaitFor("错误：执行不存在的剧本");
        // IsPlay staying false shows the stage never began playing the missing story.
        Assert.False(StoryStage.IsPlay);
    }
}
