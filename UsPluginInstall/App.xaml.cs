using System.Windows;
using System.Windows.Controls;

namespace UsPluginInstall
{
  public partial class App : Application
    {
    }
}
