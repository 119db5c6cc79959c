// Stand-in for the game server's notices, mail (list, receive) and story events (list, finish).
using System.Linq;

public partial class GameServer
{
    void RegisterInbox()
    {
        On("/game/notice", (q, p) => new { status = 1, notice = State.notices.Where(n => n.to_time >= Now) });
        On("/game/mail", (q, p) => new { status = 1, p.mails });
        // EMail.Receive reads `player` (the main menu shows its currencies); the mail's attachments go to the player.
        On("/game/mail/receive", (q, p) =>
        {
            var m = p.mails.Find(x => x.mail_id == Int(q, "mail_id"));
            if (m == null) return Refuse("邮件不存在或已领取");
            p.profile.currency.gold += m.gold;
            p.profile.currency.soul += m.soul;
            p.profile.currency.jade += m.jade;
            if (m.have_item != 0) p.Add(m.item_id, m.item_count);
            p.mails.Remove(m);
            return new { status = 1, player = p.profile };
        });
        // MM_Story finds each story's unit in `units`; finished stories (status 2) are not listed.
        On("/game/story", (q, p) => new { status = 1, stories = p.stories.Where(s => s.status == 1), p.units });
        // StoryButton.StoryFinish shows `message`.
        On("/game/story/finish", (q, p) =>
        {
            var s = p.stories.Find(x => x.player_story_id == Int(q, "player_story_id") && x.status == 1);
            if (s == null) return Refuse("剧情事件不存在");
            s.status = 2;
            return new { status = 1, message = "剧情事件「" + s.story_name + "」完成" };
        });
    }
}
