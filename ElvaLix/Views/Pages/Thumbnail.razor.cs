/*
 * Renders a routed page where the user types a thumbnail description and presses Create to reveal
 * a result panel. The render tree is built by hand: a header with a sidebar toggle, then a
 * textarea bound two-way to ThumbnailDescription, and a Create button. Once ShowGeneratedThumbnail
 * is true, a fixed markup block follows with a static image and a Download button. Create_Click
 * sets that flag, and the re-render Blazor runs after the event handler makes the panel appear.
 */
using System.Net.Http;
using System.Threading.Tasks;
using ElvaLix.Services;
using VelrevanModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ElvaLix.Views.Pages
{
    [Route("/thumbnail")]
    public class Thumbnail : LayoutComponentBase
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
        /// Holds the textarea text. The binder writes it on the textarea's change event, so it lags
        /// behind typing until the field loses focus.
        /// </summary>
        private string ThumbnailDescription = string.Empty;
        /// <summary>
        /// Controls whether the result panel renders. Once set, nothing in this class sets it back
        /// to false, so clearing the text afterwards leaves the panel visible.
        /// </summary>
        private bool ShowGeneratedThumbnail = false;
        /// <summary>
        /// Empty text leaves the flag as it was, so pressing Create with an empty box before any
        /// non-empty press shows nothing.
        /// </summary>
        private void Create_Click()
        {
            if (!string.IsNullOrEmpty(ThumbnailDescription))
                ShowGeneratedThumbnail = true;
        }

        /// <summary>
        /// Calls a global JavaScript function named toggleSidebar on the page; if it is absent, the
        /// interop call throws a JSException.
        /// </summary>
        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        /// <summary>
        /// Sequence numbers are hard-coded constants so Blazor's diff can match elements across
        /// renders; reordering or reusing them inside this method would break that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page header
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "main-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");

            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "title", "Collapse and Expand");
            builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
            // Markup content is inserted verbatim as HTML, so these strings must be well-formed
            // and must not carry user text.
            builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
            builder.CloseElement();

            builder.AddMarkupContent(9, "<img src=\"images/thumbnail.png\" width=\"40\" alt=\"image\">");
            builder.AddMarkupContent(10, "<div><h4 class=\"mb-0\">Thumbnail</h4>\n<span class=\"sub-title\">Generate your Thumbnail</span></div>");
            builder.CloseElement();
            builder.CloseElement();

            // Main area
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "container-fluid position-relative");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(15, "id", "main-area");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row main-con-row");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-md-12");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "left-content-sec py-3 mb-4 px-3");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "mb-3 gap-2");
            builder.AddMarkupContent(24, "<div class=\"label-sec mb-1\"><label for=\"type-keyword\" class=\"text-white text-nowrap options-title\">Describe what's in your YouTube Thumbnail</label></div>");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "flex-grow-1");
            builder.OpenElement(27, "textarea");
            builder.AddAttribute(28, "name", "");
            builder.AddAttribute(29, "class", "form-control thumbnail-txt");
            builder.AddAttribute(30, "rows", "4");
            // These three calls are the expanded form of a two-way bind. The value attribute
            // writes the formatted field, and the binder on onchange parses the input back into
            // ThumbnailDescription. SetUpdatesAttributeName tells the renderer that the browser
            // changes value itself, so the DOM value is not treated as stale.
            builder.AddAttribute(31, "value", BindConverter.FormatValue(ThumbnailDescription));
            builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, value => ThumbnailDescription = value, ThumbnailDescription));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "text-end mt-2");
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "btn btn-custom ms-auto");
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Create_Click));
            builder.AddContent(38, "Create");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Checked on every render; the block stays out of the tree until Create has been
            // pressed with non-empty text.
            if (ShowGeneratedThumbnail)
            {
                builder.AddMarkupContent(39,
                    "<div class=\"generator-details-title position-relative\">" +
                    "<div class=\"d-flex align-items-start gap-2\"><h5>Thumbnail</h5></div>" +
                    "<div class=\"d-lg-flex gap-3\"><img src=\"images/temp-deletable/3776732.png\" class=\"img-fluid\" alt=\"Thumbnail image\"></div>" +
                    "<button class=\"btn btn-custom btn-download\"><span>Download</span></button></div>");
            }

            // These five closes match the five divs opened from sequence 11 onward; the header was
            // already closed above.
            builder.CloseElement(); // left-content-sec
            builder.CloseElement(); // col-md-12
            builder.CloseElement(); // main-con-row
            builder.CloseElement(); // main-area
            builder.CloseElement(); // container-fluid
        }
    }
}
