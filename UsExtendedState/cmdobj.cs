/*
 * Holds the three Style objects for grids, command labels and command buttons. The control's
 * elements bind their Style to these properties. Each setter raises PropertyChanged with its own
 * property name, so bound elements pick up a new style as soon as SetStyle assigns it.
 */
using System.ComponentModel;
using System.Windows;

namespace UsExtendedState
{
    public class CmdObj : INotifyPropertyChanged
    {
        //------------------------local objects for style and bindings --
        private Style _UsLabelCommandsStyle;
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;
        //--------------
        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }
        //------
        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }
        //-----------------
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
        //Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no binding has subscribed yet.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
