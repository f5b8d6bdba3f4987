/*
 * Holds the state of the favorite-channels page component that the class's other partial files
 * share: services injected by the Blazor container, text inputs and AI-derived results, lists of
 * groups, channels and videos, and two small display types for tag and hashtag groups. A nested
 * Mode enum names three views that step from groups to channels to videos.
 */
using Microsoft.AspNetCore.Components;
using static ElvaLix.API.YouTuber;
using ElvaLix.API;
using ElvaLix.Services;
using VelrevanModels;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.JSInterop;



namespace ElvaLix.Views.Pages
{
    public partial class FavoriteChannels : ComponentBase
    {
        /// <summary>
        /// Blazor sets these [Inject] properties after it constructs the component and before its
        /// lifecycle methods run, so they are still null inside the constructor and field
        /// initializers.
        /// </summary>
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }
        [Inject]
        private AppStateService AppStateService { get; set; }
        [Inject]
        private DBManager Db { get; set; }  // Инжектиране на DBManager
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        /// <summary>
        /// Each string and list below starts empty rather than null, so code and markup can read it
        /// before anything has been loaded.
        /// </summary>
        private string GroupName = string.Empty;
        private string ChannelURL = string.Empty;
        private string SearchedKeyword = string.Empty;
        private string ViewsToLikes = string.Empty;
        private string OriginalTitle = string.Empty;
        private string DesciptionAI = string.Empty;
        List<string> TitlesAI = new List<string>();
        List<string> KeywordsAI = new List<string>();
        List<string> HashtagsAI = new List<string>();
        private List<string> Keywords = new List<string>();
        private List<string> Hashtags = new List<string>();
        private List<FavoriteChannels.DisplayTagGroup> ListTagGroups = new List<FavoriteChannels.DisplayTagGroup>();
        private List<FavoriteChannels.DisplayHashtagGroup> ListHashtagGroups = new List<FavoriteChannels.DisplayHashtagGroup>();
        List<FavChannelModel.FavChannel> FilteredFavChannels = new List<FavChannelModel.FavChannel>();
        private FavChannelModel.FavChannel Fav_Channel = new FavChannelModel.FavChannel();
        private List<FavChannelModel.FavChannel> FavChannels = new List<FavChannelModel.FavChannel>();

        private List<GroupChannelModel.GroupChannel> ListGroups = new List<GroupChannelModel.GroupChannel>();
        private List<VideoInfo> VideoList = new List<VideoInfo>();
        private List<VideoInfo> VideoListCopy = new List<VideoInfo>();

        List<GroupChannelModel.GroupChannel> _listGroups = new List<GroupChannelModel.GroupChannel>();

        GroupChannelModel.GroupChannel _group = new GroupChannelModel.GroupChannel();
        FavChannelModel.FavChannel _favChannel = new FavChannelModel.FavChannel();
        List<ChannelVideosModel.ChannelVideo> _channVideos = new List<ChannelVideosModel.ChannelVideo>();
        VideoInfo _videoInfo = new VideoInfo();
        /// <summary>
        /// DisplayTagGroup and DisplayHashtagGroup have the same shape but are separate types, so a
        /// list of tag groups and a list of hashtag groups cannot be swapped by mistake.
        /// </summary>
        public class DisplayTagGroup
        {
            public int Id { get; set; }
            public string GroupName { get; set; }
        }

        public class DisplayHashtagGroup
        {
            public int Id { get; set; }
            public string GroupName { get; set; }
        }
        /// <summary>
        /// The enum is declared inside the class with no access modifier, so it is private to
        /// FavoriteChannels.
        /// </summary>
        enum Mode
        {
            ShowGroups,         // Displays all the groups
            ShowChannels,       // Channels in the selected group
            ShowVideos          // Videos in the selected channel
        }

    }
}
