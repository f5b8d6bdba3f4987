using Bunit;
using ElvaLix.Services;
using Microsoft.Maui.Platform;

// The pages share the program's singletons (DB, services, Globals), as in the one running program.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElvaLix.Tests;

// The program as its start joins it: the platform stand-ins, then MauiProgram's services; pages
// render in bunit with those services behind bunit's own.
public static class TestApp
{
    static readonly Lazy<MauiApp> App = new(() =>
    {
        PlatformServices.Install();
        return MauiProgram.CreateMauiApp();
    });

    public static IServiceProvider Services => App.Value.Services;

    public static BunitContext NewContext()
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddFallbackServiceProvider(Services);
        // A window of its own: the panels of earlier contexts, which never unsubscribe, don't hear it.
        ctx.Services.AddSingleton(new AppStateService());
        ctx.Services.AddSingleton(new OptimizeDataBindService());
        Globals.Langu ??= new Langu.Langu("en");
        return ctx;
    }
}
