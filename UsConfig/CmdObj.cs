/*
 * Holds the two Styles that the configurator window binds to by name, raising PropertyChanged on
 * every set so bound elements re-apply them. MainWindow.InitStyle fills both from the selected
 * theme.
 */
using System.ComponentModel;
using System.Windows;

namespace UsConfig
{
    //Stili dell'interfaccia di UsConfig (Binding degli elementi con Tag="Us...Style")
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;

        public CmdObj()
        {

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
        /// <summary>
        /// Raises only when a listener exists. The string must equal the property name for the
        /// bound Style to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

    }
}
