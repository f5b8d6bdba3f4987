using Bunit;
using Microsoft.Maui.Platform;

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
        Globals.Langu ??= new Langu.Langu("en");
        return ctx;
    }
}

// The pages share the program's singletons (DB, services, Globals), as in the one running program.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
