/*
 * Holds the styles shared by the editor's windows as bindable properties, plus a breakpoint flag.
 * Every assignment raises PropertyChanged, so any element whose Style is bound to one of these
 * property names restyles itself. Windows such as ModifyMask and WatchWindow build those bindings
 * from plain strings like "UsGridStyle" and point the Source at the editor's instance. The string
 * names there and the property names here must therefore match exactly.
 */
using System.ComponentModel;
using System.Windows;

namespace UsGcodeEditor
{
    /// <summary>
    /// Stili dell'editor e delle sue finestre (binding da UsEditor, MdiWindows, EditMask, InputMaskWindow, ...).
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields. Set them only through the properties, since a direct write raises no
        /// notification and bound elements keep their old style.
        /// </summary>
        private Style _UsGridStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsBorderAbsStyle;
        private Style _UsLabelStyle;
        private Style _UsProgressBarStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsContextMenuStyle;
        private Style _UsTabItemStyle;
        private bool _UsBreakPointsState;

        /// <summary>
        /// Every setter below notifies even when the new value equals the old one, so assigning the
        /// same Style again still makes bindings re-read it.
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

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }

        public Style UsBorderAbsStyle
        {
            get { return _UsBorderAbsStyle; }
            set
            {
                _UsBorderAbsStyle = value;
                OnPropertyChanged("UsBorderAbsStyle");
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

        public Style UsProgressBarStyle
        {
            get { return _UsProgressBarStyle; }
            set
            {
                _UsProgressBarStyle = value;
                OnPropertyChanged("UsProgressBarStyle");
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

        public Style UsContextMenuStyle
        {
            get { return _UsContextMenuStyle; }
            set
            {
                _UsContextMenuStyle = value;
                OnPropertyChanged("UsContextMenuStyle");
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

        /// <summary>
        /// Not a Style but a plain flag with the same change notification, for bindings that follow
        /// the breakpoint state.
        /// </summary>
        public bool UsBreakPointsState
        {
            get { return _UsBreakPointsState; }
            set
            {
                _UsBreakPointsState = value;
                OnPropertyChanged("UsBreakPointsState");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies listeners with the given name, which must be the exact binding path subscribers
        /// use or they will not update.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
