// Stand-in for the game server's unit endpoints: list, lock, dismiss, evolve, gift, mascot; and the party read.
using System;

public partial class GameServer
{
    void RegisterUnits()
    {
        On("/game/unit", (q, a) => new { status = 1, units = a.player.units });
        // UGD_GameParty takes the whole unit list from `unita` along with the parties.
        On("/game/party", (q, a) => new { status = 1, parties = a.player.parties, unita = a.player.units });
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
            string why = EvolveRefusal(u);
            if (why != null) return Refuse(why);
            // Evolving: the adult form, its level cap doubled, every stat up by half.
            u.evo_step = 1;
            u.max_level *= 2;
            u.hp += u.hp / 2; u.atkp += u.atkp / 2; u.defp += u.defp / 2; u.mdefp += u.mdefp / 2; u.spd += u.spd / 2; u.buildp += u.buildp / 2;
            u.updated_at = Now;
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
    }

    static string EvolveRefusal(GameUnit u) =>
        u.evo_step != 0 ? u.name + "已经进化过了" : u.level < u.max_level ? u.name + "需要达到" + u.max_level + "级才能进化" : null;

    /// <summary>Registers an endpoint about one of the player's units (player_unit_id in the request).</summary>
    void OnUnit(string path, Func<System.Text.Json.Nodes.JsonObject, PlayerState, GameUnit, object> h) => On(path, (q, a) =>
    {
        var u = a.player.Unit(Int(q, "player_unit_id"));
        return u == null ? Refuse("角色不存在") : h(q, a.player, u);
    });
}
