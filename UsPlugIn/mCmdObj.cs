/*
 * Holds the two Style values that the plug-in manager binds to, one for buttons and one for the
 * grid. Each assignment raises PropertyChanged with the property's name, so bound elements
 * restyle.
 */
using System.Windows;

namespace UsPlugIn
{
    /// <summary>
    /// Stili del Plug In Manager (Binding da SetAllStyleBinding)
    /// </summary>
    public class CmdObj : System.ComponentModel.INotifyPropertyChanged
    {
        private Style _UsPlugInButtonStyle;
        public Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            set
            {
                _UsPlugInButtonStyle = value;
                // The name passed must match the property name exactly, or bindings to this
                // property never refresh.
                OnPropertyChanged("UsPlugInButtonStyle");
            }
        }

        private Style _UsGridStyle;
        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Without subscribers the event is null, and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
