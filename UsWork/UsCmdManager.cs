/*
 * Runs stored binary command programs on cpu 0 or cpu 1 of the controller, and saves the current
 * cpu 0 program as such a command. RunCmd checks the file, the cpu and the machine state, copies
 * up to ten parameters into CmdParameters, loads the file into that cpu's code memory and starts
 * it at address 0. On cpu 0 the command overwrites the loaded program, so BackUpCode first keeps a
 * copy of that code and its handler addresses and sets the addresses to -1. When the controller
 * reports that a run has stopped, TestAfterRun calls RestoreCode to put them back. IsRunCmd links
 * the two steps: RunCmd sets it before the start and TestAfterRun clears it after the stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalmeNex;
using static GalmeNex.Vcpu;
using StyleProp;

namespace UsWork
{
    /// <summary>
    /// Gestione dei comandi generici
    /// </summary>
    public class UsCmdManagerCs
    {
        /// <summary>
        /// Controller whose master, link and status word every method reads; the constructor sets
        /// it once.
        /// </summary>
        private IsoUs MyIsoUs = null;
        public UsCmdManagerCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
            // A new manager starts idle, with IsRunCmd at 0 and no command name.
            IsRunCmd = 0;
            CurrentCmdInRun = "";            
            MyIsoUs.RunStopChanged += (sender, e) => { if (!e.Value) TestAfterRun(); };   // fine comando cpu0: ripristina il codice
        }
        /// <summary>
        /// Get/Set - Nome del comando in esecuzione
        /// </summary>
        public String CurrentCmdInRun
        {
            // RunCmd sets this only after the command has been started. TestAfterRun clears it
            // only on a stop that finds IsRunCmd already 0.
            get;
            set;
        }
        /// <summary>
        /// Get/Set - Stato comando ( 0-non in esecuzione/ cpu+1-in esecuzione)
        /// </summary>
        public int IsRunCmd
        {
            // Holds 1 after a start on cpu 0 and 2 after a start on cpu 1. Only the value 1 makes
            // TestAfterRun restore the saved program.
            get;
            set;
        }
        /// <summary>
        /// verifica che esiste la cartella per il contenimento dei file comandi
        /// </summary>
        internal void _CheckFolder()
        {
            // The path is rebuilt and the folder created if missing on every call, so PathBinary
            // holds a value only after this has run. CombineCmdPath makes sure that happens.
            PathBinary = MyIsoUs.MyMaster.GetLoadConfig.GetPathIsoNs + @"\_CmdBinary";
            if (!Directory.Exists(PathBinary))
                Directory.CreateDirectory(PathBinary);
        }
        /// <summary>
        /// At 0 the stop did not belong to a command, so only the name is cleared. At 1 the cpu 0
        /// command has ended and the saved program is restored. At 2 (cpu 1) nothing is restored.
        /// In the last two cases IsRunCmd goes back to 0 and the name is kept.
        /// </summary>
        internal void TestAfterRun()
        {
            if (IsRunCmd == 0)
            {
                CurrentCmdInRun = "";
                return;
            }
            if (IsRunCmd == 1) // termine per il cpu0
                RestoreCode();
            IsRunCmd = 0;
        }
        /// <summary>
        /// The checks run in this order: file, cpu range, cpu remap, run state, axes, parameter
        /// count. The first failure returns its code with nothing loaded. Example: Cpu 3 while the
        /// CNC is stopped becomes 0 and runs in place of the cpu 0 program. Cpu 3 while it runs
        /// stays 3 and gets ErrorCmdParameters, and so does Cpu 2 in any state.
        /// </summary>
        public CmdResult RunCmd(String CmdName, int Cpu, double[] Parameters, bool CheckAxesReady)
        {
            // Cleared first, so a rejected call leaves no parameters from an earlier command.
            CmdParameters = null;
            String TargetPath = CombineCmdPath(CmdName);
            if (!File.Exists(TargetPath))
            {
                return CmdResult.ErrorCmdNotFound;
            }
            if (Cpu < 0 || Cpu > 3)
                return CmdResult.ErrorCmdParameters;
            if (Cpu > 2 && !MyIsoUs.UsCnCStatusWord.IsStatusRun)
                Cpu = 0;
            if (Cpu > 1)    // Vcpu con cpu 0 e 1 (VarCpu[2]): nessun task cpu 2/3
                return CmdResult.ErrorCmdParameters;
            // Cpu 0 is refused whenever the status word reports run, paused or not. Cpu 1 is
            // accepted during a run only while the run is paused.
            if (Cpu == 0 && MyIsoUs.UsCnCStatusWord.IsStatusRun)
                return CmdResult.ErrorCmdCpuInRun;
            if (Cpu == 1 && MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyIsoUs.UsCnCStatusWord.IsStatusPause)
                return CmdResult.ErrorCmdCpuInRun;
            if (CheckAxesReady && !MyIsoUs.UsAxesHomingEnable.AllAxesReady)
                return CmdResult.ErrorAxesNotReady;
            if (Parameters != null)
            {
                // Accepts at most ten values. They are copied, so later changes to the caller's
                // array do not reach CmdParameters.
                if (Parameters.Length > 10)
                    return CmdResult.ErrorCmdParameters;
                CmdParameters = new double[Parameters.Length];
                Parameters.CopyTo(CmdParameters, 0);
            }
            else
                CmdParameters = null;
            // Carica il codice
            _LoadCmdCode(TargetPath, Cpu);
            if (Cpu < 2)
            { // Da eseguire
                // The command starts at code address 0 with every handler address at -1, the same
                // value BackUpCode writes into cpu 0.
                ParamRun _ParamRun = new ParamRun();
                _ParamRun.AddrStart = 0;
                _ParamRun.AddrMstop = -1;
                _ParamRun.AddrMgoBlock = -1;
                _ParamRun.AddrMerror = -1;
                _ParamRun.AddrMpause = -1;
                _ParamRun.AddrMgoPause = -1;
                _ParamRun.AddrMgoRetrace = -1;
                _ParamRun.AddrMgoStart = -1;
                _ParamRun.AddrMgoEnd = -1;
                // Set before RunProg, so the stop handler can tell which cpu the command was
                // started on.
                IsRunCmd = Cpu + 1;
                MyIsoUs.MyMaster.GetLink.RunProg(_ParamRun, Cpu);
                CurrentCmdInRun = CmdName;
            }
            else
            {
                CurrentCmdInRun = "";
            }
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.UsInfo, "@_CMD RUN", CmdName);
            return CmdResult.CmdRunOk;
        }
        //
        private bool _LoadCmdCode(String _Path, int _Cpu)
        {
            // Only cpu 0 is backed up. A command on cpu 1 overwrites that cpu's code with no copy
            // kept.
            if (_Cpu == 0)
                BackUpCode();
            return LoadCmdCode(_Path, _Cpu);
        }
        //
        public bool LoadCmdCode(String _Path, int _Cpu)
        {
            // Copies the whole file into code memory from offset 0, and bytes past the file length
            // keep their old contents. CopyTo throws if the file is longer than the code memory.
            // No backup is taken here, which lets UsTaskCs load task slots 2 and 3 directly.
            Stream myFileStream = File.OpenRead(_Path);
            BinaryReader myBinaryReader = new BinaryReader(myFileStream);
            byte[] CarrayCode = myBinaryReader.ReadBytes((int)myBinaryReader.BaseStream.Length);
            CarrayCode.CopyTo(MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[_Cpu].CodeMem, 0);
            myBinaryReader.Close();
            myFileStream.Close();
            return true;
        }
        /// <summary>
        /// create path comand
        /// </summary>
        /// <param name="CmdName">name command</param>
        /// <returns></returns>
        public String CombineCmdPath(String CmdName)
        {
            _CheckFolder();
            // Example: "Probe" gives <base>\_CmdBinary\Probe.Usb; the name is used exactly as
            // given.
            return PathBinary + "\\" + CmdName + ".Usb";
        }
        /// <summary>
        /// Save code current
        /// </summary>
        /// <param name="Cmd">the comand name</param>
        /// <param name="CheckFile">check if command exists?</param>
        /// <returns></returns>
        public bool SaveCmdCode(String Cmd, bool CheckFile)
        {
            // Saves exactly NumberOfBytesCode bytes of cpu 0 code memory. With no code loaded it
            // returns false and leaves the file alone.
            if (MyIsoUs.MyMaster.NumberOfBytesCode == 0)
                return false;
            String TargetPath = CombineCmdPath(Cmd);
            // With CheckFile true, an existing file is replaced only after the user answers Yes in
            // a modal box. With false it is overwritten without asking, since File.Create
            // truncates it.
            if (File.Exists(TargetPath) & CheckFile)
            {
                String MyText = Locale.Instance["@_REPLACE CMD"] + Cmd;
                String MyCaption = (Locale.Instance["@_WARNING"]);
                System.Windows.MessageBoxResult _Result = System.Windows.MessageBox.Show(MyText, MyCaption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Hand);
                if (_Result == System.Windows.MessageBoxResult.No)
                    return false;
            }
            Stream myFileStream = File.Create(TargetPath);
            BinaryWriter myBinaryWriter = new BinaryWriter(myFileStream);
            for (int ii = 0; ii < MyIsoUs.MyMaster.NumberOfBytesCode; ii++)
                myBinaryWriter.Write(MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CodeMem[ii]);
            myBinaryWriter.Flush();
            myBinaryWriter.Close();
            myFileStream.Close();
            return true;
        }
        /// <summary>
        /// Copy of the cpu 0 code. Null means there is nothing to restore, and RestoreCode sets it
        /// back to null, so each backup is restored at most once.
        /// </summary>
        private byte[] _SaveCode = null;
        /// <summary>
        /// The fields from _AddrM50003 to _AddrMTime hold the cpu 0 addresses saved by BackUpCode.
        /// Note that _AddrMstartProgram keeps AddrMgoStart, _AddrMendProgram keeps AddrMgoEnd and
        /// _AddrMTime keeps AddrMInterruptTime.
        /// </summary>
        private int _AddrM50003;
        private int _AddrM50004;
        private int _AddrMendProgram;
        private int _AddrMerror;
        private int _AddrMgoBlock;
        private int _AddrMgoPause;
        private int _AddrMgoRetrace;
        private int _AddrMInterruptDI;
        private int _AddrMInterruptDO;
        private int _AddrMpause;
        private int _AddrMstartProgram;
        private int _AddrMstop;
        private int _AddrMTime;
        private int _AddrM60001;
        private int _AddrM60002;
        private int _AddrM60003;
        private int _AddrM60004;
        private void BackUpCode()
        {
            // With no code loaded, nothing is saved and the cpu's addresses are left as they are.
            // RestoreCode then returns at once.
            if (MyIsoUs.MyMaster.NumberOfBytesCode == 0)
            {
                _SaveCode = null;
                return;
            }
            _SaveCode = new byte[MyIsoUs.MyMaster.NumberOfBytesCode];
            Array.Copy(MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CodeMem, _SaveCode, MyIsoUs.MyMaster.NumberOfBytesCode);
            _AddrM50003 = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003;
            _AddrM50004 = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004;
            _AddrMendProgram = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd;
            _AddrMerror = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror;
            _AddrMgoBlock = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoBlock;
            _AddrMgoPause = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause;
            _AddrMgoRetrace = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace;
            _AddrMInterruptDI = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI;
            _AddrMInterruptDO = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO;
            _AddrMpause = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause;
            _AddrMstartProgram = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoStart;
            _AddrMstop = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop;
            _AddrMTime = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime;
            // Every address saved above is set to -1, so none of the saved program's handlers stay
            // set while the command runs.
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoBlock = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoStart = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop = -1;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = -1;
        }
        internal void RestoreCode()
        {
            // Copies the code back for its saved length, then writes the addresses back with the
            // same pairing BackUpCode used.
            if (_SaveCode == null)
                return;
            Array.Copy(_SaveCode, MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CodeMem, _SaveCode.Length);
            _SaveCode = null;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = _AddrM50003;
            MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = _AddrM50004;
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
        }
        /// <summary>
        /// Path binary cmd
        /// </summary>
        public String PathBinary;
        /// <summary>
        /// Possible results
        /// </summary>
        public enum CmdResult
        {
            CmdRunOk = 0,
            ErrorCmdNotFound = 1,
            ErrorCmdCpuInRun = 2,
            ErrorCmdParameters = 3,
            ErrorAxesNotReady = 4
        }
        /// <summary>
        /// Parameters of the Command IN
        /// </summary>
        public double[] CmdParameters = null;
    }
}
