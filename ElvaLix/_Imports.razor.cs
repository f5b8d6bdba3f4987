/*
 * Declares property-injected services for Razor components: the data-bind and app-state notifiers,
 * a database manager, the JS runtime, an HTTP client and the navigation manager.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElvaLix.Services;
using VelrevanModels;

namespace ElvaLix
{
    public partial class _Imports
    {
        [Inject] protected OptimizeDataBindService OptimizeDataBindService { get; set; }

        [Inject] protected AppStateService AppStateService { get; set; }

        [Inject] protected DBManager Db { get; set; }

        [Inject] protected IJSRuntime JS { get; set; }

        [Inject] protected HttpClient _httpClient { get; set; }

        [Inject] protected NavigationManager Navigation { get; set; }

    }
}
