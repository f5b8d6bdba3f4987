/*
 * Renders a footer div holding the shared state service's footer text, and re-renders whenever
 * that service raises its hover event, so the text updates after another component changes it. The
 * component subscribes on initialization and unsubscribes on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http;
using ElvaLix.Services;
using VelrevanModels;

namespace ElvaLix.Views.Components;
public class Footer : ComponentBase, IDisposable
{
    [Inject] private OptimizeDataBindService OptimizeDataBindService { get; set; }
    [Inject] private AppStateService AppStateService { get; set; }
    [Inject] private DBManager Db { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }

    protected override void OnInitialized()
    {
        AppStateService.OnHover += StateHasChanged;
    }
    public void Dispose()
    {
        // Without this removal, the service keeps a reference to the disposed component and keeps
        // calling its StateHasChanged.
        AppStateService.OnHover -= StateHasChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are constant literals, so Blazor can diff each render against the
        // last.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "footer-sec");
        builder.AddContent(2, AppStateService.TextToShowOnFooter);
        builder.CloseElement();
    }
}
