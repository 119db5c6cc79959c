/*
 * Exercises the story editor scene through its console input. It loads, checks, saves and reloads
 * stories as plain and encrypted files, refuses bad stories, and manages characters. A story the
 * editor saved is then played inside the game. Story files are written straight into Dir and read
 * back from it. Open fetches the Live2D bundle from the test server before starting the scene,
 * because the editor reports an error without it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The story editor's console, its check, its characters, and a story it saves played by the game.</summary>
public class StoryEditorTests
{
    /// <summary>
    /// Everything the editor loads and saves lives under this folder.
    /// </summary>
    static readonly string Dir = Application.dataPath + "/Story/";

    // Puts Live2D.assetbundle from the CDN stand-in into the editor's Story folder, then opens the editor.
    static void Open(TestGame g)
    {
        Directory.CreateDirectory(Dir);
        using HttpClient http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + g.Server.Port) });
        // The HttpClient goes through the test server's port as a proxy, so the server answers for
        // that host. .Result blocks until all the bytes have arrived.
        File.WriteAllBytes(Dir + "Live2D.assetbundle", http.GetByteArrayAsync("http://res.game.example/beta/Live2D.assetbundle").Result);
        g.Start("StoryEditor");
    }

    /// <summary>
    /// Log reads the whole text of the console output field.
    /// </summary>
    static InputField Console => GameObject.Find("if_控制台文本").GetComponent<InputField>();
    static string Log() => Console.text;

    // One editor console command on a cleared console; returns what it logged.
    static string Cmd(TestGame g, string command)
    {
        // Clearing first means the returned text comes only from this command.
        Console.text = string.Empty;
        // Typing into the console input field issues the command.
        g.Do("type if_控制台输入 " + command);
        return Log();
    }

    static void Write(string name, string[] characters, params StoryObject[] items)
    {
        // ChaTransform gets one zero Vector2 per character, so the two lists stay the same length.
        StorySave save = new StorySave { Character = new List<string>(characters), ChaTransform = new List<Vector2>(), storyList = new List<StoryObject>(items) };
        for (int i = 0; i < characters.Length; i++)
        {
            save.ChaTransform.Add(new Vector2(0, 0));
        }
        File.WriteAllText(Dir + name + ".json", JsonUtility.ToJson(save));
    }

    static StoryObject Say(string sayer, string text) => new StoryDialogue(text, sayer, 0, "");
    /// <summary>
    /// storyStringValue names the file whose items the option's branch holds.
    /// </summary>
    static StoryObject Option(string text, string file) => new StoryList(StoryType.选项, text, "") { storyStringValue = file };
    static StoryObject Target(StoryType type, string text) => new StoryTarget(type, text, "祸斗");

    // A story with a character and an option of two branches, as plain files se_src, se_src_1, se_src_2.
    static void WriteOptionStory()
    {
        // Six items: show the model, a background, a line, two options, and a final line. The
        // option items sit at indices 3 and 4.
        Write("se_src", new[] { "祸斗" }, Target(StoryType.模型状态, "显示"), new StoryNormal(StoryType.其他, "#探索背景"), Say("祸斗", "你好"), Option("向左", "se_src_1"), Option("向右", "se_src_2"), Say("祸斗", "完"));
        Write("se_src_1", new string[0], Say("玩家", "左边"));
        Write("se_src_2", new string[0], Say("祸斗", "右边"));
    }

    [Fact]
    public void LoadCheckSaveAndReloadPlainAndEncrypted()
    {
        using TestGame g = new TestGame();
        Open(g);
        WriteOptionStory();
        // With encryption off, the plain files written above can be loaded.
        Cmd(g, "aesoff");
        Assert.Contains("加载完成！", Cmd(g, "load se_src"));
        // Loading pulls each branch file into its option, so se_src_1's line appears in the option
        // panel.
        Assert.Contains("StoryOption(Clone)/StoryListPanel/Story(Clone) [Text] \"对话：玩家 左边\"", g.Screen);
        Assert.Contains("存储完成！", Cmd(g, "save se_plain"));
        string plain = File.ReadAllText(Dir + "se_plain.json");
        // Saving renames the branch files after the save name, here to se_plain_1 and se_plain_2.
        Assert.Contains("\"storyStringValue\":\"se_plain_2\"", plain);
        Assert.Contains("右边", File.ReadAllText(Dir + "se_plain_2.json"));

        Cmd(g, "aeson");
        Assert.Contains("存储完成！", Cmd(g, "save se_aes"));
        // Decrypting the encrypted save gives the plain save with only the file names changed.
        Assert.Equal(plain.Replace("se_plain", "se_aes"), AES.AESDecrypt(File.ReadAllText(Dir + "se_aes.json"), string.Empty));
        Cmd(g, "new");
        Assert.Empty(StoryControl.storyList.storyObject);
        Assert.Contains("加载完成！", Cmd(g, "load se_aes"));
        // Item 4, the second option, holds se_src_2's line as its first entry.
        Assert.Equal(6, StoryControl.storyList.storyObject.Count);
        Assert.Equal("右边", ((StoryList)StoryControl.storyList.storyObject[4]).storyObject[0].storyText);
        Cmd(g, "aesoff");
        // With encryption off, the encrypted file is refused as an illegal text format.
        Assert.Contains("错误：文本格式非法！", Cmd(g, "load se_aes"));
    }

    [Fact]
    public void CheckRefusesEmptyListUnknownSpeakerAndBadNumbers()
    {
        using TestGame g = new TestGame();
        Open(g);
        Cmd(g, "aesoff");
        Cmd(g, "new");
        // Saving an empty list is refused.
        Assert.Contains("列表为空！", Cmd(g, "save se_bad"));
        Write("se_bad", new[] { "祸斗" }, Say("白泽", "你好"));
        Cmd(g, "load se_bad");
        // A speaker missing from the character list blocks the save.
        Assert.Contains("出场人物列表内不存在 白泽 此人！", Cmd(g, "save se_bad"));
        // Each case has one bad parameter: a non-numeric 好感, a 模型坐标 with a single number, and a
        // 模型动作 with a non-numeric ID. The test command stops its preview on each one.
        foreach ((StoryObject item, string why) in new[] { (Target(StoryType.好感, "x"), "参数中出现非数值字符！"),
            (Target(StoryType.模型坐标, "1"), "格式错误"), (Target(StoryType.模型动作, "idle,x"), "ID为非数值参数！") })
        {
            Write("se_bad", new[] { "祸斗" }, item);
            Cmd(g, "load se_bad");
            string log = Cmd(g, "test");
            Assert.Contains(why, log);
            Assert.Contains("预览终止！", log);
        }
        // None of the stopped previews left the stage playing.
        Assert.False(StoryStage.IsPlay);
    }

    [Fact]
    public void MissingBundleThenAddDuplicateUnknownAndDragCharacter()
    {
        using TestGame g = new TestGame();
        Directory.CreateDirectory(Dir);
        // Deleting the bundle before start makes the editor report a missing resource file. Open
        // then writes the bundle and restarts the scene.
        File.Delete(Dir + "Live2D.assetbundle");
        g.Start("StoryEditor");
        Assert.Contains("编辑器工作不正常：资源文件不存在！", Log());
        Open(g);
        Assert.Contains("编辑器工作正常", Log());
        // Adding 001 and then 祸斗 logs a duplicate, so the ID and the name resolve to the same
        // character. Dragging by (10, 20) logs (-290.0, 20.0).
        g.Do("type if_出场角色名 001", "click bt_添加", "type if_出场角色名 祸斗", "click bt_添加", "type if_出场角色名 白泽", "click bt_添加", "drag Live2DPanel 10 20");
        string screen = g.Screen;
        Assert.Contains("Characters/Character(Clone)/tx_Name [Text] \"祸斗\"", screen);
        Assert.Contains("StoryStage/Live2DCharacterStage/Live2DPanel(Clone) [RawImage]", screen);
        Assert.Contains("该角色已存在：祸斗", Log());
        Assert.Contains("角色不存在：白泽", Log());
        Assert.Contains("移动模型坐标为：(-290.0, 20.0)", Log());
    }

    [Fact]
    public void SavedStoryPlaysInTheGamesStageControl()
    {
        // The editor run is disposed before the game run starts, since both use the same static
        // state.
        using (TestGame editor = new TestGame())
        {
            Open(editor);
            WriteOptionStory();
            Cmd(editor, "aesoff");
            Cmd(editor, "load se_src");
            Cmd(editor, "aeson");
            Assert.Contains("存储完成！", Cmd(editor, "save se_game"));
        }
        // The CDN stand-in packs the Story folder it serves (encrypting the plain files); the saved files join it for this run.
        string story = AppContext.BaseDirectory + "Assets/Resources/Story/";
        // The saved main file and its two branches are copied where the packed story folder is
        // built. CleanCache makes the game download the new bundle instead of reusing a cached
        // one.
        string[] files = { "se_game.json", "se_game_1.json", "se_game_2.json" };
        try
        {
            foreach (string f in files)
            {
                File.Copy(Dir + f, story + f, true);
            }
            Caching.CleanCache();
            using TestGame g = new TestGame();
            g.Login("player", "player123");
            g.WaitFor("tx_PlayerName");
            string[] ran = null;
            // The callback receives the branch files that ran, and choosing the left option yields
            // se_game_1.
            StageControl.CreateStage("se_game", null, r => ran = r);
            g.WaitFor("\"你好\"");
            g.Do("click StoryStage");
            Assert.Contains("\"向右\"", g.WaitFor("\"向左\""));
            // Option matches the first option button, 向左, which leads to the line 左边.
            g.Do("click Option");
            g.WaitFor("\"左边\"");
            g.Do("click StoryStage");
            g.WaitFor("\"完\"");
            g.Do("click StoryStage");
            Assert.Equal(new[] { "se_game_1" }, ran);
        }
        finally
        {
            // Deleting the copies in finally leaves the packed story folder as it was for other
            // tests, even when an assertion fails.
            foreach (string f in files)
            {
                File.Delete(story + f);
            }
        }
    }
}
