using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;
using Console = UnityEngine.Headless.Player;

public class StoryTests
{
    // Plays what the screen shows until done: skip on, then the touch area, an option or the outline get their click.
    static string PlayThrough(TestGame g, System.Func<bool> done)
    {
        string seen = "";
        // The forty-step cap ends a story that never reaches done(); done() is checked before each
        // step, so nothing more is clicked once it holds.
        for (int i = 0; i < 40 && !done(); i++)
        {
            string s = g.Screen;
            seen += s;
            // Skip is clicked first, while it is still off, so the story runs ahead. A screen with
            // none of the four controls gets a one-second wait.
            g.Do(s.Contains("bt_Skip [Toggle] isOn=False") ? "click bt_Skip" : s.Contains("TouchObject") ? "click TouchObject"
                : s.Contains("/Option") ? "click Option" : s.Contains("/OutLine") ? "click OutLine" : "wait 1");
        }
        return seen;
    }

    [Fact]
    public void TutorialThenPass()
    {
        using var g = new TestGame();
        g.Login("newbie", "newbie123");
        g.WaitFor("tx_Name");
        g.Do("type InputName/tx_Name 小明", "click InputName/bt_OK");
        // The server-side profile is read once and shared, so the done() check below sees its
        // status change while the story plays.
        Player player = g.Server.State.Account("newbie").player.profile;
        string seen = PlayThrough(g, () => player.status == 1);
        Assert.Contains("小明在山间的旧宅里醒来", seen);
        Assert.Contains("\"去探索地图\"", seen);
        Assert.Equal(1, player.status);
        Assert.DoesNotContain("StoryStage", g.WaitFor("小明"));
    }

    [Fact]
    public void FarewellThenQuit()
    {
        using var g = new TestGame();
        g.Login("farewell", "farewell123");
        // Console.Quit is checked after every step, so the loop ends on the frame the farewell
        // quits.
        Assert.Contains("道别", PlayThrough(g, () => Console.Quit));
        Assert.True(Console.Quit);
    }

    static string[] ran;

    static StoryStage NewStage(params StoryObject[] items)
    {
        // Stage state is static and outlives a test: the console, the last end result and the
        // registered characters are cleared before a new stage is built.
        Console.Reset();
        ran = null;
        StoryStage.CLL.Clear();
        StoryStage.PlayerName = "小明";
        StoryStage stage = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("StoryStage/StoryStage"))).GetComponent<StoryStage>();
        Console.RunFrames(0.1F);
        // ran stays null until the stage ends, so null here means not ended yet.
        stage.onEnd = r => ran = r;
        // The items are wrapped in a 指令 list with empty text and name, so that outer list adds no
        // name to ran.
        stage.Begin(L(StoryType.指令, "", "", items));
        return stage;
    }

    static StoryObject D(string text) => new StoryDialogue(text, "玩家", 0, "");

    static StoryList L(StoryType type, string text, string name, params StoryObject[] items)
    {
        StoryList list = new StoryList(type, text, "") { storyStringValue = name };
        list.storyObject.AddRange(items);
        return list;
    }

    static string Do(string command) => Console.Execute(command) + Console.Screen();

    [Fact]
    public void TypingConditionsOptionAndTouch()
    {
        StoryStage.StoryCondition.Clear();
        StoryStage.StoryCondition.SetCondition("甲", true);
        string bundle = Path.Combine(Directory.CreateTempSubdirectory("bundle").FullName, "Live2D.assetbundle");
        // A one-entry zip placed as the loaded bundle lets the 背景音乐 step find its clip "yue"
        // without a real asset bundle.
        using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create)) zip.CreateEntry("Assets/Resources/Live2D/yue.ogg");
        FileManager.wwwLoad = new WWW("file://" + bundle);
        while (!FileManager.wwwLoad.isDone) Console.RunFrames(0.1F);
        StoryStage stage = NewStage(D("你好，[玩家名称]，这句话一个字一个字地出现。"),
            L(StoryType.条件, "甲", "c1", new StoryNormal(StoryType.背景音乐, "yue"), D("甲成立")), L(StoryType.条件, "!甲", "c2", D("甲不成立")),
            L(StoryType.选项, "向左走", "o1", D("左边")), L(StoryType.选项, "向右走", "o2", D("右边")),
            new StoryNormal(StoryType.触摸区域, "0,0,100,100"), new StoryTarget(StoryType.模型坐标, "0,1000000", "祸斗"),
            new StoryNormal(StoryType.触摸区域, "0,0"), D("完"));
        GameObject panel = new GameObject("祸斗"); // a character for the move: it can be skipped by a click
        panel.AddComponent<UIWindow>();
        StoryStage.CLL.Add("祸斗", panel.AddComponent<UnityEngine.UI.RawImage>().gameObject, null);
        Console.RunFrames(0.2F);
        // After 0.2 s the line is still typing, so its ending has not appeared yet.
        Assert.DoesNotContain("地出现。", Console.Screen());
        // The first click finishes the typing at once, with [玩家名称] replaced by PlayerName.
        Assert.Contains("\"你好，小明，这句话一个字一个字地出现。\"", Do("click StoryStage"));
        // 甲 was set true, so only the c1 branch plays and the "!甲" branch is passed over.
        Assert.Contains("\"甲成立\"", Do("click StoryStage"));
        Assert.Equal("yue", stage.GetComponent<AudioSource>().clip?.name); // music of a condition's branch, preloaded
        string options = Do("click StoryStage");
        Assert.Contains("\"向左走\"", options);
        Assert.Contains("\"向右走\"", options);
        Assert.Contains("\"向左走\"", Do("click Dropdown"));
        Assert.Contains("\"左边\"", Do("click Option"));
        Assert.Contains("TouchObject", Do("click StoryStage"));
        // Clicking the stage does not get past a touch area; only a click on TouchObject does.
        Assert.Contains("TouchObject", Do("click StoryStage"));
        Assert.DoesNotContain("\"完\"", Do("click TouchObject"));
        Assert.Contains("\"完\"", Do("click StoryStage")); // past a touch area given too few numbers
        // Reaching the last line does not end the stage; one more click does.
        Assert.Null(ran);
        Do("click StoryStage");
        // ran lists the names of the branches taken, in order: the condition c1, then the option
        // o1.
        Assert.Equal(new[] { "c1", "o1" }, ran);
    }

    [Fact]
    public void AutoAdvancesAndSkipEndsOnOutline()
    {
        NewStage(new StoryNormal(StoryType.梗概, "[玩家名称]的梗概"), D("一"), D("二"), D("三"));
        Do("click bt_Auto");
        // Auto mode has moved from the first line to the second within 1.5 s, with no click.
        Console.RunFrames(1.5F);
        Assert.Contains("\"二\"", Console.Screen());
        // Skip jumps to the outline, with the name filled in and two line breaks added after it.
        Assert.Contains("\"小明的梗概\\n\\n\"", Do("click bt_Skip"));
        Assert.Null(ran);
        Assert.DoesNotContain("OutLine", Do("click OutLine"));
        // Closing on the outline ends the stage with an empty list, since no named branch was
        // taken.
        Assert.Empty(ran);
    }
}
