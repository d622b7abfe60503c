/*
 * Window for a download store, titled with the file-name part of the URI; on closing it clears the
 * store's _MyWeb reference and focuses the store.
 */
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;

namespace UsPluginInstall
{

    public partial class WebWin : Window
    {
        public WebWin(StoreDownLoad _Store, string _Uri)
        {
            Store = _Store;
            InitializeComponent();
            Title = System.IO.Path.GetFileName(_Uri);
        }
        StoreDownLoad Store;

        private void _PxWeb_Closing(object sender, CancelEventArgs e)
        {
            Store._MyWeb = null;
            Store.Focus();
        }
    }
}
