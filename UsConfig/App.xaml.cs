using System.Windows;

namespace UsConfig
{
	/// <summary>
	/// Logica di interazione per App.xaml
	/// </summary>
	public partial class App : Application
	{
	}
}
