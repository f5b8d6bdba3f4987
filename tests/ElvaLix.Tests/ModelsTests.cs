/*
 * Exercises DBManager's tag-group, favourite-tag, recent-keyword and channel-video managers. Each
 * test builds its names from a fresh Guid and filters on them, so rows already in the database do
 * not change the checks.
 */
using VelrevanModels;
using Xunit;

namespace ElvaLix.Tests;

public class ModelsTests
{
    [Fact]
    public void TagGroupKeepsItsTagsAndLastFiveKeywordsComeNewestFirst()
    {
        var db = new DBManager();
        string name = "group-" + Guid.NewGuid().ToString("N");
        db.GroupTagMgr.Add(new GroupTagModel.GroupTag { GroupName = name });
        var group = db.GroupTagMgr.GetList().Single(g => g.GroupName == name);
        db.FavTagMgr.Add(new FavTagModel.FavTag { GroupID = group.ID, Tag = "pasta" });
        db.FavTagMgr.Add(new FavTagModel.FavTag { GroupID = group.ID, Tag = "recipe" });
        // Sorting the tags makes the check independent of the order GetList returns them in.
        Assert.Equal(new[] { "pasta", "recipe" }, db.FavTagMgr.GetList(group.ID).Select(t => t.Tag).OrderBy(t => t));

        var words = Enumerable.Range(1, 6).Select(i => $"{name}-{i}").ToList();
        words.ForEach(w => db.LastKeywordsMgr.Add(new LastKeywordsModel.LastKeyword { Keyword = w }));
        // Keywords are added in order 1 to 6, so the newest five read 6, 5, 4, 3, 2 and the oldest
        // one is dropped.
        Assert.Equal(words.AsEnumerable().Reverse().Take(5), db.LastKeywordsMgr.GetLastFiveKeywords().Select(k => k.Keyword));
    }

    [Fact]
    public void ChannelVideosNotYetFetchedAreFoundByTheTextChannelId()
    {
        var db = new DBManager();
        string channel = "UC" + Guid.NewGuid().ToString("N");
        db.ChannelVideosMgr.Add(new ChannelVideosModel.ChannelVideo { ChannelID = channel, VideoId = channel + "-a", DataFetched = false });
        db.ChannelVideosMgr.Add(new ChannelVideosModel.ChannelVideo { ChannelID = channel, VideoId = channel + "-b", DataFetched = true });
        // Of the two videos on the channel, only the one with DataFetched false may come back.
        Assert.Equal(channel + "-a", Assert.Single(db.ChannelVideosMgr.GetListOfUnfetched(channel)).VideoId);
    }
}
