// Stand-in for the game server's town buildings at work: cornucopia gift, vortex fishing, smelter cooking, drill ground training, building events.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class GameServer
{
    /// <summary>The building of the request when it is of that kind and standing (not being built or in use).</summary>
    static Building Work(PlayerState p, JsonObject q, int kind) => p.Building(Int(q, "player_building_id")) is Building b && b.building_id == kind && b.status == 1 ? b : null;

    /// <summary>The vortex of the request when a unit is being fished.</summary>
    static Building Fishing(PlayerState p, JsonObject q) => p.Building(Int(q, "player_building_id")) is Building b && b.building_id == 2 && b.status == 2 ? b : null;

    // Drill ground: a training "hour" lasts train_hour_seconds here; last_collected_time is kept so that the game's
    // own hour check (last_collected_time + 3600) falls when that short hour has passed.
    long HourStart(Building b) => b.last_collected_time + 3600 - Rule("train_hour_seconds");

    GameUnit[] Train(PlayerState p, Building b)
    {
        int hs = Rule("train_hour_seconds"), hours = (int)((Now - HourStart(b)) / hs);
        var units = b.ext.training_units.Select(p.Unit).Where(u => u != null).ToArray();
        if (hours < 1 || units.Length == 0) return units;
        foreach (var u in units) u.exp += hours * Rule("train_exp_per_hour");
        b.last_collected_time += hours * hs;
        return units;
    }

    void RegisterWorks()
    {
        On("/game/building/gift", (q, p) =>
        {
            var b = Work(p, q, 1);
            if (b == null) return Refuse("建筑不存在");
            // [kind (0 currency, 1 item), currency or item id, amount] a day, in turn.
            var gifts = State.rules["cornucopia_gifts"].Deserialize<int[][]>();
            string message = "今天已经领取过了，明天再来吧";
            if (Now / 86400 > b.last_collected_time / 86400)
            {
                b.ext.time = b.ext.time % gifts.Length + 1;
                var g = gifts[b.ext.time - 1];
                if (g[0] == 1) p.Add(g[1], g[2]);
                else p.Coin(g[1]) += g[2];
                b.last_collected_time = Now;
                message = "签到成功！第" + b.ext.time + "天的礼物已收下";
            }
            return new
            {
                status = 1, player = p.profile, day = b.ext.time, message,
                gifts = gifts.Select(g => new { type = g[0], value = g[0] == 1 ? (object)new { item_id = g[1], value = g[2] } : new { currency = g[1], value = g[2] } }),
            };
        });
        On("/game/building/fishing", (q, p) =>
        {
            var b = Work(p, q, 2);
            var bait = p.items.Find(i => i.type == 3 && i.item_id == Int(q, "bait_item_id") && i.count > 0);
            if (b == null) return Refuse("万古漩涡正在使用中");
            if (bait == null) return Refuse("诱饵数量不足");
            bait.count--;
            b.status = 2;
            b.ext.item = bait.item_id;
            b.ext.finished_at = b.finished_time = Now + Rule("fishing_seconds");
            return new { status = 1, building = b };
        });
        On("/game/building/fishing/fast", (q, p) => Fishing(p, q) is Building b ? Quote(b.ext.finished_at) : Refuse("万古漩涡没有在使用"));
        On("/game/building/fishing/finish", (q, p) =>
        {
            var b = Fishing(p, q);
            if (b == null) return Refuse("万古漩涡没有在使用");
            if (Finish(q, p, b.ext.finished_at, "还没有妖怪上钩") is object no) return no;
            var unit = Join(p, (int)Table("bait_units", b.ext.item));
            b.status = 1;
            b.ext.item = 0;
            b.ext.finished_at = 0;
            return new { status = 1, building = b, gain_unit = unit, player = p.profile };
        });
        On("/game/building/cook", (q, p) =>
        {
            if (!p.town.buildings.Any(b => b.building_id == 9 && b.status == 1)) return Refuse("没有可用的天地熔炉");
            var cook = (Get<GameItem[]>(q, "cook_items") ?? new GameItem[0]).Where(i => i.count > 0).ToArray();
            int total = cook.Sum(i => i.count);
            if (total < 3) return Refuse("至少添加三个材料到熔炉中");
            if (cook.Any(i => p.Item(i.item_id) is not GameItem have || have.type != 1 || have.count < i.count)) return Refuse("材料数量不足");
            foreach (var i in cook) p.Item(i.item_id).count -= i.count;
            // The bait of the family most put in: meat 1xx, fish 2xx, vegetables 4xx.
            int bait = cook.GroupBy(i => i.item_id / 100).OrderByDescending(g => g.Sum(i => i.count)).First().Key * 100 + 51;
            p.Add(bait, total / 3);
            return new { status = 1, gain_item = new { type = 1, value = new { item_id = bait, value = total / 3 } } };
        });
        On("/game/building/training", (q, p) =>
        {
            var b = Work(p, q, 10);
            if (b == null) return Refuse("建筑不存在");
            var ids = (Get<int[]>(q, "training_units") ?? new int[0]).Distinct().ToArray();
            if (ids.Length > b.ext.size.value) return Refuse("最多只能选择" + b.ext.size.value + "位角色");
            var added = ids.Except(b.ext.training_units).Select(p.Unit).ToArray();
            if (added.Any(u => u == null || u.status != 1 || u.level >= u.max_level)) return Refuse("该角色不能参加训练");
            var old = Train(p, b);
            foreach (var u in old) if (!ids.Contains(u.player_unit_id)) u.status = 1;
            foreach (var u in added) u.status = 3;
            b.ext.training_units = ids;
            b.last_collected_time = Now + Rule("train_hour_seconds") - 3600;
            return new { status = 1, building = b, old_units = old, new_units = added };
        });
        On("/game/building/training/exp", (q, p) =>
        {
            var b = Work(p, q, 10);
            if (b == null || b.ext.training_units.Length == 0) return Refuse("没有正在训练的角色");
            if (Now - HourStart(b) < Rule("train_hour_seconds")) return Refuse("训练还不满一小时");
            return new { status = 1, old_units = Train(p, b), building = b };
        });
        On("/game/building/event/response", (q, p) =>
        {
            var b = p.Building(Int(q, "player_building_id"));
            if (b?.ext?.run_event?.story == null) return Refuse("没有待处理的事件");
            b.ext.run_event = null;
            b.ext.event_status = 1;
            var (units, message) = EventGains(p, q, "building_event");
            return new { status = 1, now_building = b, player = p.profile, gain_units = units, message };
        });
    }
}
