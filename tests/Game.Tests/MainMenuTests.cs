/*
 * Covers the main menu after login: the shown currencies, the mascot model, the mail badge and the
 * repeating heartbeat. It also covers the closed buttons, the Home and Escape keys, lost-session
 * recovery, and the settings panel with name, audio, exit and log-out. Every test but one reaches
 * the menu through InMainMenu. LostSessionReconnectsOrOffersToLogInAgain swaps a server handler
 * before logging in.
 */
using UnityEngine;
using Xunit;

/// <summary>The main menu (without the tutorial) and settings.</summary>
public class MainMenuTests
{
	static TestGame InMainMenu()
	{
		var game = new TestGame();
		game.Login("player", "player123");
		game.WaitFor("测试玩家");
		return game;
	}

	[Fact]
	public void MainMenuShowsPlayerMascotAndBubblesAndRepeatsTheHeartbeat()
	{
		using var game = InMainMenu();
		string screen = game.Screen;
		Assert.Contains("tx_Money [Text] \"5000\"", screen);
		Assert.Contains("tx_Jade [Text] \"200\"", screen);
		// The mascot is found by fixed child indices under Appoint(Clone), so a change to that
		// hierarchy breaks this lookup.
		var mascot = GameObject.Find("Appoint(Clone)").transform.GetChild(1).GetChild(0).GetComponent<LAppModelProxy>();
		Assert.Equal("Assets/Resources/Live2D/001y/001y_zhu.model.json", mascot.path);
		// A preloaded tap_body_0 clip shows that the model's voice data was loaded along with it.
		Assert.NotNull(mascot.model.preloadingAudioList["tap_body_0"]);
		Assert.Contains("MainMenu(Clone)/mail [Image]", screen);
		Assert.DoesNotContain("MainMenu(Clone)/explore [Image]", screen);
		// Opening the mail window and returning with Home clears the mail badge image from the
		// menu.
		game.Do("click bt_EMail", "key Home");
		Assert.DoesNotContain("MainMenu(Clone)/mail [Image]", game.Screen);
		int before = game.Server.Requests.FindAll(r => r.EndsWith("/game/heartbeat")).Count;
		// Setting alertTime to 179 makes two seconds of waiting trigger the heartbeat. The count
		// must rise by exactly one, not more.
		MainMenu.alertTime = 179;
		game.Do("wait 2");
		Assert.Equal(before + 1, game.Server.Requests.FindAll(r => r.EndsWith("/game/heartbeat")).Count);
	}

	[Fact]
	public void FriendTaskShopAndHandbookAreNotOpen()
	{
		using var game = InMainMenu();
		foreach (string button in new[] { "bt_Friend", "bt_Task", "bt_Shop", "bt_HandBook" })
		{
			// Appending the "screen" command makes Do return the screen as it is after the click.
			Assert.Contains("暂未开放", game.Do("click " + button, "screen"));
			game.Do("click MsgBox(Clone)/bt_OK");
		}
	}

	[Fact]
	public void HomeClosesWindowsAndBackKeyAsksToQuit()
	{
		using var game = InMainMenu();
		game.Do("click bt_Set", "key Home");
		Assert.DoesNotContain("MM_Other", game.Screen);
		game.Do("key Escape");
		game.WaitFor("确定要离开游戏吗？");
		game.Do("click MsgBox(Clone)/bt_OK");
		// The headless player's Quit flag records that the game asked to quit.
		Assert.True(UnityEngine.Headless.Player.Quit);
	}

	[Fact]
	public void LostSessionReconnectsOrOffersToLogInAgain()
	{
		using var game = new TestGame();
		// starts counts every /game/start call. Only the second call is refused, and every other
		// call goes through the saved handler.
		var start = game.Server.Handlers["/game/start"]; // the main menu's first load is refused, its retry answered
		int starts = 0;
		game.Server.Handlers["/game/start"] = (q, a) => ++starts == 2 ? GameServer.Refuse("服务器维护中") : start(q, a);
		game.Login("player", "player123");
		game.WaitFor("角色数据拉取失败");
		// The mascot is captured before dismissing the message so the test can check that the
		// reload destroyed it and built a new one.
		GameObject mascot = GameObject.Find("Appoint(Clone)");
		game.Do("click MsgBox(Clone)/bt_OK");
		game.WaitFor("测试玩家");
		game.Do("click MsgBox(Clone)/bt_OK"); // the refused load's "任命失败"
		Assert.True(mascot == null);
		Assert.NotNull(GameObject.Find("Appoint(Clone)"));
		// Expiring the session and setting alertTime to 180 makes the next heartbeat meet a dead
		// session. With the stored auto_token still valid, the client reconnects by itself.
		game.Server.ExpireSession("player");
		MainMenu.alertTime = 180;
		game.WaitFor("已恢复网络连接");
		game.Do("click MsgBox(Clone)/bt_OK");
		// Changing the server's auto_token makes the client's stored token stop matching, so
		// reconnecting fails and the client falls back to the login window.
		game.Server.State.Account("player").auto_token = "elsewhere";
		game.Server.ExpireSession("player");
		MainMenu.alertTime = 180;
		game.WaitFor("重新连接失败");
		game.Do("click MsgBox(Clone)/bt_OK");
		game.WaitFor("LoginOrRegister(Clone)/Login");
	}

	[Fact]
	public void SettingsChangeNameSaveAudioExitAndLogOut()
	{
		using var game = InMainMenu();
		// Escape closes only the name input, which leaves the settings panel and its change-name
		// button on screen.
		string screen = game.Do("click bt_Set", "click bt_ChangeName", "key Escape", "screen");
		Assert.DoesNotContain("InputName(Clone)", screen);
		Assert.Contains("MM_Other(Clone)/ButtonPanel/bt_ChangeName", screen);
		game.Do("click bt_ChangeName", "type tx_Name 小明", "click InputName(Clone)/bt_OK");
		Assert.Contains("tx_PlayerName [Text] \"小明\"", game.Screen);
		game.Do("click bt_SetAudio", "slide sd_BGM 0.5", "slide sd_Effect 0.25", "slide sd_Voice 0.75");
		Assert.Contains("tx_BGM [Text] \"50%\"", game.Screen);
		// The effect slider's 0.25 lands exactly on the GameAudio source's volume.
		Assert.Equal(0.25F, GameObject.Find("GameAudio").GetComponent<AudioSource>().volume);
		game.Do("click MM_Other(Clone)/bt_Close", "click bt_Exit");
		Assert.True(UnityEngine.Headless.Player.Quit);
		// Start rebuilds the scene with the same PrefsDir, so the saved name and volumes reload
		// and the stored login reaches the menu without Login.
		game.Start();
		game.WaitFor("小明");
		Assert.Equal(0.5F, GameObject.Find("GameBGM").GetComponent<AudioSource>().volume);
		Assert.Contains("tx_Voice [Text] \"75%\"", game.Do("click bt_Set", "click bt_SetAudio", "screen"));
		game.Do("click MM_Other(Clone)/bt_Close", "click bt_OutLogin");
		Assert.DoesNotContain("MM_Other", game.WaitFor("LoginOrRegister(Clone)/Login"));
		// With the cache cleared and http_proxy set to port 1, the login cannot fetch its bundles,
		// and the OK on the resulting message box quits the game.
		Caching.CleanCache(); // the bundles are gone from the cache and the network is down
		System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
		game.Do("click LoginOrRegister(Clone)/Login", "click MsgBox(Clone)/bt_OK");
		Assert.True(UnityEngine.Headless.Player.Quit);
	}
}
