// Stand-in for the game server's units and parties: list, lock, dismiss, evolve, gift, mascot; members in and out (the captain sits in place 1), dissolve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
    /// <summary>Registers an endpoint about one of the player's units (player_unit_id in the request).</summary>
    void OnUnit(string path, Func<JsonObject, PlayerState, GameUnit, object> h) => On(path, (q, p) =>
        p.Unit(Int(q, "player_unit_id")) is GameUnit u ? h(q, p, u) : Refuse("角色不存在"));

    static string EvolveRefusal(GameUnit u) =>
        u.evo_step != 0 ? u.name + "已经进化过了" : u.level < u.max_level ? u.name + "需要达到" + u.max_level + "级才能进化" : null;

    void RegisterUnits()
    {
        On("/game/unit", (q, p) => new { status = 1, p.units });
        // UGD_GameParty takes the whole unit list from `unita` along with the parties.
        On("/game/party", (q, p) => new { status = 1, p.parties, unita = p.units });
        // is_locked: 0 free, 1 locked by the player, 2 the mascot (can't be unlocked).
        OnUnit("/game/unit/lock", (q, p, u) =>
        {
            if (u.is_locked == 2) return Refuse("看板角色无法解锁");
            u.is_locked = Int(q, "locked") == 0 ? 0 : 1;
            return new { status = 1, change_unit = u };
        });
        OnUnit("/game/unit/destroy", (q, p, u) =>
        {
            if (u.is_locked != 0) return Refuse("角色已锁定");
            if (u.status != 1) return Refuse("角色在队伍中，无法遣散");
            p.units.Remove(u);
            return new { status = 1, message = u.name + "离开了城镇" };
        });
        OnUnit("/game/unit/upgrade/check", (q, p, u) =>
        {
            string why = EvolveRefusal(u);
            return new { status = 1, upgrade_able = why == null, message = why ?? u.name + "已达到等级上限，可以进化。确定要进化吗？" };
        });
        OnUnit("/game/unit/upgrade", (q, p, u) =>
        {
            if (EvolveRefusal(u) is string why) return Refuse(why);
            // Evolving: the adult form, its level cap doubled, every stat up by half.
            u.evo_step = 1;
            u.max_level *= 2;
            u.hp += u.hp / 2; u.atkp += u.atkp / 2; u.defp += u.defp / 2; u.mdefp += u.mdefp / 2; u.spd += u.spd / 2; u.buildp += u.buildp / 2;
            return new { status = 1, single_unit = u };
        });
        OnUnit("/game/unit/gift", (q, p, u) =>
        {
            var item = p.items.Find(i => i.type == 2 && i.item_id == Int(q, "gift_item_id") && i.count > 0);
            if (item == null) return Refuse("礼物数量不足");
            item.count--;
            int old = u.friendly;
            u.friendly = Math.Min(u.friendly_max, u.friendly + Rule("gift_friendly"));
            return new { status = 1, single_unit = u, message = u.name + "的好感度提升了" + (u.friendly - old) };
        });
        OnUnit("/game/unit/kanban", (q, p, u) =>
        {
            var old = p.Unit(p.kanban);
            if (old != null && old != u)
            {
                old.is_kanban = 0;
                old.is_locked = 1;
            }
            p.kanban = u.player_unit_id;
            u.is_kanban = 1;
            u.is_locked = 2;
            return new { status = 1, kanban = u };
        });
        On("/game/party/change", (q, p) =>
        {
            var party = p.Party(Int(q, "party_type"), Int(q, "party_id"));
            int pos = Int(q, "position") - 1, id = Int(q, "player_unit_id");
            if (party == null || pos < 0 || pos >= party.units.Length) return Refuse("队伍不存在");
            if (party.status != 1) return Refuse("队伍在工作中");
            var changed = new List<GameUnit>();
            int old = party.units[pos];
            if (id == 0)
            {
                if (old == 0) return Refuse("该位置没有队员");
                if (pos == 0 && party.units.Skip(1).Any(x => x != 0)) return Refuse("队长不能离队");
            }
            else
            {
                var u = p.Unit(id);
                if (u == null || u.status != 1) return Refuse("该角色不能加入队伍");
                if (pos > 0 && party.units[0] == 0) return Refuse("请先设置队长！");
                u.status = 2;
                changed.Add(u);
            }
            if (old != 0) changed.Add(Leave(p, old));
            party.units[pos] = id;
            return new { status = 1, unit = changed, party };
        });
        On("/game/party/empty", (q, p) =>
        {
            var party = p.Party(Int(q, "party_type"), Int(q, "party_id"));
            if (party == null) return Refuse("队伍不存在");
            if (party.status != 1) return Refuse("队伍在工作中");
            var units = party.units.Where(x => x != 0).Select(x => Leave(p, x)).ToList();
            party.units = new int[party.units.Length];
            return new { status = 1, effect_units = units, party };
        });
    }

    /// <summary>A unit leaves its party and is free again.</summary>
    static GameUnit Leave(PlayerState p, int playerUnitId)
    {
        var u = p.Unit(playerUnitId);
        u.status = 1;
        return u;
    }
}
