/*
 * Lists the owner's plug-ins using the same collection instance, and opens the Document address of
 * the selected plug-in in a web window.
 */
using System;
using System.Windows;

namespace UsPluginInstall
{
    public partial class StoreDownLoad : Window
    {
        internal WebWin _MyWeb;

        public StoreDownLoad(MainWindow _Owner)
        {
            InitializeComponent();
            Owner = _Owner;
            ListPlugIn.ItemsSource = _Owner.MyPlugInList.PlugIn;
        }

        // Apre il Document del plug-in selezionato nella WebWin
        private void BtnDocument_Click(object sender, RoutedEventArgs e)
        {
            UsDefPlugIn _PlugIn = ListPlugIn.SelectedItem as UsDefPlugIn;
            // Nothing happens when there is no selection or the Document value is empty.
            if (_PlugIn == null || string.IsNullOrEmpty(_PlugIn.Document)) return;
            // Only one document window is kept: the previous one is closed first.
            if (_MyWeb != null) _MyWeb.Close();
            _MyWeb = new WebWin(this, _PlugIn.Document);
            _MyWeb.Owner = this;
            // Document must be an absolute URI string, otherwise new Uri throws.
            _MyWeb.MyWeb.Navigate(new Uri(_PlugIn.Document));
            _MyWeb.Show();
        }
    }
}
