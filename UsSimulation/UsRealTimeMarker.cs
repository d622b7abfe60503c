/*
 * Draws a real-time trace of the toolpath over the 3D view as the controller reports the line it
 * is executing. Path segments are collected beforehand as CsRealMarker entries through AddInList;
 * when a run starts, Start subscribes to WorklineRealChanged, and each reported line is looked up,
 * its segments appended to the current LinesVisual3D and any unmarked earlier entries filled in.
 * Segments are spread over several LinesVisual3D batches of about MAX_ELEM_PRES points. When the
 * run stops the subscription is dropped and a two-second timer removes the trace, while a new
 * Start before then removes it at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Threading;

namespace UsSimulation
{
    public class UsRealTimeMarker
    {
        /// <summary>
        /// Point count at which a new batch is started; it is checked after a whole entry is
        /// appended, so a batch can go past it.
        /// </summary>
        const int MAX_ELEM_PRES = 100;
        Simulation3D MySimulation3D;

        bool _EnableMarkerRealTime;
        System.Windows.Media.Color _MarkerColor;
        /// <summary>
        /// Index in MyMarker where the next search begins, so an entry before the last match is not
        /// found again until Start resets it to 0.
        /// </summary>
        int _LastIndex;
        double _MarkerThickness;
        bool FirstTime;
        DispatcherTimer TimerClear = new DispatcherTimer();
        /// <summary>
        /// True between the run-start and run-stop events; blocks changes to thickness and the
        /// enable flag during a run.
        /// </summary>
        bool IsInRun = false;

        List<CsRealMarker> MyMarker = new List<CsRealMarker>();
        List<LinesVisual3D> _PresMarker = new List<LinesVisual3D>();
        Point3DCollection MyPoint_Marker = new Point3DCollection();
        bool _IsStart = false;
        /// <summary>
        /// Last line number processed, kept across runs; starts at int.MaxValue.
        /// </summary>
        int _LastLine = int.MaxValue;

        public UsRealTimeMarker(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            MySimulation3D.MyIsoUs.RunStopChangedWithType += MyIsoUs_RunStopChangedWithType;
            GetEnvironement();
            TimerClear.Tick += TimerClear_Tick;
            TimerClear.Interval = new TimeSpan(0, 0, 0, 0, 2000);
        }

        void TimerClear_Tick(object sender, EventArgs e)
        {
            // With no entries nothing is removed and the timer is not disabled, so it keeps
            // ticking every 2 s.
            if (MyMarker.Count == 0) return;
           
            _RemoveMarker();
            TimerClear.IsEnabled = false;
        }

        void MyIsoUs_RunStopChangedWithType(object sender, UsWork.TypeRunArgs e)
        {
            // Outside real-simulation mode, events with a TypeRun above zero are dropped except
            // BlockStep; a TypeRun of zero always passes.
            if (e.TypeRun > 0 && !MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.ModeRealSimulation) //Non Considera il marker se non in real simullation
            {
                if (e.TypeRun != UsWork.TypeRun.BlockStep) return; //Forzatura del Marker in modo BLOCKSTEP
            }
            // e.Value true means the run started, false that it stopped.
            IsInRun = e.Value;
            if (e.Value) Start();
            else Stop();
        }

        void MyIsoUs_WorklineRealChanged(object sender, UsWork.GenArgs e)
        {
                ProcessMark(e.Value);
        }

        public double MarkerThickness
        {
            get
            {
                return _MarkerThickness;
            }
            set
            {
                if (IsInRun) return;
                _MarkerThickness = value;
                // Saved per CNC index with the IsoUs number format, the same one GetEnvironement
                // uses to parse it back.
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MarkerThickness", value.ToString(MySimulation3D.MyIsoUs.NewProvider), MySimulation3D.MyIsoUs.GetIndexCnC);

            }
        }

        public bool EnableMarkerRealTime
        {
            get
            {
                return _EnableMarkerRealTime;
            }
            set
            {
                if (IsInRun) return;
                _EnableMarkerRealTime = value;
                
                // Keeps the toolbar toggle in step with the setting.
                MySimulation3D.BtnShowRealTimeMarker.IsChecked = value;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("EnableMarkerRealTime", value.ToString(), MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        public System.Windows.Media.Color MarkerColor
        {
            get
            {
                return _MarkerColor;
            }
            set
            {
                // The colour is not blocked during a run, but it only reaches batches created
                // afterwards, since _AddPres copies it at creation.
                _MarkerColor = value;
                MySimulation3D._ConvertToRgb("MarkerColor", value);
            }
        }

        private void _RemoveMarker()
        {
            // With _IsStart cleared, the next Start does not remove again, and Stop does nothing
            // until then.
            _IsStart = false;

            DeselectAll();
            MyPoint_Marker.Clear();
            // Each batch visual is taken out of the viewport before the list is emptied; MyMarker
            // entries are kept, only their marks are reset.
            for (int i = 0; i < _PresMarker.Count; i++) MySimulation3D.MyViewport3D.Children.Remove(_PresMarker[i]);
            _PresMarker.Clear();
        }

        private void DeselectAll()
        {
            for (int i = 0; i < MyMarker.Count; i++) MyMarker[i].IsMarked = false;
        }

        internal void ClearList()
        {
            // Drops the entries but leaves any drawn trace in the viewport.
            MyMarker.Clear();
        }

        internal void AddInList(CsRealMarker _Data)
        {
            if (!EnableMarkerRealTime) return;
            MyMarker.Add(_Data);
        }

        /// <summary>
        /// Appends an entry's polyline as separate segments: points p0,p1,p2 go in as p0,p1,p1,p2,
        /// so n points add 2(n-1); nothing happens before Start has created a batch.
        /// </summary>
        private void _AddMarker(int _Index)
        {
            if (_PresMarker.Count == 0) return;
            for (int i = 0; i < MyMarker[_Index].Points.Length - 1; i++)
            {
                _PresMarker[_PresMarker.Count - 1].Points.Add(MyMarker[_Index].Points[i]);
                _PresMarker[_PresMarker.Count - 1].Points.Add(MyMarker[_Index].Points[i + 1]);
            }
        }

    

        private void Mark(int Nline)
        {
            // Searches forward from _LastIndex for the first entry with this line number; an
            // unknown line changes nothing.
            for (int i = _LastIndex; i < MyMarker.Count; i++)
            {
                if (Nline == MyMarker[i].Nline)
                {
                    _LastIndex = i;
                    _AddMarker(i);
                    MyMarker[i].IsMarked = true;
                    if (i > 0) //Automark Previous line
                    {
                        // Walks back and draws each unmarked entry, stopping at the first one
                        // already marked; on a run's first match this reaches index 0, so a first
                        // report at entry 5 also draws entries 4 down to 0.
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (MyMarker[j].IsMarked) return;
                            _AddMarker(j);
                            MyMarker[j].IsMarked = true;
                            // Checked after each entry here, since many entries can be added in
                            // one call.
                            if (_PresMarker[_PresMarker.Count - 1].Points.Count >= MAX_ELEM_PRES) _AddPres();
                        }
                    }
                    return;
                }
            }
        }

        private void ProcessMark(int Nline)
        {
            if (MyMarker.Count == 0) return;
            if (FirstTime)
            {
                FirstTime = false;
                // The first line reported after Start is dropped when it is not below the last
                // line of the previous run; with _LastLine starting at int.MaxValue, the very
                // first run keeps it.
                if (Nline >= _LastLine) return;
            }
            _LastLine = Nline;
            Mark(Nline);
            if (_PresMarker.Count == 0) return;
            if (_PresMarker[_PresMarker.Count - 1].Points.Count >= MAX_ELEM_PRES) _AddPres();
        }

        private void _AddPres()
        {
            // Each batch gets its own point collection, also held in MyPoint_Marker; colour and
            // thickness are read now and not updated later.
            MyPoint_Marker = new Point3DCollection();
            _PresMarker.Add(new LinesVisual3D());
            _PresMarker[_PresMarker.Count - 1].Color = MarkerColor;
            _PresMarker[_PresMarker.Count - 1].Thickness = MarkerThickness;
            _PresMarker[_PresMarker.Count - 1].Points = MyPoint_Marker;
            _PresMarker[_PresMarker.Count - 1].IsRendering = false;
            MySimulation3D.MyViewport3D.Children.Add(_PresMarker[_PresMarker.Count - 1]);
        }

        public void Start()
        {
            if (!EnableMarkerRealTime) return;
            // Cancels a pending clear from the previous run so it cannot remove the new trace.
            TimerClear.IsEnabled = false;
            // Stop leaves _IsStart true, so a trace from the previous run is removed here instead
            // of waiting for the timer.
            if (_IsStart) _RemoveMarker();
            FirstTime = true;
            _IsStart = true;
            _LastIndex = 0;
            MySimulation3D.MyIsoUs.WorklineRealChanged += MyIsoUs_WorklineRealChanged;
            // Any earlier batches were already removed from the viewport by _RemoveMarker, so only
            // the list needs resetting before the first batch is created.
            _PresMarker.Clear();
            _AddPres();
        }

        public void Stop()
        {
            // Stop without a matching Start, or after the trace was already removed, does nothing.
            if (!_IsStart) return;
            MySimulation3D.MyIsoUs.WorklineRealChanged -= MyIsoUs_WorklineRealChanged;
            // The trace stays visible for about 2 s after the run stops, then the tick removes it.
            TimerClear.Start();
        }

        private void GetEnvironement()
        {
            // Defaults are black, enabled and thickness 3; this runs from the constructor while
            // IsInRun is false, so the setters accept the values and write them back to the
            // environment.
            MarkerColor = MySimulation3D._GetColor("MarkerColor", "0,0,0");
            string Val = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("EnableMarkerRealTime", "True", MySimulation3D.MyIsoUs.GetIndexCnC);
            // bool.Parse accepts only True or False in any letter case; other stored text throws.
            EnableMarkerRealTime = bool.Parse(Val);
            Val = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("MarkerThickness", "3", MySimulation3D.MyIsoUs.GetIndexCnC);
            MarkerThickness = double.Parse(Val, MySimulation3D.MyIsoUs.NewProvider);
        }
        
    }

    /// <summary>
    /// One executed program line and the polyline drawn for it; IsMarked records whether it is
    /// already in the trace.
    /// </summary>
    public class CsRealMarker
    {
        public int Nline;
        public int Len;
        public Point3D[] Points;
        public bool IsMarked = false;
        public CsRealMarker(int _Nline, Point3D[] _Points, int _Len)
        {
            Nline = _Nline;
            // The points are copied, so later changes to the caller's array do not alter the
            // entry.
            Points = new Point3D[_Points.Length];
            _Points.CopyTo(Points, 0);
            Len = _Len;
        }
    }
}
