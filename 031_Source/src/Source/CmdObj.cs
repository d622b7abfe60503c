using System.ComponentModel;
using System.Windows;

namespace UsNotify
{
    /// <summary>
    /// Stili del pannello notifiche e della finestra ShowLogWindow
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsBorderStyle;
        private Style _UsLabelStyle;
        private Style _UsButtonCommandsStyle;

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }
        public Style UsBorderStyle
        {
            get { return _UsBorderStyle; }
            set
            {
                _UsBorderStyle = value;
                OnPropertyChanged("UsBorderStyle");
            }
        }
        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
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
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
