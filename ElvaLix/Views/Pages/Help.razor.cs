/*
 * Builds the help page as a hand-written Blazor render tree instead of Razor markup.
 * BuildRenderTree emits the page header, then wraps the support section and a grid of training
 * videos in nested layout divs. Each helper opens its own render-tree region, so its sequence
 * numbers can start at 0 without colliding with those of the caller or of sibling helpers. All
 * visible text comes from Globals.Langu.Term lookups made during rendering, so a re-render shows
 * the currently selected language.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElvaLix.Services;
using VelrevanModels;
using System.Net.Http.Json;

namespace ElvaLix.Views.Pages
{
    /// <summary>
    /// Reachable at the /help path; the page has no parameters and no lifecycle overrides, so its
    /// output depends only on the translation lookups made while rendering.
    /// </summary>
    [Route("/help")]
    public class Help : ComponentBase
    {
        /// <summary>
        /// Value for each video iframe's allow attribute: a semicolon-separated list of browser
        /// features the embedded player may use.
        /// </summary>
        private const string VideoAllow = "accelerometer; autoplay; clipboard-write; encrypted-media; gyroscope; picture-in-picture; web-share";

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
        /// Runs from the header toggle button and calls a JavaScript function named toggleSidebar
        /// that the page's scripts must define; if it is missing, the returned task faults with a
        /// JSException.
        /// </summary>
        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        /// <summary>
        /// Passes the hover text to the shared app state service, which lets other components react
        /// to what the pointer is over.
        /// </summary>
        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// Opens five nested layout divs, lets the two section helpers write inside the innermost
        /// one, then closes exactly five elements; adding or removing a wrapper means changing both
        /// counts together.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderHeader(builder);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "container-fluid position-relative");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(14, "id", "main-area");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row main-con-row");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-md-12");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "py-3");

            RenderSupportSection(builder);
            RenderTrainingVideos(builder);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Region 0 gives the header its own sequence scope, which is why its first element can
            // also use sequence 0.
            builder.OpenRegion(0);
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "main-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");

            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
            builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
            // Creating the callback with this as receiver lets ComponentBase re-render the page
            // after the JavaScript call finishes.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
            // Markup content is inserted as raw, static HTML, so this image is never diffed
            // attribute by attribute.
            builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
            builder.CloseElement();

            builder.AddMarkupContent(9, "<img src=\"images/help1.png\" width=\"40\" alt=\"image\">");

            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("help.help"));
            builder.CloseElement();
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "sub-title");
            builder.AddContent(16, Globals.Langu.Term("help.helpHeading"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSupportSection(RenderTreeBuilder builder)
        {
            // Region 1 scopes this section's sequence numbers, which restart at 0 inside it.
            builder.OpenRegion(1);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "terms-sec h-auto");
            builder.AddMarkupContent(2, "<img src=\"images/velrevan6.png\" width=\"350\" alt=\"image\">");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "term-text");
            builder.AddContent(5, Globals.Langu.Term("help.descriptionTxtBlock"));
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-5 terms-con");
            builder.OpenElement(8, "h4");
            builder.AddAttribute(9, "class", "text-heading text-white mb-3");
            builder.AddContent(10, Globals.Langu.Term("help.needAssistanceOrHaveAnyQues"));
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "options-title");
            // The lambda looks up the hover text when the event fires, not at render time, so it
            // follows the language that is current at that moment.
            builder.AddAttribute(13, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("help.clickValteviaSupport"))));
            builder.AddMarkupContent(14, "<img src=\"images/Support-icon.png\" width=\"40\" alt=\"image\" class=\"me-2\">");
            builder.OpenElement(15, "a");
            builder.AddAttribute(16, "href", "https://vendor-support.example/support/");
            // Opens the support page in a new browser tab so the help page stays open.
            builder.AddAttribute(17, "target", "_blank");
            builder.AddAttribute(18, "class", "btn-click-link");
            builder.AddContent(19, Globals.Langu.Term("btn.clickHere"));
            builder.CloseElement();
            // Keeps a visible space between the link text and the sentence that follows it.
            builder.AddMarkupContent(20, " ");
            builder.AddContent(21, Globals.Langu.Term("help.toConnectWithValteviaSupport"));
            builder.CloseElement();
            builder.CloseElement();

            // This block closes after the terms-con container, so it sits directly inside the
            // terms-sec div as a sibling of that container.
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "term-text options-title");
            builder.AddContent(24, Globals.Langu.Term("help.supportTxtBlock"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderTrainingVideos(RenderTreeBuilder builder)
        {
            // Region 2 scopes the video grid; each column call below is given a distinct literal
            // sequence (9, 10, 13, 14, 17, 18) so that the diff treats each call site as a
            // different frame.
            builder.OpenRegion(2);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-4 help-sec container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            // The heading block shares the first row with the first two video columns instead of
            // having a row of its own.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "terms-con mb-3 ps-0");
            builder.OpenElement(6, "h4");
            builder.AddAttribute(7, "class", "text-heading text-white");
            builder.AddContent(8, Globals.Langu.Term("help.peldaRaTrainingVideos"));
            builder.CloseElement();
            builder.CloseElement();
            // Left columns use ps-0 and right columns pe-0, removing the outer padding so each
            // pair lines up with the container edges.
            RenderVideoColumn(builder, 9, "col-md-6 ps-0", "https://www.youtube.com/embed/vV6SWX7Xb28?si=_PNB3cabpsYCGY0Q", "help.videoOptimizationAiGenerater");
            RenderVideoColumn(builder, 10, "col-md-6 pe-0", "https://www.youtube.com/embed/gG1lccCsi4o?si=jiLBnmBEt9whpOdb", "help.howToAnalyzeVideo");
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            RenderVideoColumn(builder, 13, "col-md-6 ps-0", "https://www.youtube.com/embed/JmBxWQFFb3g?si=ry7Rv_aToBNT3TNv", "help.tagsFinderFavoriteTags");
            RenderVideoColumn(builder, 14, "col-md-6 pe-0", "https://www.youtube.com/embed/Teffv-8lXOY?si=XsJEhHGBjNjyFCTB", "help.hashtagFinderFavoriteHashtag");
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row");
            RenderVideoColumn(builder, 17, "col-md-6 ps-0", "https://www.youtube.com/embed/wwBEl7ET1fI?si=BhMzQs3y8HlFfs8d", "help.favoriteVideosChannel");
            RenderVideoColumn(builder, 18, "col-md-6 pe-0", "https://www.youtube.com/embed/aDd2M8ys_CE?si=fRwpxNlETsXTR_0O", "help.languageSettings");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one video in a column: the column holds a video-con-sec block, which contains the
        /// three-level nested iframe wrapper and, after it, an h5 title translated from titleKey.
        /// </summary>
        private void RenderVideoColumn(RenderTreeBuilder builder, int sequence, string columnClass, string videoUrl, string titleKey)
        {
            // The caller's sequence opens the region, and all frames inside start again at 0, so
            // one helper can be used for every column.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "position-relative video-con-sec");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "videobox");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "responsive-video");
            builder.OpenElement(8, "iframe");
            // 560 by 315 is a 16:9 ratio (560 / 315 ≈ 1.78); the responsive-video wrapper class
            // can still rescale the frame through CSS.
            builder.AddAttribute(9, "width", "560");
            builder.AddAttribute(10, "height", "315");
            builder.AddAttribute(11, "src", videoUrl);
            builder.AddAttribute(12, "title", Globals.Langu.Term("help.youTubeVideoPlayer"));
            builder.AddAttribute(13, "frameborder", "0");
            builder.AddAttribute(14, "allow", VideoAllow);
            // Sends only the page's origin, not its full path, as the referrer when the embedded
            // player loads from another origin.
            builder.AddAttribute(15, "referrerpolicy", "strict-origin-when-cross-origin");
            // The two-argument overload adds a boolean attribute with the value true, which
            // renders as a bare allowfullscreen attribute.
            builder.AddAttribute(16, "allowfullscreen");
            // These three closes end the iframe, responsive-video and videobox elements, so the h5
            // that follows is placed inside video-con-sec below the video.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(17, "h5");
            builder.AddAttribute(18, "class", "text-white fw-500 video-title");
            builder.AddContent(19, Globals.Langu.Term(titleKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
