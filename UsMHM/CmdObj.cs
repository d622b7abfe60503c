/*
 * Holds the Style values that a window's elements bind to by property name. Each setter raises
 * PropertyChanged, so bound elements restyle when a new Style is assigned, even when it is the
 * same Style as before.
 */
using System.ComponentModel;
using System.Windows;

namespace UsMHM
{
    /// <summary>
    /// Stili della finestra del Plug In (binding per nome proprieta', vedi GetAllBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsTextBox;

        public CmdObj()
        {
        }

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                // The string must match the property name exactly; a mismatch leaves bindings on
                // this property showing the old style.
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
            // With no subscribers the event is null, so the check turns the call into a no-op
            // instead of throwing a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
