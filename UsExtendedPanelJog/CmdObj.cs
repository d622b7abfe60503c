/*
 * Holds a set of WPF Style objects plus a button size and a seven-entry visibility array, so that
 * a view can bind to them. Every property setter stores the value and then raises PropertyChanged
 * with the property's name, so any bound control picks up the new style or value. Setters never
 * compare the old and new values, so assigning the same value again still raises the event. The
 * constructor sets defaults for the array and the size; the styles start as null until a caller
 * assigns them.
 */
using System.Windows;
using System.ComponentModel;

namespace UsExtendedPanelJog
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF bindings on these properties update when a setter
    /// runs.
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {

        //styles properties

        private Style _UsGridStyle;
        private Style _UsLabelSelector;
        private Style _UsLabelSelector1;
        private Style _UsBorderSelector;
        private Style _UsBorderSelector1;
        private Style _UsLabelCommandsStyle;
        private Style _UsBorderStyle;
        private Style _UsLabelStyle;
        private Style _UsLabelStyle1;
        private Style _UsBorderStyle1;
        private Style _UsButtonCommandsStyle;
        private Style _UsSliderStyle;
        private Style _UsBorderInc;
        private Style _UsLabelInc;
        private Style _UsCheckBox;
        private Style _UsTextBox;

        //generic properties 

        private double _ButtonDimension;
        /// <summary>
        /// One slot per container button, indexed 0 to 6 as created in the constructor.
        /// </summary>
        private Visibility[] _ButtonVisibility;


        //constructor
        public CmdObj()
        {
            //visibility array for the container buttons
            _ButtonVisibility = new Visibility[7];
            // Fills all seven slots, so every button starts out not shown.
            for (int i = 0; i < _ButtonVisibility.Length; i++)

            {
                // Hidden, unlike Collapsed, keeps the button's layout space, so the panel's
                // arrangement does not shift while buttons are invisible.
                _ButtonVisibility[i] = Visibility.Hidden;
            }
            //button dimension of the containing style
            _ButtonDimension = 56;
        }
        /// <summary>
        /// Each Style property follows the same pattern. It assigns the field, then notifies with a
        /// name string that must match the property name exactly, or bindings will not refresh.
        /// </summary>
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
            get             {                return _UsBorderStyle;            }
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
        /// <summary>
        /// Only assigning a whole new array raises the notification. Writing a single element in
        /// place, such as ButtonVisibility[2] = Visibility.Visible, changes the shared array but
        /// raises no event.
        /// </summary>
        public Visibility[] ButtonVisibility
        {
            get { return _ButtonVisibility; }
            set
            {
                _ButtonVisibility = value;
                OnPropertyChanged("ButtonVisibility");
            }
        }
        /// <summary>
        /// Unlike the styles, this holds a plain number. It starts at 56, and any value is accepted
        /// without a range check.
        /// </summary>
        public double ButtonDimension
        {
            get { return _ButtonDimension; }
            set
            {
                _ButtonDimension = value;
                OnPropertyChanged("ButtonDimension");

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

        /// <summary>
        /// Stays null until a binding or other listener subscribes; OnPropertyChanged relies on
        /// that null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Virtual, so a derived class can add work around the notification. With no
            /// subscribers the call does nothing.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
