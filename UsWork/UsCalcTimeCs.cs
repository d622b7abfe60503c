using System;
using GalmeNex;

namespace UsWork
{
    /// <summary>
    /// Classe per il calcolo del tempo ciclo del programma caricato
    /// (eventi StartCalcTime, CalcTimePerc, EndCalcTime su MyMaster.GetLink.MyCpu.MyUsTimeCalc)
    /// </summary>
    public class UsCalcTimeCs
    {
        IsoUs MyIsoUs;
        public UsCalcTimeCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Avvia il calcolo del tempo ciclo del programma caricato
        /// </summary>
        public bool ExecuteCalcTime()
        {
            return _RunTime(false);
        }

        /// <summary>
        /// Tempo ciclo dell'ultimo calcolo
        /// </summary>
        public TimeSpan GetTotalTime
        {
            // TotalTime is read as seconds and holds the result of the last completed calculation.
            get { return TimeSpan.FromSeconds(MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.TotalTime); }
        }

        /// <summary>
        /// Esegue il programma caricato in modo calcolo tempo (RealSimulation: con i tempi reali)
        /// </summary>
        internal bool _RunTime(bool RealSimulation)
        {
            // Refused while a program runs unpaused or while PreviusRun is set; a paused program
            // does not block it.
            if (MyIsoUs.MyIsoNs.StatusCn.IsStatusRun && !MyIsoUs.MyIsoNs.StatusCn.IsStatusPause) return false;
            if (MyIsoUs.MyMaster.PreviusRun) return false;

            // Demo, retrace, marker and block-start state are reset before the mode flag is set
            // and GoProgram runs.
            Vcpu MyCpu = MyIsoUs.MyMaster.GetLink.MyCpu;
            MyCpu.MyCpuCore.DemoMode = false;
            MyCpu.MyCpuCore.Retrace = false;
            MyCpu.MyMarker.AddMarker(null, null);
            MyCpu.LineGoBlock = -1;
            if (RealSimulation) MyCpu.MyCpuCore.ModeRealSimulation = true;
            else MyCpu.MyCpuCore.ModeCalcTime = true;

            MyIsoUs.MyIsoNs.GoProgram();
            return true;
        }
    }
}
