// Stand-in for the game server's town writes: build, upgrade, finish, dismantle, harvest and reclaiming floors, by the seed's rules.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
    int Rule(string name, int i)
    {
        var a = State.rules[name].AsArray();
        return i >= 0 && i < a.Count ? a[i].GetValue<int>() : -1;
    }

    int Rule(string name) => State.rules[name].GetValue<int>();

    static int[] Wallet(Player p) => new[] { p.currency.gold, p.currency.soul, p.currency.jade };

    /// <summary>Takes value of currency (0 gold, 1 soul, 2 jade); false when there is not enough.</summary>
    static bool Pay(Player p, int currency, int value)
    {
        if (Wallet(p)[currency] < value) return false;
        if (currency == 0) p.currency.gold -= value;
        else if (currency == 1) p.currency.soul -= value;
        else p.currency.jade -= value;
        return true;
    }

    static string Lack(int currency) => new[] { "金币", "魂", "玉" }[currency] + "不足";

    /// <summary>A build party that can go to work, or the refusal.</summary>
    static Party FreeParty(PlayerState p, int partyNo, out object refusal)
    {
        var party = partyNo >= 1 && partyNo <= p.parties.build.Length ? p.parties.build[partyNo - 1] : null;
        refusal = party == null ? Refuse("队伍不存在") : party.units[0] == 0 ? Refuse("该队伍并未指派队长")
            : party.status != 1 ? Refuse("队伍在工作中") : null;
        return refusal == null ? party : null;
    }

    static Party WorkParty(PlayerState p, int partyNo)
    {
        var party = p.parties.build[Math.Clamp(partyNo, 1, p.parties.build.Length) - 1];
        party.status = 1;
        return party;
    }

    /// <summary>The level's numbers of a building kind (population, yield per second, field items, drill places).</summary>
    void Grow(Building b)
    {
        var e = b.ext ??= new Ext();
        double rate = State.rules["harvest_gold_per_second"].GetValue<double>() * b.level;
        switch (b.building_id)
        {
            case 3: e.population = 10 * b.level; break;
            case 4: case 5: e.current_pre_second = new ExtCurrentPreSecond { currency = b.building_id - 4, value = (float)rate }; break;
            case 6: case 7: case 8:
                e.time = Rule("field_seconds_per_item");
                e.size = new ExtSize { item_type = 1, value = 5 * b.level };
                e.item = b.building_id == 6 ? 101 : b.building_id == 7 ? 401 : 201;
                break;
            case 10: e.size = new ExtSize { item_type = 0, value = 1 + b.level }; e.training_units ??= new int[0]; break;
        }
    }

    int FastNeed(long finished) => Math.Max(1, (int)Math.Ceiling((finished - Now) / 60.0)) * Rule("fast_jade_per_minute");

    void RegisterBuilding()
    {
        On("/game/building/info", (q, a) =>
        {
            int id = Int(q, "building_id"), level = Int(q, "level");
            FreeParty(a.player, Int(q, "party_id"), out var no);
            if (no != null) return no;
            int value = Rule(id == 0 ? "floor_cost" : "build_cost", level), time = Rule(id == 0 ? "floor_time" : "build_time", level);
            if (value < 0) return Refuse(id == 0 ? "拓荒已达上限" : "建筑已达最高等级");
            return new { status = 1, build_info = new { currency = id == 0 ? 0 : Rule("build_currency"), value, time } };
        });
        On("/game/building/build", (q, a) =>
        {
            var p = a.player;
            int id = Int(q, "building_id"), floor = Int(q, "floor"), pos = Int(q, "pos");
            var blueprint = p.Item(id + 500);
            if (blueprint == null || blueprint.count < 1) return Refuse("没有该建筑的图纸");
            if (floor < 1 || floor > p.town.info.max_floor || pos < 1 || pos > 10 || p.town.buildings.Any(b => b.floor == floor && b.pos == pos))
                return Refuse("该位置不能建筑");
            var party = FreeParty(p, Int(q, "party_id"), out var no);
            if (no != null) return no;
            int currency = Rule("build_currency");
            if (!Pay(p.profile, currency, Rule("build_cost", 1))) return Refuse(Lack(currency));
            blueprint.count--;
            party.status = 2;
            var b = new Building { player_building_id = State.NewId(), building_id = id, building_type = id, level = 1, floor = floor, pos = pos, status = 2,
                finished_time = Now + Rule("build_time", 1), last_collected_time = Now, ext = new Ext { party_no = party.party_no } };
            Grow(b);
            p.town.buildings = p.town.buildings.Append(b).ToArray();
            return new { status = 1, player = p.profile, single_party = party, building = b };
        });
        On("/game/building/build/upgrade", (q, a) =>
        {
            var p = a.player;
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null) return Refuse("建筑不存在");
            if (b.status != 1) return Refuse("建筑正在建造中");
            int cost = Rule("build_cost", b.level + 1), currency = Rule("build_currency");
            if (cost < 0) return Refuse("建筑已达最高等级");
            var party = FreeParty(p, Int(q, "party_id"), out var no);
            if (no != null) return no;
            if (!Pay(p.profile, currency, cost)) return Refuse(Lack(currency));
            party.status = 2;
            b.level++;
            b.status = 2;
            b.finished_time = Now + Rule("build_time", b.level);
            b.ext.party_no = party.party_no;
            Grow(b);
            return new { status = 1, player = p.profile, building = b, single_party = party };
        });
        On("/game/building/build/finish/fast", (q, a) =>
        {
            var b = a.player.Building(Int(q, "player_building_id"));
            if (b == null || b.status != 2) return Refuse("建筑已完成");
            return new { status = 1, fast_build = new FastBuild { need = FastNeed(b.finished_time), current = a.player.profile.currency.jade } };
        });
        On("/game/building/build/finish", (q, a) =>
        {
            var p = a.player;
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null || b.status != 2) return Refuse("建筑已完成");
            if (Int(q, "fast") == 1) { if (!Pay(p.profile, 2, FastNeed(b.finished_time))) return Refuse(Lack(2)); }
            else if (Now + 2 < b.finished_time) return Refuse("建筑尚未完成");
            b.status = 1;
            b.finished_time = Now;
            b.last_collected_time = Now;
            return new { status = 1, player = p.profile, building = b, single_party = WorkParty(p, b.ext.party_no) };
        });
        On("/game/building/build/remove", (q, a) =>
        {
            var p = a.player;
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null) return Refuse("建筑不存在");
            if (b.building_id <= 2) return Refuse("该建筑不能拆除");
            if (b.status == 2) WorkParty(p, b.ext.party_no);
            p.town.buildings = p.town.buildings.Where(x => x != b).ToArray();
            return new { status = 1 };
        });
        On("/game/building/harvest", (q, a) =>
        {
            var p = a.player;
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null || b.status != 1 || b.building_id < 4 || b.building_id > 8) return Refuse("暂无可收获的产出");
            if (b.building_id <= 5)
            {
                var r = b.ext.current_pre_second;
                int n = (int)((Now - b.last_collected_time) * r.value);
                if (n < 1) return Refuse("暂无可收获的产出");
                if (r.currency == 0) p.profile.currency.gold += n; else p.profile.currency.soul += n;
                b.last_collected_time = Now;
                return new { status = 1, player = p.profile, building = b, gain_items = new[] { new { type = 0, value = new { r.currency, value = n } } } };
            }
            int count = (int)Math.Min((Now - b.last_collected_time) / b.ext.time, b.ext.size.value);
            if (count < 1) return Refuse("暂无可收获的产出");
            b.last_collected_time = count == b.ext.size.value ? Now : b.last_collected_time + count * b.ext.time;
            var item = p.Item(b.ext.item);
            if (item == null) p.items.Add(item = new GameItem(b.ext.item, 0) { status = 1, type = 1 });
            item.count += count;
            return new { status = 1, items = p.items.Where(i => i.type == 1 && i.count > 0), building = b, gain_items = new[] { new { type = 1, value = new { item_id = b.ext.item, value = count } } } };
        });
        On("/game/building/floor/upgrade", (q, a) =>
        {
            var p = a.player;
            var info = p.town.info;
            if (info.status == 2) return Refuse("正在拓荒中");
            int cost = info.max_floor < Rule("max_floor") ? Rule("floor_cost", info.max_floor + 1) : -1;
            if (cost < 0) return Refuse("拓荒已达上限");
            var party = FreeParty(p, Int(q, "party_id"), out var no);
            if (no != null) return no;
            if (!Pay(p.profile, 0, cost)) return Refuse(Lack(0));
            party.status = 2;
            info.status = 2;
            info.party_no = party.party_no;
            info.finished_time = Now + Rule("floor_time", info.max_floor + 1);
            return new { status = 1, player = p.profile, single_party = party, building_infos = info };
        });
        On("/game/building/floor/finish/fast", (q, a) =>
        {
            var info = a.player.town.info;
            if (info.status != 2) return Refuse("没有正在拓荒的土地");
            return new { status = 1, fast_build = new FastBuild { need = FastNeed(info.finished_time), current = a.player.profile.currency.jade } };
        });
        On("/game/building/floor/finish", (q, a) =>
        {
            var p = a.player;
            var info = p.town.info;
            if (info.status != 2) return Refuse("没有正在拓荒的土地");
            if (Int(q, "fast") == 1) { if (!Pay(p.profile, 2, FastNeed(info.finished_time))) return Refuse(Lack(2)); }
            else if (Now + 2 < info.finished_time) return Refuse("拓荒尚未完成");
            info.max_floor++;
            info.status = 1;
            info.finished_time = 0;
            return new { status = 1, player = p.profile, single_party = WorkParty(p, info.party_no), building_infos = info };
        });
    }
}
