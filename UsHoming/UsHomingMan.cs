/*
 * Drives axis enabling and axis homing for the homing window, each through its own manager built
 * on the same pattern. A single axis or a configured sequence is started. The pending axis index
 * is remembered, and that axis' button and the all-axes button (index 999) are disabled. A blink
 * timer then flips that axis' flag on the display while a timeout timer runs. Completion arrives
 * through the controller's AxisEnabledChanged or AxisHomeChanged event, which updates the flag
 * array, stops the timers, restores the button and moves a running sequence to its next axis. A
 * timeout or an explicit stop restores the flag from the status word and clears the pending index.
 * InitVar must run first, since it sizes the flag arrays and wires the events and timers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Media;
using StyleProp;
using UsWork;
using UsPlugIn;
using System.Windows.Threading;


namespace UsHoming
{
    /// <summary>
    /// Keeps the per-axis enable flags in _Enable and publishes them to MyCmdObj.SetEnable; every
    /// publish also refreshes the home buttons through TestHomeAll.
    /// </summary>
    public class UsEnableManager
    {
        /// <summary>
        /// Position in _SeqEnabling of the axis currently being enabled during a sequence.
        /// </summary>
        int _PuntSeqEnabling;
        int[] _SeqEnabling;
        private const int TIME_BLINK_ENABLE = 200;
        private DispatcherTimer TimerOutEnable = new DispatcherTimer();
        private DispatcherTimer TimerEnableBlink = new DispatcherTimer();
        /// <summary>
        /// Index of the axis waiting for its enable event, or -1 when none is pending; the blink
        /// tick uses it as the array index.
        /// </summary>
        internal int _SaveEnableIndex = -1;
        internal Storyboard SeqEnablingGo = new Storyboard();
        /// <summary>
        /// True while a sequence runs; TestAutoSeqEnable advances only while it is set.
        /// </summary>
        internal bool _AutoSeqEnable = false;
        UsHomingWindow HomeWin;
        bool[] _Enable;
        public UsEnableManager( UsHomingWindow _HomeWin )
        {
            HomeWin = _HomeWin;
        }

        internal void TimerEnableBlink_Tick(object sender, EventArgs e)
        {
            // Inverting the pending axis' flag every 200 ms makes its indicator blink;
            // StopEnableAll or the completion event later overwrites it with the real state.
            _Enable[_SaveEnableIndex] = !_Enable[_SaveEnableIndex];
            HomeWin.MyCmdObj.SetEnable = _Enable;
        }

        internal void TimerOutEnable_Tick(object sender, EventArgs e)
        {
            // The index is copied because StopEnableAll resets _SaveEnableIndex to -1 before the
            // message is built.
            int _TmpIndex = _SaveEnableIndex;
            StopEnableAll();
            string Msg1 = Locale.Instance["@_ENABLE ERROR"] +
                            " " + HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[_TmpIndex];
            MessageBox.Show(Msg1, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // Abilitazione terminata.
        internal void MyIsoUs_AxisEnabledChanged(object sender, HomingEnableArgs e)
        {
            // The event's value replaces the flag, the display is refreshed and both timers stop;
            // then the pending button is enabled again and a running sequence advances.
            _Enable[e.AxisIndex] = e.Value; EnableAxis(_Enable); EnableRefreshTimer(false);
            if (_SaveEnableIndex != -1) HomeWin.SetButtonState("Enable_Axis_", _SaveEnableIndex, true);
            _SaveEnableIndex = -1;
            TestAutoSeqEnable();
        }

        internal void InitVar()
        {
            _Enable = new bool[HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes];

            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.AxisEnabledChanged +=
                new EventHandler<HomingEnableArgs>(MyIsoUs_AxisEnabledChanged);

            // Allarme per abilitazione in corso.
            TimerEnableBlink.Tick += new EventHandler(TimerEnableBlink_Tick);
            TimerEnableBlink.Interval = new TimeSpan(0, 0, 0, 0, TIME_BLINK_ENABLE);

            // Allarme per abilitazione non effettuata in tempo utile.
            TimerOutEnable.Tick += new EventHandler(TimerOutEnable_Tick);
            // With no enable event stopping it first, this timer fires after GetTimeOutAxesEnable
            // milliseconds, and its tick calls StopEnableAll, which stops it, so it reports once.
            TimerOutEnable.Interval = new TimeSpan(0, 0, 0, 0,
                                        HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.GetTimeOutAxesEnable);
        }

        internal void StopEnableAll()
        {
            // The storyboard, timers and sequence flag are stopped first, so no later tick or
            // event moves the sequence on.
            SeqEnablingGo.Stop();
            EnableRefreshTimer(false);
            _AutoSeqEnable = false;

            if (_SaveEnableIndex != -1)
            {
                // Takes the real enable state from the status word, because blinking may have left
                // the flag inverted.
                _Enable[_SaveEnableIndex] =
                    HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[_SaveEnableIndex];
                HomeWin.SetButtonState("Enable_Axis_", _SaveEnableIndex, true);

                HomeWin.SetButtonState("Enable_Axis_", 999, true);
            }
            _SaveEnableIndex = -1;

            EnableAxis(_Enable);
        }

        internal void EnableRefreshTimer(bool State)
        {
            if (State == true)
            {
                TimerEnableBlink.Start();
                TimerOutEnable.Start();
            }
            else
            {
                TimerEnableBlink.Stop();
                TimerOutEnable.Stop();
            }
        }

        /// <summary>
        /// Refreshes the home buttons from the current enable status, then publishes the flag array
        /// to the command object.
        /// </summary>
        private void EnableAxis(bool[] Status)
        {
            HomeWin.MyHomeManager.TestHomeAll();
            HomeWin.MyCmdObj.SetEnable = Status;
        }

        private void TestAutoSeqEnable()
        {
            if (_AutoSeqEnable)
            {
                // The sequence ends after its last entry: with three axes, pointer 2 stops it,
                // while pointer 0 or 1 moves on.
                if (_PuntSeqEnabling == (_SeqEnabling.Length - 1))
                {
                    // Fine abilitazioni.
                    _AutoSeqEnable = false;
                    HomeWin.SetButtonState("Enable_Axis_", 999, true);
                    SeqEnablingGo.Stop();
                }
                else
                {
                    _PuntSeqEnabling++;
                    // StartEnable may call back here for skipped axes, so a run of skipped entries
                    // is walked through recursively within one call. Example: with order [2, 0, 1]
                    // and axis 0 already enabled, after axis 2 reports, pointer 1 starts axis 0,
                    // which is skipped, and pointer 2 starts axis 1.
                    StartEnable(_SeqEnabling[_PuntSeqEnabling]);
                }
            }
        }

        /// <summary>
        /// Copies the configured homing order, which also serves as the enable order, and starts
        /// its first entry; nothing starts while CheckIfCncNotInRun returns false.
        /// </summary>
        internal void StartEnableSeq()
        {
            if (!HomeWin.CheckIfCncNotInRun()) return;

            // Abilitazioni in sequenza.
            _SeqEnabling = new int[HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes];
            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.GetAxesHomingSequence.CopyTo(_SeqEnabling, 0);
            _PuntSeqEnabling = 0;
            _AutoSeqEnable = true;

            SeqEnablingGo.Begin();
            StartEnable(_SeqEnabling[_PuntSeqEnabling]);
        }

        // Attivazioni/Disattivazioni abilitazioni singoli assi.
        internal void StartEnable(int Index)
        {
            if (!HomeWin.CheckIfCncNotInRun()) return;

            object obj = HomeWin.GetButtonInstance("Enable_Axis_", Index);

            // A button whose Tag is -1 marks an axis that is passed over, and a running sequence
            // moves to the next entry; Tag has to hold a boxed int for this cast.
            if ((int)((Button)obj).Tag == -1)
            {
                TestAutoSeqEnable();
                return;
            }

            // Asse gia' abilitato ?.
            if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[Index])
            {
                // An already enabled axis is skipped in a sequence, while a single request
                // disables it, so the button works as a toggle; this branch leaves the timers and
                // the pending index unchanged.
                if (_AutoSeqEnable) TestAutoSeqEnable();
                else HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsAxesHomingEnable.EnableAxis(Index, false);
                return;
            }
            else
            {
                HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsAxesHomingEnable.EnableAxis(Index, true);
            }

            // 999 addresses the all-axes button; both buttons stay disabled until the enable event
            // or a stop enables them again.
            HomeWin.SetButtonState("Enable_Axis_", Index, false);
            HomeWin.SetButtonState("Enable_Axis_", 999, false);
            EnableRefreshTimer(true);
            _SaveEnableIndex = Index;
        }

        internal void RefreshEnable()
        {
            // Resynchronises the flag array from the controller's status word and publishes it
            // again.
            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes.CopyTo(_Enable, 0);
            EnableAxis(_Enable);
        }
    }

    /// <summary>
    /// Homing counterpart of UsEnableManager: _Home holds the homed flags published to
    /// MyCmdObj.SetHome, with a 500 ms blink and a countdown timer that ticks once a second.
    /// </summary>
    public class UsHomeManager
    {
        int _PuntSeqHoming;
        int[] _SeqHoming;
        private const int TIME_BLINK_HOME = 500;
        /// <summary>
        /// Remaining homing time in milliseconds, loaded from GetTimeOutAxesHoming when the timers
        /// start and lowered by 1000 on each tick.
        /// </summary>
        private int _TimeOutHome;
        internal bool[] _Home;
        UsHomingWindow HomeWin;
        bool _AutoSeqHoming = false;
        internal Storyboard SeqHomingGo = new Storyboard();
        private int _SaveHomeIndex = -1;
        private DispatcherTimer TimerHomeBlink = new DispatcherTimer();
        private DispatcherTimer TimerOutHome = new DispatcherTimer();

        public UsHomeManager( UsHomingWindow _HomeWin )
        {
            HomeWin = _HomeWin; 
        }

        // Homing effettuato.
        internal void MyIsoUs_AxisHomeChanged(object sender, HomingEnableArgs e)
        {
            _Home[e.AxisIndex] = e.Value;
            HomeAxis(_Home);

            // A false value only refreshes the display; only a true value stops the timers,
            // enables the pending button again and advances a sequence.
            if (e.Value == false) return;

            HomeRefreshTimer(false);
            if (_SaveHomeIndex != -1) HomeWin.SetButtonState("Home_Axis_", _SaveHomeIndex, true);
            _SaveHomeIndex = -1;
            TestAutoSeqHome();
        }

        private void TimerHomeBlink_Tick(object sender, EventArgs e)
        {
            _Home[_SaveHomeIndex] = !_Home[_SaveHomeIndex];
            HomeWin.MyCmdObj.SetHome = _Home;
        }

        private void TimerOutHome_Tick(object sender, EventArgs e)
        {
            // Countdown example: a timeout of 30000 shows 29 after the first tick, then 28, and
            // when it reaches 0 homing is stopped with an error naming the pending axis.
            _TimeOutHome -= 1000;
            string Msg1;
            if (!_AutoSeqHoming) Msg1 =
                HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[_SaveHomeIndex] + "->";
            else
            {
                Msg1 = "";
                try
                {
                    // In a sequence the label lists the axes still to home, from the last sequence
                    // entry back to the current one. With order [0, 1, 2] named X, Y, Z and
                    // pointer 1, it shows "ZY->". An exception while building it is swallowed,
                    // keeping the names collected so far.
                    for (int i = HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes - 1;
                                          i >= _PuntSeqHoming;
                                          i--)
                    {
                        int j = HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.GetAxesHomingSequence[i];
                        Msg1 += HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[j];
                    }
                }
                catch { }
                Msg1 += "->";
            }
            HomeWin.LabelTimeOutHome.Content = Msg1 + (_TimeOutHome / 1000).ToString();
            if (_TimeOutHome > 0) return;

            // Copied because StopHomingAll resets _SaveHomeIndex to -1.
            int IndexSaveHome = _SaveHomeIndex;
            StopHomingAll();
            string Msg = Locale.Instance["@_HOMING ERROR"] +
                            " " + HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[IndexSaveHome];
            MessageBox.Show(Msg, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
        }

        internal void StartHomeSeq()
        {
            if (!HomeWin.CheckIfCncNotInRun()) return;

            // Azzeramenti in sequenza.
            _SeqHoming = new int[HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes];
            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.GetAxesHomingSequence.CopyTo(_SeqHoming, 0);
            _PuntSeqHoming = 0;
            _AutoSeqHoming = true;
            
            SeqHomingGo.Begin();
            StartHoming(_SeqHoming[_PuntSeqHoming]);
        }

        internal void StopHomingAll()
        {
            SeqHomingGo.Stop();
            // The stop command reaches the controller only when CheckIfCncNotInRun returns true;
            // the local state is reset either way.
            if (HomeWin.CheckIfCncNotInRun()) HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsAxesHomingEnable.StopHomingAxis();
            
            HomeRefreshTimer(false);
            _AutoSeqHoming = false;

            if (_SaveHomeIndex != -1)
            {
                // Takes the real homed state from the status word, since blinking may have
                // inverted the flag.
                _Home[_SaveHomeIndex] =
                    HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[_SaveHomeIndex];
                HomeWin.SetButtonState("Home_Axis_", _SaveHomeIndex, true);
            }
            _SaveHomeIndex = -1;

            HomeAxis(_Home);
        }
        
        internal void HomeRefreshTimer(bool State)
        {
            if (State == true)
            {
                // The timeout is reloaded each time the timers start, so each axis in a sequence
                // gets the full time.
                _TimeOutHome = HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.GetTimeOutAxesHoming;
                TimerHomeBlink.Start();
                TimerOutHome.Start();
            }
            else
            {
                TimerHomeBlink.Stop();
                TimerOutHome.Stop();
                HomeWin.LabelTimeOutHome.Content = "";
            }
        }

        /// <summary>
        /// Reads AxisRefreshHome_&lt;index&gt; for the current CNC index with "1" as the default,
        /// so an axis never configured counts as true; any stored value other than "1" gives false.
        /// </summary>
        internal bool _GetRefreshType(int _Index)
        {
            string sVal = "AxisRefreshHome_" + _Index.ToString();
            string AxisRefreshHome = UsStyles.Instance.MyUsEnvironment.GetValue(sVal, "1",
                HomeWin.MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC);
            if (AxisRefreshHome == "1") return true; else return false;
        }

        // Attivazioni/Disattivazioni azzeramenti singoli assi.
        internal void StartHoming(int Index)
        {
            // An axis is skipped, and a sequence moves on, in three cases: its RZERO_MODE_<name>
            // is 32; refresh is on and the axis is already homed; or its GANTRY_<name> exists and
            // differs from its index. Otherwise StartHomingAxis is called, and if it returns true
            // the axis becomes pending.
            if (!HomeWin.CheckIfCncNotInRun()) return;

            // Asse abilitato ?.
            if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[Index])
            {
                // RZERO_MODE_<Nome asse> => Lo zero macchina NON e' richiesto dal CNC, modo 32
                // per l'asse corrispondente e il relativo azzeramento non puo' essere effettuato.
                string _PName = "RZERO_MODE_" + HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[Index];
                int _PVal = 0;
                // A missing RZERO_MODE parameter leaves the axis eligible.
                if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.GetParameterValueByName(_PName, out _PVal))
                {
                    if (_PVal == 32)
                    {
                        TestAutoSeqHome(); return;
                    }
                }

                // When the stored refresh value is "0", already homed axes are homed again.
                if (_GetRefreshType(Index))
                {
                    // Gia' azzerato ?.
                    if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[Index])
                    {
                        TestAutoSeqHome(); return;
                    }
                }

                // Se e' un gantry, l'azzeramento e' eseguito solo dalla testa, cioè GANTRY_<Nome asse> = Index asse,
                // in caso contrario si salta.
                string _PN_G = "GANTRY_" + HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[Index];
                int _PV_G = 0;
                if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.GetParameterValueByName(_PN_G, out _PV_G))
                {
                    // Example: if axes 1 and 2 both have a GANTRY_ value of 1, only axis 1 is
                    // homed and axis 2 is skipped; an axis without the parameter is homed.
                    if (_PV_G != Index)
                    {
                        TestAutoSeqHome(); return;
                    }
                }

                if (HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsAxesHomingEnable.StartHomingAxis(Index))
                {
                    _SaveHomeIndex = Index;
                    HomeWin.SetButtonState("Home_Axis_", Index, false);
                    HomeWin.SetButtonState("Home_Axis_", 999, false);
                    HomeRefreshTimer(true);
                    return;
                }
            }
        }

        private void TestAutoSeqHome()
        {
            if (_AutoSeqHoming)
            {
                // The all-axes button is set by TestHomeAll, which the completion event runs
                // through HomeAxis before reaching here.
                if (_PuntSeqHoming == (_SeqHoming.Length - 1))
                {
                    // Fine aazzeramenti.
                    _AutoSeqHoming = false;
                    SeqHomingGo.Stop();
                }
                else
                {
                    _PuntSeqHoming++;
                    StartHoming(_SeqHoming[_PuntSeqHoming]);
                }
            }
        }

        /// <summary>
        /// Each home button follows its axis' enable status, and the all-axes button is enabled
        /// only when every axis is enabled. Each call also enables again the buttons of enabled
        /// axes, including one that StartHoming disabled.
        /// </summary>
        internal void TestHomeAll()
        {
            bool AllEnabled = true;
            for (int i = 0; i < HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
            {
                if (!(HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[i]))
                {
                    AllEnabled = false;
                    HomeWin.SetButtonState("Home_Axis_", i, false);
                }
                else HomeWin.SetButtonState("Home_Axis_", i, true);
            }

            HomeWin.Home_Axis_999.IsEnabled = AllEnabled;
        }
        private void HomeAxis(bool[] Status)
        {
            TestHomeAll();
            HomeWin.MyCmdObj.SetHome = Status;
        }
        internal void RefreshHome()
        {
            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes.CopyTo(_Home, 0);
            HomeAxis(_Home);
        }

        /// <summary>
        /// Has to run before RefreshHome or any homing start, since it creates _Home.
        /// </summary>
        internal void InitVar()
        {
            HomeWin.MyGestUsHoming.MyManager.MyIsoUs.AxisHomeChanged += 
                new EventHandler<HomingEnableArgs>(MyIsoUs_AxisHomeChanged);
            _Home = new bool[HomeWin.MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes];

            TimerOutHome.Tick += new EventHandler(TimerOutHome_Tick);
            // 1000 ms matches the decrement in TimerOutHome_Tick, so the label counts whole
            // seconds.
            TimerOutHome.Interval = new TimeSpan(0, 0, 0, 0, 1000);

            TimerHomeBlink.Tick += new EventHandler(TimerHomeBlink_Tick);
            TimerHomeBlink.Interval = new TimeSpan(0, 0, 0, 0, TIME_BLINK_HOME);
        }
    }
}
