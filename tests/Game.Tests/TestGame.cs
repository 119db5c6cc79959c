using System;
using System.IO;
using Console = UnityEngine.Headless.Player;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game run for a test: its own server stand-in on a free port, its own PlayerPrefs folder,
/// the scene built by the start's own builders, driven through the console's commands.
/// </summary>
public sealed class TestGame : IDisposable
{
	public readonly GameServer Server;
	public readonly string PrefsDir;

	public TestGame(string version = null, string prefsDir = null)
	{
		Server = GameServer.Start(0, null, version);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.Port);
		// A new temp folder is used unless one is passed in, so a second TestGame can reuse
		// PrefsDir to act as a restart of the same install.
		PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", PrefsDir);
		Start();
	}

	/// <summary>Builds the start scene anew, as a new start of the game with the same PlayerPrefs (and none of an earlier run's timers, story or map).</summary>
	public void Start(string scene = "Advice")
	{
		// These statics outlive a scene load, and tests run one at a time because of them. Leaving
		// any of them set would carry timers, a story or a map into the new start.
		Console.Reset();
		UpGameDataControl.OnTimer.Clear();
		StoryStage.IsPlay = false;
		LoadScene.IsShow = false;
		MM_Usual.MapID = 0;
		StoryStage.OtherBackground = "white";
		Scenes.Register();
		SceneManager.LoadScene(scene);
		Console.Settle();
	}

	public string Do(params string[] commands)
	{
		string printed = string.Empty;
		foreach (string command in commands)
		{
			printed += Console.Execute(command);
		}
		return printed;
	}

	public string Screen => Console.Screen();

	/// <summary>Waits until the screen shows one of the texts (then a second more, as a player would before the next click), or fails after half a minute.</summary>
	public string WaitFor(params string[] texts)
	{
		// Sixty half-second steps make the thirty seconds of game time.
		for (float t = 0; t < 30; t += 0.5F)
		{
			string screen = Screen;
			if (Array.Exists(texts, screen.Contains))
			{
				Console.RunFrames(1);
				return Screen;
			}
			Console.RunFrames(0.5F);
		}
		// Assert.Fail throws, so the return below is never reached.
		Assert.Fail("screen never showed \"" + string.Join("\" or \"", texts) + "\":\n" + Screen);
		return null;
	}

	/// <summary>Start-up up to the login-or-register window, accepting the data update when it is asked.</summary>
	public string ToLoginOrRegister()
	{
		string screen = WaitFor("LoginOrRegister(Clone)/Login", "检查到需要更新的数据包");
		if (screen.Contains("检查到需要更新的数据包"))
		{
			Do("click MsgBox/bt_OK");
			screen = WaitFor("LoginOrRegister(Clone)/Login");
		}
		return screen;
	}

	/// <summary>From the start, logs in with the account.</summary>
	public string Login(string username, string password)
	{
		ToLoginOrRegister();
		Do("click LoginOrRegister(Clone)/Login");
		WaitFor("tx_UserID");
		return Do("type tx_UserID " + username, "type tx_UserPWD " + password, "click Login(Clone)/bt_OK");
	}

	public void Dispose()
	{
		// The console is reset before the server stops, so the game does no more work against it.
		Console.Reset();
		Server.Stop();
	}
}
