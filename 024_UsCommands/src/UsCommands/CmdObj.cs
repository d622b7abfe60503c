using System.ComponentModel;
using System.Windows;

namespace UsCommands
{
    /// <summary>
    /// Stili della barra comandi (Binding da SetAllStyleBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsSliderStyle;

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
        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }
        public Style UsSliderStyle
        {
            get { return _UsSliderStyle; }
            set
            {
                _UsSliderStyle = value;
                OnPropertyChanged("UsSliderStyle");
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
