/*
 * Main page whose bindings read from the injected DBManager.
 */
using VelrevanModels;

namespace ElvaLix;

public partial class MainPage : ContentPage
{

	public MainPage(DBManager dBManager)
	{
		InitializeComponent();

		BindingContext = dBManager;
	}
}
