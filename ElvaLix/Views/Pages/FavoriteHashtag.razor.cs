/*
 * Declares the routed page's injected services and its state: flags for the tag panel, loading
 * overlay, AI modal and delete popup, the input fields, and the group and hashtag lists the
 * handlers read and replace. The group list is loaded from Db when the component initializes.
 */
namespace ElvaLix.Views.Pages;

using Microsoft.AspNetCore.Components;
using ElvaLix.Services;
using VelrevanModels;
using Microsoft.JSInterop;

[Route("/favoritehashtags")]
public partial class FavoriteHashtag : LayoutComponentBase
{
    [Inject]
    private OptimizeDataBindService OptimizeDataBindService { get; set; } = default!;
    [Inject]
    private AppStateService AppStateService { get; set; } = default!;
    [Inject]
    private DBManager Db { get; set; } = default!;
    [Inject]
    private IJSRuntime JS { get; set; }
    [Inject]
    private HttpClient _httpClient { get; set; }
    [Inject]
    private NavigationManager Navigation { get; set; } = default!;
    private Components.Optimize optimize;

    private bool ShowTags = false;
    private bool ShowLoading = false;
    private bool ShowModalKeywords = false;
    private bool ShowDeleteGroupPopup = false;
    private string GroupName = string.Empty;
    private string Hashtag = string.Empty;
    private string SearchInput = string.Empty;
    private List<string> HashtagAI = new List<string>();
    private List<FavoriteHashtag.DisplayGroup> ListGroups = new();
    /// <summary>
    /// What the tag panel shows; the same list as FavHashtags unless SearchHashtag has filtered it.
    /// </summary>
    private List<FavHashTagModel.FavHashTag> FilteredFavHashtags = new();
    private List<FavHashTagModel.FavHashTag> FavHashtags = new();
    private List<FavoriteHashtag.DisplayGroup>? _listGroups;
    private List<FavHashTagModel.FavHashTag>? _favHashtags;
    private List<GroupHashTagModel.GroupHashTag>? _groupHashtags;
    private FavoriteHashtag.DisplayGroup _group = new();
    /// <summary>
    /// Group whose tags are shown; set by ViewGroup and used when tags are added, deleted or
    /// checked for duplicates.
    /// </summary>
    private int _groupId;
    protected override void OnInitialized()
    {
        ListGroups = GetGroups();
    }

    public class DisplayGroup
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
    }
}
