using System;
using System.Collections.Generic;
using System.Linq;


namespace UsWork
{
    /// <summary>
    /// Classe per gestire l'esecuzione del gcode
    /// </summary>
	public class UsGcodeRunCs
    {
        private IsoUs MyIsoUs;
        /// <summary>
        /// Snapshot of the compiler's M addresses, taken by BackupCode and written back to
        /// VarCpu[0] by RestoreCode.
        /// </summary>
        private int _AddrM50003, _AddrM50004, _AddrMendProgram, _AddrMerror, _AddrMgoBlock, _AddrMgoPause, _AddrMTime, _AddrMgoRetrace, _AddrMInterruptDI, _AddrMInterruptDO, _AddrMpause, _AddrMstartProgram, _AddrMstop;
        private int LastLinesCompiled;

        /// <summary>
        /// Stays null until BackupCode succeeds once; RestoreCode returns false while it is null.
        /// </summary>
        private byte[] _SaveLast = null;
        public UsGcodeRunCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
            // The axes-ready check is on by default; turning it off lets the Execute methods run
            // without homing.
            ControlAxesReady = true;
        }


        /// <summary>
        /// Proprietà per abilitare il flag di controllo assi ready per eseguire il programma
        /// </summary>
        public bool ControlAxesReady { get; set; }

        /// <summary>
        /// Metodo che permette di eseguire il programma PartPrograM[0]
        /// </summary>
		public bool ExecuteGcode(int NlineStart)
        {
            if (ControlAxesReady)
            {
                if (!MyIsoUs.UsAxesHomingEnable.AllAxesReady) return false;
            }
            bool Esito;
            MyIsoUs.MyIsoNs.ProgramRun.ExucuteProg(NlineStart, out Esito);
            return Esito;
        }

        /// <summary>
        /// Metodo per eseguire il Programma Markerizzato
        /// </summary>
        /// <param name="AddressMarker">Array dove vi sono gli indirizzi Marker</param>
        /// <param name="ValueMarker">Array dove vi sono i valori da inserire nelle variabili Marker</param>
        /// <returns></returns>
		public bool ExecuteGcodeFromMarker(int[] AddressMarker, double[] ValueMarker)
        {
            if (ControlAxesReady)
            {
                if (!MyIsoUs.UsAxesHomingEnable.AllAxesReady) return false;
            }
            bool Esito;
            MyIsoUs.MyIsoNs.ProgramRun.ExucuteProgFromMarker(AddressMarker, ValueMarker, out Esito);
            return Esito;
        }

        /// <summary>
        /// Metodo per eseguire il Programma Markerizzato
        /// </summary>
        /// <param name="AddressMarker">Array dove vi sono gli indirizzi Marker</param>
        /// <param name="ValueMarker">Array dove vi sono i valori da inserire nelle variabili Marker</param>
        /// <returns></returns>
        public bool ExecuteGcodeFromMarkerAndLine(int[] AddressMarker, double[] ValueMarker, int LineNumber)
        {
            if (ControlAxesReady)
            {
                if (!MyIsoUs.UsAxesHomingEnable.AllAxesReady) return false;
            }
            bool Esito;
            MyIsoUs.MyIsoNs.ProgramRun.ExucuteProgFromMarkerAndLine(AddressMarker, ValueMarker, LineNumber,out Esito);
            return Esito;
        }

        /// <summary>
        /// Metodo per effettuare il backup del codice compilato
        /// </summary>
        /// <returns></returns>
        public bool BackupCode()
        {
            // With no compiled code the previous backup is kept unchanged and false is returned.
            if (MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.Count <= 0) return false;
            // The bytes are copied, so later compiles do not change the saved program.
            _SaveLast = new byte[MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.Count];
            MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.CopyTo(_SaveLast, 0);
            _AddrM50003 = MyIsoUs.UsCompiler.UsCodeCompiler.AddrM50003;
            _AddrM50004 = MyIsoUs.UsCompiler.UsCodeCompiler.AddrM50004;
            _AddrMendProgram = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMendProgram;
            _AddrMerror= MyIsoUs.UsCompiler.UsCodeCompiler.AddrMerror;
            _AddrMgoBlock = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMgoBlock;
            _AddrMgoPause = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMgoPause;
            _AddrMgoRetrace = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMgoRetrace;
            _AddrMInterruptDI = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMInterruptDI;
            _AddrMInterruptDO = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMInterruptDO;
            _AddrMpause = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMpause;
            _AddrMstartProgram = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMstartProgram;
            _AddrMstop = MyIsoUs.UsCompiler.UsCodeCompiler.AddrMstop;
            _AddrMTime= MyIsoUs.UsCompiler.UsCodeCompiler.AddrMTime;
            // The line count is saved so a restore brings back the count that matches the saved
            // code.
            LastLinesCompiled = MyIsoUs.MyMaster.MyInterface.NewComp.TotalCodeLine;
            return true;
        }

        /// <summary>
        /// Metodo per ripristinare l'ultimo programma Backuppato 
        /// NB: può fallire se l'ultimo programma è stato cancellato
        /// </summary>
        /// <returns></returns>
        public bool RestoreCode()
        {
            // Restore is refused while a program is running, because code memory is overwritten in
            // place.
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun || _SaveLast==null) return false;
            // Copies from offset 0; CodeMem bytes past the saved length keep their current values,
            // and CodeMem must be at least as long as the backup.
            _SaveLast.CopyTo(MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CodeMem,0);
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = _AddrM50003;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = _AddrM50004;
            // The names differ between compiler and CPU: AddrMendProgram goes to AddrMgoEnd,
            // AddrMstartProgram to AddrMgoStart and AddrMTime to AddrMInterruptTime.
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = _AddrMendProgram;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror = _AddrMerror;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoBlock = _AddrMgoBlock;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = _AddrMgoPause;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace = _AddrMgoRetrace;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = _AddrMInterruptDI;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = _AddrMInterruptDO;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause = _AddrMpause;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoStart = _AddrMstartProgram;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop = _AddrMstop;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = _AddrMTime;
            MyIsoUs.MyMaster.MyInterface.NewComp.TotalCodeLine = LastLinesCompiled;
            return true;
        }

        /// <summary>
        /// Metodo per l'esecuzione di uno script gcode
        /// </summary>
        /// <param name="GcodeScript"></param>
        /// <returns></returns>
		public bool ExecuteGcodeScript(string GcodeScript, ref IsoUs.UsErrorCompiler[] Errors)
        {
            Errors = null;
            // This check ignores ControlAxesReady, and on this early return Errors stays null.
            if (!MyIsoUs.UsAxesHomingEnable.AllAxesReady) return false;
            MelleTia.IsoNs.ErrorCompiler[] NetErrors;
            bool Esito = MyIsoUs.MyIsoNs.ProgramRun.ExecuteScript(GcodeScript,out NetErrors);
            Errors = MyIsoUs.GetErrorCompile(NetErrors);
            return Esito;
        }

        /// <summary>
		/// Proprietà per la il feed del programma
		/// </summary>
		public double Feed
		{
			get
			{
				return MyIsoUs.MyIsoNs.ProgramRun.Feed;
			}
			set
			{
				MyIsoUs.MyIsoNs.ProgramRun.Feed = value;
			}
		}


		/// <summary>
        /// Metodo per mettere in pausa il programma che si stà eseguendo
        /// </summary>
        public void PauseGcode()
        {
            MyIsoUs.MyIsoNs.ProgramRun.PauseProg();

        }


        /// <summary>
        /// Metodo che ferma il programma in esecuzione
        /// </summary>
        public void StopGcode()
        {
            // Real simulation is stopped before the program itself, and only when the CPU is in
            // that mode.
            if (MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.ModeRealSimulation) MyIsoUs.UsRealSimulation.StopRealSimulation();
            MyIsoUs.MyIsoNs.ProgramRun.StopProg();
        }

        /// <summary>
        /// Ritorna il numero di linea gcode reale in esecuzione
        /// </summary>
        /// <returns></returns>
        public int WorklineReal()
        {
            return MyIsoUs.MyIsoNs.ProgramRun.ReadLineaReal();
        }

        /// <summary>
        /// Proprietà per attivare lo stepmode
        /// </summary>
        public bool SelectStepMode
        {
            get
            {
                return MyIsoUs.MyIsoNs.ProgramRun.StepMode;
            }
            set
            {
                MyIsoUs.MyIsoNs.ProgramRun.StepMode = value;
            }
        }


     

    }



}
