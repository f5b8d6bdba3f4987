using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Diagnostics;
using System.Text.Json;
using ElvaLix.Services;
using VelrevanModels;
using Process = System.Diagnostics.Process;
namespace ElvaLix.Views.Pages
{


    [Route("/languages")]
    public class Language : ComponentBase
    {
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }

        [Inject]
        private AppStateService AppStateService { get; set; } = default!;


        [Inject]
        private DBManager Db { get; set; } = default!;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]

        private HttpClient _httpClient { get; set; } = default!;

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;
        private string Lang = "en";
        private bool IsChangeLanguageClicked = false;

        protected override Task OnInitializedAsync()
        {
            Lang = Globals.AppLanguage;
            return base.OnInitializedAsync();
        }
        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }
        private void ChangeLanguage()
        {
            Globals.AppLanguage = Lang;
            IsChangeLanguageClicked = true;
            StateHasChanged();
        }

        private async Task YesBtn_Click()
        {
            IsChangeLanguageClicked = false;
            var path = Process.GetCurrentProcess().MainModule.FileName;
            Process.Start(path);
            Microsoft.Maui.Controls.Application.Current.Quit();
        }
        private void NoBtn_Click()
        {
            IsChangeLanguageClicked = false;
        }

        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        private bool IsMacCatalyst()
        {
#if MACCATALYST
            return true;
#else
            return false;
#endif
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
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
            builder.AddMarkupContent(9, "\r\n        <img src=\"images/languages.png\" width=\"40\" alt=\"image\">\r\n        ");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("language.language"));
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n            ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "sub-title");
            builder.AddContent(17, Globals.Langu.Term("language.languageHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "container-fluid position-relative");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(23, "id", "main-area");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row main-con-row");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md-12");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "py-3");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "left-content-sec");

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "d-lg-flex   mb-3 ");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "label-sec");
            builder.OpenElement(36, "label");
            builder.AddAttribute(37, "for", "type-keyword");
            builder.AddAttribute(38, "class", "text-white options-title");
            builder.AddContent(39, Globals.Langu.Term("language.selectLanguage"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n                            ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "text-area-sec");
            RenderLanguageOption(builder, 43, "en", "English");
            builder.AddMarkupContent(48, "\r\n                                ");
            RenderLanguageOption(builder, 49, "fr", "French");
            builder.AddMarkupContent(54, "\r\n                                ");
            RenderLanguageOption(builder, 55, "de", "German");
            builder.AddMarkupContent(60, "\r\n                                ");
            RenderLanguageOption(builder, 61, "es", "Spanish");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n                        ");

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "d-lg-flex align-items-center   mb-3");
            builder.AddMarkupContent(69, "<div class=\"label-sec d-lg-block d-none\"><label for=\"no-video\" class=\"text-white text-nowrap\"></label></div>\r\n                            ");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "d-flex gap-3");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "text-lg-start text-center");
            builder.OpenElement(74, "button");
            builder.AddAttribute(75, "class", "btn btn-custom");
            builder.AddAttribute(76, "title", Globals.Langu.Term("btn.saveTheChanges"));
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeLanguage));
            builder.AddAttribute(78, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("language.clickToSave"))));
            builder.AddContent(79, Globals.Langu.Term("btn.save"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (IsChangeLanguageClicked)
            {
                if (IsMacCatalyst())
                {
                    RenderRestartModal(builder, 80, "-mac");
                }
                else
                {
                    RenderRestartModal(builder, 134, "");
                }
            }
        }

        private void RenderLanguageOption(RenderTreeBuilder builder, int seq, string code, string name)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "class", "form-control mb-1 " + (Lang == code ? "active-lan" : ""));
            builder.AddAttribute(seq + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Lang = code; }));
            builder.AddAttribute(seq + 3, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("language.chooseAppLanguage"))));
            builder.AddContent(seq + 4, name);
            builder.CloseElement();
        }

        private void RenderRestartModal(RenderTreeBuilder builder, int seq, string keySuffix)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "class", "modal fade show");
            builder.AddAttribute(seq + 2, "id", "deleteModal");
            builder.AddAttribute(seq + 3, "tabindex", "-1");
            builder.AddAttribute(seq + 4, "aria-labelledby", "customModalLabel");
            builder.AddAttribute(seq + 5, "aria-hidden", "true");
            builder.AddAttribute(seq + 6, "style", "display: block; z-index:9999999;");
            builder.OpenElement(seq + 7, "div");
            builder.AddAttribute(seq + 8, "class", "modal-dialog modal-dialog-centered");
            builder.OpenElement(seq + 9, "div");
            builder.AddAttribute(seq + 10, "class", "modal-content");

            builder.OpenElement(seq + 11, "div");
            builder.AddAttribute(seq + 12, "class", "modal-header");
            builder.OpenElement(seq + 13, "h5");
            builder.AddAttribute(seq + 14, "class", "modal-title");
            builder.AddAttribute(seq + 15, "id", "exampleModalLabel");
            builder.AddContent(seq + 16, Globals.Langu.Term("modal.restartRequired"));
            builder.CloseElement();
            builder.AddMarkupContent(seq + 17, "\r\n                        ");
            builder.OpenElement(seq + 18, "button");
            builder.AddAttribute(seq + 19, "type", "button");
            builder.AddAttribute(seq + 20, "class", "btn btn-transparent");
            builder.AddAttribute(seq + 21, "data-bs-dismiss", "modal");
            builder.AddAttribute(seq + 22, "aria-label", "Close");
            builder.AddAttribute(seq + 23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoBtn_Click));
            builder.AddAttribute(seq + 24, "title", Globals.Langu.Term("btn.close"));
            builder.AddMarkupContent(seq + 25, "<img src=\"images/close.png\" width=\"20\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(seq + 26, "\r\n                    ");

            builder.OpenElement(seq + 27, "div");
            builder.AddAttribute(seq + 28, "class", "modal-body");
            builder.OpenElement(seq + 29, "div");
            builder.AddAttribute(seq + 30, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(seq + 31, "<img src=\"images/question-mark.png\" width=\"50\" class=\"top-0\" alt=\"image\">\r\n                            ");
            builder.OpenElement(seq + 32, "p");
            builder.AddAttribute(seq + 33, "class", "mb-0");
            builder.AddContent(seq + 34, Globals.Langu.Term("modal.msgPeldaRaNeedsRestarted" + keySuffix));
            builder.AddMarkupContent(seq + 35, "\r\n                                <br>\r\n                                ");
            builder.AddContent(seq + 36, Globals.Langu.Term("modal.wouldYouLikeToRestartNow" + keySuffix));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(seq + 37, "\r\n                    ");

            builder.OpenElement(seq + 38, "div");
            builder.AddAttribute(seq + 39, "class", "modal-footer");
            builder.OpenElement(seq + 40, "button");
            builder.AddAttribute(seq + 41, "type", "button");
            builder.AddAttribute(seq + 42, "class", "btn btn-secondary");
            builder.AddAttribute(seq + 43, "id", "close-modal");
            builder.AddAttribute(seq + 44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoBtn_Click));
            builder.AddAttribute(seq + 45, "title", Globals.Langu.Term("btn.no"));
            builder.AddContent(seq + 46, Globals.Langu.Term("btn.no"));
            builder.CloseElement();
            builder.AddMarkupContent(seq + 47, "\r\n                        ");
            builder.OpenElement(seq + 48, "button");
            builder.AddAttribute(seq + 49, "type", "button");
            builder.AddAttribute(seq + 50, "class", "btn btn-danger");
            builder.AddAttribute(seq + 51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, YesBtn_Click));
            builder.AddAttribute(seq + 52, "title", Globals.Langu.Term("btn.yes"));
            builder.AddContent(seq + 53, Globals.Langu.Term("btn.yes"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }



    [Route("/privacypolicy")]
    public class PrivacyPolicy : ComponentBase
    {
        [Inject]
        private OptimizeDataBindService OptimizeDataBindService { get; set; }

        [Inject]
        private AppStateService AppStateService { get; set; } = default!;


        [Inject]
        private DBManager Db { get; set; } = default!;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]

        private HttpClient _httpClient { get; set; } = default!;

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        private async Task ToggleSidebar()
        {
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        private void HandleMouseOver(string hoverText)
        {
            AppStateService.NotifyHoverChanged(hoverText);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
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
            builder.AddMarkupContent(9, "\r\n        <img src=\"images/privacyPolicy1.png\" width=\"40\" alt=\"image\">\r\n        ");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("privacy.privacy"));
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n            ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "sub-title");
            builder.AddContent(17, Globals.Langu.Term("privacy.privacyHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n\r\n");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "container-fluid position-relative");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row d-flex flex-row-1 mt-0");
            builder.AddAttribute(23, "id", "main-area");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row main-con-row");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md-12");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "py-3");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "terms-sec");
            builder.AddMarkupContent(32, "<img src=\"images/velrevan6.png\" width=\"350\" alt=\"image\">\r\n                        ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "term-text");
            builder.AddContent(35, Globals.Langu.Term("privacy.txtPrivacy"));
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n                        ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "mt-5 terms-con");
            builder.OpenElement(39, "h4");
            builder.AddAttribute(40, "class", "text-heading text-white");
            builder.AddContent(41, Globals.Langu.Term("privacy.lblTeknikTOS"));
            builder.AddContent(42, "-");
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n                            ");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "options-title");
            builder.OpenElement(46, "a");
            builder.AddAttribute(47, "href", "https://vendor.example/privacy");
            builder.AddAttribute(48, "target", "_blank");
            builder.AddAttribute(49, "class", "btn btn-term");
            builder.AddAttribute(50, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("privacy.clickValtevia"))));
            builder.AddContent(51, Globals.Langu.Term("btn.clickHere"));
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n                                ");
            builder.AddContent(53, Globals.Langu.Term("privacy.toSeeValteviaTermsOfServices"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n                        ");

            RenderTermsBlock(builder, 55, "privacy.lblYoutubeTOS", "https://www.youtube.com/t/terms", "privacy.clickYouTube", "privacy.toSeeYouTubeTermsOfServices");
            builder.AddMarkupContent(71, "\r\n                        ");
            RenderTermsBlock(builder, 72, "privacy.lblGoogleTOS", "https://policies.google.com/privacy", "privacy.clickGooglePrivacy", "privacy.toSeeGooglePrivacyPolicy");
            builder.AddMarkupContent(88, "\r\n                        ");
            RenderTermsBlock(builder, 89, "privacy.lblGoogleSecurity", "https://myaccount.google.com/permissions", "privacy.clickGoogleSecurity", "privacy.toSeeGoogleSecuritySettings");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderTermsBlock(RenderTreeBuilder builder, int seq, string headingKey, string url, string hoverKey, string textKey)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "class", "mt-5 terms-con");
            builder.OpenElement(seq + 2, "h4");
            builder.AddAttribute(seq + 3, "class", "text-heading text-white");
            builder.AddContent(seq + 4, Globals.Langu.Term(headingKey));
            builder.CloseElement();
            builder.AddMarkupContent(seq + 5, "\r\n                            ");
            builder.OpenElement(seq + 6, "div");
            builder.AddAttribute(seq + 7, "class", "options-title");
            builder.OpenElement(seq + 8, "a");
            builder.AddAttribute(seq + 9, "href", url);
            builder.AddAttribute(seq + 10, "target", "_blank");
            builder.AddAttribute(seq + 11, "class", "btn btn-term");
            builder.AddAttribute(seq + 12, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term(hoverKey))));
            builder.AddContent(seq + 13, Globals.Langu.Term("btn.clickHere"));
            builder.CloseElement();
            builder.AddMarkupContent(seq + 14, "\r\n                                ");
            builder.AddContent(seq + 15, Globals.Langu.Term(textKey));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
