namespace ValreTor.WPF
{
	/// <summary>
	/// Логика взаимодействия для App.xaml
	/// </summary>
	public partial class App : System.Windows.Application 
	{
		protected override void OnStartup(System.Windows.StartupEventArgs e)
		{
			// Runs first in startup, before the StartupUri main window opens.
			WpfSingleInstance.Make("ValreTor", this);
			base.OnStartup(e);
		}
	}
}
