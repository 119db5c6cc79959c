// Stand-in for the game server's mail receipt and story-event completion.
public partial class GameServer
{
    void RegisterMailbox()
    {
        // EMail.Receive reads `player` (the main menu shows its currencies); the mail's attachments go to the player.
        On("/game/mail/receive", (q, a) =>
        {
            var p = a.player;
            var m = p.mails.Find(x => x.mail_id == Int(q, "mail_id"));
            if (m == null) return Refuse("邮件不存在或已领取");
            var c = p.profile.currency;
            c.gold += m.gold;
            c.soul += m.soul;
            c.jade += m.jade;
            if (m.have_item != 0)
            {
                var item = p.Item(m.item_id);
                if (item == null) p.items.Add(item = new GameItem(m.item_id, 0) { status = 1, type = ItemType(m.item_id) });
                item.count += m.item_count;
            }
            p.mails.Remove(m);
            return new { status = 1, player = p.profile };
        });
        // StoryButton.StoryFinish shows `message`; a finished story is no longer listed.
        On("/game/story/finish", (q, a) =>
        {
            var s = a.player.stories.Find(x => x.player_story_id == Int(q, "player_story_id") && x.status == 1);
            if (s == null) return Refuse("剧情事件不存在");
            s.status = 2;
            return new { status = 1, message = "剧情事件「" + s.story_name + "」完成" };
        });
    }

    /// <summary>Pack type of an item id (ObjectText's ranges): 2 gift, 4 blueprint, 5 debris, 3 bait, 1 food.</summary>
    static int ItemType(int id) => id < 100 ? 2 : id >= 1000 ? 5 : id >= 500 ? 4 : id % 100 >= 50 ? 3 : 1;
}
