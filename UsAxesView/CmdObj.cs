/*
 * Holds the seven Style objects that the axes panel and its per-axis-count pages bind to. Every
 * setter raises PropertyChanged with its own property name, so each bound element re-applies its
 * Style. UsPanelAxes fills these properties from the active theme dictionary in SetStyle and binds
 * elements to them by name in SetAllStyleBinding. A property name here must therefore match the
 * Tag or binding path used in XAML exactly.
 */
using System.ComponentModel;
using System.Windows;

namespace UsAxesView
{
    /// <summary>
    /// Stili del pannello assi e delle pagine PanelNAxes (Binding da SetAllStyleBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        /// <summary>
        /// The backing fields start null, so bound elements show their default look until SetStyle
        /// assigns the theme styles.
        /// </summary>
        private Style _UsGridStyle;
        private Style _UsBorderStyle;
        private Style _UsLabelStyle;
        private Style _UsBorderNameAxesStyle;
        private Style _UsLabelNameAxesStyle;
        private Style _UsLabelHomeStyle;
        private Style _UsButtonCommandsStyle;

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
            get { return _UsBorderStyle; }
            set
            {
                _UsBorderStyle = value;
                OnPropertyChanged("UsBorderStyle");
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
        public Style UsLabelHomeStyle
        {
            get { return _UsLabelHomeStyle; }
            set
            {
                _UsLabelHomeStyle = value;
                OnPropertyChanged("UsLabelHomeStyle");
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

        /// <summary>
        /// The binding engine subscribes here when SetAllStyleBinding binds a Style to one of these
        /// properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises only when a listener is attached, and a setter raises even when it receives the
        /// same Style again. A name that does not match a property leaves the bound Style
        /// unchanged.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
