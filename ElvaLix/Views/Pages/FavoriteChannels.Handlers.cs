/*
 * Event handlers for the favourite-channels page, a Blazor component partial class that moves
 * between three views: the list of groups, the channels in one group, and the videos of one
 * channel. Group, channel and video edits go through the Db managers first and then update the
 * in-memory lists the markup binds to, while JS interop shows toasts, context menus and clipboard
 * copies. The item picked for deletion waits in a field such as _group, _favChannel or _videoInfo
 * between the click that opens a confirm popup and the confirm handler, which resets that field
 * afterwards. Text returned by Globals.aiBrain.AskAI is parsed into lists or a string shown in
 * modals, and entries the user picks are handed to OptimizeDataBindService. Paid-only actions
 * check connectivity and Globals.ProdCode before they do any work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElvaLix.API;
using ElvaLix.Classes;
using ElvaLix.Services;
using VelrevanModels;
using static VelrevanModels.ChannelVideosModel;
using static VelrevanModels.FavChannelModel;
using static VelrevanModels.FavHashTagModel;
using static VelrevanModels.FavTagModel;
using static VelrevanModels.GroupChannelModel;
using static VelrevanModels.GroupHashTagModel;
using static VelrevanModels.GroupTagModel;
using VideoInfo = ElvaLix.API.YouTuber.VideoInfo;

namespace ElvaLix.Views.Pages
{
    public partial class FavoriteChannels : ComponentBase
    {
        /// <summary>
        /// Checks if a channel has already been favorited
        /// </summary>
        /// <param name="url">Channel url</param>
        /// <returns>Boolean</returns>
        public bool ValidateChannel(string url)
        {
            // Reads only the channels of the group currently being viewed, taken from _groupId as
            // set by BtnViewGroup, so the same channel may still be favorited under another group.
            List<FavChannel> groupChannels = Db.FavChannelMgr.GetList(_groupId);

            foreach (FavChannel g in groupChannels)
            {
                // Both sides are trimmed and lower-cased, so " UCAbc" and "ucabc " count as the
                // same channel; the url argument is compared with the stored ChannelId, not with a
                // title.
                if (g.ChannelId.Trim().ToLower() == url.Trim().ToLower())
                {
                    // The toast call is not awaited, so the method stays synchronous and returns
                    // false at the first match.
                    JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.alreadyExist")}", $"{Globals.Langu.Term("alert.channelAlreadyExist")}", "warning");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a new group
        /// </summary>
        private async Task BtnAddGroup()
        {
            // ValidateForm runs before the blank-name check, so a blank name is first compared
            // with the existing group names, and only then does the empty-name toast below apply.
            if (!ValidateForm())
            {
                return;
            }

            // Trim makes a name of only spaces count as empty, but the name is stored untrimmed in
            // the new group.
            if (!string.IsNullOrEmpty(GroupName.Trim()))
            {
                ShowLoading = true;
                GroupChannel newGroup = new GroupChannel();
                newGroup.GroupName = GroupName;

                Db.GroupChannelMgr.Add(newGroup);
                // Reloading after the insert makes the bound list include the new row and also
                // clears the name input.
                ShowGroups();

                ShowLoading = false;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.noGroupNameProvided")}", $"{Globals.Langu.Term("alert.enterGroupName")}", "warning");
            }
        }

        /// <summary>
        /// Fetch Groups
        /// </summary>
        private void ShowGroups()
        {
            GroupName = string.Empty;
            // _listGroups and ListGroups end up referencing the same list returned by the manager.
            _listGroups = Db.GroupChannelMgr.GetList();
            ListGroups = _listGroups;
        }

        /// <summary>
        /// Checks that the entered group name does not exist yet
        /// </summary>
        /// <returns>TRUE- if validated successfully || FALSE- if otherwise</returns>
        public bool ValidateForm()
        {
            List<GroupChannel> groupChannels = Db.GroupChannelMgr.GetList();

            foreach (GroupChannel g in groupChannels)
            {
                if (g.GroupName.Trim().ToLower() == GroupName.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.alreadyExist")}", $"{Globals.Langu.Term("alert.groupNameAlreadyExist")}", "warning");
                    return false;
                }
            }
            return true;
		}

		/// <summary>
		/// Shows the channels of the selected group
		/// </summary>
		/// <param name="group"></param>
		private void BtnViewGroup(GroupChannel group)
		{
			ShowLoading = true;
			// _groupId stays set after this call; ValidateChannel and DeleteChannel use it to
			// scope their work to the group being viewed.
			_groupId = group.ID;

			// An ID of zero or less skips the load, leaving the previous channel lists in place
			// while the view still switches to the channels view.
			if (_groupId > 0)
			{
				_favChannels = Db.FavChannelMgr.GetList(_groupId);
				// _favChannels, FilteredFavChannels and FavChannels all reference the same list.
				FilteredFavChannels = _favChannels;
				FavChannels = _favChannels;
			}
			ShowLoading = false;

			CurrentView = Mode.ShowChannels;
			StateHasChanged();
		}

        /// <summary>
        /// Opens the popup for deleting a single group
        /// </summary>
        /// <param name="group"></param>
        private void BtnDeleteGroup(GroupChannel group)
        {
            _group = group;
            // Only the confirm handler DeleteGroup acts on _group; closing the popup with
            // ToggleDeleteGroupPopup leaves the field set without deleting anything.
            ShowDeleteGroupPopup = true;
        }

        /// <summary>
        /// Toggles a delete group popup
        /// </summary>
        private void ToggleDeleteGroupPopup()
        {
            ShowDeleteGroupPopup = !ShowDeleteGroupPopup;
        }

        /// <summary>
        /// Confirms and executes group deletion request 
        /// </summary>
        private void DeleteGroup()
        {
            ShowDeleteGroupPopup = false;
            ShowLoading = true;

            // The group leaves the bound list first, then its row, its favorited channels and
            // their stored videos are deleted using the same group ID.
            ListGroups.Remove(_group);
            Db.GroupChannelMgr.Delete(_group.ID);
            Db.FavChannelMgr.DeleteGroupChannel(_group.ID);
            Db.ChannelVideosMgr.DeleteGroupVideos(_group.ID);

            ShowLoading = false;
            CurrentView = Mode.ShowGroups;
			// Resetting to a new GroupChannel keeps a later confirm from acting on the deleted
			// group.
			_group = new GroupChannel();
		}

        /// <summary>
        /// Toggles a delete channel popup
        /// </summary>
        private void ToggleDeleteChannelPopup()
        {
            ShowDeleteChannelPopup = !ShowDeleteChannelPopup;
        }

        /// <summary>
        /// Confirms and executes channel deletion request
        /// </summary>
        private async Task DeleteChannel()
        {
            ShowDeleteChannelPopup = false;

            // Videos are deleted by channel ID together with the current _groupId, then the
            // channel row by its own ID; FavChannels.Remove matches the object that was passed
            // from the list by the context-menu overload.
            Db.ChannelVideosMgr.DeleteChannelVideos(_favChannel.ChannelId, _groupId);
            Db.FavChannelMgr.Delete(_favChannel.ID);
            FavChannels.Remove(_favChannel);

            // The title is read here, before _favChannel is reset below, so the toast names the
            // deleted channel.
            await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.deleteSuccessfully")}", $"{_favChannel.Title} {Globals.Langu.Term("alert.deleted")}.", "success");

			_favChannel = new FavChannel();
		}

        /// <summary>
        /// Filters the channel videos by title
        /// </summary>
        private void BtnSearchVideo()
        {
            // A null keyword leaves VideoList as it is; an empty keyword matches every title,
            // because any string contains the empty string, so the full list comes back from
            // VideoListCopy.
            if (SearchedKeyword != null)
                VideoList = VideoListCopy.Where(x => x.Title.Contains(SearchedKeyword, StringComparison.OrdinalIgnoreCase)).ToList();

            StateHasChanged();
        }

        /// <summary>
		/// Toogles to delete popup
		/// </summary>
		private void ToggleDeleteChannelVideoPopup()
        {
            ShowDeleteChannelVideoPopup = !ShowDeleteChannelVideoPopup;
        }

        /// <summary>
        /// Confirms and executes delete channel video request
        /// </summary>
        private void DeleteChannelVideo()
        {
            ShowDeleteChannelVideoPopup = false;
            ShowLoading = true;

            // The video is removed by VideoID from the database and then from both the shown and
            // the full lists, so a later search does not bring it back.
            Db.ChannelVideosMgr.Delete(_videoInfo.VideoID);
            VideoList.Remove(_videoInfo);
            VideoListCopy.Remove(_videoInfo);

            ShowLoading = false;
            // Hiding the keywords panel returns the user to the video list.
            ShowKeywords = false;
			_videoInfo = new VideoInfo();
		}

        /// <summary>
        /// Closes the context menu and opens the popup for deleting a channel
        /// </summary>
        /// <param name="favChannel"></param>
        /// <param name="contextMenuId"></param>
        private async Task DeleteChannel(FavChannel favChannel, string contextMenuId)
        {
            // The context menu is closed before the confirm popup opens; the chosen channel waits
            // in _favChannel for the parameterless DeleteChannel to confirm.
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

            _favChannel = favChannel;
            ShowDeleteChannelPopup = true;
        }

        /// <summary>
        /// Get and displays channel videos
        /// </summary>
        /// <param name="favChannel"></param>
        /// <param name="contextMenuId"></param>
        /// <returns></returns>
        private async Task SeeChannelVideos(FavChannel favChannel, string contextMenuId)
        {
            // Connectivity is checked before the context menu closes, so an offline user sees the
            // connection popup and nothing else changes.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

            // Only the TRJFREE variant, compared in lower case with Globals.ProdCode, goes through
            // IsFeatureAllowed; a false result opens the AppStateService popup and nothing is
            // loaded.
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool hasReachedLimit = await Globals.IsFeatureAllowed("SeeChannelsVideo");
                if (!hasReachedLimit)
                {
                    AppStateService.TogglePopup();
                    return;
                }
            }

            ShowLoading = true;
            // Rendering through InvokeAsync shows the loading state before the database and
            // network work begins.
            await InvokeAsync(StateHasChanged);

            Fav_Channel = favChannel;

            try
            {
                // Stored videos for the channel ID are used when there are any; otherwise
                // AddChannelVideosToDB fetches and saves them, and the list is read again from the
                // database.
                _channVideos = Db.ChannelVideosMgr.GetList(Fav_Channel.ChannelId);
                if (_channVideos.Count > 0)
                {
                    foreach (var video in _channVideos)
                    {
                        // Each stored ChannelVideo is mapped to a VideoInfo carrying the channel's
                        // title and appended to VideoList.
                        VideoList.Add(GetVideoInfo(video, Fav_Channel));
                    }
                    VideoListCopy = VideoList;
                }
                else
                {
                    await AddChannelVideosToDB(Fav_Channel);
                    _channVideos = Db.ChannelVideosMgr.GetList(Fav_Channel.ChannelId);

                    if (_channVideos.Count > 0)
                    {
                        foreach (var video in _channVideos)
                        {
                            VideoList.Add(GetVideoInfo(video, Fav_Channel));
                        }
                        VideoListCopy = VideoList;
                    }
                }

                // The view switches only when loading succeeds; any exception shows a warning
                // toast instead and leaves CurrentView as it was.
                CurrentView = Mode.ShowVideos;
            }
            catch (Exception)
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.alert")}",
                    $"{Globals.Langu.Term("alert.somethingWentWrongTryAgain")}", "warning");
            }
            finally
            {
                // The finally block clears the spinner on both paths and re-renders through
                // InvokeAsync.
                ShowLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Sets video infomation for populate the display on the UI
        /// </summary>
        /// <param name="video"></param>
        /// <param name="channel"></param>
        /// <returns>VideoInfo</returns>
        private VideoInfo GetVideoInfo(ChannelVideo video, FavChannel channel)
        {
            VideoInfo vid = new VideoInfo();
            vid.Category = video.Category;
            vid.ChannelID = video.ChannelID;
            // The channel title comes from the FavChannel passed in, not from the stored video
            // row.
            vid.ChannelTitle = channel.Title;
            vid.CommentCount = video.CommentCount;
            vid.Description = video.Description;
            // Keywords are converted one by one with ToString into a new list of strings.
            vid.Keywords = video.Keywords.Select(c => c.ToString()).ToList();
            vid.NumDislikes = video.DislikeCount;
            vid.NumLikes = video.LikeCount;
            vid.Published = video.PublishedDate;
            vid.Thumbnail = video.Thumbnail;
            vid.Title = video.Title;
            vid.URL = video.URL;
            vid.VideoID = video.VideoId;
            vid.ViewCount = video.ViewCount;

            return vid;
        }

        /// <summary>
        /// Gets keywords and hastags for a video
        /// </summary>
        /// <param name="videoId"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        private async Task ViewKeywordClicked(string videoId, string description)
        {
            // Same TRJFREE gate as in SeeChannelVideos, here checked for the ViewKeyword feature.
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                bool hasReachedLimit = await Globals.IsFeatureAllowed("ViewKeyword");
                if (!hasReachedLimit)
                {
                    AppStateService.TogglePopup();
                    return;
                }
            }

            ShowLoading = true;
            YouTuber youTuber = new YouTuber();
            // Keywords are fetched by video ID through an awaited call, while hashtags are taken
            // from the description text passed in.
            Keywords = await youTuber.GetVideoKeywords(videoId);
            Hashtags = youTuber.GetVideoHashTags(description);
            ShowLoading = false;

            // The ShowKeyword JS function runs before ShowKeywords is set, and StateHasChanged
            // then renders the panel.
            await JS.InvokeVoidAsync("ShowKeyword");
            ShowKeywords = true;
            StateHasChanged();
        }

        /// <summary>
        /// Opens the popup for deleting a video
        /// </summary>
        /// <param name="videoInfo"></param>
        private void DeleteVideoClicked(VideoInfo videoInfo)
        {
            _videoInfo = videoInfo;
            // The video waits in _videoInfo until DeleteChannelVideo confirms.
            ShowDeleteChannelVideoPopup = true;
        }

        /// <summary>
        /// Navigates back to the video listing
        /// </summary>
        private void BackButtonClicked()
        {
            ShowKeywords = false;
            StateHasChanged();
        }

        /// <summary>
        /// Gets list of tag groups
        /// </summary>
        /// <returns>List<DisplayTagGroup></returns>
        private List<DisplayTagGroup> GetTagGroups()
        {
            List<DisplayTagGroup> displayTagGroups = new List<DisplayTagGroup>();

            // _groupTags is refreshed from the database on every call as a side effect.
            _groupTags = Db.GroupTagMgr.GetList();

            // Each GroupTag row becomes a DisplayTagGroup holding only its ID and name; with no
            // rows, both branches return the same empty list.
            if (_groupTags.Count >= 1)
            {
                foreach (var tagGroup in _groupTags)
                {
                    DisplayTagGroup displayTagGroup = new DisplayTagGroup
                    {
                        Id = tagGroup.ID,
                        GroupName = tagGroup.GroupName
                    };

                    displayTagGroups.Add(displayTagGroup);
                }

                return displayTagGroups;
            }
            else
            {
                return displayTagGroups;
            }
        }

        /// <summary>
        /// Gets list of Hashtag groups
        /// </summary>
        /// <returns>List<DisplayHashtagGroup></returns>
        private List<DisplayHashtagGroup> GetHashtagGroups()
        {
            List<DisplayHashtagGroup> displayHashtagGroups = new List<DisplayHashtagGroup>();

            // Mirrors GetTagGroups for hashtag groups: _groupHashtag is refreshed on each call and
            // an empty table yields an empty list.
            _groupHashtag = Db.GroupHashTagMgr.GetList();

            if (_groupHashtag.Count >= 1)
            {
                foreach (var hashTagGroup in _groupHashtag)
                {
                    DisplayHashtagGroup displayHashtagGroup = new DisplayHashtagGroup
                    {
                        Id = hashTagGroup.ID,
                        GroupName = hashTagGroup.GroupName
                    };

                    displayHashtagGroups.Add(displayHashtagGroup);
                }

                return displayHashtagGroups;
            }
            else
            {
                return displayHashtagGroups;
            }
        }

        private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
        {
            // Forwards the element ID and the click position in client coordinates, ClientX and
            // ClientY, to the showContextMenu JS function.
            await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
        {
            // Same arguments as ShowContextMenu, sent to the showModalContextMenu JS function.
            await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        /// <summary>
        /// Copies the selected text to the user clipboard
        /// </summary>
        /// <param name="text"></param>
        /// <param name="contextMenuId"></param>
        private async Task CopyToClipboard(string text, string contextMenuId)
        {
            // The copy, the toast and closing the menu run in this order, each one awaited.
            await JS.InvokeVoidAsync("copyToClipboard", text);
            await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.copied")}", $"{Globals.Langu.Term("alert.copiedToClipboard")}", "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }

        /// <summary>
        /// Searches the clicked tag and view results
        /// </summary>
        /// <param name="tag"></param>
        private void SearchTag(string tag)
        {
            // An empty tag does nothing, not even the connectivity check.
            if (!string.IsNullOrEmpty(tag))
            {
                if (!Globals._internetConnectivityService.IsConnected)
                {
                    AppStateService.OpenInternetConnectionIssuePopup();
                    return;
                }

                // Navigation is done by setting Globals.ACTIVE_SIDEBAR_SECTION to a path with the
                // tag appended as given, for example "seo" gives "/tagfinder/seo", and then
                // notifying AppStateService.
                Globals.ACTIVE_SIDEBAR_SECTION = "/tagfinder/" + tag;
                RefreshComponents();
            }
        }

        /// <summary>
        /// Searches the clicked hastag and view results
        /// </summary>
        /// <param name="hashtag"></param>
        private void SearchHashtag(string hashtag)
        {
            if (!string.IsNullOrEmpty(hashtag))
            {
                if (!Globals._internetConnectivityService.IsConnected)
                {
                    AppStateService.OpenInternetConnectionIssuePopup();
                    return;
                }

                // Every # is removed, not only a leading one, so "#my#tag" becomes "mytag" and the
                // path is "/hashtagfinder/mytag".
                hashtag = hashtag.Replace("#", string.Empty);
                Globals.ACTIVE_SIDEBAR_SECTION = "/hashtagfinder/" + hashtag;
                RefreshComponents();
            }
        }

        /// <summary>
        /// Gets tags recommendations from FenvarexAI
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="contextMenuId"></param>
        private async Task SearchTagWithAI(string tag, string contextMenuId)
        {
            // The checks run in a fixed order: connectivity, then the TRJFREE variant, which here
            // always shows the popup with no usage check, then the user email.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            // The condition is true only for a null or empty email, so a whitespace-only value
            // goes on to the request.
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.failed")}", $"{Globals.Langu.Term("alert.failed-msg")}", "danger");
                return;
            }

            ShowLoading = true;
            // The spinner is set before the menu closes; an empty tag makes no request and opens
            // no modal, but the spinner is still cleared.
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

            if (!string.IsNullOrEmpty(tag))
            {
                // KeywordsAI is shared with BtnGetKeywordsAI, so both fill the same keywords
                // modal.
                KeywordsAI = await FindTagsWithAI(tag);
                ShowModalKeywords = true;
            }

            ShowLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Gets hashtag recommendations from FenvarexAI
        /// </summary>
        /// <param name="hashtag"></param>
        /// <param name="contextMenuId"></param>
        private async Task SearchHashtagWithAI(string hashtag, string contextMenuId)
        {
            // Same gate order as SearchTagWithAI; results go to HashtagsAI and the hashtags modal.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.failed")}", $"{Globals.Langu.Term("alert.failed-msg")}", "danger");
                return;
            }

            ShowLoading = true;
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

            if (!string.IsNullOrEmpty(hashtag))
            {
                HashtagsAI = await FindHashtagsWithAI(hashtag);
                ShowModalHashtags = true;
            }

            ShowLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Adds tag to user's group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="tag"></param>
        /// <param name="contextMenuId"></param>
        private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
        {
            // An empty tag only closes the menu; a duplicate returns early and leaves the menu
            // open, with the toast from ValidateTag as the only feedback.
            if (!string.IsNullOrEmpty(tag))
            {
                if (!ValidateTag(groupId, tag))
                {
                    return;
                }

                // The tag is stored as given, untrimmed, under the chosen group ID.
                FavTag newTag = new FavTag { Tag = tag, GroupID = groupId };
                Db.FavTagMgr.Add(newTag);

                StateHasChanged();
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.tagSuccessfullyAdded")}", $"{tag} {Globals.Langu.Term("alert.addedToSelectedGroup")}", "success");
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }

        /// <summary>
        /// Check if the selected tag already exist
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="tag"></param>
        /// <returns>TRUE- if not yet in the group || FALSE- if otherwise</returns>
        public bool ValidateTag(int groupId, string tag)
        {
            // The duplicate check covers only the given group, comparing trimmed, lower-cased
            // text, so "SEO " and "seo" match.
            List<FavTag> groupTags = Db.FavTagMgr.GetList(groupId);

            foreach (FavTag g in groupTags)
            {
                if (g.Tag.Trim().ToLower() == tag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.alreadyExist")}", $"{Globals.Langu.Term("alert.keywordAlreadyExist")}", "warning");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds hashtag to user's group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="hashtag"></param>
        /// <param name="contextMenuId"></param>
        private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
        {
            // Mirrors AddToTagGroup for hashtags: an empty value only closes the menu, and a
            // duplicate returns before the menu is closed.
            if (!string.IsNullOrEmpty(hashtag))
            {
                if (!ValidateHashtag(groupId, hashtag))
                {
                    return;
                }

                FavHashTag newHashtag = new FavHashTag { HashTag = hashtag, GroupID = groupId };
                Db.FavHashTagMgr.Add(newHashtag);

                StateHasChanged();
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.hashtagSuccessfullyAdded")}", $"{hashtag} {Globals.Langu.Term("alert.addedToSelectedGroup")}", "success");
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }

        /// <summary>
        /// Checks if the hastag already exist
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="hashtag"></param>
        /// <returns>TRUE- if not yet in the group || FALSE- if otherwise</returns>
        public bool ValidateHashtag(int groupId, string hashtag)
        {
            // Compares trimmed, lower-cased text within the given group only, so "#Fun " and
            // "#fun" match, while "fun" and "#fun" do not.
            List<FavHashTag> groupHashtag = Db.FavHashTagMgr.GetList(groupId);

            foreach (FavHashTag g in groupHashtag)
            {
                if (g.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.alreadyExist")}", $"{Globals.Langu.Term("alert.keywordAlreadyExists")}", "warning");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Refershes a component
        /// </summary>
        private void RefreshComponents()
        {
            // SearchTag and SearchHashtag call this after changing Globals.ACTIVE_SIDEBAR_SECTION
            // so listeners on AppStateService react to the new section.
            AppStateService.NotifyStateChanged();
        }

        /// <summary>
        /// Toggles the main sidebar
        /// </summary>
        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        /// <summary>
        /// Runs the same connectivity, variant and email gates as the other AI handlers, then asks
        /// for title options.
        /// </summary>
        private async Task BtnGetTitleAI(string title)
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.failed")}", $"{Globals.Langu.Term("alert.failed-msg")}", "danger");
                return;
            }

            ShowLoading = true;
            // OriginalTitle keeps the input next to the suggestions in TitlesAI; unlike the
            // description handlers, an empty title is still sent.
            OriginalTitle = title;
            TitlesAI = await GetTitlesAI(title);
            ShowLoading = false;
            ShowModalTitle = true;
            StateHasChanged();
        }

        private async Task BtnGetDescriptionAI(string description)
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.failed")}", $"{Globals.Langu.Term("alert.failed-msg")}", "danger");
                return;
            }

            // An empty description gets a warning toast instead of a request.
            if (!string.IsNullOrEmpty(description))
            {
                ShowLoading = true;
                DesciptionAI = await GetDescriptionAI(description);
                ShowLoading = false;
                ShowModalDesc = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.noDescription")}", $"{Globals.Langu.Term("alert.provideSampleDescription")}", "warning");
            }
        }

        /// <summary>
        /// Same flow as BtnGetDescriptionAI, but the description is turned into keywords stored in
        /// KeywordsAI and shown in the keywords modal.
        /// </summary>
        private async Task BtnGetKeywordsAI(string description)
        {
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }

            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.failed")}", $"{Globals.Langu.Term("alert.failed-msg")}", "danger");
                return;
            }

            if (!string.IsNullOrEmpty(description))
            {
                ShowLoading = true;
                KeywordsAI = await GetKeywordsAI(description);
                ShowLoading = false;
                ShowModalKeywords = true;
                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.noDescription")}", $"{Globals.Langu.Term("alert.provideSampleDescriptionToGetKeywords")}", "warning");
            }
        }

        /// <summary>
        /// Gets keywords from provided tag
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private async Task<List<string>> FindTagsWithAI(string keyword)
        {
            string str;
            string[] tags;

            str = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keyword);

            // Everything up to and including the first colon is dropped; "Tags: a, - b,c" becomes
            // " a, - b,c", then " a, b,c" once "- " is removed, and splits into " a", " b" and "c"
            // with their spaces kept.
            if (str.Contains(":"))
            {
                str = str.Substring(str.IndexOf(":") + 1);
            }

            str = str.Replace("- ", "");
            tags = str.Split(',');

            return tags.ToList();
        }

        /// <summary>
        /// Gets hashtags from provided tag
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private async Task<List<string>> FindHashtagsWithAI(string keyword)
        {
            var hashtags = new List<string>();

            string str = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);

            if (str.Contains(":"))
            {
                str = str.Substring(str.IndexOf(":") + 1);
            }

            // Periods are also removed before the split, then each piece is trimmed and given a
            // leading # if it lacks one: " fun, #cats." yields "#fun" and "#cats".
            str = str.Replace("- ", "").Replace(".", "");

            string[] hashtagArray = str.Split(',');

            foreach (var hashtag in hashtagArray)
            {
                string trimmedHashtag = hashtag.Trim();

                if (!trimmedHashtag.StartsWith("#"))
                {
                    trimmedHashtag = "#" + trimmedHashtag;
                }

                // An empty piece, such as the one after a trailing comma, ends up as a lone "#".
                hashtags.Add(trimmedHashtag);
            }
            return hashtags;
        }

        /// <summary>
        /// Gets list of recommendeded titles
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        private async Task<List<string>> GetTitlesAI(string title)
        {
            string str;
            string[] titles;

            str = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, title);

            if (str.Contains(":"))
            {
                str = str.Substring(str.IndexOf(":") + 1);
            }

            str = str.Replace("- ", "");
            // Titles are split one per line after the same colon and "- " cleanup used for tags.
            titles = str.Split('\n');

            for (int i = 0; i < titles.Length; i++)
            {
                // The regex strips a leading number, dot and whitespace, so "1. Best Cats" becomes
                // "Best Cats"; Trim also removes a trailing carriage return, and blank lines stay
                // as empty strings.
                titles[i] = System.Text.RegularExpressions.Regex.Replace(titles[i], @"^\d+\.\s+", "").Trim();
            }

            return titles.ToList();
        }

        /// <summary>
        /// Gets a recommended description
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        private async Task<string> GetDescriptionAI(string description)
        {
            string str;
            // The reply is returned as is, with no colon or dash cleanup.
            str = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Rewrite_Description, description);

            return str;
        }

        /// <summary>
        /// Gets recommended keywords
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        private async Task<List<string>> GetKeywordsAI(string description)
        {
            string str = string.Empty;
            List<string> keywords;
            str = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, description);

            // Same colon and "- " cleanup as FindTagsWithAI; the split pieces keep their
            // surrounding spaces.
            if (str.Contains(":"))
            {
                str = str.Substring(str.IndexOf(":") + 1);
            }

            str = str.Replace("- ", "");
            keywords = str.Split(',').ToList();

            return keywords;
        }

        /// <summary>
        /// Calls to rewrite a description
        /// </summary>
        private async Task ReWriteDesc()
        {
            // Feeds the current DesciptionAI back in, so each click rewrites the last suggestion;
            // there is no email check here, unlike the other AI handlers.
            if (!Globals._internetConnectivityService.IsConnected)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                AppStateService.TogglePopup();
                return;
            }


            ShowLoading = true;
            DesciptionAI = await GetDescriptionAI(DesciptionAI);
            ShowLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Copy to clipboard
        /// </summary>
		private async Task CopyToClipboard()
		{
			// Copies the current suggested description; there is no context menu to close on this
			// path.
			await JS.InvokeVoidAsync("copyToClipboard", DesciptionAI);
			await JS.InvokeVoidAsync("addToast", $"{Globals.Langu.Term("alert.copied")}", $"{Globals.Langu.Term("alert.copiedToClipboard")}", "success");
		}

        /// <summary>
        /// Closes the modals that display FenvarexAI content
        /// </summary>
        private void CloseModal()
        {
            // All four modal flags are cleared, whichever modal was open, and the result lists are
            // emptied in place.
            ShowModalTitle = false;
            ShowModalDesc = false;
            ShowModalKeywords = false;
            ShowModalHashtags = false;

            TitlesAI.Clear();
            KeywordsAI.Clear();
            HashtagsAI.Clear();
            DesciptionAI = string.Empty;
            StateHasChanged();
        }

        /// <summary>
        /// Adds all recommended keywords to meta input field
        /// </summary>
        private void AddAllKeywords()
        {
            // Suggestions leave this page through OptimizeDataBindService: the whole keyword list
            // here, and single items in the handlers below.
            OptimizeDataBindService.AppendTags(KeywordsAI);
        }

        /// <summary>
        /// Adds a single keyword to the user's input field
        /// </summary>
        /// <param name="keyword"></param>
        private void BtnAddKeyword(string keyword)
        {
            OptimizeDataBindService.AppendTag(keyword);
        }

        /// <summary>
        /// Adds a single hashtag to the user's input field
        /// </summary>
        /// <param name="hashtag"></param>
        private void BtnAddHashtag(string hashtag)
        {
            OptimizeDataBindService.AppendHashTag(hashtag);
        }

        /// <summary>
        /// Use a recommended title
        /// </summary>
        /// <param name="title"></param>
        private void UseTitle(string title)
        {
            OptimizeDataBindService.AddTitle(title);
        }

        /// <summary>
        /// Use a recommended description
        /// </summary>
        /// <param name="description"></param>
        private void UseDescription(string description)
        {
            OptimizeDataBindService.AddDescription(description);
        }

        private void HandleMouseOver(string hoverText)
        {
            // Passes the hover text on to AppStateService, which notifies whatever listens for
            // hover changes.
            AppStateService.NotifyHoverChanged(hoverText);
        }
    }
}
