/*
 * Holds the WPF styles that the version window's controls take, as one object they bind to. Each
 * Style property wraps a private field that starts null. Its setter stores the value and raises
 * PropertyChanged with that property's name, so any binding on it picks up the new style.
 * UsVersionAppWindow binds control styles to these properties by name and then assigns all of them
 * from the chosen style set.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;



namespace UsVersionApp
{
    public class CmdObj : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields stay null until SetStyle assigns them, and a control bound to a null
        /// Style keeps its default look.
        /// </summary>
        private Style _UsGridStyle;

        private Style _UsBorderNameAxesStyle;
        private Style _UsLabelNameAxesStyle;

        private Style _UsLabelCommandsStyle;
        private Style _UsButtonCommandsStyle;


        private Style _UsLabelAbsStyle;

        private Style _UsLabelStyle;
        private Style _UsTextBox;


        private Style _UsPlugInButtonStyle;

        public CmdObj()
        {
           
        }

        public Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            // The setter raises the event even when the new value equals the old one, so
            // reassigning the same style still notifies bindings.
            set
            {
                _UsPlugInButtonStyle = value;
                // The string must match the property name exactly, because bindings find the
                // property by that text; a mismatch leaves bound controls unchanged.
                OnPropertyChanged("UsPlugInButtonStyle");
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

        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
            }
        }


        public Style UsBorderNameAxesStyle
        {
            get { return _UsBorderNameAxesStyle; }
            set
            {
                _UsBorderNameAxesStyle = value;
                OnPropertyChanged("UsBorderNameAxesStyle");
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

        public Style UsLabelAbsStyle
        {
            get { return _UsLabelAbsStyle; }
            set
            {
                _UsLabelAbsStyle = value;
                OnPropertyChanged("UsLabelAbsStyle");
            }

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

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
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
            // With no subscribers the event is null and nothing happens; a subscriber added later
            // only sees changes made after it attaches.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

    }
}
