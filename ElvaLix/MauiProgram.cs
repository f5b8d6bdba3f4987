using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using VelrevanModels;
using ElvaLix.Services;

namespace ElvaLix;

public static class MauiProgram {
    public static WindowSize Size { get; set; }

    // https://learn.microsoft.com/en-us/dotnet/maui/fundamentals/dependency-injection
	public static MauiApp CreateMauiApp() 
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});
		
		builder.Services.AddMauiBlazorWebView();

		builder.Services.AddSingleton<MainPage>();
        builder.Services.AddSingleton<DBManager>();

		builder.Services.AddSingleton<AppStateService>();
		builder.Services.AddSingleton<OptimizeDataBindService>();

		builder.Services.AddSingleton<InternetConnectivityService>();

		// To use IHttpClientFactory()
		builder.Services.AddHttpClient();

        // We assemble the configuration in-code for Blazor in MAUI.
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // The resource name must match the project's default namespace plus the file name. If it
        // does not, the stream is null and AddJsonStream fails at startup.
        using var stream = assembly.GetManifestResourceStream("ElvaLix.appsettings.json");

        var config = new Microsoft.Extensions.Configuration.ConfigurationBuilder()
                    .AddJsonStream(stream)
                    .Build();
        builder.Configuration.AddConfiguration(config);


		// Globals.Initialize gets the app's own container, so services resolved outside the app
		// pipeline are the same singletons the pages use.
		var mauiApp = builder.Build();
		Globals.Initialize(mauiApp.Services);
		return mauiApp;
    }

    public class WindowSize
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
