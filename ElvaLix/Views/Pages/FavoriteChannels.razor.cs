/*
 * Code-behind for a Blazor page about favorite channels and their groups. On initialization it
 * loads the channel, tag and hashtag group lists. A refresh action pulls one channel's videos into
 * the database, reads them back, and rebuilds the displayed video list. The view's state, such as
 * the current mode and the popup and loading flags, lives in private fields.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using static ElvaLix.API.YouTuber;
using ElvaLix.Services;
using ElvaLix.Views.Components;
using VelrevanModels;
using static VelrevanModels.ChannelVideosModel;
using static VelrevanModels.FavChannelModel;
using static VelrevanModels.GroupChannelModel;
using static VelrevanModels.GroupHashTagModel;
using static VelrevanModels.GroupTagModel;
using YoutubeDLSharp;
using static System.Net.Mime.MediaTypeNames;
using static ElvaLix.Views.Pages.FavoriteChannels;
using Path = System.IO.Path;

namespace ElvaLix.Views.Pages
{
    public partial class FavoriteChannels : ComponentBase
    {
        private Optimize? optimize = new Optimize();
        private Mode CurrentView = Mode.ShowGroups;
        private bool ShowVideos = false;
        private bool ShowKeywords = false;
        private bool ShowLoading = false;
        private bool ShowModalTitle = false;
        private bool ShowModalDesc = false;
        private bool ShowModalKeywords = false;
        private bool ShowModalHashtags = false;
        private bool ShowDeleteGroupPopup = false;
        private bool ShowDeleteChannelPopup = false;
        private bool ShowDeleteChannelVideoPopup = false;
        private int _groupId = 0;
        private VideoInfo? _video = new VideoInfo();
        private List<FavChannel>? _favChannels = new List<FavChannel>();
        private List<GroupChannel>? _groupChannels = new List<GroupChannel>();
        private List<GroupTag>? _groupTags = new List<GroupTag>();
        private List<GroupHashTag>? _groupHashtag = new List<GroupHashTag>();

        /// <summary>
        /// Runs once, synchronously, before the first render, so the three group lists are filled
        /// when the page first draws.
        /// </summary>
        protected override void OnInitialized()
        {
            ListGroups = Db.GroupChannelMgr.GetList();
            ListTagGroups = GetTagGroups();
            ListHashtagGroups = GetHashtagGroups();
        }

        private async Task BtnRefresh()
        {
            // When offline, only the connection popup is opened, and no loading state or list is
            // touched.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            ShowLoading = true;
            // Videos are stored first and then reread by Fav_Channel.ChannelId, so the list shows
            // the stored rows rather than the raw fetch result.
            await AddChannelVideosToDB(Fav_Channel);
            _channVideos = Db.ChannelVideosMgr.GetList(Fav_Channel.ChannelId);
            VideoList.Clear();

            // If the reread finds no videos, VideoList stays empty and VideoListCopy keeps its
            // earlier value.
            if (_channVideos.Count > 0)
            {
                foreach (ChannelVideo video in _channVideos)
                {
                    VideoList.Add(GetVideoInfo(video, Fav_Channel));
                }
                this.VideoListCopy = this.VideoList;
            }
            ShowLoading = false;
            // InvokeAsync sends the re-render through the component's dispatcher, because the
            // awaited work may resume on a different thread.
            await InvokeAsync(StateHasChanged);
        }
    }
}
