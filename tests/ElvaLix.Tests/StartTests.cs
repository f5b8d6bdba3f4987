/*
 * Tests the program's start path, the shared-state notifications and the term lookup. The first
 * test builds a window from the program's own services and renders the web view's root component
 * in bunit. The second disposes a rendered layout and then raises both notifications. The third
 * edits a French dictionary to walk Term through its fallbacks.
 */
using Bunit;
using ElvaLix.Services;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Xunit;

namespace ElvaLix.Tests;

public class StartTests
{
    [Fact]
    public void StartPathShowsMainPageWhoseRootComponentRendersLayoutAndHome()
    {
        var application = (IApplication)TestApp.Services.GetRequiredService<IApplication>();
        var window = (Window)application.CreateWindow(new ActivationState(new MauiContext(TestApp.Services)));
        var webView = Assert.IsType<BlazorWebView>(Assert.IsType<MainPage>(window.Page).Content);
        var root = Assert.Single(webView.RootComponents);
        Assert.Equal("#app", root.Selector);

        using var ctx = TestApp.NewContext();
        // The root is rendered by its type, so bunit shows the same component the web view would
        // host.
        var main = ctx.Render(builder => { builder.OpenComponent(0, root.ComponentType); builder.CloseComponent(); });
        main.WaitForAssertion(() => Assert.Contains("Menu options", main.Markup));
        Assert.Contains("sidebar", main.Markup);
        Assert.Contains("optimize-area", main.Markup);

        // A page reached without the sidebar (the browser's back) stays on screen when the shared
        // state changes.
        Globals.ACTIVE_SIDEBAR_SECTION = "/home";
        var navigation = ctx.Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>();
        navigation.NavigateTo("/help");
        // Wait blocks until the dispatcher has run every state handler, so the Uri check comes
        // after any navigation they start.
        main.InvokeAsync(ctx.Services.GetRequiredService<AppStateService>().NotifyStateChanged).Wait();
        Assert.EndsWith("/help", navigation.Uri);
    }

    [Fact]
    public async Task ClosedLayoutStopsListeningToTheSharedState()
    {
        var ctx = TestApp.NewContext();
        var state = ctx.Services.GetRequiredService<AppStateService>();
        var main = ctx.Render<Main>();
        main.WaitForAssertion(() => Assert.Contains("Menu options", main.Markup));
        // Nothing is asserted after disposal, so the test passes only if both notifications throw
        // nothing.
        await ctx.DisposeAsync();
        state.NotifyHoverChanged("hover");
        state.NotifyStateChanged();
    }

    [Fact]
    public void TermFallsBackFromChosenLanguageToEnglishToKey()
    {
        var french = new Langu.Langu("fr");
        Assert.Equal(french.Terms!.SelectToken("btn.add")!.ToString(), french.Term("btn.add"));
        Assert.NotEqual(french.EngTerm("btn.add"), french.Term("btn.add"));
        // Removing the whole branch leaves Term with no French value, so it must return the
        // English one.
        french.Terms.Remove("btn");
        Assert.Equal(french.EngTerm("btn.add"), french.Term("btn.add"));
        Assert.Equal("no.such.key", french.Term("no.such.key"));
        // Even a key that is not valid path syntax comes back unchanged.
        Assert.Equal("btn.[", french.Term("btn.["));
    }
}
