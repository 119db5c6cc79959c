// Stand-in for the game server's database: one run's world in memory, made from seed.json (same shape as State).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public class Account
{
    public string username, password, access_token = "", auto_token = "";
    /// <summary>The player on server 0; null = not activated.</summary>
    public PlayerState player;
}

public class PlayerState
{
    public int id;
    public string auth_key = "";
    public Player profile;
    /// <summary>player_unit_id of the mascot.</summary>
    public int kanban;
    public List<GameUnit> units = new List<GameUnit>();
    public GameParty parties;
    /// <summary>GameItem.type: 1 food, 2 gift, 3 bait, 4 blueprint, 5 debris.</summary>
    public List<GameItem> items = new List<GameItem>();
    public GameBuild town;
    public List<GameUsableMap> maps = new List<GameUsableMap>();
    public List<GameUsableStage> stages = new List<GameUsableStage>();
    public List<GameMail> mails = new List<GameMail>();
    public List<StoryEvent> stories = new List<StoryEvent>();

    public GameUnit Unit(int playerUnitId) => units.Find(u => u.player_unit_id == playerUnitId);
    public Building Building(int playerBuildingId) => System.Array.Find(town.buildings, b => b.player_building_id == playerBuildingId);
    public GameUsableStage Stage(int stageId) => stages.Find(s => s.stage_id == stageId);
    public GameItem Item(int itemId) => items.Find(i => i.item_id == itemId);
    /// <summary>A party by type (1 normal, 2 build) and 1-based number; null when there is none.</summary>
    public Party Party(int type, int no)
    {
        var list = type == 1 ? parties.normal : parties.build;
        return no >= 1 && no <= list.Length ? list[no - 1] : null;
    }
    /// <summary>The purse of a currency: 0 gold, 1 soul, 2 jade.</summary>
    public ref int Coin(int currency) => ref currency == 0 ? ref profile.currency.gold : ref currency == 1 ? ref profile.currency.soul : ref profile.currency.jade;

    /// <summary>Adds items; a new kind gets its pack type from its id (1-99 gift, x01-x50 food, x51-x99 bait, 5xx blueprint, 1000+ debris).</summary>
    public void Add(int itemId, int count)
    {
        var item = Item(itemId);
        if (item == null) items.Add(item = new GameItem(itemId, 0) { type = itemId < 100 ? 2 : itemId >= 1000 ? 5 : itemId / 100 == 5 ? 4 : itemId % 100 > 50 ? 3 : 1 });
        item.count += count;
    }
}

public class State
{
    public List<Account> accounts = new List<Account>();
    /// <summary>Unit kinds: the level-1 unit a new one of that unit_id starts as.</summary>
    public List<GameUnit> catalogue = new List<GameUnit>();
    public List<GameNotice> notices = new List<GameNotice>();
    public GameStageMapDefineMaps[] define_maps;
    public GameStageMapDefineStages[] define_stages;
    /// <summary>Fixed numbers the write endpoints use (costs, times, yields, tables).</summary>
    public JsonObject rules = new JsonObject();
    /// <summary>Last id handed out (units, buildings).</summary>
    public int last_id = 1000;

    public int NewId() => ++last_id;
    public Account Account(string username) => accounts.Find(a => a.username == username);

    /// <summary>Reads a seed; its times are seconds from now and become server times.</summary>
    public static State Load(string path, long now)
    {
        var s = JsonSerializer.Deserialize<State>(File.ReadAllText(path), GameServer.Json);
        foreach (var n in s.notices) { n.from_time += now; n.to_time += now; }
        foreach (var a in s.accounts)
        {
            var p = a.player;
            if (p == null) continue;
            foreach (var u in p.units) u.finished_at += now;
            foreach (var m in p.mails) m.time += now;
            foreach (var b in p.town.buildings)
            {
                b.last_collected_time += now;
                if (b.ext != null) b.ext.event_time += now;
            }
        }
        return s;
    }
}
