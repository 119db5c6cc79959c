// Stand-in for the game server's town: buildings and the pack; build, upgrade, finish, dismantle, harvest and reclaiming floors, by the seed's rules.
using System;
using System.Linq;

public partial class GameServer
{
    /// <summary>The level's numbers of a building kind (population, yield per second, field items, drill places).</summary>
    void Grow(Building b)
    {
        var e = b.ext ??= new Ext();
        switch (b.building_id)
        {
            case 3: e.population = 10 * b.level; break;
            case 4: case 5: e.current_pre_second = new ExtCurrentPreSecond { currency = b.building_id - 4, value = (float)((double)State.rules["harvest_gold_per_second"] * b.level) }; break;
            case 6: case 7: case 8:
                e.time = Rule("field_seconds_per_item");
                e.size = new ExtSize { item_type = 1, value = 5 * b.level };
                e.item = b.building_id == 6 ? 101 : b.building_id == 7 ? 401 : 201;
                break;
            case 10: e.size = new ExtSize { item_type = 0, value = 1 + b.level }; e.training_units ??= new int[0]; break;
        }
    }

    void RegisterBuilding()
    {
        On("/game/building", (q, p) => new { status = 1, player_buildings = new { p.town.info, p.town.buildings } });
        On("/game/pack", (q, p) => new { status = 1, items = p.items.Where(i => i.type == Int(q, "pack") && i.count > 0) });
        On("/game/building/info", (q, p) =>
        {
            int id = Int(q, "building_id"), level = Int(q, "level");
            if (Ready(p, 2, Int(q, "party_id"), out _) is object no) return no;
            int value = Rule(id == 0 ? "floor_cost" : "build_cost", level), time = Rule(id == 0 ? "floor_time" : "build_time", level);
            if (value < 0) return Refuse(id == 0 ? "拓荒已达上限" : "建筑已达最高等级");
            return new { status = 1, build_info = new { currency = 0, value, time } };
        });
        On("/game/building/build", (q, p) =>
        {
            int id = Int(q, "building_id"), floor = Int(q, "floor"), pos = Int(q, "pos");
            var blueprint = p.Item(id + 500);
            if (blueprint == null || blueprint.count < 1) return Refuse("没有该建筑的图纸");
            if (floor < 1 || floor > p.town.info.max_floor || pos < 1 || pos > 10 || p.town.buildings.Any(b => b.floor == floor && b.pos == pos))
                return Refuse("该位置不能建筑");
            if ((Ready(p, 2, Int(q, "party_id"), out var party) ?? Pay(p, 0, Rule("build_cost", 1))) is object no) return no;
            blueprint.count--;
            party.status = 2;
            var b = new Building { player_building_id = State.NewId(), building_id = id, building_type = id, level = 1, floor = floor, pos = pos, status = 2,
                finished_time = Now + Rule("build_time", 1), last_collected_time = Now, ext = new Ext { party_no = party.party_no } };
            Grow(b);
            p.town.buildings = p.town.buildings.Append(b).ToArray();
            return new { status = 1, player = p.profile, single_party = party, building = b };
        });
        On("/game/building/build/upgrade", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null) return Refuse("建筑不存在");
            if (b.status != 1) return Refuse("建筑正在建造中");
            int cost = Rule("build_cost", b.level + 1);
            if (cost < 0) return Refuse("建筑已达最高等级");
            if ((Ready(p, 2, Int(q, "party_id"), out var party) ?? Pay(p, 0, cost)) is object no) return no;
            party.status = 2;
            b.level++;
            b.status = 2;
            b.finished_time = Now + Rule("build_time", b.level);
            b.ext.party_no = party.party_no;
            Grow(b);
            return new { status = 1, player = p.profile, building = b, single_party = party };
        });
        On("/game/building/build/finish/fast", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            return b == null || b.status != 2 ? Refuse("建筑已完成") : Quote(b.finished_time);
        });
        On("/game/building/build/finish", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null || b.status != 2) return Refuse("建筑已完成");
            if (Finish(q, p, b.finished_time, "建筑尚未完成") is object no) return no;
            b.status = 1;
            b.finished_time = Now;
            b.last_collected_time = Now;
            return new { status = 1, player = p.profile, building = b, single_party = Release(p, 2, b.ext.party_no) };
        });
        On("/game/building/build/remove", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null) return Refuse("建筑不存在");
            if (b.building_id <= 2) return Refuse("该建筑不能拆除");
            if (b.status == 2) Release(p, 2, b.ext.party_no);
            p.town.buildings = p.town.buildings.Where(x => x != b).ToArray();
            return new { status = 1 };
        });
        On("/game/building/harvest", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            if (b == null || b.status != 1 || b.building_id < 4 || b.building_id > 8) return Refuse("暂无可收获的产出");
            var e = b.ext;
            if (b.building_id <= 5)
            {
                int n = (int)((Now - b.last_collected_time) * e.current_pre_second.value), c = e.current_pre_second.currency;
                if (n < 1) return Refuse("暂无可收获的产出");
                p.Coin(c) += n;
                b.last_collected_time = Now;
                return new { status = 1, player = p.profile, building = b, gain_items = new[] { new { type = 0, value = new { currency = c, value = n } } } };
            }
            int count = (int)Math.Min((Now - b.last_collected_time) / e.time, e.size.value);
            if (count < 1) return Refuse("暂无可收获的产出");
            b.last_collected_time = count == e.size.value ? Now : b.last_collected_time + count * e.time;
            p.Add(e.item, count);
            return new { status = 1, items = p.items.Where(i => i.type == 1 && i.count > 0), building = b, gain_items = new[] { new { type = 1, value = new { item_id = e.item, value = count } } } };
        });
        On("/game/building/floor/upgrade", (q, p) =>
        {
            var info = p.town.info;
            if (info.status == 2) return Refuse("正在拓荒中");
            int cost = Rule("floor_cost", info.max_floor + 1);
            if (cost < 0) return Refuse("拓荒已达上限");
            if ((Ready(p, 2, Int(q, "party_id"), out var party) ?? Pay(p, 0, cost)) is object no) return no;
            party.status = 2;
            info.status = 2;
            info.party_no = party.party_no;
            info.finished_time = Now + Rule("floor_time", info.max_floor + 1);
            return new { status = 1, player = p.profile, single_party = party, building_infos = info };
        });
        On("/game/building/floor/finish/fast", (q, p) =>
            p.town.info.status != 2 ? Refuse("没有正在拓荒的土地") : Quote(p.town.info.finished_time));
        On("/game/building/floor/finish", (q, p) =>
        {
            var info = p.town.info;
            if (info.status != 2) return Refuse("没有正在拓荒的土地");
            if (Finish(q, p, info.finished_time, "拓荒尚未完成") is object no) return no;
            info.max_floor++;
            info.status = 1;
            info.finished_time = 0;
            return new { status = 1, player = p.profile, single_party = Release(p, 2, info.party_no), building_infos = info };
        });
    }
}
