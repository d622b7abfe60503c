/*
 * Shows a small popup for one axis of the homing panel, placed beside a point the panel supplies,
 * and reused for other axes through InfoMove. It shows the axis' index phase, worked out from a
 * machine parameter and the encoder index shift. It offers two actions that need the password. One
 * toggles the stored refresh-home flag that the home manager reads in _GetRefreshType. The other
 * forces homing by writing the axis' RZERO_MODE and software limit parameters. Styles come from
 * the panel's style dictionary and are applied again on each SetStyle call.
 */
using System.Windows;
using StyleProp;
using UsWork;
using System;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace UsHoming
{
    public partial class UsHomingInfo : Window
    {
        /// <summary>
        /// Screen point the popup is anchored to; _Move puts the window's right edge on its X and
        /// centres the window vertically on its Y.
        /// </summary>
        Point Position;
        internal int AxisIndex;
        UsHomingWindow MyHome;
        /// <summary>
        /// Cached copy of the AxisRefreshHome_&lt;index&gt; setting, true when the stored value is
        /// "1"; it picks the refresh button's label and which value the next toggle writes.
        /// </summary>
        bool _IsRefresh;

        public UsHomingInfo( UsHomingWindow _MyHome, Point _Position, int _AxisIndex )
        {
            MyHome = _MyHome;
            Position = _Position;
            AxisIndex = _AxisIndex;
            
            // InitializeComponent has to run before SetStyle and Translate, because both assign to
            // the named controls it creates.
            InitializeComponent();
            SetStyle(MyHome.LastStyle);
            
            _IsRefresh = MyHome.MyHomeManager._GetRefreshType(AxisIndex);
            Translate();
        }

        private void BtnForceHome_Click(object sender, RoutedEventArgs e)
        {
            ForceHoming();
        }

        private void BtnRefreshHome_Click(object sender, RoutedEventArgs e)
        {
            _RefreshHome();
        }

        /// <summary>
        /// Flips the refresh flag and stores it as "1" or "0" under AxisRefreshHome_&lt;axis
        /// index&gt;, the key _GetRefreshType reads, so the next homing run follows the new choice.
        /// With "1", StartHoming skips axes that are already homed. A rejected password changes
        /// nothing.
        /// </summary>
        private void _RefreshHome()
        {
            // Controllo caratteri inseriti.
            bool W1 = MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsPassWordManagement.TestUsPassWord(InsertPassWord.Text, 1);
            bool W2 = MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsPassWordManagement.TestUsPassWord(InsertPassWord.Text, 2);
            // Either password check passing, with argument 1 or 2, is enough.
            if (W1 || W2)
            {
                string _PName = "AxisRefreshHome_" + AxisIndex.ToString();
                if (_IsRefresh == true)
                {
                    _IsRefresh = false;
                    UsStyles.Instance.MyUsEnvironment.SetValue(_PName, "0",
                        MyHome.MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC);
                }
                else
                {
                    _IsRefresh = true;
                    UsStyles.Instance.MyUsEnvironment.SetValue(_PName, "1",
                        MyHome.MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC);
                }
                // Relabels the button so it matches the value just stored.
                _SetRefresh();
            }
            else
            {
                string Msg1 = Locale.Instance["@_ERROR PASSWORD"];
                MessageBox.Show(Msg1, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes RZERO_MODE_&lt;axis name&gt; = 32, which StartHoming treats as an axis to skip,
        /// and opens the software limits to -99999999 and 99999999. Nothing is written unless the
        /// password passes and the user answers Yes.
        /// </summary>
        private void ForceHoming()
        {
            string Msg;
            // Controllo caratteri inseriti.
            bool W1 = MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsPassWordManagement.TestUsPassWord(InsertPassWord.Text, 1);
            bool W2 = MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsPassWordManagement.TestUsPassWord(InsertPassWord.Text, 2);
            if (W1 || W2)
            {
                string Msg1 = Locale.Instance["@_WARNING RZERO_MODE SET TO 32"];
                Msg = "\n" + Locale.Instance["@_AXIS LIMIT SOFTWARE DISABLED"];
                MessageBoxResult SaveChoice = MessageBox.Show(Msg1 + Msg,
                                Locale.Instance["@_WARNING"], MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Any answer other than Yes leaves all three parameters untouched.
                if (SaveChoice != MessageBoxResult.Yes) return;

                // Force HOME.
                string _PName = "RZERO_MODE_" + MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[AxisIndex];
                MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.WriteParameterByName(_PName, 32, true);
                // Disabilitazione limiti software.
                _PName = "LIMITE_N_" + MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[AxisIndex];
                MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.WriteParameterByName(_PName, -99999999, true);
                _PName = "LIMITE_P_" + MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[AxisIndex];
                MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.WriteParameterByName(_PName, 99999999, true);
            }
            else
            {
                string Msg1 = Locale.Instance["@_ERROR PASSWORD"];
                MessageBox.Show(Msg1, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the title from the localized caption plus the axis name. It ends with
        /// _SetRefresh, so the refresh button label also follows _IsRefresh. It runs again from
        /// InfoMove after the axis changes.
        /// </summary>
        private void Translate()
        {
            LabelAxisName.Content = Locale.Instance["@_AXIS HOME INFO"];
            LabelAxisName.Content += " " + MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[AxisIndex]; 
            LabelIndexPhase.Content = Locale.Instance["@_INDEX PHASE"];
            LabelInsertPsw.Content = Locale.Instance["@_PASSWORD"];

            BtnForceHome.Content = Locale.Instance["@_FORCE HOME"];

            _SetRefresh();
        }
        private void _SetRefresh()
        {
            if (_IsRefresh == true) BtnRefreshHome.Content = Locale.Instance["@_REFRESH HOME"];
            else BtnRefreshHome.Content = Locale.Instance["@_NOTREFRESH HOME"];
        }

        /// <summary>
        /// Reuses the open window for another axis: the index, anchor and refresh flag are replaced
        /// before relabelling, then _Move repositions the window and reads the index phase again.
        /// </summary>
        internal void InfoMove(Point _Position, int _AxisIndex)
        {
            AxisIndex = _AxisIndex;
            Position = _Position;
            _IsRefresh = MyHome.MyHomeManager._GetRefreshType(AxisIndex);
            Translate();
            _Move();
        }

        private void _Move()
        {
            // Example: an anchor of (800, 300) with a 200 by 100 window gives Left 600 and Top
            // 250, so the window sits left of the point and is centred on it.
            Left = Position.X - this.Width;
            Top = Position.Y - (this.Height / 2);
            // The phase is read again on every move, which covers the first display through
            // Window_Loaded and every InfoMove.
            ReadIndexPhase();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _Move();
        }

        /// <summary>
        /// Shows a value only for an axis whose homing status bit is set. Otherwise, or when either
        /// value can't be read, or when anything throws, the label shows "....".
        /// </summary>
        private void ReadIndexPhase()
        {
            int MSOF = 0; int ValMSOF = 0;

            if (MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[AxisIndex])
            {
                try
                {
                    // MSOF Acquisizione parametro.
                    string _PName = MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[AxisIndex];
                    if (MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.GetParameterValueByName("MSOF_" + _PName,
                        out MSOF) == false)
                    {
                        IndexPhase.Content = "....";
                        return;
                    }
                    // Index shift.
                    if (MyHome.MyGestUsHoming.MyManager.MyIsoUs.UsAxesHomingEnable.ReadEncoderIndexShift(AxisIndex, 
                        out ValMSOF) == false) 
                    {
                        IndexPhase.Content = "....";
                        return;
                    }
                    double TMSOF = ValMSOF; double TempVal = MSOF;
                    // The shift is scaled so that a shift equal to MSOF reads 360: value = 360000
                    // / MSOF * shift / 1000. Example: MSOF 4000 and shift 1000 give 360000 / 4000
                    // = 90, times 1000 = 90000, divided by 1000 = 90.
                    double ConvVal = 360000; TMSOF = (ConvVal / TempVal) * TMSOF; TMSOF /= 1000;
                    IndexPhase.Content = TMSOF.ToString();
                }
                catch { IndexPhase.Content = "...."; }
            }
            else IndexPhase.Content = "....";
        }

        /// <summary>
        /// Saves the style name under "Style" for the current CNC index, then looks up each named
        /// Style in the panel's dictionary entry for that name. An unknown style name throws
        /// KeyNotFoundException from the outer Dictionary.
        /// </summary>
        internal void SetStyle(string NameStyle)
        {
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,
                MyHome.MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC);
            object tmp = ((System.Collections.Generic.Dictionary<string, ResourceDictionary>)
                MyHome.MyPanelStyle)[NameStyle]["UsPolyInfo"];
            MyPolygon.Style = (Style)tmp;
            tmp = ((System.Collections.Generic.Dictionary<string, ResourceDictionary>)
                 MyHome.MyPanelStyle)[NameStyle]["LabelCommandsStyle"];
            LabelAxisName.Style = (Style)tmp;
            // One label style is shared by the axis title, the phase caption and the phase value.
            LabelIndexPhase.Style = (Style)tmp;
            IndexPhase.Style = (Style)tmp;
            tmp = ((System.Collections.Generic.Dictionary<string, ResourceDictionary>)
                MyHome.MyPanelStyle)[NameStyle]["BorderNameAxesStyle"];
            BorderIndexPhase.Style = (Style)tmp;
            tmp = ((System.Collections.Generic.Dictionary<string, ResourceDictionary>)
                MyHome.MyPanelStyle)[NameStyle]["PlugInButton"];
            BtnForceHome.Style = (Style)tmp;
            BtnRefreshHome.Style = (Style)tmp;
            tmp = ((System.Collections.Generic.Dictionary<string, ResourceDictionary>)
                MyHome.MyPanelStyle)[NameStyle]["TextBoxStyle"];
            InsertPassWord.Style = (Style)tmp;
        }
    }
}
