// Stand-in for the game server's town reads: buildings and the pack.
using System.Linq;

public partial class GameServer
{
    void RegisterTown()
    {
        On("/game/building", (q, a) => new { status = 1, player_buildings = new { a.player.town.info, a.player.town.buildings } });
        On("/game/pack", (q, a) => new { status = 1, items = a.player.items.Where(i => i.type == Int(q, "pack") && i.count > 0) });
    }
}
