/*
 * Acts as the binding source for the axis panel. It holds one Style per kind of control plus the
 * per-axis homing and enable flags with their LED images, and it raises PropertyChanged whenever
 * one of them is set. Setting SetHome or SetEnable copies the flags in, picks the panel's LedOn or
 * LedOff image for each axis and then announces the matching image array. All array sizes are
 * fixed by the axis count passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace UsExtendedAxisViewPos
{
    public class CmdObj : INotifyPropertyChanged
    {

        /// <summary>
        /// These arrays are allocated once and reused; the image properties return these same
        /// instances, so listeners learn of changes only through the notification.
        /// </summary>
        ImageSource[] _StatusImgHome;
        ImageSource[] _StatusImgEnable;
        bool[] _StatusHome;
        bool[] _StatusEnable;
        

        int m_AxesNumber;
        /// <summary>
        /// Back-reference used to read the current LedOn and LedOff images, which must be set on
        /// the panel before SetHome or SetEnable is assigned.
        /// </summary>
        AxisPosManager m_UsPanel;
        public CmdObj(int AxesNumber, AxisPosManager UsPanel)
        {
           
            m_UsPanel = UsPanel;
            m_AxesNumber = AxesNumber;
            _StatusImgHome = new ImageSource[AxesNumber];
            _StatusImgEnable = new ImageSource[AxesNumber];
            _StatusHome = new bool[AxesNumber];
            _StatusEnable = new bool[AxesNumber];
        }

        private Style _UsGridStyle;
        private Style _UsBorderStyle;
        /// <summary>
        /// Each Style property stores its value and raises PropertyChanged with its own name, so
        /// any binding whose path names it applies the new style.
        /// </summary>
        public Style UsBorderStyle
        {
            get
            {
                return _UsBorderStyle;

            }
            set
            {

                _UsBorderStyle = value;

                OnPropertyChanged("UsBorderStyle");
            }
        }
        private Style _UsSliderStyle;
        public Style UsSliderStyle
        {
            get
            {
                return _UsSliderStyle;

            }
            set
            {

                _UsSliderStyle = value;

                OnPropertyChanged("UsSliderStyle");
            }
        }

        Style _UsTextBox;
        public Style UsTextBox
        {
            get
            {
                return _UsTextBox;

            }
            set
            {

                _UsTextBox = value;

                OnPropertyChanged("UsTextBox");
            }
        }

        Style _UsLabelStyle;
        public Style UsLabelStyle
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
        Style _UsLabelAbsStyle;
        public Style UsLabelAbsStyle
        {
            get
            {
                return _UsLabelAbsStyle;

            }
            set
            {

                _UsLabelAbsStyle = value;

                OnPropertyChanged("UsLabelAbsStyle");
            }
        }

        public Style UsGridStyle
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

        private Style _UsLabelCommandsStyle;
        public Style UsLabelCommandsStyle
        {
            get
            {
                return _UsLabelCommandsStyle;

            }
            set
            {

                _UsLabelCommandsStyle = value;

                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }

        private Style _UsButtonCommandsStyle;
        public Style UsButtonCommandsStyle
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

        private Style _UsBorderNameAxesStyle;
        public Style UsBorderNameAxesStyle
        {
            get
            {
                return _UsBorderNameAxesStyle;

            }
            set
            {

                _UsBorderNameAxesStyle = value;

                OnPropertyChanged("UsBorderNameAxesStyle");
            }
        }

        private Style _UsLabelNameAxesStyle;
        public Style UsLabelNameAxesStyle
        {
            get
            {
                return _UsLabelNameAxesStyle;

            }
            set
            {

                _UsLabelNameAxesStyle = value;

                OnPropertyChanged("UsLabelNameAxesStyle");
            }
        }
        private Style _UsLabelHomeStyle;
        public Style UsLabelHomeStyle
        {
            get
            {
                return _UsLabelHomeStyle;

            }
            set
            {

                _UsLabelHomeStyle = value;

                OnPropertyChanged("UsLabelHomeStyle");
            }
        }

        

        public bool[] SetHome
        {
            get { return _StatusHome; }
            set
            {
                // The incoming array is copied, not kept. It must not be longer than the axis
                // count or CopyTo throws, and a shorter one leaves the remaining flags as they
                // were. Assigning the array to itself rebuilds the images from the current LED
                // sources.
                value.CopyTo(_StatusHome, 0);
                for (int i = 0; i < m_AxesNumber; i++)
                {
                    if (_StatusHome[i]) _StatusImgHome[i] = m_UsPanel.LedOn.Source;
                    else _StatusImgHome[i] = m_UsPanel.LedOff.Source;

                }
                // This assignment only raises the ImageHome notification; the array was already
                // updated in place above.
                ImageHome = _StatusImgHome;
            }
        }

        public bool[] SetEnable
        {
            get { return _StatusEnable; }
            set
            {
                  // Same rules as SetHome: the array is copied in and must not be longer than the
                  // axis count.
                  value.CopyTo(_StatusEnable, 0); 
                for (int i = 0; i < m_AxesNumber; i++)
                {
                    if (_StatusEnable[i]) _StatusImgEnable[i] = m_UsPanel.LedOn.Source;
                    else _StatusImgEnable[i] = m_UsPanel.LedOff.Source;
                
                }
                ImageEnable = _StatusImgEnable;
            }
        }

        /// <summary>
        /// The setter uses no value and only raises PropertyChanged; the getter returns the array
        /// that SetEnable fills.
        /// </summary>
        public ImageSource[] ImageEnable
        {
            get { return _StatusImgEnable; }
            set
            {
                
                OnPropertyChanged("ImageEnable");
            }
        }


        public ImageSource[] ImageHome
        {
            get { return _StatusImgHome; }
            set
            {
               
                OnPropertyChanged("ImageHome");
            }
        }



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event fires only when there is a subscriber; with none, setting a property just
        /// stores the value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


    }









}
