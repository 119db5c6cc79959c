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
		PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", PrefsDir);
		Start();
	}

	/// <summary>Builds the start scene anew, as a new start of the game with the same PlayerPrefs.</summary>
	public void Start(string scene = "Advice")
	{
		Console.Reset();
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
			Console.RunFrames(0.5F);
		}
		Assert.Fail("screen never showed \"" + text + "\":\n" + Screen);
		return null;
	}

	/// <summary>From the login-or-register window, logs in with the account.</summary>
	public string Login(string username, string password)
	{
		WaitFor("LoginOrRegister(Clone)/Login");
		Do("click LoginOrRegister(Clone)/Login");
		WaitFor("tx_UserID");
		return Do("type tx_UserID " + username, "type tx_UserPWD " + password, "click Login(Clone)/bt_OK");
	}

	public void Dispose()
	{
		Console.Reset();
		Server.Stop();
	}
}
