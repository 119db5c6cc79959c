// Stand-in for the game's servers: sign-in and game (lbs1.game.example) and the asset CDN (res.game.example), one HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading;

public partial class GameServer
{
    public const string ResHost = "res.game.example";
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Shape } },
    };

    /// <summary>Answers by path: (request, signed-in account or null for open paths) → answer object.</summary>
    public readonly Dictionary<string, Func<JsonObject, Account, object>> Handlers = new Dictionary<string, Func<JsonObject, Account, object>>();
    readonly HashSet<string> OpenPaths = new HashSet<string>();
    /// <summary>Paths asked so far ("host/path"), for tests.</summary>
    public readonly List<string> Requests = new List<string>();
    public State State;
    public int Port;
    public int[] Version = { 1, 0, 0, 1 };
    public string ContentDir;
    /// <summary>Seconds added to the clock (tests move time on with it).</summary>
    public long Skew;
    public bool Log;
    public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Skew;
    HttpListener listener;

    public GameServer(string seedPath = null, string version = null, string contentDir = null)
    {
        State = State.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), Now);
        if (version != null) Version = Array.ConvertAll(version.Split('.'), int.Parse);
        ContentDir = contentDir ?? Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        RegisterAuth(); RegisterGame(); RegisterUnits(); RegisterBuilding(); RegisterWorks(); RegisterExplore(); RegisterInbox();
    }

    public static GameServer Start(int port = 0, string seedPath = null, string version = null, string contentDir = null)
    {
        var s = new GameServer(seedPath, version, contentDir);
        s.Listen(port);
        return s;
    }

    public void Listen(int port)
    {
        if (port == 0)
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
        }
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
    }

    public void Stop()
    {
        listener?.Close();
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string host = ctx.Request.Url.Host, path = ctx.Request.Url.AbsolutePath, note = "";
        byte[] body = null;
        lock (Requests) Requests.Add(host + path);
        if (host == ResHost) body = Bundle(path);
        else if (Handlers.TryGetValue(path, out var h))
        {
            string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var q = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(AES.Decrypt(text, WWWPost.AESkeybytes, WWWPost.AESiv)).AsObject();
            JsonObject answer;
            lock (State) answer = Answer(path, h, q);
            note = " -> " + answer["status"] + " " + answer["message"];
            body = AES.Encrypt(answer.ToJsonString(Json), WWWPost.AESkeybytes, WWWPost.AESiv);
        }
        if (Log) Console.WriteLine(ctx.Request.HttpMethod + " " + host + path + (body == null ? " -> 404" : note));
        ctx.Response.StatusCode = body == null ? 404 : 200;
        if (body != null)
        {
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }
        ctx.Response.Close();
    }

    JsonObject Answer(string path, Func<JsonObject, Account, object> h, JsonObject q)
    {
        Account a = null;
        if (!OpenPaths.Contains(path))
        {
            string token = Str(q, "access_token");
            a = State.accounts.Find(x => x.player != null && token != "" && x.access_token == token);
            if (a == null) return new JsonObject { ["status"] = -1, ["message"] = "登录状态已失效" };
        }
        object r;
        try { r = h(q, a); }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer " + path + ": " + e);
            r = Refuse("服务器错误：" + e.Message);
        }
        var o = JsonSerializer.SerializeToNode(r, r.GetType(), Json).AsObject();
        if (a != null && o["time"] == null) o["time"] = Now;
        return o;
    }

    /// <summary>Registers a game endpoint: only a signed-in account with a player reaches it.</summary>
    void On(string path, Func<JsonObject, PlayerState, object> h) => Handlers.Add(path, (q, a) => h(q, a.player));
    /// <summary>Registers an endpoint that needs no session (sign-in).</summary>
    void Open(string path, Func<JsonObject, object> h)
    {
        Handlers.Add(path, (q, a) => h(q));
        OpenPaths.Add(path);
    }

    public static object Refuse(string message) => new { status = 0, message };
    public static string Str(JsonObject q, string key) => q[key] is JsonValue v && v.TryGetValue(out string s) ? s : "";
    public static int Int(JsonObject q, string key) => q[key] is JsonValue v ? (v.TryGetValue(out int i) ? i : (int)v.GetValue<double>()) : 0;
    public static T Get<T>(JsonObject q, string key) => q[key] == null ? default : q[key].Deserialize<T>(Json);

    // Game classes without a parameterless constructor are built bare; client-only FJ_ fields are not sent.
    static void Shape(JsonTypeInfo ti)
    {
        var t = ti.Type;
        if (ti.Kind == JsonTypeInfoKind.Object && t.Assembly == typeof(WWWPost).Assembly && !t.IsValueType && t.GetConstructor(Type.EmptyTypes) == null)
            ti.CreateObject = () => RuntimeHelpers.GetUninitializedObject(t);
        foreach (var p in ti.Properties)
            if (p.Name.StartsWith("FJ_")) p.ShouldSerialize = (_, _) => false;
    }

    public static void Main(string[] args)
    {
        int port = 8765;
        string version = null, content = null, seed = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--version": version = args[i + 1]; break;
                case "--content": content = args[i + 1]; break;
                case "--seed": seed = args[i + 1]; break;
            }
        var s = new GameServer(seed, version, content) { Log = true };
        s.Listen(port);
        Console.WriteLine("GameServer on http://127.0.0.1:" + s.Port + "/ (use it as http_proxy), game version " + string.Join(".", s.Version) + ", content " + s.ContentDir);
        Thread.Sleep(Timeout.Infinite);
    }
}
