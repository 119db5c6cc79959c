// Stand-in for the game server's party writes: put a member in, replace or take one out, dissolve; the captain sits in place 1.
using System.Collections.Generic;
using System.Linq;

public partial class GameServer
{
    static Party PartyOf(PlayerState p, int type, int no)
    {
        var list = type == 1 ? p.parties.normal : type == 2 ? p.parties.build : null;
        return list != null && no >= 1 && no <= list.Length ? list[no - 1] : null;
    }

    static GameUnit Free(GameUnit u)
    {
        u.status = 1;
        u.is_captain = 0;
        return u;
    }

    void RegisterParty()
    {
        On("/game/party/change", (q, a) =>
        {
            var p = a.player;
            var party = PartyOf(p, Int(q, "party_type"), Int(q, "party_id"));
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
                u.is_captain = pos == 0 ? 1 : 0;
                changed.Add(u);
            }
            if (old != 0) changed.Add(Free(p.Unit(old)));
            party.units[pos] = id;
            return new { status = 1, unit = changed, party };
        });
        On("/game/party/empty", (q, a) =>
        {
            var p = a.player;
            var party = PartyOf(p, Int(q, "party_type"), Int(q, "party_id"));
            if (party == null) return Refuse("队伍不存在");
            if (party.status != 1) return Refuse("队伍在工作中");
            var units = party.units.Where(x => x != 0).Select(x => Free(p.Unit(x))).ToList();
            party.units = new int[party.units.Length];
            return new { status = 1, effect_units = units, party };
        });
    }
}
