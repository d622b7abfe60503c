/*
 * Holds three WPF styles for the plug-in window as notifying properties. Elements bound to these
 * properties restyle themselves whenever one is replaced.
 */
using System.ComponentModel;
using System.Windows;

namespace UsFunctions
{
    /// <summary>
    /// Stili della finestra del Plug In (binding per nome proprieta', vedi GetAllBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the three style properties. They are null until a style is assigned.
        /// </summary>
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelNameAxesStyle;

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

        public Style UsLabelNameAxesStyle
        {
            get { return _UsLabelNameAxesStyle; }
            set
            {
                _UsLabelNameAxesStyle = value;
                OnPropertyChanged("UsLabelNameAxesStyle");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match the property name exactly, or bindings made by name will not
        /// refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
