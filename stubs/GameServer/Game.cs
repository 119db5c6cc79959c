// Stand-in for the game server's player endpoints: start data, heartbeat alerts, player name, tutorial pass.
using System.Linq;

public partial class GameServer
{
    void RegisterGame()
    {
        On("/game/start", (q, a) => new { status = 1, auth_key = a.player.auth_key, player = a.player.profile, kanban = a.player.Unit(a.player.kanban) });
        On("/game/heartbeat", (q, a) => new { status = 1, alert = Alerts(a.player) });
        On("/game/player/changename", (q, a) =>
        {
            string name = Str(q, "player_name").Trim();
            if (name == "") return Refuse("名字不能为空");
            a.player.profile.info.name = name;
            return new { status = 1, player = a.player.profile };
        });
        On("/game/pass/default", (q, a) =>
        {
            if (a.player.profile.status == 2) a.player.profile.status = 1;
            return new { status = 1, player = a.player.profile };
        });
    }

    /// <summary>When each main-menu bubble is due (0 = none): the game shows it once its server time passes `next`.</summary>
    GameAlert[] Alerts(PlayerState p)
    {
        long Min(System.Collections.Generic.IEnumerable<long> times) => times.Where(t => t > 0).DefaultIfEmpty(0).Min();
        var b = p.town?.buildings ?? new Building[0];
        return new[]
        {
            new GameAlert { type = "building", next = Min(b.Select(x => x.status == 2 ? x.finished_time : x.ext?.run_event?.story != null ? x.ext.event_time : 0)
                .Append(p.town?.info.status == 2 ? p.town.info.finished_time : 0)) },
            new GameAlert { type = "explore", next = Min(p.stages.Where(s => s.status == 2).Select(s => s.finished_at)) },
            new GameAlert { type = "mail", next = Min(p.mails.Select(m => m.time)) },
            new GameAlert { type = "event", next = Min(p.stories.Where(s => s.status == 1).Select(s => 1L)) },
            new GameAlert { type = "notice", next = Min(State.notices.Select(n => n.from_time)) },
        };
    }
}
