using System.ComponentModel;
using System.Windows;

namespace UsPanelJog
{
    /// <summary>
    /// Stili del pannello Jog e della finestra ManualCommands (Binding da SetAllStyleBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsLabelStyle;
        private Style _UsBorderStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsBorderStyle1;
        private Style _UsLabelStyle1;
        private Style _UsSliderStyle;
        private Style _UsBorderSelector;
        private Style _UsBorderInc;
        private Style _UsLabelInc;
        private Style _UsBorderSelector1;
        private Style _UsLabelSelector;
        private Style _UsLabelSelector1;
        private Style _UsCheckBox;
        private Style _UsTextBox;

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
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
        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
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
        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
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
        public Style UsLabelStyle1
        {
            get { return _UsLabelStyle1; }
            set
            {
                _UsLabelStyle1 = value;
                OnPropertyChanged("UsLabelStyle1");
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
        public Style UsBorderSelector
        {
            get { return _UsBorderSelector; }
            set
            {
                _UsBorderSelector = value;
                OnPropertyChanged("UsBorderSelector");
            }
        }
        public Style UsBorderInc
        {
            get { return _UsBorderInc; }
            set
            {
                _UsBorderInc = value;
                OnPropertyChanged("UsBorderInc");
            }
        }
        public Style UsLabelInc
        {
            get { return _UsLabelInc; }
            set
            {
                _UsLabelInc = value;
                OnPropertyChanged("UsLabelInc");
            }
        }
        public Style UsBorderSelector1
        {
            get { return _UsBorderSelector1; }
            set
            {
                _UsBorderSelector1 = value;
                OnPropertyChanged("UsBorderSelector1");
            }
        }
        public Style UsLabelSelector
        {
            get { return _UsLabelSelector; }
            set
            {
                _UsLabelSelector = value;
                OnPropertyChanged("UsLabelSelector");
            }
        }
        public Style UsLabelSelector1
        {
            get { return _UsLabelSelector1; }
            set
            {
                _UsLabelSelector1 = value;
                OnPropertyChanged("UsLabelSelector1");
            }
        }
        public Style UsCheckBox
        {
            get { return _UsCheckBox; }
            set
            {
                _UsCheckBox = value;
                OnPropertyChanged("UsCheckBox");
            }
        }
        public Style UsTextBox
        {
            get { return _UsTextBox; }
            set
            {
                _UsTextBox = value;
                OnPropertyChanged("UsTextBox");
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
