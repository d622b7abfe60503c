/*
 * Builds the pop-up text and 3D highlight for a selected motion element of the simulation list,
 * and computes corner and radius figures for it. GetG0, GetG1 and GetG2G3 format the element's
 * feed, axis values and lengths and pass the text to SetString, which shows the shared label and
 * arms a ten-second timer that hides it. They then redraw the highlight through the AddMarker
 * methods. For linear and arc moves they also read neighbouring list entries through GetPnt to
 * compute the corner angle, per-axis direction changes and, for arcs, a radius figure, and move
 * the 3D cursor to the element's end position. GetDataMarker formats origin and offset markers
 * into the same label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using UsWork;

namespace UsSimulation
{
    /// <summary>
    /// Class of the highlighter for Simulation 2D (semi-transparent)
    /// and 3D (visualized over 3D shapes)
    /// </summary>
    public class UsHighLights
    {
        private Simulation3D MySimulation3D;
        private Label MyLabel;
        /// <summary>
        /// Holds exactly NumberOfAxes names copied from the configuration; the display code indexes
        /// it by axis number and always reads the first two entries.
        /// </summary>
        private string[] AxesName;
        /// <summary>
        /// Localized headings used by GetDataMarker, in the order ABSMIN, ABSMAX, WORIGIN, WOFFSET,
        /// FILEORIGIN, HORIGIN.
        /// </summary>
        private string[] _GeneralInfo = new string[6];
        /// <summary>
        /// One-shot timer: SetString starts it and its tick hides the label and disables it again.
        /// </summary>
        private DispatcherTimer TimerOfLabel = new DispatcherTimer();
        public UsHighLights(Simulation3D _MySimulation3D, Label _MyLabel)
        {
            MyLabel = _MyLabel;
            MySimulation3D = _MySimulation3D;
            _GeneralInfo[0] = StyleProp.Locale.Instance["@_ABSOLUTE MIN ORIGINS"];
            _GeneralInfo[1] = StyleProp.Locale.Instance["@_ABSOLUTE MAX ORIGINS"];
            _GeneralInfo[2] = StyleProp.Locale.Instance["@_WORK ORIGINS"];
            _GeneralInfo[3] = StyleProp.Locale.Instance["@_WORK OFFSET"];
            _GeneralInfo[4] = StyleProp.Locale.Instance["@_FILE ORIGINS"];
            _GeneralInfo[5] = StyleProp.Locale.Instance["@_HEAD ORIGINS"];
            AxesName = new string[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            MySimulation3D.MyIsoUs.UsConfig.AxesName.CopyTo(AxesName, 0);
            TimerOfLabel.Tick += new EventHandler(TimerOfLabel_Tick);
            TimerOfLabel.Interval = new TimeSpan(0, 0, 0, 0, 10000); /* 10 seconds */
        }

        private void TimerOfLabel_Tick(object sender, EventArgs e)
        {
            // Fires once, ten seconds after the latest SetString, and switches the timer off so it
            // does not keep firing.
            MyLabel.Visibility = Visibility.Hidden;
            TimerOfLabel.IsEnabled = false;
        }

        internal void ShowHidden()
        {
            // Hides the label at once without stopping the timer; a pending tick only hides it
            // again.
            MyLabel.Visibility = Visibility.Hidden;
        }

        
        
        /// <summary>
        /// Turns the stored integer feed into the displayed F value: divide by FeedResolution,
        /// multiply by 60, divide by CncTaskTime. For example, 100 with resolution 1000 and task
        /// time 2 gives 0.1, then 6, then 3.
        /// </summary>
        private double ConvVel(int Vel)
        {
            double _Vel = Vel;
            _Vel /= MySimulation3D.MyIsoUs.UsAxesValue.FeedResolution;
            _Vel *= 60;
            _Vel /= MySimulation3D.MyIsoUs.UsAxesValue.CncTaskTime;
            return _Vel;
        }
       
        /// <summary>
        /// Shared output for all highlight texts: replaces the label content, makes it visible and
        /// arms the hide timer.
        /// </summary>
        internal void SetString(string _Temp)
        {
            MyLabel.Content = _Temp;
            MyLabel.Visibility = Visibility.Visible;
            // Setting the interval and enabling the timer on every call makes the ten seconds
            // count from the latest text.
            TimerOfLabel.Interval = new TimeSpan(0, 0, 0, 0, 10000); /* 10 seconds */
            TimerOfLabel.IsEnabled = true;
            TimerOfLabel.Start();
        }
        /// <summary>
        /// Builds the rapid-move text: one-based line number, feed, axis values up to the
        /// configured count, rounded 3D and 2D lengths and tool number. It then redraws the marker
        /// with its text.
        /// </summary>
        internal void GetG0(UsG0 _G0, int _Index)
        {
            string _Temp;
            _Temp = "G0 [" + (_G0.NLine + 1).ToString() + "]\n";
            _Temp += "F: " + ConvVel(_G0.Vel).ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[0] + ": " + _G0.SaveAxisX.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[1] + ": " + _G0.SaveAxisY.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            // Axes beyond the configured count are left out; the third, fourth and fifth names are
            // paired with the Z, A and B values.
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 2) _Temp += AxesName[2] + ": " + _G0.SaveAxisZ.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 3) _Temp += AxesName[3] + ": " + _G0.AxisA.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 4) _Temp += AxesName[4] + ": " + _G0.AxisB.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            string _Temp2 = MySimulation3D.MyRound(_G0.Len3D, 3);
            _Temp += "L3D: " + _Temp2 + "\n";
            _Temp2 = MySimulation3D.MyRound(_G0.Len2D, 3);
            _Temp += "L2D: " + _Temp2 + "\n";
            _Temp += "T: " + _G0.ToolTable.ToString();
            SetString(_Temp);
            // Existing line markers are removed before this move is drawn; passing true makes
            // AddMarkerG0 also place the text marker.
            MySimulation3D.MyMarker.RemoveLineMarker();
            AddMarkerG0(_G0, true);
        }
        /// <summary>
        /// Draws a rapid move as a single segment from its start point to its end point, at twice
        /// the G0 thickness.
        /// </summary>
        internal void AddMarkerG0(UsG0 _G0, bool _NoText)
        {
            MySimulation3D.MyMarker.AddLineMarker(_G0.StartX, _G0.StartY, _G0.StartZ, _G0.AxisX, _G0.AxisY, _G0.AxisZ, MySimulation3D.UsDraw.DrawG0Thickness * 2, _G0.Len3D);
            string _Temp = "G0 L:" + (_G0.NLine + 1).ToString() + " X:" +
                _G0.SaveAxisX.ToString() + " Y:" + _G0.SaveAxisY.ToString() + " Z:" +
                _G0.SaveAxisZ.ToString();
            // The text marker is added only when _NoText is true; its numbers use default ToString
            // formatting, not NewProvider.
            if (_NoText) MySimulation3D.MyMarker.AddTextMarker(_G0.AxisX, _G0.AxisY, _G0.AxisZ, _Temp);
        }
        /// <summary>
        /// Same layout as GetG0, plus the corner angle, per-axis direction changes and feed-scaled
        /// changes from the neighbouring moves. It then points the 3D cursor at the end position.
        /// </summary>
        internal void GetG1(UsG1 _G1, int _Index)
        {
            string _Temp;
            _Temp = "G1 [" + (_G1.NLine + 1).ToString() + "]\n";
            _Temp += "F: " + ConvVel(_G1.Vel).ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[0] + ": " + _G1.SaveAxisX.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[1] + ": " + _G1.SaveAxisY.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 2) _Temp += AxesName[2] + ": " + _G1.SaveAxisZ.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 3) _Temp += AxesName[3] + ": " + _G1.AxisA.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 4) _Temp += AxesName[4] + ": " + _G1.AxisB.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            string _Temp2 = MySimulation3D.MyRound(_G1.Len3D, 3);            
            _Temp += "L3D: " + _Temp2 + "\n";
            _Temp2 = MySimulation3D.MyRound(_G1.Len2D, 3);            
            _Temp += "L2D: " + _Temp2.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";            
            // When fewer than three elements precede this one, GetSglp returns int.MinValue and
            // that value is printed as is.
            _Temp += "SGLP: " + GetSglp(_Index).ToString() + "\n_";
            _Temp += "T: " + _G1.ToolTable.ToString() + "\n";
            // SGL3D and AFC rows appear only when the helpers return arrays, which needs
            // neighbouring elements on both sides.
            int[] _Data = GetSgl3D(_Index);
            int[] _Data1;
            if (_Data != null)
            {
                for (int jj = 0; jj < _Data.Length; jj++ )
                _Temp += "SGL3D_" + AxesName[jj] + ": " + _Data[jj].ToString() + "\n";
            }
            _Data1 = GetAfc(_Index, _G1.Vel);
            if (_Data1 != null)
            {
                for (int jj = 0; jj < _Data1.Length; jj++)
                _Temp += "AFC_" + AxesName[jj] + ": " + _Data1[jj].ToString() + "\n";
            }
            // Drops the last character, the newline ending the final row, so the label has no
            // empty last line.
            _Temp = _Temp.Remove(_Temp.Length - 1);
            SetString(_Temp);
            MySimulation3D.MyMarker.RemoveLineMarker();
            AddMarkerG1(_G1, true);

            // The cursor array has one slot per axis name; X and Y always fill slots 0 and 1, and
            // Z fills slot 2 only when a third axis exists.
            double[] _Data2;
            _Data2 = new double[AxesName.Length];
            _Data2[0] = _G1.SaveAxisX;
            _Data2[1] = _G1.SaveAxisY;
            if (_Data2.Length > 2) _Data2[2] = _G1.SaveAxisZ;
            // The A value is written only when RtcPAxisA is not -1 and names a slot inside the
            // array.
            if (MySimulation3D.UsDraw.RtcPAxisA != -1 && MySimulation3D.UsDraw.RtcPAxisA < _Data2.Length) _Data2[MySimulation3D.UsDraw.RtcPAxisA] = _G1.AxisA;
            MySimulation3D.MyCursor.SetManualAxesValues(_Data2);
        }
        /// <summary>
        /// Draws the arc as a polyline through its sampled Points, one segment per consecutive
        /// pair, at the plain G1/G2/G3 thickness.
        /// </summary>
        internal void AddMarkerG2G3(UsG2G3 _G2G3, bool _NoText)
        {
            for (int ii = 0; ii < _G2G3.Points.Length - 1; ii++)
                MySimulation3D.MyMarker.AddLineMarker(_G2G3.Points[ii].X, _G2G3.Points[ii].Y, _G2G3.Points[ii].Z, _G2G3.Points[ii + 1].X, _G2G3.Points[ii + 1].Y, _G2G3.Points[ii + 1].Z, MySimulation3D.UsDraw.DrawG1G2G3Thickness, _G2G3.Len3D);
            string _Temp;
            // Sense 2 is labelled G2; any other value is labelled G3.
            if (_G2G3.Sense == 2) _Temp = "G2 ";
            else
                _Temp = "G3 ";
            _Temp += "L:" + (_G2G3.NLine + 1).ToString() + " X:" +
            _G2G3.SaveAxisX.ToString() + " Y:" + _G2G3.SaveAxisY.ToString() + " Z:" +
            _G2G3.SaveAxisZ.ToString();
            if (_NoText) MySimulation3D.MyMarker.AddTextMarker(_G2G3.AxisX, _G2G3.AxisY, _G2G3.AxisZ, _Temp);
        }

        /// <summary>
        /// Draws a linear move at twice the G1/G2/G3 thickness and optionally adds its text marker
        /// at the end point.
        /// </summary>
        internal void AddMarkerG1(UsG1 _G1, bool _NoText)
        {
            string _Temp;
            // A move with sampled Points is drawn as a polyline of consecutive pairs; without them
            // it becomes one segment from start to end.
            if (_G1.Points != null)
            {
                for (int ii = 0; ii < _G1.Points.Length - 1; ii++)
                    MySimulation3D.MyMarker.AddLineMarker(_G1.Points[ii].X, _G1.Points[ii].Y, _G1.Points[ii].Z, _G1.Points[ii + 1].X, _G1.Points[ii + 1].Y, _G1.Points[ii + 1].Z, MySimulation3D.UsDraw.DrawG1G2G3Thickness * 2, _G1.Len3D);
            }
            else
                MySimulation3D.MyMarker.AddLineMarker(_G1.StartX, _G1.StartY, _G1.StartZ, _G1.AxisX, _G1.AxisY, _G1.AxisZ, MySimulation3D.UsDraw.DrawG1G2G3Thickness * 2, _G1.Len3D);
            _Temp = "G1 L:" + (_G1.NLine + 1).ToString() + " X:" +
            _G1.SaveAxisX.ToString() + " Y:" + _G1.SaveAxisY.ToString() + " Z:" +
            _G1.SaveAxisZ.ToString();
            if (_NoText) MySimulation3D.MyMarker.AddTextMarker(_G1.AxisX, _G1.AxisY, _G1.AxisZ, _Temp);
        }

        /// <summary>
        /// Arc version of GetG1: adds the rounded radius and the ACCR figure, and otherwise follows
        /// the same rows, marker and cursor steps.
        /// </summary>
        internal void GetG2G3(UsG2G3 _G2G3, int _Index)
        {
            string _Temp;
            if (_G2G3.Sense == 2)
                _Temp = "G2 [" + (_G2G3.NLine + 1).ToString() + "]\n";
            else
                _Temp = "G3 [" + (_G2G3.NLine + 1).ToString() + "]\n";            
            _Temp += "F: " + ConvVel(_G2G3.Vel).ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[0] + ": " + _G2G3.SaveAxisX.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += AxesName[1] + ": " + _G2G3.SaveAxisY.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 2) _Temp += AxesName[2] + ": " + _G2G3.SaveAxisZ.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 3) _Temp += AxesName[3] + ": " + _G2G3.AxisA.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 4) _Temp += AxesName[4] + ": " + _G2G3.AxisB.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += "R: " + MySimulation3D.MyRound(_G2G3.Radius, 3) + "\n";
            // ACCR is the squared stored feed divided by the radius in resolution units; see
            // GetAccRadius.
            int p = GetAccRadius(_Index, _G2G3.Radius, _G2G3.Vel);
            _Temp += "ACCR: " + p.ToString() + "\n";
            string _Temp2 = MySimulation3D.MyRound(_G2G3.Len3D, 3);
            _Temp += "L3D: " + _Temp2 + "\n";
            _Temp2 = MySimulation3D.MyRound(_G2G3.Len2D, 3);
            _Temp += "L2D: " + _Temp2.ToString(MySimulation3D.MyIsoUs.NewProvider) + "\n";
            _Temp += "SGLP: " + GetSglp(_Index).ToString() + "\n_";            
            _Temp += "T: " + _G2G3.ToolTable.ToString() + "\n";
            int[] _Data = GetSgl3D(_Index);
            int[] _Data1;
            if (_Data != null)
            {
                for (int jj = 0; jj < _Data.Length; jj++)
                _Temp += "SGL3D_" + AxesName[jj] + ": " + _Data[jj].ToString() + "\n";
            }
            _Data1 = GetAfc(_Index, _G2G3.Vel);
            if (_Data1 != null)
            {
                for (int jj = 0; jj < _Data1.Length; jj++)
                _Temp += "AFC_" + AxesName[jj] + ": " + _Data1[jj].ToString() + "\n";
            }
            _Temp = _Temp.Remove(_Temp.Length - 1);
            SetString(_Temp);
            MySimulation3D.MyMarker.RemoveLineMarker();
            AddMarkerG2G3(_G2G3, true);

            double[] _Data2;
            _Data2 = new double[AxesName.Length];
            _Data2[0] = _G2G3.SaveAxisX;
            _Data2[1] = _G2G3.SaveAxisY;
            if (_Data2.Length > 2) _Data2[2] = _G2G3.SaveAxisZ;
            if (MySimulation3D.UsDraw.RtcPAxisA != -1 && MySimulation3D.UsDraw.RtcPAxisA < _Data2.Length) _Data2[MySimulation3D.UsDraw.RtcPAxisA] = _G2G3.AxisA;
            MySimulation3D.MyCursor.SetManualAxesValues(_Data2);
        }
        /// <summary>
        /// Scales the radius by AxesResolution, truncates it to int and returns |Vel²/radius| using
        /// integer division. For example, radius 10.0 with resolution 1000 gives 10000, and Vel
        /// 2000 gives 4000000/10000 = 400.
        /// </summary>
        private int GetAccRadius(int _Index, double _Radius, int _Vel)
        {
            _Radius *= MySimulation3D.MyIsoUs.UsAxesValue.AxesResolution;
            int _ivel = (int)_Radius;
            // A radius that scales below 1 truncates to 0, and the integer division then throws
            // DivideByZeroException.
            int _ARad = (_Vel * _Vel) / _ivel;
            return Math.Abs(_ARad);
        }
                     
        /// <summary>
        /// For each axis, takes the change in that axis's share of the path direction between the
        /// incoming and the outgoing move. It multiplies the change by the feed and by 100 and
        /// truncates it.
        /// </summary>
        internal int[] GetAfc(int _Index, int _Vel) 
        {            
            int[] _Data = new int[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            // Needs a previous and a next element, so the first and last list entries get null.
            if (_Index < MySimulation3D.UsDraw.MyList.Count - 1 && _Index > 0)
            {
                double[] _Pnt1 = GetPnt(_Index - 1);
                double[] _Pnt2 = GetPnt(_Index);
                double[] _Pnt3 = GetPnt(_Index + 1);
                for (int ii = 0; ii < _Data.Length; ii++)
                {
                    // _Pnt1 to _Pnt3 are the end points of the previous, current and next
                    // elements; both ratios are measured from the current end point.
                    double _Val1 = CalcVelAxis(_Pnt2, _Pnt1, ii);
                    double _Val2 = CalcVelAxis(_Pnt2, _Pnt3, ii);
                    _Val1 = Math.Abs(_Val2 - _Val1);
                    // For example, ratios 0.6 and 0.8 differ by 0.2; with feed 500 that gives 0.2
                    // × 500 × 100 = 10000.
                    _Val1 *= _Vel;
                    _Val1 *= 100;
                    _Data[ii] = (int)_Val1;
                }      
                return _Data;
            } else
            return null;
        }

        /// <summary>
        /// Convenience overload that discards the previous-point output.
        /// </summary>
        internal int[] GetSgl3D(int _Index)
        {
            double[] _Pnt1 = null;
            return GetSgl3D(_Index, out _Pnt1);
        }


        /// <summary>
        /// Per-axis change of direction ratio at this element's end point, scaled by AxesResolution
        /// and truncated. The previous element's end point is passed out for the caller.
        /// </summary>
        internal int[] GetSgl3D(int _Index, out double[] _Pnt1)
        {
            _Pnt1 = null;
            // Indexes below 2 and the element second from the end give null, and _Pnt1 stays null.
            if (_Index < 2 || _Index == MySimulation3D.UsDraw.MyList.Count - 2) return null;
            int[] _Val = new int[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            _Pnt1 = GetPnt(_Index - 1);
            double[] _Pnt3 = GetPnt(_Index + 1);
            // A next element that is past the list end or is not a G0, G1 or G2/G3 move also gives
            // null, although _Pnt1 is already set.
            if (_Pnt3 == null) return null;

            double[] _Pnt2 = GetPnt(_Index);
            for (int ii = 0; ii < _Val.Length; ii++)
            {
                double _Val1 = CalcVelAxis(_Pnt2, _Pnt1, ii);
                // For example, ratios 0.6 and 0.8 with resolution 1000 become 600 and 800, giving
                // 200.
                _Val1 *= MySimulation3D.MyIsoUs.UsAxesValue.AxesResolution;
                double _Val2 = CalcVelAxis(_Pnt2, _Pnt3, ii);
                _Val2 *= MySimulation3D.MyIsoUs.UsAxesValue.AxesResolution;
                _Val1 = Math.Abs(_Val2 - _Val1);
                _Val[ii] = (int)_Val1;
            }
            return _Val;

        }

        /// <summary>
        /// Returns the absolute component of one axis divided by the segment length. When
        /// TipoInterpLine is 0, the length uses only the two plane axes; otherwise it uses all
        /// axes. For example, from (0,0,0) to (3,4,12) with plane axes 0 and 1, the length is 5 and
        /// axis 2 gives 2.4; over all axes the length is 13 and axis 0 gives 3/13.
        /// </summary>
        private double CalcVelAxis(double[] _Start, double[] _End, int _Axis)
        {
            double[] _Vec = new double[_Start.Length];
            double _VecResult;
            double _Val;
            int axisx = MySimulation3D.UsDraw.GetAxisX;
            int axisy = MySimulation3D.UsDraw.GetAxisY;
            _VecResult = 0;
            for (int ii = 0; ii < _Start.Length; ii++)
            {
                _Vec[ii] = Math.Abs(_End[ii] - _Start[ii]);                
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.TipoInterpLine == 0)
                {
                    if (ii == axisx || ii == axisy)
                        _VecResult += _Vec[ii] * _Vec[ii];
                }
                else
                    _VecResult += _Vec[ii] * _Vec[ii];
            }
            _VecResult = Math.Sqrt(_VecResult);
            // Coincident points give a zero length, and the double division then yields NaN.
            _Val = _Vec[_Axis] / _VecResult;
            return Math.Abs(_Val);
        }

        /// <summary>
        /// Convenience overload that discards the previous-point output.
        /// </summary>
        internal int GetSglp(int _Index)
        {
            double[] _Pnt1 = null;
            return GetSglp(_Index, out _Pnt1);
        }
        /// <summary>
        /// Turning angle at the previous element's end point, in tenths of a degree and truncated.
        /// For example, a right-angle corner gives 900.
        /// </summary>
        internal int GetSglp(int _Index, out double[] _Pnt1)
        {
            _Pnt1 = null;
            // int.MinValue marks too few preceding elements to form a corner.
            if (_Index < 3) return int.MinValue;
            double[] _Pnt2 = GetPnt(_Index);
            _Pnt1 = GetPnt(_Index - 1);
            double[] _Pnt3 = GetPnt(_Index - 2);
            // The incoming direction runs from the element two back to the previous one, and the
            // outgoing direction from the previous one to the current one.
            double _Sgl = Ang2D(_Pnt1, _Pnt2, _Pnt3);
            _Sgl *= 10;
            return (int)_Sgl;
        }

        /// <summary>
        /// Measures both directions in the plane axes as angles in 0–360 degrees and returns their
        /// difference folded into 0–180. For example, 350° and 10° differ by 340, which folds to
        /// 20.
        /// </summary>
        private double Ang2D(double[] Start, double[] End, double[] Start1)
        {
            try
            {
                int axisx = MySimulation3D.UsDraw.GetAxisX;
                int axisy = MySimulation3D.UsDraw.GetAxisY;
                double _val = Math.Atan2(End[axisy] - Start[axisy], End[axisx] - Start[axisx]);
                if (_val < 0) _val = (2 * Math.PI) + _val;
                _val = _val * (180 / Math.PI);
                double _val1 = Math.Atan2(Start[axisy] - Start1[axisy], Start[axisx] - Start1[axisx]);
                if (_val1 < 0) _val1 = (2 * Math.PI) + _val1;
                _val1 = _val1 * (180 / Math.PI);
                double _Result;
                _Result = Math.Abs(_val - _val1);
                if (_Result >= 360) _Result -= 360;
                if (_Result >= 180) _Result = 360 - _Result;
                return _Result;
            }
            catch
            {
                // Any failure, such as a null point from GetPnt, gives 0 degrees rather than an
                // exception.
                return 0;
            }
        }


        /// <summary>
        /// Returns the end point of list element _Index as an array with one slot per axis. Only X,
        /// Y and Z are filled; the remaining slots stay 0.
        /// </summary>
        private double[] GetPnt(int _Index)
        {
            double[] _Pnt = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            // A negative index stands for the drawing's start position, which fills the first
            // three slots.
            if (_Index < 0)
            {
                double[] _Pnts = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
                _Pnts[0] = MySimulation3D.UsDraw.StartX;
                _Pnts[1] = MySimulation3D.UsDraw.StartY;
                _Pnts[2] = MySimulation3D.UsDraw.StartZ;
                return _Pnts;
            }
            // An index past the list end gives null, which the callers use to detect a missing
            // next element.
            if (_Index >= MySimulation3D.UsDraw.MyList.Count) return null;
            object _ElemL = MySimulation3D.UsDraw.MyList[_Index];
            Type _Type = _ElemL.GetType();

            // The comparison is on the exact runtime type, so only these three classes produce a
            // point.
            if (_Type == typeof(UsG0))
            {
                UsG0 _UsG0 = _ElemL as UsG0;
                _Pnt[0] = _UsG0.AxisX;
                _Pnt[1] = _UsG0.AxisY;
                if (_Pnt.Length > 2) _Pnt[2] = _UsG0.AxisZ;
                return _Pnt;
            }
            else if (_Type == typeof(UsG1))
            {
                UsG1 _UsG1 = _ElemL as UsG1;
                _Pnt[0] = _UsG1.AxisX;
                _Pnt[1] = _UsG1.AxisY;
                if (_Pnt.Length > 2) _Pnt[2] = _UsG1.AxisZ;
                return _Pnt;
            }
            else if (_Type == typeof(UsG2G3))
            {
                UsG2G3 _UsG2G3 = _ElemL as UsG2G3;
                _Pnt[0] = _UsG2G3.AxisX;
                _Pnt[1] = _UsG2G3.AxisY;
                if (_Pnt.Length > 2) _Pnt[2] = _UsG2G3.AxisZ;
                return _Pnt;
            }
            // Any other kind of list entry has no point and gives null.
            return null;
   
        }
        /// <summary>
        /// _Data[0] selects the heading, _Data[1] to _Data[3] hold X, Y and Z text, and _Data[4]
        /// holds the H value for HORIGIN.
        /// </summary>
        internal void GetDataMarker(string[] _Data)
        {
             string _Temp = "";
             // The first four cases set only the heading and fall through to the shared axis rows;
             // an unknown key shows the axis rows with no heading.
             switch (_Data[0])
             {
                 case "ABSMIN":
                     _Temp = _GeneralInfo[0] + '\n';
                     break;
                 case "ABSMAX":
                     _Temp = _GeneralInfo[1] + '\n';
                     break;
                 case "WORIGIN":
                     _Temp = _GeneralInfo[2] + '\n';                     
                     break;
                 case "WOFFSET":
                     _Temp = _GeneralInfo[3] + '\n';
                     break;
                 // Head origin adds Z only when a third axis exists, ends with the H value, and
                 // returns without the shared rows.
                 case "HORIGIN":
                     _Temp = _GeneralInfo[5] + '\n' + AxesName[0] + " [" + _Data[1] + "]\n" + AxesName[1] + " [" +
                     _Data[2] + "]\n" + (AxesName.Length > 2 ? AxesName[2] + " [" + _Data[3] + "]\n" : "") + "H [" + _Data[4] + "]";
                     SetString(_Temp);
                     return;
                 // File origin places _Data[3] beside the heading instead of as a Z row, and lists
                 // only the first two axes.
                 case "FILEORIGIN":
                     _Temp = _GeneralInfo[4] + " [" + _Data[3] +"]\n";
                     _Temp += AxesName[0] + " [" + _Data[1] + "]\n" + AxesName[1] + " [" + 
                     _Data[2] + "]\n";                     
                     SetString(_Temp);
                     return;
             }
             // Shared rows: X and Y, plus Z on a new line when a third axis name exists, with no
             // trailing newline.
             _Temp += AxesName[0] + " [" + _Data[1] + "]\n" + AxesName[1] + " [" +
             _Data[2] + "]" + (AxesName.Length > 2 ? "\n" + AxesName[2] + " [" + _Data[3] + "]" : "");             
             SetString(_Temp);
        }
        
    }
}
