/*
 * Manages tag groups and the favourite tags stored in them, reading and writing through the
 * injected DBManager and building all markup in the BuildRenderTree override. The page has two
 * views, chosen by ShowTags. The group table adds, opens and deletes groups. The tag view adds,
 * deletes and filters the tags of the group in _groupId. Every add or delete writes to the
 * database first and then re-reads the affected list, so the rendered lists follow the stored rows
 * rather than edits made in memory; DeleteGroup is the exception and removes its row from
 * ListGroups directly. Clicking a tag chip hands the tag to OptimizeDataBindService, and
 * right-clicking opens a context menu. That menu copies the tag, asks the AI for similar tags
 * (shown in a modal), switches to the tag finder, or files the tag into another group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using VelrevanModels;
using ElvaLix.Classes;
using ElvaLix.Services;
using FavTag = VelrevanModels.FavTagModel.FavTag;
using GroupTag = VelrevanModels.GroupTagModel.GroupTag;

namespace ElvaLix.Views.Pages
{
    /// <summary>
    /// The Route attribute makes this component reachable at /favoritetags, and all of its markup
    /// comes from the BuildRenderTree override further down.
    /// </summary>
    [Route("/favoritetags")]
    public class FavoriteTag : LayoutComponentBase
    {
        /// <summary>
        /// This service receives tags picked on this page: single tags through AppendTag and the
        /// whole AI suggestion list through AppendTags.
        /// </summary>
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }
        /// <summary>
        /// This service raises the internet-issue and upgrade popups, relays hover help text and
        /// broadcasts state changes for the tag-finder switch.
        /// </summary>
        [Inject]
        private AppStateService AppStateService { get; set; }
        /// <summary>
        /// GroupTagMgr and FavTagMgr are reached through this manager; every handler calls them
        /// synchronously, on the render thread.
        /// </summary>
        [Inject]
        private DBManager Db { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private System.Net.Http.HttpClient _httpClient { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// False renders the group table and true renders the tags of _groupId; ViewGroup sets it
        /// and DeleteGroup clears it.
        /// </summary>
        private bool ShowTags = false;
        // Binding properties
        private string GroupName = string.Empty;
        /// <summary>
        /// This holds the text of the add-tag input, written back on the input's change event, and
        /// BtnAddTag empties it after a successful insert.
        /// </summary>
        private string Tag = string.Empty;
        /// <summary>
        /// This holds the filter text. It has no effect until the search button runs SearchTag, and
        /// reloading the tag list does not clear it.
        /// </summary>
        private string SearchInput = string.Empty;
        /// <summary>
        /// While true, BuildRenderTree adds the full-page spinner overlay inside the main
        /// container.
        /// </summary>
        private bool ShowLoading = false;
        ElvaLix.Views.Components.Optimize optimize;
        /// <summary>
        /// Each AI request replaces this list with the result of GetKeywordsAI, and CloseModal
        /// empties it again.
        /// </summary>
        private List<string> KeywordsAI = new List<string>();
        /// <summary>
        /// The tag section renders this list. It is either the same instance as FavTags or a
        /// filtered copy made by SearchTag.
        /// </summary>
        private List<FavTag> FilteredFavTags = new List<FavTag>();
        /// <summary>
        /// This is the unfiltered tag list of the viewed group and the source SearchTag filters
        /// from.
        /// </summary>
        private List<FavTag> FavTags = new List<FavTag>();
        /// <summary>
        /// This list feeds both the group table rows and the add-to-group submenu in every context
        /// menu.
        /// </summary>
        private List<DisplayGroup> ListGroups = new List<DisplayGroup>();
        private bool ShowModalKeywords = false;

        /// <summary>
        /// This is a display copy of a GroupTag row. The instances held in ListGroups also serve as
        /// the identity DeleteGroup removes by reference.
        /// </summary>
        public class DisplayGroup
        {
            /// <summary>
            /// This is copied from GroupTag.ID and passed to FavTagMgr calls as the group key.
            /// </summary>
            public int Id { get; set; }
            public string GroupName { get; set; }
        }

        /// <summary>
        /// These fields hold the most recent lists read from the database.
        /// </summary>
        List<DisplayGroup> _listGroups;
        List<FavTag> _favTags;
        List<GroupTag> _groupTags;
        /// <summary>
        /// This is the group whose tags are shown; it stays 0 until ViewGroup runs with a positive
        /// Id, and BtnAddTag and BtnDeleteTag query with it.
        /// </summary>
        int _groupId;
        /// <summary>
        /// This is the group awaiting confirmation in the delete popup. It is set by BtnDeleteGroup
        /// and replaced by an empty instance after DeleteGroup.
        /// </summary>
        DisplayGroup _group = new DisplayGroup();
        /// <summary>
        /// While true, BuildRenderTree appends the delete confirmation dialog after the main
        /// container.
        /// </summary>
        bool ShowDeleteGroupPopup = false;

        /// <summary>
        /// The group table is loaded once, synchronously, when the component starts; later changes
        /// go through ShowGroups or through DeleteGroup's in-place removal.
        /// </summary>
        protected override void OnInitialized()
        {
            ListGroups = GetGroups();
        }

        // Define the click handler for the button
        async Task BtnAddGroup()
        {
            // The duplicate check runs before the empty-name check, and it re-reads every stored
            // group on each click.
            if (ValidateForm() == false)
            {
                return;
            }

            // Trimming here makes a whitespace-only name count as empty. The name is stored
            // untrimmed, but ValidateForm trims both sides, so a later "travel" still matches a
            // stored "  Travel ".
            if (!String.IsNullOrEmpty(GroupName.Trim()))
            {
                ShowLoading = true;
                // The new GroupTag carries only the name; its ID comes back from the database when
                // ShowGroups re-reads the list.
                GroupTag groupTag = new GroupTag();
                groupTag.GroupName = GroupName;

                // Add record to the database
                Db.GroupTagMgr.Add(groupTag);

                // ShowGroups empties the input and rebuilds ListGroups from the database, so the
                // new row appears with its real ID and keyword count.
                ShowGroups();
                ShowLoading = false;

                StateHasChanged();
            }
            else
            {
                // The toast gets a title term, a message term and a style name, in that order.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.noGroupNameProvided"), Globals.Langu.Term("hashtag.enterGroupName"), "warning");
            }
        }

        /// <summary>
        /// Names are compared after Trim and culture-sensitive ToLower, so "Travel " and " travel"
        /// both reduce to "travel" and the method returns false. The warning toast is started
        /// without awaiting it, so the method returns right away.
        /// </summary>
        public bool ValidateForm()
        {
            var groupTags = Db.GroupTagMgr.GetList();

            foreach (var groupTag in groupTags)
            {
                if (groupTag.GroupName.Trim().ToLower() == GroupName.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.groupNameAlreadyExist"), "warning");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This runs after a successful insert: it empties the bound input and swaps in a freshly
        /// read group list.
        /// </summary>
        private void ShowGroups()
        {
            GroupName = string.Empty;

            _listGroups = GetGroups();
            ListGroups = _listGroups;
        }

        /// <summary>
        /// Each stored GroupTag becomes a new DisplayGroup carrying its ID and name; with no rows
        /// the result is an empty list, never null. As a side effect _groupTags is refreshed.
        /// </summary>
        private List<DisplayGroup> GetGroups()
        {
            List<DisplayGroup> listGroups = new List<DisplayGroup>();

            _groupTags = Db.GroupTagMgr.GetList();

            // Both paths return the same list, so this count test only skips the loop when the
            // table is empty.
            if (_groupTags.Count >= 1)
            {
                foreach (var item in _groupTags)
                {
                    DisplayGroup group = new DisplayGroup();

                    group.Id = item.ID;
                    group.GroupName = item.GroupName;

                    listGroups.Add(group);
                }

                return listGroups;
            }

            return listGroups;

        }

        /// <summary>
        /// Both the dialog's close icon and its No button use this; with the popup open, either one
        /// hides it.
        /// </summary>
        private void ToggleDeleteGroupPopup()
        {
            ShowDeleteGroupPopup = !ShowDeleteGroupPopup;
        }

        /// <summary>
        /// This runs from the Yes button and acts on the group that BtnDeleteGroup stored in
        /// _group.
        /// </summary>
        private void DeleteGroup()
        {
            ShowDeleteGroupPopup = false;
            ShowLoading = true;

            // Remove works by reference. BtnDeleteGroup stored the exact instance from ListGroups,
            // so that row disappears without re-reading the groups.
            ListGroups.Remove(_group);
            // The group row is deleted together with its FavTag rows.
            Db.GroupTagMgr.Delete(_group.Id);
            // The group's tags are deleted by group ID right after the group row, so no FavTag
            // keeps pointing at a deleted group.
            Db.FavTagMgr.DeleteGroupTag(_group.Id);

            ShowLoading = false;
            // This returns the page to the group table view.
            ShowTags = false;

            // A fresh instance with Id 0 replaces the deleted group, so a stale reference is not
            // left in _group.
            _group = new DisplayGroup();
        }

        /// <summary>
        /// Nothing is deleted here. The group is remembered and the confirmation dialog is opened;
        /// DeleteGroup runs only after Yes.
        /// </summary>
        private void BtnDeleteGroup(DisplayGroup group)
        {
            _group = group;
            ShowDeleteGroupPopup = true;
        }

        /// <summary>
        /// This loads the chosen group's tags and switches the page to the tag view.
        /// </summary>
        private void ViewGroup(DisplayGroup group)
        {
            ShowLoading = true;

            _groupId = group.Id;
            // An Id of 0 or less skips the query. The view still switches, but it shows whatever
            // tag lists were loaded before.
            if (_groupId > 0)
            {
                _favTags = Db.FavTagMgr.GetList(_groupId);
                // All three fields point to one list instance. This is safe because SearchTag
                // never modifies that list in place; it assigns a new one.
                FilteredFavTags = _favTags;
                FavTags = _favTags;
            }

            ShowLoading = false;
            ShowTags = true;

            StateHasChanged();
        }

        // Define the click handler for the button
        async Task BtnAddTag()
        {
            // Only null or empty is rejected here, so a whitespace-only entry reaches ValidateTag
            // and is compared in trimmed form.
            if (String.IsNullOrEmpty(Tag) == false)
            {
                if (ValidateTag(_groupId) == false)
                {
                    return;
                }

                ShowLoading = true;
                // GroupID ties the new tag to the group currently being viewed.
                FavTag favTag = new FavTag {  Tag = Tag, GroupID = _groupId };

                // Add record to the database
                Db.FavTagMgr.Add(favTag);

                // Re-reading from the database shows the new tag and also drops any active filter,
                // because FilteredFavTags becomes the full list again.
                _favTags = Db.FavTagMgr.GetList(_groupId);
                FilteredFavTags = _favTags;
                FavTags = _favTags;
                // Emptying Tag clears the input box on the next render through the value binding.
                Tag = string.Empty;

                ShowLoading = false;

                StateHasChanged();
            }
            else
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterKeyword"), "warning");
            }
        }

        /// <summary>
        /// This checks the bound Tag field against the given group using trimmed, lower-cased
        /// comparison, for example "Sunset" against a stored " sunset ". The overload below does
        /// the same with an explicit tag.
        /// </summary>
        public bool ValidateTag(int groupId)
        {
            var tags = Db.FavTagMgr.GetList(groupId);

            foreach (var t in tags)
            {
                if (t.Tag.Trim().ToLower() == Tag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExists"), "warning");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The tag is deleted by its own ID, and the viewed group's list is re-read, which also
        /// clears any filter that was applied.
        /// </summary>
        private void BtnDeleteTag(int itemId)
        {
            ShowLoading = true;

            Db.FavTagMgr.Delete(itemId);

            FilteredFavTags = Db.FavTagMgr.GetList(_groupId);
            FavTags = FilteredFavTags;

            ShowLoading = false;

            StateHasChanged();
        }

        /// <summary>
        /// This filters the loaded tags with String.Contains, which compares case by case. With
        /// tags "sunset" and "Sun", the input "sun" keeps only "sunset".
        /// </summary>
        void SearchTag()
        {
            if (string.IsNullOrEmpty(SearchInput) == false)
            {
                ShowLoading = true;
                // ToList creates a new list, so FavTags keeps the full set for later searches.
                FilteredFavTags = FavTags.Where(x => x.Tag.Contains(SearchInput)).ToList();
                ShowLoading = false;
            }
            else
            {
                // An empty search box restores the full list by sharing the FavTags instance
                // again.
                FilteredFavTags = FavTags;
            }

            StateHasChanged();
        }

        /// <summary>
        /// The JavaScript function receives the menu id and the viewport click position; the ul
        /// with that id is emitted by RenderContextMenu right after the chip.
        /// </summary>
        async Task ShowContextMenu(MouseEventArgs e, string elimentId)
        {
            await JS.InvokeVoidAsync("showContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        /// <summary>
        /// Menus inside the AI keyword modal are opened through a separate JavaScript function.
        /// </summary>
        async Task ShowModalContextMenu(MouseEventArgs e, string elimentId)
        {
            await JS.InvokeVoidAsync("showModalContextMenu", elimentId, e.ClientX, e.ClientY);
        }

        /// <summary>
        /// Each interop call is awaited in turn: the text is copied first, then the toast is shown,
        /// then the menu is closed.
        /// </summary>
        async Task CopyToClipboard(string text, string contextMenuId)
        {
            await JS.InvokeVoidAsync("copyToClipboard", text);
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
        }

        /// <summary>
        /// This overload handles the context-menu search. It needs a connection and, for a
        /// non-empty tag, records the tag-finder path and broadcasts a state change.
        /// </summary>
        void SearchTag(string tag)
        {
            if (String.IsNullOrEmpty(tag) == false)
            {
                // When offline, the connectivity popup opens and neither the global section nor
                // the notification is changed.
                if (Globals._internetConnectivityService.IsConnected == false)
                {
                    AppStateService.OpenInternetConnectionIssuePopup();
                    return; // Stop further execution if there's no internet
                }

                // The target is stored as a path, for example "/tagfinder/sunset" for the tag
                // "sunset", in the shared Globals section; this method does not call
                // NavigationManager.
                Globals.ACTIVE_SIDEBAR_SECTION = "/tagfinder/" + tag;
                RefreshComponents();
            }
        }

        /// <summary>
        /// This is gated in order by connectivity, by product code and by the presence of a user
        /// email. Only after all three checks pass does the spinner appear and the AI get asked.
        /// </summary>
        async Task SearchTagWithAI(string tag, string contextMenuId)
        {
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return; // Stop further execution if there's no internet
            }

            // A product code equal to the lower-cased TRJFREE variant name opens the popup from
            // AppStateService instead of calling the AI.
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower()) //if software is free then open the pop up window and deny the service
            {
                AppStateService.TogglePopup();
                return;
            }

            // The condition holds only when the email is null or empty, since an empty string also
            // counts as whitespace; in that case a failure toast is shown.
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }
            // The awaits that follow give the renderer a chance to show the overlay during the AI
            // call, and the menu is closed before the wait begins.
            ShowLoading = true;
            await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);

            // An empty tag skips the AI call and leaves the modal closed; the spinner is still
            // cleared and the page re-rendered.
            if (String.IsNullOrEmpty(tag) == false)
            {
                KeywordsAI = await GetKeywordsAI(tag);
                ShowModalKeywords = true;
            }

            ShowLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// This turns the AI's reply text into a keyword list. For the reply "Tags: - a, - b,c", it
        /// removes everything through the first colon, then every "- ", then splits on commas,
        /// giving " a", " b" and "c". Entries are not trimmed, and a trailing comma yields an empty
        /// entry.
        /// </summary>
        public async Task<List<string>> GetKeywordsAI(string keyword)
        {
            var responseText = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_MoreTags_ForTag, keyword);

            // Only the text before the first colon is cut off; any later colons stay inside the
            // keywords.
            if (responseText.Contains(":"))
            {
                responseText = responseText.Substring(responseText.IndexOf(":") + 1);
            }

            responseText = responseText.Replace("- ", "");

            var keywordsArray = responseText.Split(',');

            return keywordsArray.ToList();
        }

        /// <summary>
        /// This files a tag from a context menu into the chosen group, which may differ from the
        /// group being viewed. It shows a success toast and then closes the menu.
        /// </summary>
        private async Task AddToTagGroup(int groupId, string tag, string contextMenuId)
        {
            if (string.IsNullOrEmpty(tag) == false)
            {
                // Duplicates are checked against the target group, so the same tag may exist in
                // several groups but only once in each.
                if (ValidateTag(groupId, tag) == false)
                {
                    return;
                }

                FavTag favTag = new FavTag { Tag = tag, GroupID = groupId };

                // Add record to the database
                Db.FavTagMgr.Add(favTag);

                // Re-rendering refreshes the keyword counts in the group table, because
                // RenderGroupsSection queries them on every render.
                StateHasChanged();

                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.tagSuccessfullyAdded"), tag + " " + Globals.Langu.Term("alert.addedToSelectedGroup"), "success");

                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
            else
            {
                // An empty tag closes the menu without a message.
                await JS.InvokeVoidAsync("closeThisContextMenu", contextMenuId);
            }
        }

        /// <summary>
        /// This is identical to the single-argument overload except that it compares the given tag
        /// instead of the bound Tag field.
        /// </summary>
        public bool ValidateTag(int groupId, string tag)
        {
            var tags = Db.FavTagMgr.GetList(groupId);

            foreach (var t in tags)
            {
                if (t.Tag.Trim().ToLower() == tag.Trim().ToLower())
                {
                    JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.alreadyExist"), Globals.Langu.Term("alert.keywordAlreadyExists"), "warning");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clearing KeywordsAI and hiding the modal means the next AI request starts from an empty
        /// list.
        /// </summary>
        void CloseModal()
        {
            KeywordsAI.Clear();
            ShowModalKeywords = false;
        }

        /// <summary>
        /// The whole suggestion list is handed over at once, and the modal stays open afterwards.
        /// </summary>
        void AddAllKeywords()
        {
            OptimizeDataBindService.AppendTags(KeywordsAI);
        }

        /// <summary>
        /// Clicking a stored tag chip or an AI keyword chip both lead here.
        /// </summary>
        void BtnAddKeyword(string keyword)
        {
            OptimizeDataBindService.AppendTag(keyword);
        }

        /// <summary>
        /// This broadcasts through AppStateService so that other components can react to the
        /// changed Globals section.
        /// </summary>
        void RefreshComponents()
        {
            AppStateService.NotifyStateChanged();
        }

        async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        /// <summary>
        /// Hover help text is pushed to AppStateService, which other components can subscribe to.
        /// </summary>
        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// The callback captures termKey and looks the term up only when the hover fires, not when
        /// the markup is built.
        /// </summary>
        private EventCallback<MouseEventArgs> HoverText(string termKey)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(termKey)));
        }

        /// <summary>
        /// The markup is built from fixed sequence numbers, and each helper owns a separate range:
        /// header 0–17, container 18–26, groups 27–133, tags 134–220 and 260–264, context menu
        /// 221–259, AI modal 265–363 and delete dialog 364–412. Numbers repeat across loop
        /// iterations, and the renderer's diff relies on them staying tied to their source
        /// position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderHeader(builder);
            builder.AddMarkupContent(18, " ");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "container-fluid position-relative");
            // The overlay is the first child of the container, so it appears above the sections
            // that follow while loading.
            if (ShowLoading)
            {
                builder.AddMarkupContent(21, "<div class=\"overlay-loading\" scroll=\"no\"><div class=\"spinner\"></div></div>");
            }
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(24, "id", "main-area");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "row main-con-row");
            // Only one of the two sections is built at a time, so the group form and the tag form
            // never coexist in the tree.
            if (ShowTags == false)
            {
                RenderGroupsSection(builder);
            }
            else
            {
                RenderTagsSection(builder);
            }
            builder.CloseElement();
            // The AI modal is placed inside the main-area div, after the row holding the active
            // section.
            if (ShowModalKeywords)
            {
                RenderKeywordsModal(builder);
            }
            builder.CloseElement();
            builder.CloseElement();

            // The delete dialog is added after both container divs have closed, at the component's
            // top level.
            if (ShowDeleteGroupPopup)
            {
                RenderDeleteGroupPopup(builder);
            }
        }

        /// <summary>
        /// This emits the header with the sidebar toggle, which calls the toggleSidebar JavaScript
        /// function, plus the page title and subtitle terms.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "main-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
            builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
            builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
            builder.CloseElement();
            builder.AddMarkupContent(9, " <img src=\"images/Favorite-Tags1.png\" width=\"40\" alt=\"image\"> ");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("favTag.favTag"));
            builder.CloseElement();
            builder.AddMarkupContent(14, " ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "sub-title");
            builder.AddContent(17, Globals.Langu.Term("favTag.favTagHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// This builds the add-group form and the table of groups with their keyword counts and
        /// their view and delete buttons.
        /// </summary>
        private void RenderGroupsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-md-12");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "py-3");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "heading-sec");
            builder.OpenElement(33, "h5");
            builder.AddAttribute(34, "class", "text-white mb-0");
            builder.AddContent(35, Globals.Langu.Term("favTag.addGroup"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, " ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "left-content-sec py-3 mb-4 px-3");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "d-lg-flex align-items-center mb-3 gap-2 flex-wrap");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "label-sec");
            builder.OpenElement(43, "label");
            builder.AddAttribute(44, "for", "type-keyword");
            builder.AddAttribute(45, "class", "text-white options-title");
            builder.AddContent(46, Globals.Langu.Term("favTag.typeGroupName"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, " ");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "flex-grow-1 d-flex gap-2");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "text-area-sec");
            builder.OpenElement(52, "input");
            builder.AddAttribute(53, "placeholder", Globals.Langu.Term("favTag.enterGroupName"));
            builder.AddAttribute(54, "onmouseover", HoverText("favTag.enterGroupName"));
            builder.AddAttribute(55, "type", "text");
            builder.AddAttribute(56, "class", "form-control");
            builder.AddAttribute(57, "id", "type-keyword");
            builder.AddAttribute(58, "autocomplete", "off");
            // Together with the binder below and SetUpdatesAttributeName, this forms two-way
            // binding: GroupName is updated on the input's change event, not on every keystroke.
            builder.AddAttribute(59, "value", BindConverter.FormatValue(GroupName));
            builder.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, value => GroupName = value, GroupName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, " ");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "text-lg-start text-center");
            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "class", "btn btn-custom");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnAddGroup));
            builder.AddAttribute(67, "title", Globals.Langu.Term("btn.addGroup"));
            builder.AddAttribute(68, "onmouseover", HoverText("favTag.clickToAddGroup"));
            builder.AddContent(69, Globals.Langu.Term("btn.add"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(70, " ");

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "heading-sec ");
            builder.OpenElement(73, "h5");
            builder.AddAttribute(74, "class", "text-white mb-0");
            builder.AddContent(75, Globals.Langu.Term("favTag.selectTagGroup"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(76, " ");

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "mt-1");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "table-responsive mt-3 table-con table-con-extra");
            builder.OpenElement(81, "table");
            builder.AddAttribute(82, "class", "table fav-table");
            builder.OpenElement(83, "thead");
            builder.OpenElement(84, "tr");
            builder.AddAttribute(85, "class", "upload-table-head-tr");
            builder.OpenElement(86, "td");
            builder.AddAttribute(87, "scope", "col");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "upload-table-heading");
            builder.AddContent(90, Globals.Langu.Term("favTag.group"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(91, " ");
            builder.OpenElement(92, "td");
            builder.AddAttribute(93, "scope", "col");
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "upload-table-heading");
            builder.AddContent(96, Globals.Langu.Term("favTag.keywords"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, " ");
            builder.OpenElement(98, "td");
            builder.AddAttribute(99, "scope", "col");
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "upload-table-heading");
            builder.AddContent(102, Globals.Langu.Term("favTag.option"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(103, " ");

            builder.OpenElement(104, "tbody");
            // With no groups, a single placeholder row spanning all three columns is shown
            // instead.
            if (ListGroups.Count() > 0)
            {
                foreach (var group in ListGroups)
                {
                    // This counts the group's tags in the database separately for every row on
                    // every render.
                    var keywordCount = Db.FavTagMgr.GetTagsCount(group.Id);
                    builder.OpenElement(105, "tr");
                    builder.OpenElement(106, "td");
                    builder.AddContent(107, group.GroupName);
                    builder.CloseElement();
                    builder.AddMarkupContent(108, " ");
                    builder.OpenElement(109, "td");
                    builder.AddContent(110, keywordCount);
                    builder.CloseElement();
                    builder.AddMarkupContent(111, " ");
                    builder.OpenElement(112, "td");
                    builder.OpenElement(113, "button");
                    builder.AddAttribute(114, "class", "btn btn-custom");
                    // Each iteration's lambda captures its own group variable, so every button
                    // acts on its own row.
                    builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewGroup(group)));
                    builder.AddAttribute(116, "title", Globals.Langu.Term("btn.viewGroup"));
                    builder.AddAttribute(117, "onmouseover", HoverText("favTag.clickToViewGroup"));
                    builder.AddMarkupContent(118, "<img src=\"images/external-link.png\" width=\"20\" alt=\"image\">");
                    builder.CloseElement();
                    builder.AddMarkupContent(119, " ");
                    builder.OpenElement(120, "button");
                    builder.AddAttribute(121, "class", "btn btn-custom btn-delete");
                    // Delete only opens the confirmation dialog; the row stays until Yes is
                    // pressed.
                    builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnDeleteGroup(group)));
                    builder.AddAttribute(123, "title", Globals.Langu.Term("btn.deleteGroup"));
                    builder.AddAttribute(124, "onmouseover", HoverText("favTag.clickToDeleteGroup"));
                    builder.AddMarkupContent(125, "<img src=\"images/bin.png\" width=\"24\" alt=\"image\">");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(126, "tr");
                builder.OpenElement(127, "td");
                builder.AddAttribute(128, "colspan", "3");
                builder.OpenElement(129, "div");
                builder.AddAttribute(130, "class", "not-found-strip");
                builder.OpenElement(131, "h5");
                builder.AddAttribute(132, "class", "not-found-text text-white mb-0");
                builder.AddContent(133, Globals.Langu.Term("favTag.noGroupAdded"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// This builds the add-tag form, the search box and the chip list for the viewed group.
        /// Each chip is followed by its hidden context menu.
        /// </summary>
        private void RenderTagsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "col-md-12");
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "py-3");

            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "left-content-sec py-3 px-3");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "d-lg-flex align-items-center mb-3 gap-2 flex-wrap");
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "label-sec");
            builder.OpenElement(144, "label");
            builder.AddAttribute(145, "for", "type-keyword");
            builder.AddAttribute(146, "class", "text-white text-nowrap options-title");
            builder.AddContent(147, Globals.Langu.Term("favTag.addTag"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(148, " ");
            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "class", "flex-grow-1 d-flex gap-2");
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "text-area-sec");
            builder.OpenElement(153, "input");
            builder.AddAttribute(154, "placeholder", Globals.Langu.Term("favTag.enterTheTag"));
            builder.AddAttribute(155, "type", "text");
            builder.AddAttribute(156, "class", "form-control");
            builder.AddAttribute(157, "id", "type-keyword");
            builder.AddAttribute(158, "onmouseover", HoverText("favTag.enterAnyTag"));
            builder.AddAttribute(159, "autocomplete", "off");
            builder.AddAttribute(160, "value", BindConverter.FormatValue(Tag));
            // This is the same two-way binding pattern as the group name: Tag changes when the
            // input commits its value.
            builder.AddAttribute(161, "onchange", EventCallback.Factory.CreateBinder(this, value => Tag = value, Tag));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(162, " ");
            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "text-lg-start text-center");
            builder.OpenElement(165, "button");
            builder.AddAttribute(166, "class", "btn btn-custom");
            builder.AddAttribute(167, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BtnAddTag));
            builder.AddAttribute(168, "title", Globals.Langu.Term("btn.addTag"));
            builder.AddAttribute(169, "onmouseover", HoverText("favTag.clickToAddTag"));
            builder.AddContent(170, Globals.Langu.Term("btn.add"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(171, " ");

            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "class", "py-3");
            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "bottom-content-sec mt-3 mb-3");
            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "class", "heading-sec d-flex justify-content-between");
            builder.AddMarkupContent(178, "<h5 class=\"d-flex align-items-center text-white mb-0\">\r\n                                    Select Favourite Tags\r\n                                </h5> ");
            builder.OpenElement(179, "div");
            builder.AddAttribute(180, "class", "d-flex");
            builder.OpenElement(181, "input");
            builder.AddAttribute(182, "placeholder", Globals.Langu.Term("favTag.enterTheText"));
            builder.AddAttribute(183, "type", "text");
            builder.AddAttribute(184, "class", "form-control bg-search-input w-75");
            builder.AddAttribute(185, "id", "type-keyword");
            builder.AddAttribute(186, "onmouseover", HoverText("favTag.enterAnyText"));
            builder.AddAttribute(187, "value", BindConverter.FormatValue(SearchInput));
            // SearchInput updates on change, but filtering happens only when the search button
            // calls SearchTag.
            builder.AddAttribute(188, "onchange", EventCallback.Factory.CreateBinder(this, value => SearchInput = value, SearchInput));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(189, " ");
            builder.OpenElement(190, "div");
            builder.AddAttribute(191, "class", "text-lg-start text-center ms-2");
            builder.OpenElement(192, "button");
            builder.AddAttribute(193, "class", "btn btn-custom-search");
            builder.AddAttribute(194, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchTag()));
            builder.AddAttribute(195, "title", Globals.Langu.Term("btn.searchTag"));
            builder.AddAttribute(196, "onmouseover", HoverText("favTag.clickToSeachTag"));
            builder.AddMarkupContent(197, "<img src=\"images/search.png\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(198, " ");

            builder.OpenElement(199, "div");
            builder.AddAttribute(200, "class", "row");
            builder.OpenElement(201, "div");
            builder.AddAttribute(202, "class", "col-md-12");
            builder.OpenElement(203, "div");
            builder.AddAttribute(204, "class", "keyword-serach-sec p-3 flex-wrap");
            // When there are no tags, or the filter matches none, the "no tags found" strip is
            // shown instead.
            if (FilteredFavTags.Count() > 0)
            {
                foreach (var tag in FilteredFavTags)
                {
                    // The database ID makes each menu id unique among the rendered chips and links
                    // the chip to the ul emitted after it.
                    var menuId = $"tagsmenu-{tag.ID}";
                    builder.OpenElement(205, "div");
                    builder.AddAttribute(206, "class", "keyword-serach-item curser-pointer");
                    builder.AddAttribute(207, "onmouseover", HoverText("favTag.leftAndRightClickOnTag"));
                    builder.AddAttribute(208, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, e => ShowContextMenu(e, menuId)));
                    // A left click on a chip passes its text to OptimizeDataBindService.
                    builder.AddAttribute(209, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnAddKeyword(tag.Tag)));
                    builder.OpenElement(210, "span");
                    builder.AddContent(211, tag.Tag);
                    builder.CloseElement();
                    builder.OpenElement(212, "span");
                    builder.AddAttribute(213, "class", "delete-sec");
                    builder.OpenElement(214, "img");
                    builder.AddAttribute(215, "src", "images/delete-icon.png");
                    builder.AddAttribute(216, "width", "20");
                    builder.AddAttribute(217, "alt", "image");
                    // Stopping propagation keeps the delete click from also reaching the chip's
                    // own onclick, which would otherwise append the tag it is deleting.
                    builder.AddEventStopPropagationAttribute(218, "onclick", true);
                    builder.AddAttribute(219, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnDeleteTag(tag.ID)));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(220, " ");
                    // The context menu is a sibling of the chip, and its numbers continue from 221
                    // so the section's sequence keeps rising.
                    RenderContextMenu(builder, tag.Tag, menuId);
                }
            }
            else
            {
                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "class", "not-found-strip");
                builder.OpenElement(262, "h5");
                builder.AddAttribute(263, "class", "not-found-text text-white mb-0");
                builder.AddContent(264, Globals.Langu.Term("favTag.noTagsFound"));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// This emits the right-click menu for one tag, with entries for copy, AI suggestions,
        /// tag-finder search and add-to-group. Every handler receives the tag text and the menu id
        /// so it can close the menu.
        /// </summary>
        private void RenderContextMenu(RenderTreeBuilder builder, string text, string menuId)
        {
            builder.OpenElement(221, "ul");
            builder.AddAttribute(222, "id", menuId);
            builder.AddAttribute(223, "class", "contextmenu-ul");

            builder.OpenElement(224, "li");
            builder.OpenElement(225, "a");
            builder.AddAttribute(226, "class", "text-decoration-none text-white");
            builder.AddAttribute(227, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(text, menuId)));
            builder.AddMarkupContent(228, "<img src=\"images/copyclipboard.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(229, Globals.Langu.Term("context.copyClipboard"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(230, " ");

            builder.OpenElement(231, "li");
            builder.OpenElement(232, "a");
            builder.AddAttribute(233, "class", "text-decoration-none text-white");
            builder.AddAttribute(234, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchTagWithAI(text, menuId)));
            builder.AddMarkupContent(235, "<img src=\"images/analyze1.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(236, Globals.Langu.Term("context.getSimilarTagAI"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(237, " ");

            builder.OpenElement(238, "li");
            builder.OpenElement(239, "a");
            builder.AddAttribute(240, "class", "text-decoration-none text-white");
            builder.AddAttribute(241, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchTag(text)));
            builder.AddMarkupContent(242, "<img src=\"images/analyze1.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(243, Globals.Langu.Term("context.searchTag"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(244, " ");

            builder.OpenElement(245, "li");
            builder.AddAttribute(246, "class", "position-relative");
            builder.OpenElement(247, "a");
            builder.AddAttribute(248, "class", "text-decoration-none text-white");
            builder.AddMarkupContent(249, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\">");
            builder.AddContent(250, Globals.Langu.Term("context.addGroup"));
            builder.CloseElement();
            builder.AddMarkupContent(251, " ");
            builder.OpenElement(252, "ul");
            builder.AddAttribute(253, "class", "contextmenu-ul-sub");
            // The submenu lists every group in ListGroups, including the one being viewed;
            // AddToTagGroup rejects the tag where it already exists.
            if (ListGroups.Count() > 0)
            {
                foreach (var group in ListGroups)
                {
                    builder.OpenElement(254, "li");
                    // The click handler sits on the li, so clicking anywhere in the entry files
                    // the tag into that group.
                    builder.AddAttribute(255, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddToTagGroup(group.Id, text, menuId)));
                    builder.OpenElement(256, "a");
                    builder.AddAttribute(257, "class", "text-decoration-none text-white");
                    builder.AddMarkupContent(258, "<img src=\"images/icon.png\" width=\"20\" alt=\"image\"> ");
                    builder.AddContent(259, group.GroupName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// This builds the AI suggestion dialog. The "show" class and inline display:block make it
        /// visible purely from ShowModalKeywords, and both close controls call CloseModal.
        /// </summary>
        private void RenderKeywordsModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(265, "div");
            builder.AddAttribute(266, "class", "modal fade show");
            builder.AddAttribute(267, "id", "customModal");
            builder.AddAttribute(268, "tabindex", "-1");
            builder.AddAttribute(269, "aria-labelledby", "customModalLabel");
            builder.AddAttribute(270, "aria-modal", "true");
            builder.AddAttribute(271, "role", "dialog");
            builder.AddAttribute(272, "style", "display: block;");
            builder.OpenElement(273, "div");
            builder.AddAttribute(274, "class", "modal-dialog modal-dialog-centered modal-dialog-scrollable modal-lg");
            builder.OpenElement(275, "div");
            builder.AddAttribute(276, "class", "modal-content");

            builder.OpenElement(277, "div");
            builder.AddAttribute(278, "class", "modal-header");
            builder.OpenElement(279, "h1");
            builder.AddAttribute(280, "class", "modal-title fs-5");
            builder.AddAttribute(281, "id", "customModalLabel");
            builder.AddContent(282, Globals.Langu.Term("modal.aiSuggestedKeywords"));
            builder.CloseElement();
            builder.AddMarkupContent(283, " ");
            builder.OpenElement(284, "button");
            builder.AddAttribute(285, "type", "button");
            builder.AddAttribute(286, "class", "btn btn-transparent");
            builder.AddAttribute(287, "data-bs-dismiss", "modal");
            builder.AddAttribute(288, "aria-label", "Close");
            builder.AddAttribute(289, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddAttribute(290, "title", Globals.Langu.Term("btn.closeThisWindow"));
            builder.AddMarkupContent(291, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(292, " ");

            builder.OpenElement(293, "div");
            builder.AddAttribute(294, "class", "modal-body");
            builder.OpenElement(295, "div");
            builder.AddAttribute(296, "class");
            builder.AddContent(297, Globals.Langu.Term("modal.keywordsSuggestedByAiInstructions"));
            builder.CloseElement();
            builder.AddMarkupContent(298, " ");
            builder.OpenElement(299, "div");
            builder.AddAttribute(300, "class", "ms-2 my-3 d-flex align-items-center gap-2 flex-wrap customModal-key");
            // Displaying tags
            if (KeywordsAI.Count() > 0)
            {
                foreach (var keyword in KeywordsAI)
                {
                    // AI keywords have no database ID, so the menu id is built from the keyword
                    // text.
                    var menuId = "tagsmenu-" + keyword;
                    builder.OpenElement(301, "div");
                    builder.AddAttribute(302, "class", "keyword-serach-item px-3 py-1 curser-pointer");
                    builder.AddAttribute(303, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, e => ShowModalContextMenu(e, menuId)));
                    builder.AddAttribute(304, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnAddKeyword(keyword)));
                    builder.OpenElement(305, "span");
                    builder.AddContent(306, keyword);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(307, " ");
                    // Each suggested keyword gets the same context menu as a stored tag, so it can
                    // be copied, searched or filed into a group from inside the modal.
                    RenderContextMenu(builder, keyword, menuId);
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(347, " ");

            builder.OpenElement(348, "div");
            builder.AddAttribute(349, "class", "modal-footer");
            builder.OpenElement(350, "button");
            builder.AddAttribute(351, "type", "button");
            builder.AddAttribute(352, "class", "btn btn-custom");
            builder.AddAttribute(353, "title", Globals.Langu.Term("btn.addAllKeywords"));
            // This sends every suggestion to OptimizeDataBindService in one call.
            builder.AddAttribute(354, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAllKeywords));
            builder.AddContent(355, Globals.Langu.Term("btn.addAllKeywords"));
            builder.CloseElement();
            builder.AddMarkupContent(356, " ");
            builder.OpenElement(357, "button");
            builder.AddAttribute(358, "type", "button");
            builder.AddAttribute(359, "class", "btn btn-secondary");
            builder.AddAttribute(360, "data-bs-dismiss", "modal");
            builder.AddAttribute(361, "title", Globals.Langu.Term("btn.closeThisWindow"));
            builder.AddAttribute(362, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddContent(363, Globals.Langu.Term("btn.close"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// This builds the delete confirmation dialog, with a large inline z-index so it sits above
        /// the rest of the page. The close icon and No toggle it away, while Yes runs DeleteGroup.
        /// </summary>
        private void RenderDeleteGroupPopup(RenderTreeBuilder builder)
        {
            builder.OpenElement(364, "div");
            builder.AddAttribute(365, "class", "modal fade show");
            builder.AddAttribute(366, "id", "deleteAccountModel");
            builder.AddAttribute(367, "tabindex", "-1");
            builder.AddAttribute(368, "aria-labelledby", "customModalLabel");
            builder.AddAttribute(369, "aria-hidden", "true");
            builder.AddAttribute(370, "style", "display: block; z-index:9999999;");
            builder.OpenElement(371, "div");
            builder.AddAttribute(372, "class", "modal-dialog modal-dialog-centered");
            builder.OpenElement(373, "div");
            builder.AddAttribute(374, "class", "modal-content");

            builder.OpenElement(375, "div");
            builder.AddAttribute(376, "class", "modal-header");
            builder.OpenElement(377, "h5");
            builder.AddAttribute(378, "class", "modal-title");
            builder.AddAttribute(379, "id", "exampleModalLabel");
            builder.AddContent(380, Globals.Langu.Term("modal.deleteGroup"));
            builder.CloseElement();
            builder.AddMarkupContent(381, " ");
            builder.OpenElement(382, "button");
            builder.AddAttribute(383, "type", "button");
            builder.AddAttribute(384, "class", "btn btn-transparent");
            builder.AddAttribute(385, "data-bs-dismiss", "modal");
            builder.AddAttribute(386, "aria-label", "Close");
            builder.AddAttribute(387, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDeleteGroupPopup));
            builder.AddMarkupContent(388, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(389, " ");

            builder.OpenElement(390, "div");
            builder.AddAttribute(391, "class", "modal-body");
            builder.OpenElement(392, "div");
            builder.AddAttribute(393, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(394, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\"> ");
            builder.OpenElement(395, "p");
            builder.AddAttribute(396, "class", "mb-0");
            builder.AddContent(397, Globals.Langu.Term("modal.askToDeleteGroup"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(398, " ");

            builder.OpenElement(399, "div");
            builder.AddAttribute(400, "class", "modal-footer");
            builder.OpenElement(401, "button");
            builder.AddAttribute(402, "type", "button");
            builder.AddAttribute(403, "class", "btn btn-secondary");
            builder.AddAttribute(404, "id", "close-modal");
            builder.AddAttribute(405, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDeleteGroupPopup));
            builder.AddContent(406, Globals.Langu.Term("btn.no"));
            builder.CloseElement();
            builder.AddMarkupContent(407, " ");
            builder.OpenElement(408, "button");
            builder.AddAttribute(409, "type", "button");
            builder.AddAttribute(410, "class", "btn btn-danger");
            // DeleteGroup acts on the group stored by BtnDeleteGroup and closes this dialog as its
            // first step.
            builder.AddAttribute(411, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteGroup));
            builder.AddContent(412, Globals.Langu.Term("btn.yes"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
