/*
 * Holds values a WPF window binds to: an enable flag and two styles. Each setter stores its value
 * and then raises PropertyChanged under the property's name.
 */
using System.ComponentModel;
using System.Windows;

namespace UsToolTableManager
{
    /// <summary>
    /// Stili della UsToolTableWindow e abilitazione dei comandi di modifica tabella (UsToolEnable:
    /// password livello >= 1 e CNC non in run)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private bool _UsToolEnable;
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;

        public CmdObj()
        {

        }

        /// <summary>
        /// The flag is only stored and announced; nothing here checks the password level or the CNC
        /// state, so whoever sets it decides its value. Every assignment notifies, even when the
        /// value is unchanged.
        /// </summary>
        public bool UsToolEnable
        {
            get { return _UsToolEnable; }
            set
            {
                _UsToolEnable = value;
                OnPropertyChanged("UsToolEnable");
            }
        }

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }

        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null test skips raising when nothing is subscribed; the name string must equal
            // the property name, or bindings will not refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
