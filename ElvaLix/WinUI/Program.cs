namespace ElvaLix.WinUI;

// The entry point that the Windows App SDK generates for a WinUI app.
public static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Microsoft.UI.Xaml.Application.Start(_ => new App());
    }
}
