// Stand-in for the game server's exploration: maps and stages, a new map's event, exploring with a party, the stage event, recall with a fixed battle log and spoils per stage.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class GameServer
{
    bool Boss(GameUsableStage st) => State.define_stages.First(d => d.id == st.stage_id).type == 2;

    /// <summary>When exploring a stage ends: at once for a boss stage or an unlimited (mode 2) exploration.</summary>
    long Due(GameUsableStage st) => st.mode == 2 || Boss(st) ? 0 : st.finished_at;

    /// <summary>Opens a map's first closed stage (normal stages, then the boss).</summary>
    void Unlock(PlayerState p, int mapId)
    {
        var m = State.define_maps.First(d => d.id == mapId).stage;
        int id = m.normal.Concat(m.boss).FirstOrDefault(i => (p.Stage(i)?.status ?? 0) == 0);
        if (id == 0) return;
        var st = p.Stage(id);
        if (st == null) p.stages.Add(st = new GameUsableStage { stage_id = id, map_id = mapId });
        st.status = 1;
    }

    /// <summary>The stage of the request when it is being explored; else the refusal.</summary>
    static object Exploring(PlayerState p, JsonObject q, out GameUsableStage st)
    {
        st = p.Stage(Int(q, "stage_id"));
        return st == null || st.status != 2 ? Refuse("该关卡没有在探索") : null;
    }

    void RegisterExplore()
    {
        On("/game/stage/map", (q, p) => new { status = 1, State.define_maps, State.define_stages });
        On("/game/stage", (q, p) => new { status = 1, map = p.maps, stage = p.stages });
        On("/game/stage/new", (q, p) =>
        {
            int id = Int(q, "map_id");
            var map = p.maps.Find(m => m.map_id == id);
            if (map == null || map.status != 5) return Refuse("该地图没有新的事件");
            map.status = 1;
            Unlock(p, id);
            return new { status = 1, event_result = new { run_event = new { story = (string)Table("map_events", id) } } };
        });
        On("/game/stage/explore", (q, p) =>
        {
            var st = p.Stage(Int(q, "stage_id"));
            int hours = Int(q, "explore_time"), no = Int(q, "party_no");
            if (st == null || st.status == 0) return Refuse("关卡尚未开放");
            if (st.status == 2) return Refuse("该关卡正在探索中");
            if (!new[] { 0, 1, 3, 12, 48 }.Contains(hours)) return Refuse("探索时间不正确");
            if (Ready(p, 1, no, out var party) is object refused) return refused;
            party.status = 2;
            st.status = 2;
            st.party_no = no;
            st.mode = hours == 0 ? 2 : 1;
            st.battle_result = 0;
            st.progress = 0;
            st.started_at = Now;
            st.finished_at = hours == 0 ? 0 : Now + hours * Rule("explore_hour_seconds");
            st.battle_log = string.Join("\n\n", Table("battle_logs", st.stage_id)?.Deserialize<string[]>() ?? new[] { (string)State.rules["battle_log"] });
            st.ext = Boss(st) ? null : new ExploreExt
            {
                run_event = new ExploreEvent { story = (string)State.rules["explore_event"], unit_id = new[] { party.units[0] } },
                event_time = Now + Rule("explore_event_seconds"),
            };
            return new { status = 1, now_stage = st };
        });
        On("/game/stage/explore/event/response", (q, p) =>
        {
            if (Exploring(p, q, out var st) is object no) return no;
            if (st.ext?.run_event == null) return Refuse("没有待处理的事件");
            st.ext.run_event = null;
            st.ext.event_status = 1;
            var (units, message) = EventGains(p, q, "explore_event");
            return new { status = 1, now_stage = st, player = p.profile, gain_units = units, message };
        });
        On("/game/stage/explore/finish/fast", (q, p) => Exploring(p, q, out var st) ?? Quote(Due(st)));
        On("/game/stage/explore/finish", (q, p) =>
        {
            if ((Exploring(p, q, out var st) ?? Finish(q, p, Due(st), "探索尚未结束")) is object no) return no;
            var party = Release(p, 1, st.party_no);
            var sp = State.rules["explore_spoils"];
            int exp = (int)sp["exp"], gold = (int)sp["gold"], soul = (int)sp["soul"];
            var items = sp["items"].Deserialize<int[][]>();
            p.profile.currency.gold += gold;
            p.profile.currency.soul += soul;
            foreach (int id in party.units.Where(x => x != 0)) p.Unit(id).exp += exp;
            foreach (var i in items) p.Add(i[0], i[1]);
            var units = (Table("explore_units", st.stage_id)?.Deserialize<int[]>() ?? new int[0]).Select(id => Join(p, id).unit_id).ToArray();
            st.status = 1;
            st.battle_result = 1;
            st.progress = 100;
            st.ext = null;
            Unlock(p, st.map_id);
            return new { status = 1, player = p.profile, single_party = party, now_stage = st,
                explore_result = new { exp, gold, soul, items = items.Select(i => new { item_id = i[0] }), unit = units } };
        });
    }
}
