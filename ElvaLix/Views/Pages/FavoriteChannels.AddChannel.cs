/*
 * Adds a YouTube channel to the current group's favorites from text the user typed into
 * ChannelURL. The input is sorted into three cases: a channel URL with one of three prefixes, a
 * bare ID starting with "U", or anything else, which is rejected with a toast. For the first two
 * cases, the code gets an ID, checks it with ValidateChannel and fetches details through YouTuber.
 * It then maps the first returned item into a FavChannel, stores it through Db.FavChannelMgr and
 * reloads the group's list into both _favChannels and FavChannels.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElvaLix.API;
using static VelrevanModels.FavChannelModel;

namespace ElvaLix.Views.Pages
{
    public partial class FavoriteChannels : ComponentBase
    {
        private async Task BtnAddChannel()
        {
            // This check sits outside the try block, so returning here skips the finally block:
            // ShowLoading is not touched and no re-render is requested.
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }
            try
            {
                string channelUrl = ChannelURL;
                if (!string.IsNullOrEmpty(channelUrl))
                {
                    ShowLoading = true;

                    //If entered url is standard youtube channel url 
                    if (channelUrl.Contains("https://www.youtube.com/channel/") ||
                        channelUrl.Contains("https://www.youtube.com/c/") ||
                        channelUrl.Contains("https://www.youtube.com/@"))
                    {
                        YouTuber youtuber = new YouTuber();
                        // All three URL forms go through GetChannelIDFromURL, because
                        // ValidateChannel and GetChannelDetails both take the ID rather than the
                        // URL.
                        string channelid = await youtuber.GetChannelIDFromURL(channelUrl);
                        // A return inside try still runs finally, so the loading flag set above is
                        // cleared.
                        if (!ValidateChannel(channelid)) return;
                        var detail = await youtuber.GetChannelDetails(channelid);

                        if (detail != null)
                        {
                            FavChannel obj = new();
                            obj.ChannelId = channelid;
                            // If items is empty or a field will not convert, the exception lands
                            // in the catch block below and the raw message is shown.
                            obj.ChannelThumbnail = (string)detail.items[0].snippet.thumbnails["medium"].url;
                            obj.ChannelURL = $"https://youtube.com/channel/" + detail.items[0].id;
                            obj.GroupID = _groupId;
                            obj.Title = (string)detail.items[0].snippet.title;
                            obj.SubscriberCount = (int)detail.items[0].statistics.subscriberCount;
                            // View count is read as long, while subscriber and video counts are
                            // cast to int.
                            obj.ViewCount = (long)detail.items[0].statistics.viewCount;
                            obj.VideoCount = (int)detail.items[0].statistics.videoCount;
                            Db.FavChannelMgr.Add(obj);

                            // The input is cleared only after a successful add, and the list is
                            // reloaded from Db rather than appended locally.
                            ChannelURL = string.Empty;
                            _favChannels = Db.FavChannelMgr.GetList(_groupId);
                            FavChannels = _favChannels;

                        }
                        else
                        {
                            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alert"), Globals.Langu.Term("alert.somethingWentWrongTryAgain"), "warning");
                            return;
                        }

                    }
                    else if (channelUrl.StartsWith("U"))
                    {
                        // Requires "UC" followed by exactly 22 letters, digits, underscores or
                        // hyphens, which is 24 characters in all. An input of "UC" plus 21
                        // characters fails, and so does any input with a trailing space.
                        string pattern = @"^UC[a-zA-Z0-9_-]{22}$";
                        Regex regex = new Regex(pattern);
                        bool validateurl = regex.IsMatch(channelUrl);

                        if (!validateurl)
                        {
                            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invaidUrlId"), Globals.Langu.Term("alert.pleaseEnterValidChannelUrlId"), "warning");
                            return;
                        }

                        // Here the raw input itself is the channel ID, so no URL resolution is
                        // needed.
                        if (!ValidateChannel(channelUrl)) return;

                        YouTuber youtuber = new YouTuber();
                        var detail = await youtuber.GetChannelDetails(channelUrl);

                        if (detail != null)
                        {
                            FavChannel obj = new();
                            obj.ChannelId = channelUrl;
                            obj.ChannelThumbnail = (string)detail.items[0].snippet.thumbnails["medium"].url;
                            obj.ChannelURL = $"https://youtube.com/channel/" + detail.items[0].id;
                            obj.GroupID = _groupId;
                            obj.Title = (string)detail.items[0].snippet.title;
                            obj.SubscriberCount = (int)detail.items[0].statistics.subscriberCount;
                            obj.ViewCount = (long)detail.items[0].statistics.viewCount;
                            obj.VideoCount = (int)detail.items[0].statistics.videoCount;

                            Db.FavChannelMgr.Add(obj);
                            ChannelURL = string.Empty;
                            _favChannels = Db.FavChannelMgr.GetList(_groupId);
                            FavChannels = _favChannels;
                        }
                        else
                        {
                            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alert"), Globals.Langu.Term("alert.somethingWentWrongTryAgain"), "warning");
                            return;
                        }

                    }
                    else
                    {
                        // Reached by non-empty input that contains none of the three URL prefixes
                        // and does not start with "U".
                        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invaidUrlId"), Globals.Langu.Term("alert.pleaseEnterValidChannelUrlId"), "warning");
                        return;
                    }

                }
                else
                {
                    await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterChannelUrlId"), "warning");
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any exception from lookup, mapping or storage is shown as a danger toast
                // carrying the exception's message.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.somethingWentWrongTryAgain"), ex.Message, "danger");
            }
            finally
            {
                ShowLoading = false;
                // Runs on every path through try, so both the cleared spinner and any reloaded
                // list reach the UI.
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
