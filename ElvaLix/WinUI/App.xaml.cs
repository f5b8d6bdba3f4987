/*
 * WinUI entry point; the platform calls CreateMauiApp, which builds the app from MauiProgram.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace ElvaLix.WinUI;

public partial class App : MauiWinUIApplication
{
    public App()
    {
        this.InitializeComponent();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
