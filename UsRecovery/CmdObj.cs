/*
 * Holds the five Style values that a window's elements bind to by property name: grid, border,
 * label, command button and command label. Each setter stores the value and raises PropertyChanged
 * with the property's name. A newly assigned Style is then applied to every element bound to that
 * property.
 */
using System.ComponentModel;
using System.Windows;

namespace UsRecovery
{
    /// <summary>
    /// Stili della finestra del Plug In (binding per nome proprieta', vedi GetAllBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsBorderStyle;
        private Style _UsLabelStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelCommandsStyle;

        public CmdObj()
        {
        }

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                // The name string must equal the property name exactly; otherwise bound elements
                // keep their old style.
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

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check makes the call a no-op when nothing is subscribed yet.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
