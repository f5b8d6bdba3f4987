/*
 * Shows a table of uploaded-video results loaded from the database. The user can select a row,
 * open a video on its platform, and clear the whole report through a confirmation modal.
 * OnInitialized fills UploadedVideos once from Db.UploadVideoMgr, and BuildRenderTree turns each
 * entry into a row through RenderVideoRow, choosing the platform from whichever channel id is set.
 * SelectedVideoId and IsDeleteReportBtnClicked are the state shared between handlers and
 * rendering. A row click sets the id, the Delete Report button opens the modal only when an id is
 * set, and the modal's buttons either clear the report or close it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ElvaLix.Services;
using VelrevanModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using static VelrevanModels.ChannelPageModel;
using static VelrevanModels.UploadVideoModel;
using System.Net.Http;
namespace ElvaLix.Views.Pages
{
    [Route("/uploads")]
    public class Upload : ComponentBase
    {
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }
        [Inject]
        private AppStateService AppStateService { get; set; }

        [Inject]
        private DBManager Db { get; set; } = null!;

        [Inject]
        private IJSRuntime JS { get; set; } = null!;

        [Inject]
        private HttpClient _httpClient { get; set; } = null!;
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;        
        /// <summary>
        /// Runs once before the first render, so the table is filled synchronously from the
        /// database before it is drawn. Later changes in the store are not picked up unless the
        /// list is reloaded.
        /// </summary>
        protected override void OnInitialized()
        {
            GetUploadedVideos();
        }
        /// <summary>
        /// True while the confirmation modal should render; BuildRenderTree appends the modal only
        /// when it is set.
        /// </summary>
        private bool IsDeleteReportBtnClicked;
        /// <summary>
        /// Zero is what ToggleDeleteVideoPopup treats as no selection.
        /// </summary>
        private int SelectedVideoId = 0;
        private List<UploadedVideo> UploadedVideos = new List<UploadedVideo>();
        /// <summary>
        /// Base addresses that RenderVideoRow prefixes to the platform's video id to build the link
        /// opened by the See Video icon.
        /// </summary>
        private string YouTubeURL = "https://www.youtube.com/watch?v=";
        private string VimdeoURL = "https://vimeo.com/";
        private string DailymotionURL = "http://www.dailymotion.com/video/";
        /// <summary>
        /// Only records the id. The highlight comes from the re-render after the click handler,
        /// where each row compares its id with SelectedVideoId.
        /// </summary>
        private void SelectVideo(UploadedVideo video)
        {
            SelectedVideoId = video.Id;
        }
        private void GetUploadedVideos()
        {
            UploadedVideos = Db.UploadVideoMgr.GetUploadVideos();
        }
        private async Task SeeVideo(string url)
        {
            await JS.InvokeVoidAsync("openUrl", url);
        }
        /// <summary>
        /// Does nothing until a row has been selected; otherwise it flips the modal flag, so a
        /// second press while the modal is open would close it.
        /// </summary>
        private async Task ToggleDeleteVideoPopup()
        {
            if (SelectedVideoId != 0)
                IsDeleteReportBtnClicked = !IsDeleteReportBtnClicked;
        }
        /// <summary>
        /// Clears the stored report first, then empties the in-memory list so the table falls back
        /// to the no-uploads row without reloading. Because the modal renders only while the flag
        /// is true, the toggle here closes it. The toast passes two localized terms and a success
        /// level to a page-level addToast function.
        /// </summary>
        private async Task YesDelete_Click()
        {
            Db.UploadVideoMgr.ClearReport();
            UploadedVideos.Clear();
            IsDeleteReportBtnClicked = !IsDeleteReportBtnClicked;
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.deleted"), Globals.Langu.Term("alert.reportCleared"), "success");            
        }
        /// <summary>
        /// Sets the flag to false outright instead of toggling, so both the header close button and
        /// the No button close the modal.
        /// </summary>
        private void NoDelete_Click()
        {
            IsDeleteReportBtnClicked = false;
        }
        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }
        /// <summary>
        /// Passes the hover text to AppStateService so its listeners can show the description.
        /// </summary>
        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        /// <summary>
        /// Sequence constants here run from 0 to 54. The helpers wrap their output in regions
        /// opened at 33, 35 to 37, and 54, which gives each helper its own numbering from 0 without
        /// clashing with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page header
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

            builder.AddMarkupContent(9, "<img src=\"images/Tag-finder1.png\" width=\"40\" alt=\"image\">");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("upload.upload"));
            builder.CloseElement();
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "sub-title");
            builder.AddContent(16, Globals.Langu.Term("upload.uploadHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Main area
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "container-fluid position-relative");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(21, "id", "main-area");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row main-con-row");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "mt-1");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "table-responsive mt-2 table-con");
            builder.OpenElement(28, "table");
            builder.AddAttribute(29, "class", "table upload-table");

            builder.OpenElement(30, "thead");
            builder.OpenElement(31, "tr");
            builder.AddAttribute(32, "class", "upload-table-head-tr");
            // Every heading cell uses sequence 33, each inside its own region, so the five cells
            // render as sibling regions in the order of this array.
            foreach (var termKey in new[] { "upload.account", "upload.title", "upload.completedOn", "upload.result", "upload.seeVideo" })
            {
                RenderHeadingCell(builder, 33, termKey);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "tbody");
            // The not-found row appears only when the list is empty. When entries exist but all
            // are skipped below, the body renders with no rows at all.
            if (UploadedVideos.Count > 0)
            {
                foreach (var video in UploadedVideos)
                {
                    string completedOn = string.Empty;
                    if (!string.IsNullOrEmpty(video.CompletedOn))
                    {
                        // ParseExact requires the stored text to match day-month-year with a
                        // 24-hour time exactly, and throws FormatException otherwise, which
                        // propagates out of the render. The output spells the month in full and
                        // drops the day's leading zero. Invariant culture keeps month names from
                        // following the user's locale.
                        completedOn = DateTime.ParseExact(video.CompletedOn, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)
                            .ToString("d MMMM, yyyy, HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    // Entries without a completion time are left out of the table.
                    if (string.IsNullOrEmpty(completedOn))
                        continue;

                    // The platform is the first non-empty channel id in the order YouTube, Vimeo,
                    // Dailymotion; an entry with none of them produces no row. Each branch passes
                    // its own region sequence plus the platform's icon, video id and base URL.
                    if (!string.IsNullOrEmpty(video.YouTubeId))
                        RenderVideoRow(builder, 35, video, completedOn, video.YouTubeId, "images/youtube2.png", video.YTVideoId, YouTubeURL);
                    else if (!string.IsNullOrEmpty(video.VimeoId))
                        RenderVideoRow(builder, 36, video, completedOn, video.VimeoId, "images/vimeo2.png", video.VMVideoId, VimdeoURL);
                    else if (!string.IsNullOrEmpty(video.DailyMotionId))
                        RenderVideoRow(builder, 37, video, completedOn, video.DailyMotionId, "images/dailymotion2.png", video.DMVideoId, DailymotionURL);
                }
            }
            else
            {
                builder.OpenElement(38, "tr");
                builder.OpenElement(39, "td");
                builder.AddAttribute(40, "colspan", "5");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "not-found-strip");
                builder.OpenElement(43, "h5");
                builder.AddAttribute(44, "class", "not-found-text text-white mb-0");
                builder.AddContent(45, Globals.Langu.Term("upload.noUploadsCurrently"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement(); // tbody
            builder.CloseElement(); // table
            builder.CloseElement(); // table-responsive

            // The Delete Report button renders whatever the list holds; its handler decides
            // whether the modal opens.
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "d-flex gap-2 justify-content-end mt-2");
            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "class", "btn btn-custom");
            builder.AddAttribute(50, "title", Globals.Langu.Term("btn.deleteReport"));
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDeleteVideoPopup));
            builder.AddAttribute(52, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("upload.clickToDeleteReport"))));
            builder.AddContent(53, Globals.Langu.Term("btn.deleteReport"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement(); // mt-1
            builder.CloseElement(); // main-con-row
            builder.CloseElement(); // main-area
            builder.CloseElement(); // container-fluid

            // Rendered after the main container closes, as a sibling, so it can overlay the page.
            if (IsDeleteReportBtnClicked)
            {
                RenderDeleteModal(builder);
            }
        }

        /// <summary>
        /// Wraps the cell in a region so the inner sequence numbers 0 to 4 stay local to this call
        /// and the caller reserves only one number.
        /// </summary>
        private void RenderHeadingCell(RenderTreeBuilder builder, int sequence, string termKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "scope", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "upload-table-heading");
            builder.AddContent(4, Globals.Langu.Term(termKey));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderVideoRow(RenderTreeBuilder builder, int sequence, UploadedVideo video, string completedOn,
            string channelId, string platformIcon, string platformVideoId, string baseUrl)
        {
            // A channel that is not found yields an empty title instead of an exception, through
            // the null-conditional and the fallback.
            string channelTitle = Db.ChannelPageMgr.GetChannel(channelId)?.Title ?? string.Empty;
            // The literal "Failed" in the platform video id marks a failed upload. It switches the
            // Result cell to the cross icon with the entry's ErrorName as tooltip; otherwise the
            // cell shows the check icon with a localized success text.
            bool failed = platformVideoId == "Failed";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            // The lambda captures this row's video, so clicking the row selects exactly that
            // entry.
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectVideo(video)));
            // The row highlight depends on comparing against SelectedVideoId at render time.
            builder.AddAttribute(2, "class", video.Id == SelectedVideoId ? "upload-table-selected" : "");

            // Account
            builder.OpenElement(3, "td");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "text-center");
            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "src", platformIcon);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "text-center");
            builder.AddContent(10, channelTitle);
            builder.CloseElement();
            builder.CloseElement();

            // Title
            builder.OpenElement(11, "td");
            builder.AddContent(12, video.Title);
            builder.CloseElement();

            // Completed on
            builder.OpenElement(13, "td");
            builder.AddContent(14, completedOn);
            builder.CloseElement();

            // Result
            builder.OpenElement(15, "td");
            builder.AddAttribute(16, "title", failed ? video.ErrorName : Globals.Langu.Term("upload.videoUploadedSuccessfully"));
            builder.OpenElement(17, "img");
            builder.AddAttribute(18, "src", failed ? "images/cross.png" : "images/checked.png");
            builder.AddAttribute(19, "width", "25");
            builder.AddAttribute(20, "alt", "image");
            builder.CloseElement();
            builder.CloseElement();

            // See video
            builder.OpenElement(21, "td");
            builder.OpenElement(22, "img");
            builder.AddAttribute(23, "src", "images/open-link.png");
            builder.AddAttribute(24, "width", "25");
            builder.AddAttribute(25, "alt", "image");
            // Joins the base URL passed in with the platform video id and hands the result to a
            // page-level openUrl function.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SeeVideo(baseUrl + platformVideoId)));
            builder.AddAttribute(27, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("upload.clickToViewVideo"))));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement(); // tr
            builder.CloseRegion();
        }

        /// <summary>
        /// Opened at region 54, so its numbering starts again at 0. The dialog is made visible with
        /// the show classes, an inline display: block and a very high z-index, not through
        /// Bootstrap's script. It therefore appears and disappears purely by being in or out of the
        /// render tree.
        /// </summary>
        private void RenderDeleteModal(RenderTreeBuilder builder)
        {
            builder.OpenRegion(54);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade show");
            builder.AddAttribute(2, "id", "deleteModal");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "customModalLabel");
            builder.AddAttribute(5, "aria-hidden", "true");
            builder.AddAttribute(6, "style", "display: block; z-index:9999999;");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "modal-dialog modal-dialog-centered");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "modal-content");

            // Header
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "modal-header");
            builder.OpenElement(13, "h5");
            builder.AddAttribute(14, "class", "modal-title");
            builder.AddAttribute(15, "id", "exampleModalLabel");
            builder.AddContent(16, Globals.Langu.Term("btn.clearAll"));
            builder.CloseElement();
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "type", "button");
            builder.AddAttribute(19, "class", "btn btn-transparent");
            builder.AddAttribute(20, "data-bs-dismiss", "modal");
            builder.AddAttribute(21, "aria-label", "Close");
            // Closing goes through NoDelete_Click so the flag is reset; without that, the modal
            // would reappear on the next render.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoDelete_Click));
            builder.AddMarkupContent(23, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement();

            // Body
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "modal-body");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(28, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\">\n");
            builder.OpenElement(29, "p");
            builder.AddAttribute(30, "class", "mb-0");
            builder.AddContent(31, Globals.Langu.Term("modal.doYouWantToClearReport"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Footer
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "modal-footer");
            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "type", "button");
            builder.AddAttribute(36, "class", "btn btn-secondary");
            builder.AddAttribute(37, "id", "close-modal");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoDelete_Click));
            builder.AddContent(39, Globals.Langu.Term("btn.no"));
            builder.CloseElement();
            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "type", "button");
            builder.AddAttribute(42, "class", "btn btn-danger");
            // The only path in this component that clears the stored report.
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, YesDelete_Click));
            builder.AddContent(44, Globals.Langu.Term("btn.yes"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement(); // modal-content
            builder.CloseElement(); // modal-dialog
            builder.CloseElement(); // modal
            builder.CloseRegion();
        }
    }
}
