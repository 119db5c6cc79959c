// Stand-in for the game server's unit and party reads.
public partial class GameServer
{
    void RegisterUnits()
    {
        On("/game/unit", (q, a) => new { status = 1, units = a.player.units });
        // UGD_GameParty takes the whole unit list from `unita` along with the parties.
        On("/game/party", (q, a) => new { status = 1, parties = a.player.parties, unita = a.player.units });
    }
}
