/*
 * Covers start-up from a fresh PlayerPrefs folder: the data update, a version mismatch,
 * registration, login failures, activation, reaching the main menu, automatic login on the next
 * start, and naming a new player. Each test builds its own TestGame with its own server and prefs.
 * Assertions read both the screen and the server's accounts.
 */
using Xunit;

/// <summary>Start-up, register, log in.</summary>
public class StartTests
{
	[Fact]
	public void StartUpDownloadsTheDataAndReachesLoginOrRegister()
	{
		using var game = new TestGame();
		// A new prefs folder holds no downloaded data, so the update prompt appears before the
		// login window.
		game.WaitFor("检查到需要更新的数据包");
		game.ToLoginOrRegister();
		Assert.NotNull(Asset.objectText);
		Assert.Contains("Canvas/GamePanel/LoginOrRegister(Clone)/Register", game.Screen);
	}

	[Fact]
	public void AnotherGameVersionAsksForAnUpdate()
	{
		// The server is started with another version string, and the client then asks for an
		// update.
		using var game = new TestGame("2.0.0.1");
		Assert.Contains("当前游戏版本与最新版本相差过多", game.WaitFor("当前游戏版本"));
	}

	[Fact]
	public void RegisterChecksPasswordsRuleAndTakenName()
	{
		using var game = new TestGame();
		game.ToLoginOrRegister();
		game.Do("click LoginOrRegister(Clone)/Register");
		game.WaitFor("tx_ConfirmPWD");
		// Four attempts in a row: mismatched confirmation, a two-letter ID, the taken name player,
		// then a valid name. The fields keep earlier input, so each retry retypes only what
		// changes.
		game.Do("type tx_UserID tester", "type tx_UserPWD secret12", "type tx_ConfirmPWD secret13", "click Register(Clone)/bt_OK");
		game.WaitFor("两次输入的密码不一致");
		game.Do("click MsgBox/bt_OK", "type tx_UserID te", "type tx_ConfirmPWD secret12", "click Register(Clone)/bt_OK");
		game.WaitFor("用户名或密码规则错误");
		game.Do("click MsgBox/bt_OK", "type tx_UserID player", "click Register(Clone)/bt_OK");
		game.WaitFor("注册失败：");
		game.Do("click MsgBox/bt_OK", "type tx_UserID tester", "click Register(Clone)/bt_OK");
		game.WaitFor("LoginOrRegister(Clone)/Login");
		Assert.True(game.Server.State.Account("tester") != null);
	}

	[Fact]
	public void LoginRefusesEmptyAndWrongThenActivationIsRefused()
	{
		using var game = new TestGame();
		game.Login("player", "");
		game.WaitFor("用户名或密码不能为空");
		game.Do("click MsgBox/bt_OK", "type tx_UserPWD wrong123", "click Login(Clone)/bt_OK");
		// A wrong password fails with no Cancel button offered.
		Assert.DoesNotContain("MsgBox(Clone)/bt_Cancel", game.WaitFor("登陆失败"));
		var login = game.Server.Handlers["/auth/login"]; // the network goes down between the account and the game server
		// The wrapper points the proxy at a dead port during the account login call. That call
		// itself is answered, but the request after it fails.
		game.Server.Handlers["/auth/login"] = (q, a) => { System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1"); return login(q, a); };
		game.Do("click MsgBox/bt_OK", "type tx_UserPWD player123", "click Login(Clone)/bt_OK");
		game.WaitFor("登陆失败：");
		game.Server.Handlers["/auth/login"] = login;
		// Restoring the handler and the proxy port lets the following registration and login reach
		// the server again.
		System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + game.Server.Port);
		game.Do("click MsgBox/bt_OK", "click Login(Clone)/bt_Cancel");
		game.Do("click LoginOrRegister(Clone)/Register");
		game.WaitFor("tx_ConfirmPWD");
		game.Do("type tx_UserID fresh1", "type tx_UserPWD fresh123", "type tx_ConfirmPWD fresh123", "click Register(Clone)/bt_OK");
		// The fresh account is asked for an activation key, and an invalid key is refused.
		game.Login("fresh1", "fresh123");
		game.WaitFor("InputKey(Clone)/tx_Key");
		Assert.Contains("激活码无效", game.Do("type tx_Key ABCD-1234", "click InputKey(Clone)/bt_OK", "screen"));
		// Escape leaves the key window and returns to the login-or-register window.
		game.Do("click MsgBox/bt_OK", "key Escape");
		Assert.DoesNotContain("InputKey(Clone)", game.WaitFor("LoginOrRegister(Clone)/Login"));
	}

	[Fact]
	public void RegularPlayerReachesMainMenuAndLogsInByItselfNextTime()
	{
		using var game = new TestGame();
		game.Login("player", "player123");
		string screen = game.WaitFor("tx_PlayerName [Text] \"测试玩家\"");
		Assert.Contains("tx_Money [Text] \"5000\"", screen);
		// Start keeps the PrefsDir, so the stored login leads straight to the main menu without
		// calling Login.
		game.Start();
		game.WaitFor("tx_PlayerName [Text] \"测试玩家\"");
	}

	[Fact]
	public void NewPlayerIsAskedForAName()
	{
		using var game = new TestGame();
		// The newbie account gets a name prompt. After naming, a story stage opens and the server
		// stores the chosen name.
		game.Login("newbie", "newbie123");
		game.WaitFor("InputName(Clone)/tx_Name");
		game.Do("type tx_Name 小明", "click InputName(Clone)/bt_OK");
		game.WaitFor("StoryStage(Clone)");
		Assert.Equal("小明", game.Server.State.Account("newbie").player.profile.info.name);
	}
}
