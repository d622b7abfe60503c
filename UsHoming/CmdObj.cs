/*
 * Holds the homing window's styles as bindable properties, along with the enable and homing state
 * of each axis, which it mirrors onto LED images in that window. The constructor sizes both state
 * arrays to the axis count. Assigning SetEnable or SetHome copies the new flags in, switches each
 * axis's LED image between the window's LedOn and LedOff sources, then notifies bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UsHoming
{
    /// <summary>
    /// Stili della finestra del Plug In (binding per nome proprieta', vedi GetAllBinding)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;
        private Style _UsTabItemStyle;
        private Style _UsBorderNameAxesStyle;
        private Style _UsLabelNameAxesStyle;
        private Style _UsLabelStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsPlugInButtonStyle;

        /// <summary>
        /// Number of axes; it bounds the LED loop and sets the length of both state arrays.
        /// </summary>
        private int m_AxesNumber;
        private UsHomingWindow m_HomeWin;
        private bool[] _StatusEnable;
        private bool[] _StatusHome;

        public CmdObj(int AxesNumber, UsHomingWindow HomeWin)
        {
            m_AxesNumber = AxesNumber;
            m_HomeWin = HomeWin;
            _StatusEnable = new bool[AxesNumber];
            _StatusHome = new bool[AxesNumber];
        }

        /// <summary>
        /// Each style setter stores the value and notifies under the property's own name, which is
        /// the path bindings use.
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
        /// Stato abilitazione assi: led ImgEnable_n acceso/spento
        /// </summary>
        public bool[] SetEnable
        {
            // Returns the internal array itself, so writing its elements changes the state without
            // updating any LED or notifying.
            get { return _StatusEnable; }
            set
            {
                // Copies rather than keeps the caller's array. The value must be non-null and no
                // longer than the axis count, or CopyTo throws; a shorter array leaves the
                // remaining axes unchanged.
                value.CopyTo(_StatusEnable, 0);
                SetLed("ImgEnable_", _StatusEnable);
                OnPropertyChanged("SetEnable");
            }
        }

        /// <summary>
        /// Stato azzeramento assi: led ImgHome_n acceso/spento
        /// </summary>
        public bool[] SetHome
        {
            get { return _StatusHome; }
            set
            {
                // Same copy rules as SetEnable.
                value.CopyTo(_StatusHome, 0);
                SetLed("ImgHome_", _StatusHome);
                OnPropertyChanged("SetHome");
            }
        }

        /// <summary>
        /// Looks up images by prefix plus axis index, e.g. "ImgHome_2" for the third axis. An axis
        /// without such an element in the window is skipped.
        /// </summary>
        private void SetLed(string ImageName, bool[] Status)
        {
            for (int i = 0; i < m_AxesNumber; i++)
            {
                Image _Led = m_HomeWin.FindName(ImageName + i.ToString()) as Image;
                if (_Led != null) _Led.Source = Status[i] ? m_HomeWin.LedOn.Source : m_HomeWin.LedOff.Source;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
