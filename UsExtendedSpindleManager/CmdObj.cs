/*
 * Holds the WPF styles and the spindle-enable flag that the spindle panel's controls bind to. Each
 * setter stores the value and raises PropertyChanged with the property's own name, so every bound
 * element restyles or re-enables as soon as the panel assigns a new value. Setters do not compare
 * with the old value, so assigning the same style again still notifies.
 */
using System.Windows;
using System.ComponentModel;
using UsWork;
using System.Windows.Threading;

namespace UsExtendedSpindleManager {
  /// <summary>
  /// Elements get this object as DataContext and have their Style bound to one of its properties by
  /// name, so a property name here must match the binding name collected from the XAML.
  /// </summary>
  public  class CmdObj : INotifyPropertyChanged {
        private Style _UsGridStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelAbsStyle;
        private Style _UsLabelStyle;
        private Style _UsTextBox;
        private Style _UsSliderStyle;
        private Style _UsBorderStyle;
        /// <summary>
        /// Defaults to false until the panel first reports the run state; the spindle controls
        /// bound to it stay disabled until then.
        /// </summary>
        private bool _UsSpindleEnable;
        public CmdObj() {

            }

        #region public Methods
        /// <summary>
        /// Set to the inverse of the controller's run status, so the start and stop commands are
        /// usable only while no program is running.
        /// </summary>
        public bool UsSpindleEnable {
            get { return _UsSpindleEnable; }
            set {
                _UsSpindleEnable = value;
                OnPropertyChanged("UsSpindleEnable");
            }
        }
        public Style UsBorderStyle {
            get {
                return _UsBorderStyle;
            }

            set {
                _UsBorderStyle = value;
                OnPropertyChanged("UsBorderStyle");
            }
        }

        public Style UsSliderStyle {
            get {
                return _UsSliderStyle;
            }

            set {
                _UsSliderStyle = value;
                OnPropertyChanged("UsSliderStyle");
            }
        }

        public Style UsTextBox {
            get {
                return _UsTextBox;
            }

            set {
                _UsTextBox = value;
                OnPropertyChanged("UsTextBox");
            }
        }



        public Style UsLabelStyle {
            get {
                return _UsLabelStyle;
            }

            set {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
            }
        }

        public Style UsLabelAbsStyle {
            get {
                return _UsLabelAbsStyle;
            }

            set {
                _UsLabelAbsStyle = value;
                OnPropertyChanged("UsLabelAbsStyle");
            }
        }

        public Style UsGridStyle {
            get {
                return _UsGridStyle;
            }

            set {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }

        public Style UsLabelCommandsStyle {
            get {
                return _UsLabelCommandsStyle;
            }

            set {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }
        public Style UsButtonCommandsStyle {
            get {
                return _UsButtonCommandsStyle;
            }

            set {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }

        /// <summary>
        /// Raised on the caller's thread; listeners are the WPF bindings created by the panel.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers nothing happens; the string passed must equal the property name
        /// exactly or bound elements will not refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) {
            if(PropertyChanged != null)
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region Private Methods
        #endregion
    }
}
