/*
 * Rates a video's title, description, tags, target keyword, thumbnail flag and playlist flag on a
 * scale of 0 to 100, and lists localized tips for every criterion that was missed. The
 * six-argument constructor stores the inputs and then runs GetScore once. GetScore lowercases the
 * text fields in place, adds points section by section, and adds a recommendation from
 * Globals.Langu for each miss. The parameterless constructor does no scoring, so TotalScore stays
 * 0 and Recommendations stays null until a caller sets them.
 */
namespace ElvaLix.API;

public class Score
{
    /// <summary>
    /// GetScore replaces Title, Description, Tags and Keyword with lowercase copies, so after
    /// construction they no longer keep the caller's casing.
    /// </summary>
    public string Title { get; set; }
    public string Description { get; set; }
    public string Tags { get; set; }
    public string Keyword { get; set; }
    public bool Thumbnail { get; set; }
    public bool Playlist { get; set; }

    /// <summary>
    /// Section maximums are title 35, description 37, tags 28, and 5 each for thumbnail and
    /// playlist, which sums to 110 before clamping.
    /// </summary>
    public int TotalScore { get; set; }

    public List<string> Recommendations { get; set; }

    /// <summary>
    /// Scoring runs only here; changing properties afterwards does not recompute TotalScore or
    /// Recommendations.
    /// </summary>
    public Score(string title, string description, string tags, string keyword, bool thumbnail, bool playlist)
    {
        Title = title;
        Description = description;
        Tags = tags;
        Keyword = keyword;
        Thumbnail = thumbnail;
        Playlist = playlist;

        GetScore();
    }

    public Score()
    {
    }

    private void GetScore()
    {
        int score = 0;
        List<string> recommendations = new List<string>();

        // Lowercasing the keyword and each text field before the Contains/StartsWith checks makes
        // keyword matching ignore letter case.
        if (Keyword != null)
            if (Keyword.Length > 0) Keyword = Keyword.ToLower();

        //Title scoring
        if (!string.IsNullOrWhiteSpace(Title))
        {
            if (Title != null)
                if (Title.Length > 0) Title = Title.ToLower();

            // A keyword anywhere in the title earns 18, plus 8 more if the title starts with it
            // and has more text after it. For keyword "guitar", the title "guitar lessons for
            // beginners" earns 26, while the title "guitar" alone earns 18. An empty keyword
            // always falls to the recommendation.
            if (!string.IsNullOrEmpty(Keyword) && Title.Contains(Keyword))
            {
                score = score + 18;
                if (Title.StartsWith(Keyword) && Title.Length > Keyword.Length)
                {
                    score = score + 8;
                }
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.addKeywordTitle"));
            }

            // Length bands: up to 10 chars gives 0, 11–20 gives 3, 21–50 gives 5, 51–75 gives 7,
            // and over 75 gives 9. Each band except the last also adds a tip, e.g. a 28-char title
            // gets 5 and "score.moreContentTitle".
            if (Title.Length <= 10)
            {
                score = score + 0;
                recommendations.Add(Globals.Langu.Term("score.writeTitle"));
            }
            else if (Title.Length <= 20)
            {
                score = score + 3;
                recommendations.Add(Globals.Langu.Term("score.titleTooSmall"));
            }
            else if (Title.Length <= 50)
            {
                score = score + 5;
                recommendations.Add(Globals.Langu.Term("score.moreContentTitle"));
            }
            else if (Title.Length <= 75)
            {
                score = score + 7;
                recommendations.Add(Globals.Langu.Term("score.makeTitleLonger"));
            }
            else
            {
                score = score + 9;
            }
        }
        else
        {
            recommendations.Add(Globals.Langu.Term("score.addTitle"));
        }

        //Describe Scoring
        if (!string.IsNullOrWhiteSpace(Description))
        {
            if (Description != null)
                if (Description.Length > 0) Description = Description.ToLower();

            // Besides containing the keyword, the description must be longer than it, so a
            // description equal to the keyword earns nothing here.
            if (!string.IsNullOrEmpty(Keyword) && Description.Contains(Keyword) && Description.Length > Keyword.Length)
            {
                score = score + 12;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.addKeywordToDescription"));
            }

            // Bands: up to 40 chars gives 0, 41–200 gives 2, 201–300 gives 4, 301–500 gives 5,
            // 501–600 gives 7, and over 600 gives 9, with a tip for every band below 601.
            if (Description.Length <= 40)
            {
                score = score + 0;
                recommendations.Add(Globals.Langu.Term("score.writeDescription"));
            }
            else if (Description.Length <= 200)
            {
                score = score + 2;
                recommendations.Add(Globals.Langu.Term("score.descriptionTooShort"));
            }
            else if (Description.Length <= 300)
            {
                score = score + 4;
                recommendations.Add(Globals.Langu.Term("score.descriptionNotLongEnough"));
            }
            else if (Description.Length <= 500)
            {
                score = score + 5;
                recommendations.Add(Globals.Langu.Term("score.descriptionCallToActions"));
            }
            else if (Description.Length <= 600)
            {
                score = score + 7;
                recommendations.Add(Globals.Langu.Term("score.descriptionCanLonger"));
            }
            else
            {
                score = score + 9;
            }

            if (Description.Contains("http://") || Description.Contains("https://"))
            {
                score = score + 5;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.descriptionAddLink"));
            }

            // At least five hashtags, as counted by YouTuber.GetHashTagsFromText, are needed; four
            // earn nothing.
            if (YouTuber.GetHashTagsFromText(Description).Count >= 5)
            {
                score = score + 5;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.useHashtagInDescription"));
            }

            // This is a plain substring test, so words such as "subscribers" or "unsubscribe" also
            // earn the 6 points.
            if (Description.Contains("subscribe"))
            {
                score = score + 6;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.askToSubscribe"));
            }
        }
        else
        {
            recommendations.Add(Globals.Langu.Term("score.addDescription"));
        }

        //Tags scoring
        if (!string.IsNullOrWhiteSpace(Tags))
        {
            if (Tags != null)
                if (Tags.Length > 0) Tags = Tags.ToLower();

            // Tags are one string, so "first tag" at the next check means the start of that
            // string. The keyword earns 14 anywhere in it and 5 more when the string begins with
            // it and is longer than it.
            if (!string.IsNullOrEmpty(Keyword) && Tags.Contains(Keyword))
            {
                score = score + 14;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.addKeywordTag"));
            }

            if (!string.IsNullOrEmpty(Keyword) && Tags.StartsWith(Keyword) && Tags.Length > Keyword.Length)
            {
                score = score + 5;
            }
            else
            {
                recommendations.Add(Globals.Langu.Term("score.firstTagMainKeyword"));
            }

            // Bands: up to 40 chars gives 0, 41–150 gives 3, 151–250 gives 5, 251–350 gives 7, and
            // over 350 gives 9, so the last two branches score the same. The bands 41–150 and
            // 151–250 share the same tip.
            if (Tags.Length <= 40)
            {

                score = score + 0;
                recommendations.Add(Globals.Langu.Term("score.putSomeTags"));
            }
            else if (Tags.Length <= 150)
            {
                score = score + 3;
                recommendations.Add(Globals.Langu.Term("score.addMoreTags"));
            }
            else if (Tags.Length <= 250)
            {
                score = score + 5;
                recommendations.Add(Globals.Langu.Term("score.addMoreTags"));
            }
            else if (Tags.Length <= 350)
            {
                score = score + 7;
                recommendations.Add(Globals.Langu.Term("score.addSomeMoreTags"));
            }
            else if (Tags.Length <= 500)
            {
                score = score + 9;
            }
            else
            {
                score = score + 9;
            }
        }
        else
        {
            recommendations.Add(Globals.Langu.Term("score.addTags"));
        }

        // Both flags are plain booleans from the caller and are worth 5 points each.
        if (Thumbnail)
        {
            score = score + 5;
        }
        else
        {
            recommendations.Add(Globals.Langu.Term("score.addGoodThumbnail"));
        }

        if (Playlist)
        {
            score = score + 5;
        }
        else
        {
            recommendations.Add(Globals.Langu.Term("score.addVideoToPlaylist"));
        }

        // Ensure the total score doesn't exceed 100
        score = Math.Min(score, 100);

        // The clamp to 100 matters only near full marks, e.g. meeting every criterion sums to
        // 35+37+28+5+5 = 110, which is stored as 100.
        TotalScore = score;
        Recommendations = recommendations;
    }
}
