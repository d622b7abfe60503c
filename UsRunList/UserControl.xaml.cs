/*
 * Holds a set of WPF styles and an enable flag as bindable properties, so that views bound to an
 * instance restyle or enable themselves when a property is set. Each setter stores the value in
 * its backing field first and then raises PropertyChanged with that property's own name, which is
 * what bindings listen for. No setter compares the old and new values, so assigning the same style
 * again still raises the event. Null is stored like any other style.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

using UsWork;
using System.Windows.Threading;
namespace UsRunList
{
    public class CmdObj : System.ComponentModel.INotifyPropertyChanged
    {
        private System.Windows.Style _UsGridStyle;

        private System.Windows.Style _UsBorderNameAxesStyle;

        private System.Windows.Style _UsLabelNameAxesStyle;

        private System.Windows.Style _UsPlugInButtonStyle;

        private System.Windows.Style _UsLabelStyle;

        private System.Windows.Style _UsButtonCommandsStyle;

        private System.Windows.Style _UsLabelCommandStyle;

        private System.Windows.Style _UsTextBox;

        /// <summary>
        /// Starts false, so anything bound to UsRunListEnable reads false until code sets it to
        /// true.
        /// </summary>
        private bool _UsRunListEnable = false;

        public CmdObj()
        {

        }

        public bool UsRunListEnable
        {
            get { return _UsRunListEnable; }
            set
            {
                {
                    _UsRunListEnable = value;
                    // The string must match the property name exactly, or bound targets keep
                    // showing the old value and no error is raised.
                    OnPropertyChanged("UsRunListEnable");
                }
            }
        }

        public System.Windows.Style UsTextBox
        {
            get { return _UsTextBox; }
            set
            {
                {
                    _UsTextBox = value;
                    OnPropertyChanged("UsTextBox");
                }
            }
        }


        public System.Windows.Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                {
                    _UsButtonCommandsStyle = value;
                    OnPropertyChanged("UsButtonCommandsStyle");
                }
            }
        }

        public System.Windows.Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                {
                    _UsLabelStyle = value;
                    OnPropertyChanged("UsLabelStyle");
                }
            }
        }

        public System.Windows.Style UsLabelCommandStyle
        {
            get { return _UsLabelCommandStyle; }
            set
            {
                {
                    _UsLabelCommandStyle = value;
                    OnPropertyChanged("UsLabelCommandStyle");
                }
            }
        }

        public System.Windows.Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            set
            {
                {
                    _UsPlugInButtonStyle = value;
                    OnPropertyChanged("UsPlugInButtonStyle");
                }
            }
        }

        public System.Windows.Style UsBorderNameAxesStyle
        {
            get { return _UsBorderNameAxesStyle; }
            set
            {
                {
                    _UsBorderNameAxesStyle = value;
                    OnPropertyChanged("UsBorderNameAxesStyle");
                }
            }
        }

        public System.Windows.Style UsLabelNameAxesStyle
        {
            get { return _UsLabelNameAxesStyle; }
            set
            {
                {
                    _UsLabelNameAxesStyle = value;
                    OnPropertyChanged("UsLabelNameAxesStyle");
                }
            }
        }

        /// <summary>
        /// This follows the same store-then-notify order as the other style properties, and the
        /// name passed here must stay "UsGridStyle".
        /// </summary>
        public System.Windows.Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                {
                    _UsGridStyle = value;
                    OnPropertyChanged("UsGridStyle");
                }
            }
        }

        /// <summary>
        /// Raised by OnPropertyChanged after each property assignment, with the assigned property's
        /// name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so this check turns raising into a
            // no-op instead of a NullReferenceException.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
