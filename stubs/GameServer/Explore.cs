// Stand-in for the game server's exploration: maps and stages, a new map's event, exploring with a party, the stage event, recall with a fixed battle log and spoils per stage.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class GameServer
{
    void RegisterExplore()
    {
        JsonNode R(string name, object key) => State.rules[name]?[key.ToString()];
        int[] Ids(string name, object key) => R(name, key)?.Deserialize<int[]>() ?? new int[0];
        GameStageMapDefineStages Def(GameUsableStage st) => State.define_stages.First(d => d.id == st.stage_id);
        bool Due(GameUsableStage st) => st.mode == 2 || Def(st).type == 2 || Now >= st.finished_at;
        // Opens the map's first closed stage (normal stages, then the boss).
        void Open(PlayerState p, int mapId)
        {
            var m = State.define_maps.First(d => d.id == mapId).stage;
            int id = m.normal.Concat(m.boss).FirstOrDefault(i => (p.Stage(i)?.status ?? 0) == 0);
            if (id == 0) return;
            var st = p.Stage(id);
            if (st == null) p.stages.Add(st = new GameUsableStage { stage_id = id, map_id = mapId });
            st.status = 1;
        }
        int[] Found(PlayerState p, int[] unitIds)
        {
            foreach (int id in unitIds)
            {
                var u = JsonSerializer.Deserialize<GameUnit>(JsonSerializer.Serialize(State.catalogue.First(c => c.unit_id == id), Json), Json);
                u.player_unit_id = State.NewId();
                u.created_at = u.updated_at = u.finished_at = Now;
                u.status = 1;
                p.units.Add(u);
            }
            return unitIds;
        }
        object Exploring(PlayerState p, JsonObject q, out GameUsableStage st)
        {
            st = p.Stage(Int(q, "stage_id"));
            return st == null || st.status != 2 ? Refuse("该关卡没有在探索") : null;
        }

        On("/game/stage/map", (q, a) => new { status = 1, define_maps = State.define_maps, define_stages = State.define_stages });
        On("/game/stage", (q, a) => new { status = 1, map = a.player.maps, stage = a.player.stages });
        On("/game/stage/new", (q, a) =>
        {
            int id = Int(q, "map_id");
            var map = a.player.maps.Find(m => m.map_id == id);
            if (map == null || map.status != 5) return Refuse("该地图没有新的事件");
            map.status = 1;
            Open(a.player, id);
            return new { status = 1, event_result = new { run_event = new { story = (string)R("map_events", id) } } };
        });
        On("/game/stage/explore", (q, a) =>
        {
            var p = a.player;
            var st = p.Stage(Int(q, "stage_id"));
            int hours = Int(q, "explore_time"), no = Int(q, "party_no");
            var party = PartyOf(p, 1, no);
            if (st == null || st.status == 0) return Refuse("关卡尚未开放");
            if (st.status == 2) return Refuse("该关卡正在探索中");
            if (!new[] { 0, 1, 3, 12, 48 }.Contains(hours)) return Refuse("探索时间不正确");
            if (party == null || party.units[0] == 0) return Refuse("该队伍并未指派队长");
            if (party.status != 1) return Refuse("队伍在工作中");
            party.status = 2;
            st.status = 2;
            st.party_no = no;
            st.mode = hours == 0 ? 2 : 1;
            st.battle_result = 0;
            st.progress = 0;
            st.started_at = Now;
            st.finished_at = hours == 0 ? 0 : Now + hours * Rule("explore_hour_seconds");
            st.battle_log = string.Join("\n\n", R("battle_logs", st.stage_id)?.Deserialize<string[]>() ?? new[] { (string)State.rules["battle_log"] });
            st.ext = Def(st).type == 2 ? null : new ExploreExt
            {
                run_event = new ExploreEvent { story = (string)State.rules["explore_event"], unit_id = new[] { party.units[0] } },
                event_time = Now + Rule("explore_event_seconds"),
            };
            return new { status = 1, now_stage = st };
        });
        On("/game/stage/explore/event/response", (q, a) =>
        {
            var p = a.player;
            if (Exploring(p, q, out var st) is object no) return no;
            if (st.ext?.run_event == null) return Refuse("没有待处理的事件");
            var runs = Get<string[]>(q, "run_stories") ?? new string[0];
            st.ext.run_event = null;
            st.ext.event_status = 1;
            int gold = runs.Sum(r => (int?)R("explore_event_gold", r) ?? 0);
            p.profile.currency.gold += gold;
            var units = Found(p, runs.SelectMany(r => Ids("explore_event_units", r)).ToArray());
            string message = gold > 0 ? "获得金币：" + gold : units.Length > 0 ? "新的妖怪加入了城镇" : null;
            return new { status = 1, now_stage = st, player = p.profile, gain_units = units.Length > 0 ? units : null, message };
        });
        On("/game/stage/explore/finish/fast", (q, a) =>
        {
            if (Exploring(a.player, q, out var st) is object no) return no;
            return new { status = 1, fast_build = new { need = Due(st) ? 0 : FastNeed(st.finished_at), current = a.player.profile.currency.jade } };
        });
        On("/game/stage/explore/finish", (q, a) =>
        {
            var p = a.player;
            if (Exploring(p, q, out var st) is object no) return no;
            if (!Due(st) && Int(q, "fast") != 1) return Refuse("探索尚未结束");
            if (!Due(st) && !Pay(p.profile, 2, FastNeed(st.finished_at))) return Refuse(Lack(2));
            var party = PartyOf(p, 1, st.party_no);
            party.status = 1;
            var sp = State.rules["explore_spoils"];
            int exp = (int)sp["exp"], gold = (int)sp["gold"], soul = (int)sp["soul"];
            var items = sp["items"].Deserialize<int[][]>().Select(i => new { item_id = i[0], count = i[1] }).ToArray();
            p.profile.currency.gold += gold;
            p.profile.currency.soul += soul;
            foreach (int id in party.units.Where(x => x != 0)) p.Unit(id).exp += exp;
            foreach (var i in items)
            {
                var have = p.Item(i.item_id);
                if (have == null) p.items.Add(have = new GameItem(i.item_id, 0) { status = 1, type = 1 });
                have.count += i.count;
            }
            var units = Found(p, Ids("explore_units", st.stage_id));
            st.status = 1;
            st.battle_result = 1;
            st.progress = 100;
            st.ext = null;
            Open(p, st.map_id);
            return new { status = 1, player = p.profile, single_party = party, now_stage = st, explore_result = new { exp, gold, soul, progress = 100, items, unit = units } };
        });
    }
}
