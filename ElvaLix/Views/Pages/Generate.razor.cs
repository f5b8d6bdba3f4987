/*
 * Renders the /generate page, where a user enters a video topic, asks the AI service for a
 * description, and then gets title options, tags and hashtags built from that description, which
 * can be edited or copied. Two booleans hold the page state: IsShowGenerateResult switches between
 * the topic form and the results view, and IsGenerating swaps the Generate button for a spinner
 * while requests run. The topic and the generated texts are read from and written to static
 * AIBrain properties, so they outlive this component instance; OnInitializedAsync uses this to
 * reopen the results view. Generate_Click runs its guard checks in order before any AI call, and
 * BuildRenderTree builds the markup by hand with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Langu;
using VelrevanModels;
using ElvaLix.Services;
using ElvaLix.Classes;

namespace ElvaLix.Views.Pages
{
    /// <summary>
    /// Registers the component as a routable page, so navigating to /generate creates a new
    /// instance and runs OnInitializedAsync again.
    /// </summary>
    [Route("/generate")]
    public class Generate : LayoutComponentBase
    {
        // ################### INJECTED OBJECTS OR DATA ###################
        [Inject] private OptimizeDataBindService OptimizeDataBindService { get; set; }
        /// <summary>
        /// Used for the connectivity popup, the free-variant popup and hover hints; all three calls
        /// go through this shared service.
        /// </summary>
        [Inject] private AppStateService AppStateService { get; set; }
        [Inject] private DBManager Db { get; set; }
        /// <summary>
        /// JavaScript interop for the addToast, copyToClipboard and toggleSidebar functions, which
        /// must exist in the host page's scripts.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        // ################### USED PROPERTIES/FIELDS ###################
        private bool IsShowGenerateResult = false;
        /// <summary>
        /// True only while Generate_Click is waiting on the AI calls. The render tree shows a
        /// button with no click handler in its place, so a second generation cannot start from this
        /// page meanwhile.
        /// </summary>
        private bool IsGenerating = false;


        // ################### COMPONENT FUNCTIONS ###################
        protected override Task OnInitializedAsync()
        {
            // AIBrain.Description is static and is set only after a successful generation, so a
            // description left from an earlier visit opens the results view straight away.
            // Otherwise the topic form shows first.
            if (AIBrain.Description != string.Empty)
            {
                IsShowGenerateResult = true;
            }

            // The base implementation is returned so the usual initialization continues after the
            // flag is set.
            return base.OnInitializedAsync();
        }

        // ################### COMPONENT FUNCTIONS ###################
        private async Task Generate_Click()
        {
            // The first guard: with no connection the popup opens and nothing else is checked,
            // including the product variant and the email.
            if (Globals._internetConnectivityService.IsConnected == false)
            {
                AppStateService.OpenInternetConnectionIssuePopup();
                return;
            }

            // Open popup to direct free version users to YT channel if they click on Generate button
            if (Globals.ProdCode == Globals.SOFTWARE_VARIANT.TRJFREE.ToString().ToLower())
            {
                // The comparison is exact and case-sensitive against the lowercased enum name, so
                // Globals.ProdCode must hold the lowercase form for the free variant to be stopped
                // here before any AI request.
                AppStateService.TogglePopup();
                return;
            }

            // A missing or empty user email stops generation with a danger toast. No AI call is
            // made and neither flag changes.
            if (string.IsNullOrEmpty(Globals.UserEmail) && string.IsNullOrWhiteSpace(Globals.UserEmail))
            {
                // addToast takes a localized title, a localized message and a style name; the same
                // three-argument form is used for every toast on this page.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.failed"), Globals.Langu.Term("alert.failed-msg"), "danger");
                return;
            }

            // An empty or null topic skips generation and shows only the warning toast below, so
            // IsGenerating never turns on in that case.
            if (!string.IsNullOrEmpty(AIBrain.TopicToGenerate))
            {
                // Set before the first await. Blazor re-renders when an event handler first
                // yields, so the spinner appears while the description request is pending and
                // disappears at the re-render after the handler completes.
                IsGenerating = true;
                // The description is requested first because the later three requests take the
                // description as their input, not the original topic.
                string description = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Description, AIBrain.TopicToGenerate);
                // An empty description skips the other three requests and leaves the AIBrain
                // fields as they were, so the results view then shows whatever values were stored
                // before, possibly from an earlier topic.
                if (!string.IsNullOrEmpty(description))
                {
                    // The title, keyword and hashtag requests run one after another, each awaited,
                    // so the total wait is the sum of all four calls.
                    string title = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_TitleOptions, description);
                    string keywords = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_Tags_ForDescription, description);
                    string hashtags = await Globals.aiBrain.AskAI(AIBrain.ActionEnum.Get_HashTags_ForDescription, description);

                    // All four fields are assigned only after every request has returned, so the
                    // results view never shows a new description beside an old title.
                    AIBrain.Description = description;
                    AIBrain.Title = title;
                    AIBrain.Keywords = keywords;
                    AIBrain.Hashtags = hashtags;
                }

                // Both flags change together at the end, so the re-render after the handler
                // finishes shows the results view whether or not a description came back.
                IsGenerating = false;
                IsShowGenerateResult = true;
            }
            else
            {
                // Reached only when the topic is empty; the earlier guards have already passed at
                // this point.
                await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.emptyField"), Globals.Langu.Term("alert.pleaseEnterTopicOfVideo"), "warning");
            }
        }

        /// <summary>
        /// Shared by the four copy buttons. The text is read from AIBrain when the button is
        /// clicked, so edits made in the result textareas are included once their change event has
        /// fired.
        /// </summary>
        private async Task CopyToClipboard(string text)
        {
            await JS.InvokeVoidAsync("copyToClipboard", text);

            // The success toast shows only after the copyToClipboard interop call has returned. If
            // that call throws, the exception ends the method before the toast.
            await JS.InvokeVoidAsync("addToast", Globals.Langu.Term("alert.copied"), Globals.Langu.Term("alert.copiedToClipboard"), "success");
        }

        private async Task ToggleSidebar()
        {
            // Uses client-side script only; no component state changes, so no re-render is needed
            // here.
            await JS.InvokeVoidAsync("toggleSidebar");
        }

        private void HandleMouseOver(string hoverText)
        {
            // Forwards a localized hint to the shared state service, which passes it on to
            // whatever listens for hover changes. Every onmouseover handler on the page goes
            // through here.
            AppStateService.NotifyHoverChanged(hoverText);
        }

        // ################### LAYOUT ###################
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // One markup string reused by all four copy buttons and added as raw HTML, so it must
            // remain valid markup.
            const string copyIcon = "<img src=\"images/copy-icon.png\" width=\"25\" alt=\"image\">";

            // Header
            builder.OpenElement(0, "header");
            // Sequence numbers are fixed literals that Blazor uses to diff renders. Each must stay
            // unique and tied to its source position, which is why the conditional branches below
            // use separate ranges (30–41, 44–76, 77–169) and why numbers are never computed at
            // runtime.
            builder.AddAttribute(1, "class", "main-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center gap-2 py-1");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "title", Globals.Langu.Term("btn.collapseAndExpand"));
            builder.AddAttribute(6, "class", "btn btn-transparent m-0 p-0 border-0");
            // The sidebar toggle button is rendered on every state of the page, independent of the
            // two booleans.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
            builder.AddMarkupContent(8, "<img src=\"images/list.png\" width=\"40\" alt=\"image\" class=\"sidebar-toggle\">");
            builder.CloseElement();
            // Literal whitespace between inline elements affects their rendered spacing, so these
            // text frames are part of the layout rather than padding in the source.
            builder.AddMarkupContent(9, "\r\n        <img src=\"images/AI-Generator-icon.png\" width=\"40\" alt=\"image\">\r\n        ");
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "h4");
            builder.AddAttribute(12, "class", "mb-0");
            builder.AddContent(13, Globals.Langu.Term("generate.generate"));
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n            ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "sub-title");
            builder.AddContent(17, Globals.Langu.Term("generate.generateHeading"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Closes the header opened with sequence 0; each OpenElement above has exactly one
            // matching CloseElement, and adding an element means adding a matching close.
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n\r\n");

            // Main area
            builder.OpenElement(19, "div");
            // The next five elements (sequences 19 to 28) stay open across both branches below and
            // are closed by the run of CloseElement calls at the end, along with the element
            // opened at 42.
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

            // The heading bar with its reset button appears only in the results view; the form
            // view has no heading row.
            if (IsShowGenerateResult)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "heading-sec d-flex justify-content-between align-items-center");
                builder.OpenElement(32, "h5");
                builder.AddAttribute(33, "class", "text-white mb-0");
                builder.AddContent(34, Globals.Langu.Term("generate.generatedResults"));
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n                            ");
                builder.OpenElement(36, "button");
                builder.AddAttribute(37, "class", "btn btn-custom");
                // Going back to the form only clears the flag. The AIBrain texts are kept, so the
                // topic textarea shows the previous topic and a later visit to the page still
                // reopens the results view.
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { IsShowGenerateResult = false; }));
                builder.AddAttribute(39, "title", Globals.Langu.Term("btn.generateForNewTopic"));
                builder.AddAttribute(40, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToGenerateForNewTopic"))));
                builder.AddContent(41, Globals.Langu.Term("btn.generateForNewTopic"));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "left-content-sec py-2 mb-3");

            // Element 42 always wraps exactly one of two contents: the topic form when no results
            // are shown, or the four result sections otherwise.
            if (!IsShowGenerateResult)
            {
                // Topic input
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "mb-3 gap-2");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "label-sec mb-1");
                builder.OpenElement(48, "label");
                builder.AddAttribute(49, "for", "type-keyword");
                builder.AddAttribute(50, "class", "text-white options-title");
                builder.AddContent(51, Globals.Langu.Term("generate.whatsTopicOfVideo"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(52, "\r\n                                ");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "flex-grow-1");
                builder.OpenElement(55, "textarea");
                builder.AddAttribute(56, "name", "");
                builder.AddAttribute(57, "class", "form-control thumbnail-txt");
                builder.AddAttribute(58, "rows", "2");
                builder.AddAttribute(59, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.generateText"))));
                // The value attribute, the onchange binder and SetUpdatesAttributeName together
                // form two-way binding: the textarea shows AIBrain.TopicToGenerate, and the static
                // property is updated when the change event fires, typically when the field loses
                // focus after an edit.
                builder.AddAttribute(60, "value", BindConverter.FormatValue(AIBrain.TopicToGenerate));
                builder.AddAttribute(61, "onchange", EventCallback.Factory.CreateBinder(this, value => AIBrain.TopicToGenerate = value, AIBrain.TopicToGenerate));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(62, "\r\n                                ");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "text-end mt-2");

                // Chooses between an active Generate button wired to Generate_Click and a spinner
                // button with no onclick, based on IsGenerating at render time.
                if (!IsGenerating)
                {
                    builder.OpenElement(65, "button");
                    builder.AddAttribute(66, "class", "btn btn-custom ms-auto");
                    builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Generate_Click));
                    builder.AddAttribute(68, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToGenerate"))));
                    builder.AddContent(69, Globals.Langu.Term("btn.generate"));
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(70, "button");
                    builder.AddAttribute(71, "class", "btn btn-custom ms-auto");
                    builder.AddAttribute(72, "type", "button");
                    // The spinner is marked aria-hidden, and the localized status text in the span
                    // that follows carries the role used by assistive technology.
                    builder.AddMarkupContent(73, "<span class=\"spinner-grow spinner-grow-sm\" aria-hidden=\"true\"></span>\r\n                                            ");
                    builder.OpenElement(74, "span");
                    builder.AddAttribute(75, "role", "status");
                    builder.AddContent(76, Globals.Langu.Term("generate.generating"));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Each of the four result sections below has the same structure: a heading with a
                // copy button, then a textarea two-way bound to one AIBrain property, using its
                // own block of sequence numbers.
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "dis-con-sec");

                // Titles
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "generator-details-title");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "d-flex align-items-start gap-2 position-relative");
                builder.OpenElement(83, "h5");
                builder.AddContent(84, Globals.Langu.Term("generate.titles"));
                builder.CloseElement();
                builder.AddMarkupContent(85, "\r\n                                        ");
                builder.OpenElement(86, "button");
                builder.AddAttribute(87, "class", "btn btn-custom btn-sm btn-copy");
                // The lambda reads AIBrain.Title when clicked rather than capturing it at render,
                // so the copied text matches the latest bound value.
                builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(AIBrain.Title)));
                builder.AddAttribute(89, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToCopyTitle"))));
                builder.AddMarkupContent(90, copyIcon);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(91, "\r\n                                    ");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "d-lg-flex gap-3");
                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class", "discover-detail-right-sec w-100");
                builder.OpenElement(96, "textarea");
                builder.AddAttribute(97, "class", "text-sec");
                builder.AddAttribute(98, "rows", "1");
                builder.AddAttribute(99, "value", BindConverter.FormatValue(AIBrain.Title));
                // Edits made here write straight back to the static AIBrain.Title, so they persist
                // after leaving the page and are what the copy button uses.
                builder.AddAttribute(100, "onchange", EventCallback.Factory.CreateBinder(this, value => AIBrain.Title = value, AIBrain.Title));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(101, "\r\n                                ");

                // Description
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "generator-details-title");
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "class", "d-flex align-items-start gap-2 position-relative");
                builder.OpenElement(106, "h5");
                builder.AddContent(107, Globals.Langu.Term("generate.description"));
                builder.CloseElement();
                builder.AddMarkupContent(108, "\r\n                                        ");
                builder.OpenElement(109, "button");
                builder.AddAttribute(110, "class", "btn btn-custom btn-sm btn-copy");
                builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(AIBrain.Description)));
                builder.AddAttribute(112, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToCopyDescription"))));
                builder.AddMarkupContent(113, copyIcon);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(114, "\r\n                                    ");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", "d-lg-flex gap-3");
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "discover-detail-right-sec w-100");
                builder.OpenElement(119, "textarea");
                builder.AddAttribute(120, "class", "text-sec");
                // The description textarea is given five rows, while the other three result fields
                // use one row each.
                builder.AddAttribute(121, "rows", "5");
                builder.AddAttribute(122, "value", BindConverter.FormatValue(AIBrain.Description));
                // As with the other result fields, the edit replaces the stored description. Since
                // OnInitializedAsync checks that property, clearing this field makes the next
                // visit open the topic form instead.
                builder.AddAttribute(123, "onchange", EventCallback.Factory.CreateBinder(this, value => AIBrain.Description = value, AIBrain.Description));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(124, "\r\n                                ");

                // Keywords
                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "class", "generator-details-title");
                builder.OpenElement(127, "div");
                builder.AddAttribute(128, "class", "d-flex align-items-start gap-2 position-relative");
                builder.OpenElement(129, "h5");
                builder.AddContent(130, Globals.Langu.Term("generate.keywords"));
                builder.CloseElement();
                builder.AddMarkupContent(131, "\r\n                                        ");
                builder.OpenElement(132, "button");
                builder.AddAttribute(133, "class", "btn btn-custom btn-sm btn-copy");
                builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(AIBrain.Keywords)));
                builder.AddAttribute(135, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToCopyKeywords"))));
                builder.AddMarkupContent(136, copyIcon);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(137, "\r\n                                    ");
                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "class", "d-lg-flex gap-3");
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "discover-detail-right-sec w-100");
                builder.OpenElement(142, "textarea");
                builder.AddAttribute(143, "class", "text-sec");
                builder.AddAttribute(144, "rows", "1");
                builder.AddAttribute(145, "value", BindConverter.FormatValue(AIBrain.Keywords));
                // The keyword text is bound unchanged; this page does no splitting or formatting
                // of the AI output.
                builder.AddAttribute(146, "onchange", EventCallback.Factory.CreateBinder(this, value => AIBrain.Keywords = value, AIBrain.Keywords));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(147, "\r\n                                ");

                // Hashtags
                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "generator-details-title");
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "d-flex align-items-start gap-2 position-relative");
                builder.OpenElement(152, "h5");
                builder.AddContent(153, Globals.Langu.Term("generate.hashtags"));
                builder.CloseElement();
                builder.AddMarkupContent(154, "\r\n                                        ");
                builder.OpenElement(155, "button");
                builder.AddAttribute(156, "class", "btn btn-custom btn-sm btn-copy");
                builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(AIBrain.Hashtags)));
                builder.AddAttribute(158, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleMouseOver(Globals.Langu.Term("generate.clickToCopyHashtags"))));
                builder.AddMarkupContent(159, copyIcon);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(160, "\r\n                                    ");
                builder.OpenElement(161, "div");
                builder.AddAttribute(162, "class", "d-lg-flex gap-3");
                builder.OpenElement(163, "div");
                builder.AddAttribute(164, "class", "discover-detail-right-sec w-100");
                builder.OpenElement(165, "textarea");
                builder.AddAttribute(166, "class", "text-sec");
                builder.AddAttribute(167, "rows", "1");
                builder.AddAttribute(168, "value", BindConverter.FormatValue(AIBrain.Hashtags));
                // The hashtag text is likewise stored exactly as edited or as returned by the AI
                // call.
                builder.AddAttribute(169, "onchange", EventCallback.Factory.CreateBinder(this, value => AIBrain.Hashtags = value, AIBrain.Hashtags));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Closes the dis-con-sec wrapper opened at sequence 77, which ends the results
                // branch.
                builder.CloseElement();
            }

            // These six closes match, innermost first, the element opened at 42 and then the five
            // opened at sequences 28, 26, 24, 21 and 19, so both branches leave the tree balanced.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
