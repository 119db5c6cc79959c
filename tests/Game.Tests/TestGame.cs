using System;
using System.IO;
using UnityEngine.Headless;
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
		PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", PrefsDir);
		Start();
	}

	/// <summary>Builds the start scene anew, as a new start of the game with the same PlayerPrefs.</summary>
	public void Start(string scene = "Advice")
	{
		Player.Reset();
		Scenes.Register();
		SceneManager.LoadScene(scene);
		Player.Settle();
	}

	public string Do(params string[] commands)
	{
		string printed = string.Empty;
		foreach (string command in commands)
		{
			printed += Player.Execute(command);
		}
		return printed;
	}

	public string Screen => Player.Screen();

	/// <summary>Waits until the screen shows the text, or fails after the given seconds.</summary>
	public string WaitFor(string text, float seconds = 20)
	{
		for (float t = 0; t < seconds; t += 0.5F)
		{
			string screen = Screen;
			if (screen.Contains(text))
			{
				return screen;
			}
			Player.RunFrames(0.5F);
		}
		Assert.Fail("screen never showed \"" + text + "\":\n" + Screen);
		return null;
	}

	/// <summary>From the start to the login window, then logs in with the account.</summary>
	public string Login(string username, string password)
	{
		WaitFor("登陆");
		return Do("click bt_Login", "type Login/if_Username " + username, "type Login/if_Password " + password, "click Login/bt_Login");
	}

	public void Dispose()
	{
		Player.Reset();
		Server.Stop();
	}
}
