using System.Windows;

namespace UsUpdate {

    public partial class App : Application {
    }
}
