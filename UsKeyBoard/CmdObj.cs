/*
 * Holds the state shared by the keyboard windows: a string of letter keys and three WPF styles.
 * Each change is raised through PropertyChanged so that elements bound to these properties
 * refresh. Alpha starts lowercase and switches between the fixed lowercase string and its
 * uppercase form.
 */
using System.ComponentModel;
using System.Windows;

namespace UsKeyBoard
{
 public class CmdObj:INotifyPropertyChanged 
    {
        public CmdObj()
        {
            // Filling _Alpha here means SetUpper never runs on a null string.
            SetLower();
        }


        #region Style
        private System.Windows.Style _UsGridStyle;
        private System.Windows.Style _UsLabelStyle;
        private System.Windows.Style _UsButtonCommandsStyle;
        
        #endregion Style
        
        #region Alpha
        public string _Alpha; 
        /// <summary>
        /// Uppercases whatever _Alpha holds now, so a second call changes nothing; SetLower
        /// restores the fixed lowercase string.
        /// </summary>
        public void SetUpper()
        {
            _Alpha = _Alpha.ToUpper();
            OnPropertyChanged("Alpha"); 
        }
        public void SetLower()
        {
            _Alpha = "qwertyuiopasdfghjklzxcvbnm"; 
            OnPropertyChanged("Alpha"); 
        }
        public string Alpha
        {
            get
            {
                return _Alpha;
            }
        }
        #endregion Alpha



        #region MyStyle
        public System.Windows.Style UsLabelStyle
        {
            get
            {
                return _UsLabelStyle;
            }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
            }
        }
        public System.Windows.Style UsButtonCommandsStyle
        {
            get
            {
                return _UsButtonCommandsStyle;
            }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }
        
        public System.Windows.Style UsGridStyle
        {
            get
            {
                return _UsGridStyle;
            }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }
        #endregion MyStyle

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match a property name for bindings to re-read that property; with
        /// no subscribers nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion PropertyChanged
    }
}
