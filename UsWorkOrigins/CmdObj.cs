/*
 * Holds the values a work-origin window binds to: twelve styles, the axis names and one origin
 * value text per axis. Each setter stores its value and then raises PropertyChanged with a name
 * that must match the property exactly, since bindings resolve by that string. The constructor
 * sizes the origin array once from the axis count; after that, its length changes only when a new
 * array is assigned.
 */
using System.ComponentModel;
using System.Windows;

namespace UsWorkOrigins
{
    /// <summary>
    /// Stili della finestra del Plug In (binding per nome proprieta', vedi GetAllBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Style fields stay null until assigned, so bound controls use their default look before a
        /// style is set.
        /// </summary>
        private Style _UsGridStyle;
        private Style _UsTabItemStyle;
        private Style _UsBorderNameAxesStyle;
        private Style _UsBorderInc;
        private Style _UsLabelNameAxesStyle;
        private Style _UsLabelStyle;
        private Style _UsLabelCommandStyle;
        private Style _UsLabelInc;
        private Style _UsCheckBox;
        private Style _UsTextBox;
        private Style _UsButtonCommandsStyle;
        private Style _UsPlugInButtonStyle;

        /// <summary>
        /// Starts empty rather than null, so bindings and string operations on AxesName never meet
        /// a null before the names are set.
        /// </summary>
        private string _AxesName = "";
        private string[] _AxesOriginValue;

        /// <summary>
        /// Fills every slot with "0" so each axis shows a value before any is read. For AxesNumber
        /// 3 the array is {"0","0","0"}; for 0 it is empty; a negative count makes the array
        /// allocation throw.
        /// </summary>
        public CmdObj(int AxesNumber, UsWorkOriginsWindow WorkWindow)
        {
            _AxesOriginValue = new string[AxesNumber];
            for (int i = 0; i < AxesNumber; i++) _AxesOriginValue[i] = "0";
        }

        /// <summary>
        /// Each style property follows one pattern: store the value, then notify, even when the new
        /// value equals the old one.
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

        public Style UsTabItemStyle
        {
            get { return _UsTabItemStyle; }
            set
            {
                _UsTabItemStyle = value;
                OnPropertyChanged("UsTabItemStyle");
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

        public Style UsBorderInc
        {
            get { return _UsBorderInc; }
            set
            {
                _UsBorderInc = value;
                OnPropertyChanged("UsBorderInc");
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

        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
            }
        }

        public Style UsLabelCommandStyle
        {
            get { return _UsLabelCommandStyle; }
            set
            {
                _UsLabelCommandStyle = value;
                OnPropertyChanged("UsLabelCommandStyle");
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

        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }

        public Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            set
            {
                _UsPlugInButtonStyle = value;
                OnPropertyChanged("UsPlugInButtonStyle");
            }
        }

        /// <summary>
        /// Nomi degli assi, un carattere per asse (XAML: AxesName[n])
        /// </summary>
        public string AxesName
        {
            // The length is not checked against the origin array, so a name string shorter than
            // the axis count leaves later axes without a letter.
            get { return _AxesName; }
            set
            {
                _AxesName = value;
                OnPropertyChanged("AxesName");
            }
        }

        /// <summary>
        /// Valori dello zero pezzo mostrato, uno per asse (XAML: AxesOriginValue[n])
        /// </summary>
        public string[] AxesOriginValue
        {
            // Notification fires only when a new array is assigned. Writing one element, such as
            // AxesOriginValue[1] = "5", raises nothing, so bound views keep the old text until the
            // array is replaced.
            get { return _AxesOriginValue; }
            set
            {
                _AxesOriginValue = value;
                OnPropertyChanged("AxesOriginValue");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null test skips notification when nothing is subscribed; otherwise listeners run
        /// synchronously on the calling thread.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
