/*
 * Renders the app's left navigation menu and keeps track of which section is highlighted. Clicking
 * an item stores the target route in the shared Globals.ACTIVE_SIDEBAR_SECTION, navigates there,
 * and HideShow sets the one IsActive flag whose prefix matches before the component re-renders.
 * Location changes made elsewhere overwrite the stored section, and AppStateService change
 * notifications replay navigation to it, so the page and the highlight stay in step. Event
 * subscriptions are added in OnInitialized and removed in Dispose. The logo depends on the edition
 * code, and all labels and tooltips come from the Globals.Langu term lookup.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElvaLix.Services;
using VelrevanModels;

namespace ElvaLix.Views.Components
{
    public class Sidebar : ComponentBase, IDisposable
    {
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }
        [Inject]
        private AppStateService AppStateService { get; set; }
        [Inject]
        private DBManager Db { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Home starts highlighted, so the menu shows an active item before any navigation or
        /// location change has run HideShow.
        /// </summary>
        public bool IsActiveHome { get; set; } = true;
        public bool IsActiveOptimize { get; set; }
        public bool IsActiveTagFinder { get; set; }
        public bool IsActiveFavoriteTags { get; set; }
        public bool IsActiveHashtagFinder { get; set; }
        public bool IsActiveFavoriteHashtags { get; set; }
        public bool IsActiveDiscover { get; set; }
        public bool IsActiveThumbnail { get; set; }
        public bool IsActiveGenerate { get; set; }
        public bool IsActiveAnalyze { get; set; }
        public bool IsActiveFavoriteVideos { get; set; }
        public bool IsActiveFavoriteChannels { get; set; }
        public bool IsActiveUploads { get; set; }
        public bool IsActiveLanguages { get; set; } 
        public bool IsActiveSettings { get; set; }
        public bool IsActiveHelp { get; set; }
        public bool IsActivePrivacyPolicy { get; set; }
        public bool IsActiveExit { get; set; }
        protected override void OnInitialized()
        {
            // Subscribing here makes shared-state changes re-run SetActive. The handlers are
            // removed in Dispose.
            AppStateService.OnChange += RefreshComponent;
            Navigation.LocationChanged += LocationChanged;
        }

        /// <summary>
        /// A page reached some other way, such as the browser's back, becomes the stored section,
        /// so a later shared-state change keeps the user on it.
        /// </summary>
        void LocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            // ToBaseRelativePath strips the app's base URI, so a location of base + "discover" is
            // stored as "/discover". This is the same form Navigate stores.
            Globals.ACTIVE_SIDEBAR_SECTION = "/" + Navigation.ToBaseRelativePath(e.Location);
        }

        /// <summary>
        /// Only the free edition gets the popup on "/uploads". Execution then falls through, and
        /// the section is still stored and navigated to as for every other route.
        /// </summary>
        async void Navigate(string section)
        {
            if(section == "/uploads")
            {
                // ProdCode is compared with the lowercased enum name, so it has to be held in
                // lowercase for this branch to be taken.
                if( Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
                {
                    AppStateService.TogglePopup();
                }
            }

            Globals.ACTIVE_SIDEBAR_SECTION = section;
            await SetActive();
        }

        async Task SetActive()
        {
            // With forceLoad false the router changes page inside the running app without a
            // reload. That raises LocationChanged, which writes back the same section.
            Navigation.NavigateTo(Globals.ACTIVE_SIDEBAR_SECTION, forceLoad: false);
            
            HideShow(Globals.ACTIVE_SIDEBAR_SECTION);
            // StateHasChanged has to run on the renderer's dispatcher. Wrapping it in InvokeAsync
            // lets SetActive be reached from AppStateService notifications, which may not come
            // from that context.
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        void HideShow(string url)
        {
            // The leading slash is removed and each flag tests only a prefix. For example,
            // "/tagfinder/123" becomes "tagfinder/123", which sets only IsActiveTagFinder. An
            // empty url, or one matching no prefix, clears every flag.
            string section = url.TrimStart('/');

            IsActiveHome = (section.StartsWith("home")) ? true : false;
            IsActiveOptimize = (section.StartsWith("optimize")) ? true : false;
            IsActiveTagFinder = (section.StartsWith("tagfinder")) ? true : false;
            IsActiveFavoriteTags = (section.StartsWith("favoritetags")) ? true : false;
            IsActiveHashtagFinder = (section.StartsWith("hashtagfinder")) ? true : false;
            IsActiveFavoriteHashtags = (section.StartsWith("favoritehashtags")) ? true : false;
            IsActiveDiscover = (section.StartsWith("discover")) ? true : false;
            IsActiveThumbnail = (section.StartsWith("thumbnail")) ? true : false;
            IsActiveGenerate = (section.StartsWith("generate")) ? true : false;
            IsActiveAnalyze = (section.StartsWith("analyze")) ? true : false;
            IsActiveFavoriteVideos = (section.StartsWith("favoritevideos")) ? true : false;
            IsActiveFavoriteChannels = (section.StartsWith("favoritechannels")) ? true : false;
            IsActiveUploads = (section.StartsWith("uploads")) ? true : false;
            IsActiveLanguages = (section.StartsWith("languages")) ? true : false;
            IsActiveSettings = (section.StartsWith("settings")) ? true : false;
            IsActiveHelp = (section.StartsWith("help")) ? true : false;
            IsActivePrivacyPolicy = (section.StartsWith("privacypolicy")) ? true : false;
            IsActiveExit = (section.StartsWith("exit")) ? true : false;
        }
        /// <summary>
        /// This re-navigates to the stored section and re-renders whenever AppStateService raises
        /// OnChange. The section follows every location change, so that is the page on screen
        /// unless a caller has just set a new one.
        /// </summary>
        void RefreshComponent()
        {
            // SetActive is not awaited. Its NavigateTo and HideShow calls still run before it
            // returns, because an async method runs synchronously up to its first await, so the
            // flags are current when the extra render below is queued.
            SetActive();
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        public void Dispose()
        {
            // Both handlers are removed here, so a disposed sidebar is no longer called by the
            // shared state service or the navigation manager.
            AppStateService.OnChange -= RefreshComponent;
            Navigation.LocationChanged -= LocationChanged;
        }
        public async void OpenOptimize()
        {
             // Calls a page-side JavaScript function and changes no route. The Optimize item is
             // therefore highlighted only when the current route itself starts with "optimize".
             await JS.InvokeVoidAsync("openOptimize");
        }
        public void Exit()
        {
            // Closes the whole MAUI application rather than navigating. That is why the Exit flag
            // in HideShow is set only if some route starts with "exit".
            Microsoft.Maui.Controls.Application.Current.Quit();
        }   
        private void HandleMouseOver(string hoverText)
        {
            // The text is already translated by the caller. AppStateService receives display text,
            // not a language key.
            AppStateService.NotifyHoverChanged(hoverText);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed per call site so the renderer's diff can match
            // elements between renders. Nav items take the even numbers 10 to 42 as region starts,
            // and the whitespace text nodes between them take the odd ones.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-auto col-md-3 col-xl-2  px-0 bg-dark bg-right sidebar-con");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-column align-items-center align-items-sm-start text-white min-vh-100 position-sticky top-0");

            // The logo file name depends on the edition. ProdCode is compared with the lowercased
            // enum name, so it must be stored in lowercase to match. Any unlisted code falls back
            // to "velrevan6".
            string logo;
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJ6ELITE.ToString().ToLower())
            {
                logo = "velrevanelite";
            }
            else if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJ6PRO.ToString().ToLower())
            {
                logo = "velrevanpro";
            }
            else if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                logo = "velrevanfree";
            }
            else
            {
                logo = "velrevan6";
            }
            // The logo name is concatenated directly into raw markup, so it must stay one of the
            // fixed names chosen above.
            builder.AddMarkupContent(4, "<a href=\"https://product.example/sales\" class=\"pb-3 px-3 mt-2 mb-md-0 w-100 text-white text-decoration-none d-none d-sm-inline-block\"><img src=\"images/" + logo + ".png\" class=\"w-100\" alt=\"logo\"></a>");

            builder.OpenElement(5, "ul");
            builder.AddAttribute(6, "class", "nav nav-pills flex-column mb-sm-auto mb-0 align-items-center align-items-sm-start w-100");
            builder.AddAttribute(7, "id", "side-menu");

            RenderNavItem(builder, 10, "sidebar.home", IsActiveHome, () => Navigate("/home"), "sidebar.goToTheHomePage", "a1", "home", "sidebar.home", linkClass: "nav-link align-middle px-0");
            builder.AddMarkupContent(11, "\r\n            ");
            // The Optimize item passes hasHref false, so its anchor gets no href and only runs the
            // JavaScript call.
            RenderNavItem(builder, 12, "sidebar.toggleTheOptimizePanel", IsActiveOptimize, OpenOptimize, "sidebar.toggleTheOptimizePanel", "a2", "Optimize", "sidebar.optimize", hasHref: false);
            builder.AddMarkupContent(13, "\r\n            ");
            RenderNavItem(builder, 14, "sidebar.discoverVideosForKeyowrd", IsActiveDiscover, () => Navigate("/discover"), "sidebar.discoverVideosForKeyowrd", "a7", "Discover", "sidebar.discover");
            builder.AddMarkupContent(15, "\r\n            ");
            RenderNavItem(builder, 16, "sidebar.generate", IsActiveGenerate, () => Navigate("/generate"), "sidebar.generate", "a16", "Generate", "sidebar.generate");
            builder.AddMarkupContent(17, "\r\n            ");
            RenderNavItem(builder, 18, "sidebar.analyzeTheVideo", IsActiveAnalyze, () => Navigate("/analyze"), "sidebar.analyzeTheVideo", "a8", "Analyze", "sidebar.analyze");
            builder.AddMarkupContent(19, "\r\n            ");
            RenderNavItem(builder, 20, "sidebar.findSimilarTag", IsActiveTagFinder, () => Navigate("/tagfinder"), "sidebar.findSimilarTag", "a3", "Tag Finder", "sidebar.tagFinder");
            builder.AddMarkupContent(21, "\r\n            ");
            RenderNavItem(builder, 22, "sidebar.findSimilarHashtag", IsActiveHashtagFinder, () => Navigate("/hashtagfinder"), "sidebar.findSimilarHashtag", "a5", "Hashtag Finder", "sidebar.hashtagFinder");
            builder.AddMarkupContent(23, "\r\n            ");
            RenderNavItem(builder, 24, "sidebar.seeYourFavoriteTag", IsActiveFavoriteTags, () => Navigate("/favoritetags"), "sidebar.seeYourFavoriteTag", "a4", "Favorite Tags", "sidebar.favTag");
            builder.AddMarkupContent(25, "\r\n            ");
            RenderNavItem(builder, 26, "sidebar.seeYourFavoriteHashtag", IsActiveFavoriteHashtags, () => Navigate("/favoritehashtags"), "sidebar.seeYourFavoriteHashtag", "a6", "Favorite Hashtags", "sidebar.favHashtag");
            builder.AddMarkupContent(27, "\r\n            ");
            RenderNavItem(builder, 28, "sidebar.seeYourFavoriteVideos", IsActiveFavoriteVideos, () => Navigate("/favoritevideos"), "sidebar.seeYourFavoriteVideos", "a9", "Optimize", "sidebar.favVideo");
            builder.AddMarkupContent(29, "\r\n            ");
            RenderNavItem(builder, 30, "sidebar.seeYourFavoriteChannels", IsActiveFavoriteChannels, () => Navigate("/favoritechannels"), "sidebar.seeYourFavoriteChannels", "a10", "Optimize", "sidebar.favChannel");
            builder.AddMarkupContent(31, "\r\n            ");
            RenderNavItem(builder, 32, "sidebar.SeeYourUploads", IsActiveUploads, () => Navigate("/uploads"), "sidebar.SeeYourUploads", "a11", "Optimize", "sidebar.uploads");
            builder.AddMarkupContent(33, "\r\n            ");
            RenderNavItem(builder, 34, "sidebar.changeTheLanguage", IsActiveLanguages, () => Navigate("/languages"), "sidebar.changeAppLanguage", "b15", "Optimize", "sidebar.languages");
            builder.AddMarkupContent(35, "\r\n            ");
            RenderNavItem(builder, 36, "sidebar.settings", IsActiveSettings, () => Navigate("/settings"), "sidebar.settings", "a12", "Optimize", "sidebar.settings");
            builder.AddMarkupContent(37, "\r\n            ");
            RenderNavItem(builder, 38, "sidebar.help", IsActiveHelp, () => Navigate("/help"), "sidebar.seeTheTrainingVideos", "a13", "Optimize", "sidebar.help");
            builder.AddMarkupContent(39, "\r\n            ");
            RenderNavItem(builder, 40, "sidebar.privacyPolicy", IsActivePrivacyPolicy, () => Navigate("/privacypolicy"), "sidebar.seeThePrivacyPolicy", "a15", "Optimize", "sidebar.privacyPolicy");
            builder.AddMarkupContent(41, "\r\n            ");
            // Only Exit puts its click and hover handlers on the li itself, so a click anywhere in
            // the row quits the app. Every other item handles clicks on its anchor.
            RenderNavItem(builder, 42, "sidebar.exitTheProgram", IsActiveExit, Exit, "sidebar.exitTheProgram", "a14", "Optimize", "sidebar.exit", handlersOnItem: true);

            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n        ");
            builder.AddMarkupContent(44, "<div class=\"bottom-sidebar\"><a href=\"https://vendor.example/\"><img src=\"images/logoaboutus.png\" class=\"w-100\" alt=\"image\"></a></div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one li for a menu entry. titleKey gives the tooltip, hoverKey the text sent on
        /// mouse over, and labelKey the visible span text, each translated at render time. isActive
        /// adds the "active" class, and onClick runs through an EventCallback bound to this
        /// component.
        /// </summary>
        private void RenderNavItem(RenderTreeBuilder builder, int sequence, string titleKey, bool isActive, Action onClick, string hoverKey, string icon, string alt, string labelKey, string linkClass = "nav-link px-0 align-middle", bool hasHref = true, bool handlersOnItem = false)
        {
            // A region starts a fresh sequence scope. The inner numbers 0 to 13 can then repeat in
            // every call without clashing, and the diff tells items apart by the outer sequence
            // passed in.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "title", Globals.Langu.Term(titleKey));
            // Inactive items get the class "nav-item " with a trailing space, and active ones get
            // "nav-item active".
            builder.AddAttribute(2, "class", "nav-item " + (isActive ? "active" : ""));
            if (handlersOnItem)
            {
                // The item-level handlers use sequence 3 and 4, and the anchor-level ones use 8
                // and 9. Each attribute keeps a stable number whichever branch is taken.
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddAttribute(4, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(hoverKey))));
            }
            builder.OpenElement(5, "a");
            if (hasHref)
            {
                // An href of "#" makes the anchor focusable and styled as a link. The click itself
                // goes through the EventCallback, not the href.
                builder.AddAttribute(6, "href", "#");
            }
            builder.AddAttribute(7, "class", linkClass);
            if (!handlersOnItem)
            {
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddAttribute(9, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(hoverKey))));
            }
            // The icon and alt values are inserted into raw markup without encoding, unlike the
            // label below.
            builder.AddMarkupContent(10, "<img src=\"images/" + icon + ".png\" width=\"22\" alt=\"" + alt + "\"> ");
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "ms-1 d-none d-sm-inline font-size-18");
            // AddContent treats the translated label as text, so the renderer encodes it instead
            // of parsing it as markup.
            builder.AddContent(13, Globals.Langu.Term(labelKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
