// Stand-in for the game server's notice, mail and story-event reads.
using System.Linq;

public partial class GameServer
{
    void RegisterInbox()
    {
        On("/game/notice", (q, a) => new { status = 1, notice = State.notices.Where(n => n.to_time >= Now) });
        On("/game/mail", (q, a) => new { status = 1, mails = a.player.mails });
        // MM_Story finds each story's unit in `units`; finished stories (status 2) are not listed.
        On("/game/story", (q, a) => new { status = 1, stories = a.player.stories.Where(s => s.status == 1), units = a.player.units });
    }
}
