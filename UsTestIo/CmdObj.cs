/*
 * Binds one page of 16 digital inputs and 16 outputs of the test window to its controls and holds
 * the styles the window uses. The constructor looks up every numbered Label and Image by name
 * once. After that, each array setter writes its first 16 entries directly into those controls and
 * raises PropertyChanged, so the controls are updated immediately rather than through bindings.
 * The style properties only store their value and notify.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UsTestIo
{
    /// <summary>
    /// Stili e stato della pagina di 16 ingressi/uscite della UsTestIoWindow:
    /// numeri e nomi vanno nelle Label LblNrInput/LblInput (LblNrOutput/LblOutput), lo stato nei led ImgInput/ImgOutput
    /// See Also: DigitalInputs, DigitalOutputs (CommonClass.cs)
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Page size: the controls must be named with suffixes 0 to 15, and each array passed to a
        /// setter needs at least 16 entries.
        /// </summary>
        const int NR_IO_PAGE = 16;

        UsTestIoWindow m_UsWindow;
        Label[] m_LblNrInput = new Label[NR_IO_PAGE];
        Label[] m_LblInput = new Label[NR_IO_PAGE];
        Image[] m_ImgInput = new Image[NR_IO_PAGE];
        Label[] m_LblNrOutput = new Label[NR_IO_PAGE];
        Label[] m_LblOutput = new Label[NR_IO_PAGE];
        Image[] m_ImgOutput = new Image[NR_IO_PAGE];

        string[] _DigitalNrInput;
        string[] _DigitalInputName;
        /// <summary>
        /// Status arrays start as 16 false values, while the number and name arrays start null
        /// until assigned.
        /// </summary>
        bool[] _DigitalInputStatus = new bool[NR_IO_PAGE];
        string[] _DigitalNrOutput;
        string[] _DigitalOutputName;
        bool[] _DigitalOutputStatus = new bool[NR_IO_PAGE];

        private Style _UsGridStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsTextBox;

        public CmdObj(UsTestIoWindow UsWindow)
        {
            m_UsWindow = UsWindow;
            for (int i = 0; i < NR_IO_PAGE; i++)
            {
                // Looked up once here; FrameworkElement.FindName returns null for a name that is
                // not present, and that null stays in the slot.
                m_LblNrInput[i] = (Label)m_UsWindow.FindName("LblNrInput" + i.ToString());
                m_LblInput[i] = (Label)m_UsWindow.FindName("LblInput" + i.ToString());
                m_ImgInput[i] = (Image)m_UsWindow.FindName("ImgInput" + i.ToString());
                m_LblNrOutput[i] = (Label)m_UsWindow.FindName("LblNrOutput" + i.ToString());
                m_LblOutput[i] = (Label)m_UsWindow.FindName("LblOutput" + i.ToString());
                m_ImgOutput[i] = (Image)m_UsWindow.FindName("ImgOutput" + i.ToString());
            }
        }

        #region Ingressi
        public string[] DigitalNrInput
        {
            get { return _DigitalNrInput; }
            set
            {
                _DigitalNrInput = value;
                // The array is stored by reference and only its first 16 entries are shown.
                for (int i = 0; i < NR_IO_PAGE; i++) m_LblNrInput[i].Content = _DigitalNrInput[i];
                OnPropertyChanged("DigitalNrInput");
            }
        }

        public string[] DigitalInputName
        {
            get { return _DigitalInputName; }
            set
            {
                _DigitalInputName = value;
                for (int i = 0; i < NR_IO_PAGE; i++) m_LblInput[i].Content = _DigitalInputName[i];
                OnPropertyChanged("DigitalInputName");
            }
        }

        public bool[] DigitalInputStatus
        {
            get { return _DigitalInputStatus; }
            set
            {
                _DigitalInputStatus = value;
                for (int i = 0; i < NR_IO_PAGE; i++)
                {
                    // Each true entry gets the window's LedOn image source and each false entry
                    // gets LedOff, so every led shares those two sources.
                    if (_DigitalInputStatus[i]) m_ImgInput[i].Source = m_UsWindow.LedOn.Source;
                    else m_ImgInput[i].Source = m_UsWindow.LedOff.Source;
                }
                OnPropertyChanged("DigitalInputStatus");
            }
        }
        #endregion

        #region Uscite
        public string[] DigitalNrOutput
        {
            get { return _DigitalNrOutput; }
            set
            {
                _DigitalNrOutput = value;
                for (int i = 0; i < NR_IO_PAGE; i++) m_LblNrOutput[i].Content = _DigitalNrOutput[i];
                OnPropertyChanged("DigitalNrOutput");
            }
        }

        public string[] DigitalOutputName
        {
            get { return _DigitalOutputName; }
            set
            {
                _DigitalOutputName = value;
                for (int i = 0; i < NR_IO_PAGE; i++) m_LblOutput[i].Content = _DigitalOutputName[i];
                OnPropertyChanged("DigitalOutputName");
            }
        }

        public bool[] DigitalOutputStatus
        {
            get { return _DigitalOutputStatus; }
            set
            {
                _DigitalOutputStatus = value;
                for (int i = 0; i < NR_IO_PAGE; i++)
                {
                    // Same led mapping as the inputs, applied to the output images.
                    if (_DigitalOutputStatus[i]) m_ImgOutput[i].Source = m_UsWindow.LedOn.Source;
                    else m_ImgOutput[i].Source = m_UsWindow.LedOff.Source;
                }
                OnPropertyChanged("DigitalOutputStatus");
            }
        }
        #endregion

        #region Stili
        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                // Style setters update no control directly; the window sees the change only
                // through PropertyChanged.
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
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

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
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
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
