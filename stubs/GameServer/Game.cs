// Stand-in for the game server's player endpoints (start data, heartbeat alerts, player name, tutorial pass) and its rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class GameServer
{
    void RegisterGame()
    {
        On("/game/start", (q, p) => new { status = 1, p.auth_key, player = p.profile, kanban = p.Unit(p.kanban) });
        On("/game/heartbeat", (q, p) => new { status = 1, alert = Alerts(p) });
        On("/game/player/changename", (q, p) =>
        {
            string name = Str(q, "player_name").Trim();
            if (name == "") return Refuse("名字不能为空");
            p.profile.info.name = name;
            return new { status = 1, player = p.profile };
        });
        On("/game/pass/default", (q, p) =>
        {
            if (p.profile.status == 2) p.profile.status = 1;
            return new { status = 1, player = p.profile };
        });
    }

    /// <summary>When each main-menu bubble is due (0 = none): the game shows it once its server time passes `next`.</summary>
    GameAlert[] Alerts(PlayerState p)
    {
        static long Min(IEnumerable<long> times) => times.Where(t => t > 0).DefaultIfEmpty(0).Min();
        var info = p.town.info;
        return new[]
        {
            new GameAlert { type = "building", next = Min(p.town.buildings.Select(x => x.status == 2 ? x.finished_time : x.ext?.run_event?.story != null ? x.ext.event_time : 0)
                .Append(info.status == 2 ? info.finished_time : 0)) },
            new GameAlert { type = "explore", next = Min(p.stages.Where(s => s.status == 2).Select(s => s.finished_at)) },
            new GameAlert { type = "mail", next = Min(p.mails.Select(m => m.time)) },
            new GameAlert { type = "event", next = p.stories.Any(s => s.status == 1) ? 1 : 0 },
            new GameAlert { type = "notice", next = Min(State.notices.Select(n => n.from_time)) },
        };
    }

    // The seed's rules and the steps the area files share: paying, finishing work, parties, new units, event gains.
    int Rule(string name) => (int)State.rules[name];

    /// <summary>Entry i of a rule list (by level); -1 past its end.</summary>
    int Rule(string name, int i)
    {
        var a = State.rules[name].AsArray();
        return i >= 0 && i < a.Count ? (int)a[i] : -1;
    }

    /// <summary>A rule table's entry by key (stage id, story name, bait id …); null when it has none.</summary>
    JsonNode Table(string name, object key) => State.rules[name]?[key.ToString()];

    /// <summary>Takes value of a currency (0 gold, 1 soul, 2 jade): the refusal when there is not enough, else null.</summary>
    static object Pay(PlayerState p, int currency, int value)
    {
        ref int purse = ref p.Coin(currency);
        if (purse < value) return Refuse(new[] { "金币", "魂", "玉" }[currency] + "不足");
        purse -= value;
        return null;
    }

    /// <summary>Jade to finish at once work that is due at `due` (0 once due).</summary>
    int FastNeed(long due) => due <= Now ? 0 : Math.Max(1, (int)Math.Ceiling((due - Now) / 60.0)) * Rule("fast_jade_per_minute");

    object Quote(long due) => new { status = 1, fast_build = new { need = FastNeed(due) } };

    /// <summary>Ending work due at `due`: free once due (2 s of slack), else only fast (fast=1) for jade. The refusal or null.</summary>
    object Finish(JsonObject q, PlayerState p, long due, string notYet) =>
        Now + 2 >= due ? null : Int(q, "fast") != 1 ? Refuse(notYet) : Pay(p, 2, FastNeed(due));

    /// <summary>Checks that a party can go to work (it exists, has a captain, is free): the refusal or null.</summary>
    static object Ready(PlayerState p, int type, int no, out Party party)
    {
        party = p.Party(type, no);
        return party == null ? Refuse("队伍不存在") : party.units[0] == 0 ? Refuse("该队伍并未指派队长") : party.status != 1 ? Refuse("队伍在工作中") : null;
    }

    /// <summary>A party back from work.</summary>
    static Party Release(PlayerState p, int type, int no)
    {
        var party = p.Party(type, no);
        party.status = 1;
        return party;
    }

    /// <summary>A new unit of a catalogue kind joins the player.</summary>
    GameUnit Join(PlayerState p, int unitId)
    {
        var u = JsonSerializer.Deserialize<GameUnit>(JsonSerializer.Serialize(State.catalogue.Find(c => c.unit_id == unitId), Json), Json);
        u.player_unit_id = State.NewId();
        u.finished_at = Now;
        u.status = 1;
        p.units.Add(u);
        return u;
    }

    /// <summary>Gains of the stories an event ran, by the seed's tables <kind>_gold and <kind>_units: gold and new units, for the answer.</summary>
    (int[] units, string message) EventGains(PlayerState p, JsonObject q, string kind)
    {
        var runs = Get<string[]>(q, "run_stories") ?? new string[0];
        int gold = runs.Sum(r => (int?)Table(kind + "_gold", r) ?? 0);
        p.profile.currency.gold += gold;
        var units = runs.SelectMany(r => Table(kind + "_units", r)?.Deserialize<int[]>() ?? new int[0]).ToArray();
        foreach (int id in units) Join(p, id);
        return (units.Length > 0 ? units : null, gold > 0 ? "获得金币：" + gold : units.Length > 0 ? "新的妖怪加入了城镇" : null);
    }
}
