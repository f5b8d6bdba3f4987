/*
 * Handles the favorite-hashtag page's user actions: creating, listing and deleting hashtag groups,
 * adding, removing and filtering hashtags in the viewed group, and sending hashtags to the
 * clipboard, the hashtag finder, an AI suggestion request or the keyword optimizer. Each change is
 * written through Db first, and the page lists are then reloaded from Db so the screen follows
 * stored data. ViewGroup sets _groupId, which BtnAddHashtag, BtnDeleteTag and the one-argument
 * ValidateHashtag rely on, so a group must be viewed before its tags are edited. FavHashtags holds
 * the viewed group's full tag list and FilteredFavHashtags the part the search shows.
 */
namespace ElvaLix.Views.Pages;
using Microsoft.AspNetCore.Components;

using Flurl.Http;
using Microsoft.JSInterop;
using static VelrevanModels.GroupHashTagModel;
using static VelrevanModels.FavHashTagModel;
using Microsoft.AspNetCore.Components.Web;
using ElvaLix.Services;
using ElvaLix.Classes;

public partial class FavoriteHashtag : LayoutComponentBase
{
    #region ADD GROUP
    /// <summary>
    /// Duplicate names are rejected first by ValidateForm; a name that is blank after trimming then
    /// gets the warning toast instead of being stored. On success ShowGroups reloads the list from
    /// Db and clears GroupName.
    /// </summary>
    private async Task BtnAddGroup()
    {
        if (!ValidateForm())
        {
            return;
        }
        if (!string.IsNullOrEmpty(GroupName.Trim()))
        {
            ShowLoading = true;

            GroupHashTag item = new GroupHashTag();
            item.GroupName = GroupName;
            Db.GroupHashTagMgr.Add(item);
            ShowGroups();
            ShowLoading = false;
            StateHasChanged();
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noGroupNameProvided"), Globals.Langu.Term("alert.enterGroupName"), "warning");
        }
    }

    /// <summary>
    /// Names are compared after trimming and lowercasing, so " Travel " matches a stored "travel".
    /// The toast is started without awaiting, which keeps this check synchronous.
    /// </summary>
    public bool ValidateForm()
    {
        var existingGroups = Db.GroupHashTagMgr.GetList();

        foreach (var group in existingGroups)
        {
            if (group.GroupName.Trim().ToLower() == GroupName.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.groupNameAlreadyExist"), "warning");
                return false;
            }
        }
        return true;
    }

    #endregion

    #region GROUP LISTING
    /// <summary>
    /// Clears the input box and rebuilds the group list from Db; ListGroups and _listGroups end up
    /// referring to the same list.
    /// </summary>
    void ShowGroups()
    {
        GroupName = string.Empty;
        _listGroups = GetGroups();
        ListGroups = _listGroups;
    }

    /// <summary>
    /// Maps each stored GroupHashTag to a DisplayGroup holding only its ID and name, and keeps the
    /// raw rows in _groupHashtags; with no stored groups an empty list is returned.
    /// </summary>
    List<DisplayGroup> GetGroups()
    {
        List<DisplayGroup> _groups = new List<DisplayGroup>();
        _groupHashtags = Db.GroupHashTagMgr.GetList();
        if (_groupHashtags.Count >= 1)
        {
            foreach (GroupHashTag _groupHashtag in _groupHashtags)
            {
                DisplayGroup item = new DisplayGroup();
                item.Id = _groupHashtag.ID;
                item.GroupName = _groupHashtag.GroupName;
                _groups.Add(item);
            }
            return _groups;
        }
        return _groups;
    }
    #endregion

    #region DELETE GROUP

    private void ToggleDeleteGroupPopup()
    {
        ShowDeleteGroupPopup = !ShowDeleteGroupPopup;
    }

    /// <summary>
    /// Removes the group picked in BtnDeleteGroup from the screen, then deletes the group row and
    /// its hashtags by group Id and hides the tag panel. Remove matches by reference, which works
    /// because _group is the same instance taken from ListGroups.
    /// </summary>
    private void DeleteGroup()
    {
        ShowDeleteGroupPopup = false;
        ShowLoading = true;
        ListGroups.Remove(_group);
        Db.GroupHashTagMgr.Delete(_group.Id);
        Db.FavHashTagMgr.DeleteGroupHashtag(_group.Id);
        ShowLoading = false;
        ShowTags = false;
        _group = new();
    }

    /// <summary>
    /// Only remembers the group and opens the confirmation popup; DeleteGroup does the removal once
    /// the user confirms.
    /// </summary>
    private void BtnDeleteGroup(DisplayGroup group)
    {
        _group = group;
        ShowDeleteGroupPopup = true;
    }

    /// <summary>
    /// An Id of 0 or less skips the load, so the lists keep their previous tags while the panel
    /// still opens. Both lists start as the same loaded list until a search filters one.
    /// </summary>
    private void ViewGroup(DisplayGroup group)
    {
        ShowLoading = true;
        _groupId = group.Id;
        if (_groupId > 0)
        {
            _favHashtags = Db.FavHashTagMgr.GetList(_groupId);
            FilteredFavHashtags = _favHashtags;
            FavHashtags = _favHashtags;
        }
        ShowLoading = false;
        ShowTags = true;
        StateHasChanged();
    }
    #endregion

    #region TAGS
    /// <summary>
    /// The input must be non-empty and start with '#'; "travel" shows the invalid toast and nothing
    /// is stored. After adding, both lists are reloaded from Db for _groupId, which drops any
    /// search filter, and the input is emptied.
    /// </summary>
    private async Task BtnAddHashtag()
    {
        if (!string.IsNullOrEmpty(Hashtag))
        {
            if (!Hashtag.StartsWith("#"))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.invalidHashtag"), Globals.Langu.Term("alert.hashtagMustBeStartWithHash"), "warning");
            }
            else
            {
                if (!ValidateHashtag(_groupId))
                {
                    return;
                }
                ShowLoading = true;
                FavHashTag item = new() { HashTag = Hashtag, GroupID = _groupId };
                Db.FavHashTagMgr.Add(item);
                _favHashtags = Db.FavHashTagMgr.GetList(_groupId);
                FilteredFavHashtags = _favHashtags;
                FavHashtags = _favHashtags;
                Hashtag = string.Empty;
                ShowLoading = false;
                StateHasChanged();
            }
        }
        else
        {
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterHashtag"), "warning");
        }
    }

    /// <summary>
    /// Checks the Hashtag field against the tags stored for groupId, trimmed and lowercased, so
    /// "#Travel " matches "#travel".
    /// </summary>
    public bool ValidateHashtag(int groupId)
    {
        var existingHashtags = Db.FavHashTagMgr.GetList(groupId);

        foreach (var tag in existingHashtags)
        {
            if (tag.HashTag.Trim().ToLower() == Hashtag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.hashtagAlreadyExists"), "warning");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Deletes by row id, then reloads the current group's tags so both lists again show the whole
    /// group, dropping any search filter.
    /// </summary>
    private void BtnDeleteTag(int itemId)
    {
        ShowLoading = true;
        Db.FavHashTagMgr.Delete(itemId);
        FilteredFavHashtags = Db.FavHashTagMgr.GetList(_groupId);
        FavHashtags = FilteredFavHashtags;
        ShowLoading = false;
        StateHasChanged();
    }
    #endregion

    #region SEARCH HASHTAG
    /// <summary>
    /// Filters the full list with a case-sensitive Contains: SearchInput "trav" keeps "#travel" but
    /// not "#Travel". Empty input restores the full list.
    /// </summary>
    private void SearchHashtag()
    {
        if (!string.IsNullOrEmpty(SearchInput))
        {
            ShowLoading = true;
            FilteredFavHashtags = FavHashtags.Where(x => x.HashTag.Contains(SearchInput)).ToList();
            ShowLoading = false;
        }
        else
        {
            FilteredFavHashtags = FavHashtags;
        }
        StateHasChanged();
    }
    #endregion

    #region COPY TO CLIPBOARD
    /// <summary>
    /// Passes the click's viewport coordinates to the page script so the menu opens where the user
    /// clicked.
    /// </summary>
    private async Task ShowContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    private async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
    {
        await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
    }
    /// <summary>
    /// The menu is closed only after the copy and the success toast have both completed.
    /// </summary>
    private async Task CopyToClipboard(string text, string contextMenuId)
    {
        await JS.InvokeVoidAsync("copyToClipboard", text);
        await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
    }
    #endregion

    #region SEARCH HASHTAG
    /// <summary>
    /// This overload navigates instead of filtering: with no connection it opens the connectivity
    /// popup; otherwise every '#' is removed, so "#travel" becomes the section
    /// "/hashtagfinder/travel", and the state change is announced.
    /// </summary>
    private void SearchHashtag(string hashtag)
    {
        if (!Globals._internetConnectivityService.IsConnected)
        {
            AppStateService.OpenInternetConnectionIssuePopup();
            return;
        }
        if (!string.IsNullOrEmpty(hashtag))
        {
            hashtag = hashtag.Replace("#", string.Empty);
            Globals.ACTIVE_SIDEBAR_SECTION = "/hashtagfinder/" + hashtag;
            RefreshComponents();
        }
    }
    #endregion

    #region SEARCH HASHTAG WITH AI
    /// <summary>
    /// Checks run in order: connectivity, then the free variant opens a popup instead, then a
    /// missing user email shows a failure toast. The menu is closed before the AI call; an empty
    /// tag skips the call and the modal but still clears the loading state.
    /// </summary>
    private async Task SearchHashtagWithAI(string tag, string contextMenuId)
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
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
            return;
        }
        ShowLoading = true;
        await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        if (!string.IsNullOrEmpty(tag))
        {
            HashtagAI = await GetHashtagsAI(tag);
            ShowModalKeywords = true;
        }
        ShowLoading = false;
        StateHasChanged();
    }
    #endregion

    #region GET HASHTAGS FROM AI
    /// <summary>
    /// Parses the AI reply as a comma-separated list: text up to the first colon is dropped, "- "
    /// and every '.' removed, and each piece trimmed and given a leading '#' when missing. Example:
    /// "Tags: travel, #trip." yields "#travel" and "#trip".
    /// </summary>
    private async Task<List<string>> GetHashtagsAI(string keyword)
    {
        List<string> hashtags = new List<string>();
        var hashtageString = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_More_HashTags_For_HashTag, keyword);

        if (hashtageString.Contains(":"))
        {
            hashtageString = hashtageString.Substring(hashtageString.IndexOf(":") + 1);
        }
        hashtageString = hashtageString.Replace("- ", "").Replace(".", "");

        var hashtagesResponseSplited = hashtageString.Split(",");

        foreach (var hashtag in hashtagesResponseSplited)
        {
            var hashtagString = hashtag.Trim();
            if (!hashtagString.StartsWith("#"))
            {
                hashtagString = "#" + hashtagString;
            }
            hashtags.Add(hashtagString);
        }
        return hashtags;
    }
    #endregion

    #region ADD HASHTAG TO SELECTED GROUP
    /// <summary>
    /// Takes the group and hashtag as arguments rather than using _groupId and Hashtag, so any
    /// group can receive the tag; the displayed tag lists are not reloaded. An empty hashtag only
    /// closes the menu.
    /// </summary>
    private async Task AddToHashtagGroup(int groupId, string hashtag, string contextMenuId)
    {
        if (!string.IsNullOrEmpty(hashtag))
        {
            if (!ValidateHashtag(groupId, hashtag))
            {
                return;
            }
            FavHashTag item = new() { HashTag = hashtag, GroupID = groupId };
            Db.FavHashTagMgr.Add(item);
            StateHasChanged();
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.hashtagSuccessfullyAdded"), hashtag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
        else
        {
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }
    }

    /// <summary>
    /// Same duplicate test as the one-argument overload, but against the passed hashtag instead of
    /// the Hashtag field.
    /// </summary>
    public bool ValidateHashtag(int groupId, string hashtag)
    {
        var existingHashtags = Db.FavHashTagMgr.GetList(groupId);

        foreach (var tag in existingHashtags)
        {
            if (tag.HashTag.Trim().ToLower() == hashtag.Trim().ToLower())
            {
                JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.hashtagAlreadyExists"), "warning");
                return false;
            }
        }
        return true;
    }
    #endregion

    #region ADD HASHTAGS IN KEYWORD OPTIMIZATION
    private void AddAllKeywords()
    {
        OptimizeDataBindService.AppendTags(HashtagAI);
    }

    /// <summary>
    /// Unlike the parameterless BtnAddHashtag, this overload stores nothing and only passes one
    /// hashtag to the optimizer service.
    /// </summary>
    private void BtnAddHashtag(string hashtag)
    {
        OptimizeDataBindService.AppendHashTag(hashtag);
    }

    private void CloseModal()
    {
        HashtagAI.Clear();
        ShowModalKeywords = false;
    }
    #endregion

    #region REFRESH COMPONENTS
    /// <summary>
    /// Called after ACTIVE_SIDEBAR_SECTION changes, so the section switch is announced through
    /// AppStateService rather than NavigationManager.
    /// </summary>
    private void RefreshComponents()
    {
        AppStateService.NotifyStateChanged();
    }
    #endregion

    #region TOGGLE SIDEBAR
    private async Task ToggleSidebar()
    {
        await JS.InvokeVoidAsync("toggleSidebar");
    } 
    #endregion

    #region BOTTOM BARS HOVER EVENT
    private void HandleMouseOver(string hoverText)
    {
        AppStateService.NotifyHoverChanged(hoverText);
    }
    #endregion
}
