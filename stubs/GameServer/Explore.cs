// Stand-in for the game server's exploration reads: map and stage definitions, the player's maps and stages.
public partial class GameServer
{
    void RegisterExplore()
    {
        On("/game/stage/map", (q, a) => new { status = 1, define_maps = State.define_maps, define_stages = State.define_stages });
        On("/game/stage", (q, a) => new { status = 1, map = a.player.maps, stage = a.player.stages });
    }
}
