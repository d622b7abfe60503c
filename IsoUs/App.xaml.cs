using System.Windows;

namespace UsMain
{
    /// <summary>
    /// Programma principale IsoUs: avvia MainWindow, che crea IsoUs e ospita i pannelli.
    /// </summary>
    public partial class App : Application
    {
    }
}
