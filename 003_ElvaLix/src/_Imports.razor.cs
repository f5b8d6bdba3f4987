using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElvaLix.Services;
using VelrevanModels;

namespace ElvaLix
{
    /// <summary>
    /// Holds injected services so Razor components sharing this base class can use them without
    /// declaring their own injections.
    /// </summary>
    public partial class _Imports
    {
        [Inject] OptimizeDataBindService OptimizeDataBindService { get; set; }

        [Inject] AppStateService AppStateService { get; set; }

        [Inject] DBManager Db { get; set; }

        [Inject] IJSRuntime JS { get; set; }

        [Inject] HttpClient _httpClient { get; set; }

        [Inject] NavigationManager Navigation { get; set; }

    }
}
