using System.ComponentModel;
using System.Windows;

namespace UsMonitor
{
    /// <summary>
    /// Stili del monitor (Binding dello UsMonitorPanel e di ShowOrigins)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsBorderStyle;
        private Style _UsBorderStyle1;
        private Style _UsLabelStyle;
        private Style _UsLabelStyle1;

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
        public Style UsBorderStyle1
        {
            get { return _UsBorderStyle1; }
            set
            {
                _UsBorderStyle1 = value;
                OnPropertyChanged("UsBorderStyle1");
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
        public Style UsLabelStyle1
        {
            get { return _UsLabelStyle1; }
            set
            {
                _UsLabelStyle1 = value;
                OnPropertyChanged("UsLabelStyle1");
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
