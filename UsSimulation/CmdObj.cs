/*
 * Holds the Style values and checkbox state that the simulation view binds to by property name.
 * Besides seven styles it keeps three arrays: background brushes, checked flags and visibility
 * values. Every setter raises PropertyChanged with its property name, so bound elements refresh
 * when a value is assigned.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace UsSimulation
{
    /// <summary>
    /// Stili e stato dei CheckBox layer T di Simulation3D (binding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsTextBox;
        private Style _UsLabelCommandsStyle;
        private Style _UsPreviewCheckBox;
        private Style _UsLabelFlashStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsContextMenuStyle;
        /// <summary>
        /// Notification is raised only when a whole array is assigned through its property.
        /// Changing one element in place raises nothing, so bound checkboxes refresh only after an
        /// array is assigned again.
        /// </summary>
        private Brush[] _CkBackground;
        private bool[] _CkIsChecked;
        private Visibility[] _CkVisibility;

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            // Each property name string must match its property exactly, or the binding on that
            // property does not refresh.
            set { _UsGridStyle = value; OnPropertyChanged("UsGridStyle"); }
        }

        public Style UsTextBox
        {
            get { return _UsTextBox; }
            set { _UsTextBox = value; OnPropertyChanged("UsTextBox"); }
        }

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set { _UsLabelCommandsStyle = value; OnPropertyChanged("UsLabelCommandsStyle"); }
        }

        public Style UsPreviewCheckBox
        {
            get { return _UsPreviewCheckBox; }
            set { _UsPreviewCheckBox = value; OnPropertyChanged("UsPreviewCheckBox"); }
        }

        public Style UsLabelFlashStyle
        {
            get { return _UsLabelFlashStyle; }
            set { _UsLabelFlashStyle = value; OnPropertyChanged("UsLabelFlashStyle"); }
        }

        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set { _UsButtonCommandsStyle = value; OnPropertyChanged("UsButtonCommandsStyle"); }
        }

        public Style UsContextMenuStyle
        {
            get { return _UsContextMenuStyle; }
            set { _UsContextMenuStyle = value; OnPropertyChanged("UsContextMenuStyle"); }
        }

        public Brush[] CkBackground
        {
            get { return _CkBackground; }
            // Assigning the same array instance again still raises the event, which makes bindings
            // read its elements anew.
            set { _CkBackground = value; OnPropertyChanged("CkBackground"); }
        }

        public bool[] CkIsChecked
        {
            get { return _CkIsChecked; }
            set { _CkIsChecked = value; OnPropertyChanged("CkIsChecked"); }
        }

        public Visibility[] CkVisibility
        {
            get { return _CkVisibility; }
            set { _CkVisibility = value; OnPropertyChanged("CkVisibility"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Without subscribers the event is null, and the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
