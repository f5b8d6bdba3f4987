/*
 * Starts the app in one window titled ElvaLix, showing the injected MainPage.
 */
namespace ElvaLix;

public class App : Application
{
	readonly MainPage _mainPage;

	public App(MainPage mainPage)
	{
		_mainPage = mainPage;
	}

	protected override Window CreateWindow(IActivationState activationState) => new Window(_mainPage) { Title = "ElvaLix" };
}
