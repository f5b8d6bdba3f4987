// Stand-in for CommunityToolkit.Maui (not served by any registry here): only the builder
// extension that MauiProgram calls. The toolkit's controls are not used by the program.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiCommunityToolkit(this Microsoft.Maui.Hosting.MauiAppBuilder builder) => builder;
}
