// Stand-in for the sign-in server: client ids, the bundle list, accounts, tokens and server-0 activation.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
    /// <summary>The bundle folders of the game's AssetName class, with the descriptions the loading bar shows.</summary>
    public static readonly string[][] Bundles =
    {
        new[] { "Login", "登陆页面" }, new[] { "Register", "注册页面" }, new[] { "InputKey", "激活码窗口" },
        new[] { "InputName", "姓名窗口" }, new[] { "MainMenu", "主界面" }, new[] { "LoginOrRegister", "选择页面" },
        new[] { "Character", "角色资源" }, new[] { "StoryStage", "剧情舞台" }, new[] { "Story", "剧情列表" },
        new[] { "Live2D", "人物模型" }, new[] { "Spine", "Q版模型" }, new[] { "Icon", "物品图标" },
        new[] { "Build", "建筑资源" }, new[] { "Portrait", "头像资源" }, new[] { "Text", "对象文本" },
        new[] { "UsualBackground", "探索地图" },
    };

    static string NewToken() => Guid.NewGuid().ToString("N");

    void RegisterAuth()
    {
        Open("/client", q => new { status = 1, client_id = NewToken() });
        Open("/resource", q => new
        {
            status = 1,
            game_version = Version,
            resource = Bundles.Select(b => new { name = b[0], description = b[1], version = 1, url = "http://" + ResHost + "/beta/" + b[0] + ".assetbundle" }),
        });
        Open("/auth/register", q =>
        {
            string name = Str(q, "username"), password = Str(q, "password");
            if (!ValidUser(name, password)) return Refuse("用户名或密码格式错误");
            if (State.Account(name) != null) return Refuse("用户名已被注册");
            State.accounts.Add(new Account { username = name, password = password });
            return new { status = 1 };
        });
        Open("/auth/login", Login);
        Open("/server/login", q =>
        {
            string token = Str(q, "access_token");
            var a = State.accounts.Find(x => token != "" && x.access_token == token);
            if (a == null) return Refuse("登录状态已失效，请重新登录");
            if (a.player == null || Str(q, "server_id") != "0") return Refuse("账号未激活，请输入激活码");
            a.player.auth_key = NewToken();
            return new { status = 1, player_id = a.player.id, auth_key = a.player.auth_key };
        });
        // The activation code is a licence check: this stand-in holds no codes, so every code is refused.
        Open("/server/fresher", q => Refuse("激活码无效"));
    }

    /// <summary>Password login gives new access and auto tokens; auto-token login gives a new access token.</summary>
    object Login(JsonObject q)
    {
        var a = State.Account(Str(q, "username"));
        string password = Str(q, "password"), auto = Str(q, "auto_token");
        if (a == null || (password != "" ? a.password != password : auto == "" || a.auto_token != auto))
            return Refuse(password != "" || auto == "" ? "用户名或密码错误" : "自动登录已失效，请重新登录");
        a.access_token = NewToken();
        return new { status = 1, access_token = a.access_token, auto_token = password != "" ? a.auto_token = NewToken() : null };
    }

    /// <summary>The register rule of Asset.CheckUser: name 3+, password 6+, letters and digits only.</summary>
    static bool ValidUser(string name, string password) =>
        name.Length >= 3 && password.Length >= 6 && (name + password).All(c => c < 128 && char.IsLetterOrDigit(c));

    /// <summary>Ends an account's session as a login elsewhere would (its next game request answers status -1).</summary>
    public void ExpireSession(string username)
    {
        lock (State) State.Account(username).access_token = NewToken();
    }
}
