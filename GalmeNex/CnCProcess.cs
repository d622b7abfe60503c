/*
 * Executes the controller's CnC instruction, which lets code running on one virtual CPU command
 * and inspect the processes in MyMaster.MyInterface.MultiProcess.ActiveProcess. CnC reads a
 * command byte and a signed target index from the instruction stream, stores the index in CnIndex
 * and dispatches through the SubLoad table. Each handler then fetches its own operands in a fixed
 * order, checks the index, acts on the selected process through GetUsProcess and stores any result
 * in the caller's variables with SetVarIsoNs. Failures are reported by setting MyCpu.RunTimeError,
 * not by exceptions. Homing and axis enable wait by rewinding the program counter so the
 * instruction repeats, keeping their progress in MyCpu and their deadlines in this object. Load,
 * run, stop, pause and preview accept index -1 to address every process, and they skip the process
 * at MyMaster.IndexCn.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GalmeNex
{
    /// <summary>
    /// Command and control class
    /// </summary>
    public class CnCProcess
    {
        /// <summary>
        /// Michine handler class
        /// </summary>
        Master MyMaster;
        /// <summary>
        /// Delegate for command
        /// </summary>
        delegate void DSubLoad();
        /// <summary>
        /// Command delegates vector
        /// </summary>
        DSubLoad[] SubLoad;
        /// <summary>
        /// Timeout of the homing in progress
        /// </summary>
        int TimeOutHome;
        /// <summary>
        /// Timeout of the axis enable in progress
        /// </summary>
        int TimeOutEnable;
        /// <summary>
        /// Command and control class
        /// </summary>
        /// <param name="_MyMaster">Michine handler class</param>
        public CnCProcess(Master _MyMaster)
        {
            // The master gives access both to the CPU that executes the instruction (MyCpu) and to
            // the list of processes the handlers act on.
            MyMaster = _MyMaster;
            // The dispatch table must exist before CnC is first called, because CnC indexes it
            // directly.
            _CreateDelegate();
        }
        /// <summary>
        /// Get the process selected
        /// </summary>
        UsWork.IsoUs GetUsProcess
        {
            get
            {
                // Indexes the active process list with the CnIndex set by the latest CnC call,
                // read anew at each use. Every command handler calls _CeckCnNumber before using
                // it, so the index is inside the list when it is read here.
                return MyMaster.MyInterface.MultiProcess.ActiveProcess[CnIndex];
            }
        }
        /// <summary>
        /// Process index
        /// </summary>
        int CnIndex {get;set;}
       /// <summary>
       /// Controller of the active process
       /// </summary>
        Vcpu MyCpu
        {
            get
            {
                // This is the CPU of MyMaster's link: the one that decodes the instruction,
                // supplies operands and receives results and error codes.
                // GetUsProcess.MyMaster.GetLink.MyCpu is the CPU of the target process.
                return MyMaster.GetLink.MyCpu;
            }
        }
        /// <summary>
        /// Create the command delegates vector
        /// </summary>
        void _CreateDelegate()
        {
            // The array position is the command byte value, so the order of the assignments below
            // is the instruction encoding: byte 0 loads code, byte 8 reads one axis and byte 19
            // writes a generic item.
            SubLoad = new DSubLoad[20];
            SubLoad[0] = _CnCLoad;
            SubLoad[1] = _CnCRun;
            SubLoad[2] = _CnCPreview;
            SubLoad[3] = _CnCStop;
            SubLoad[4] = _CnCPause;
            SubLoad[5] = _CnCStatus;
            SubLoad[6] = _CnCStatusBit;
            SubLoad[7] = _CnCInfo;
            SubLoad[8] = _CnCAxis;
            SubLoad[9] = _CnCGroup;
            SubLoad[10] = _CnCReadVarAddr;
            SubLoad[11] = _CnCReadVarName;
            SubLoad[12] = _CnCWriteVarAddr;
            SubLoad[13] = _CnCWriteVarName;
            SubLoad[14] = _CnCReadParMac;
            SubLoad[15] = _CnCWriteParMac;
            SubLoad[16] = _CnCEnableAxis;
            SubLoad[17] = _CnCHomeAxis;
            SubLoad[18] = _CnCReadGeneric;
            SubLoad[19] = _CnCWriteGeneric;
        }
        /// <summary>
        /// Command processing
        /// </summary>
        internal void CnC()
        {
            // Operands are consumed in stream order: first the command byte, then the process
            // byte, then whatever the chosen handler fetches itself. Reading them in any other
            // order would misalign every later fetch.
            byte _Command = MyCpu.MyMemory.FetchByte;
            // Casting through sbyte turns 0xFF into -1, which _GetCnCStartStop treats as every
            // process. Bytes 128 to 254 become -128 to -2, and _CeckCnNumber rejects them.
            CnIndex = (sbyte)MyCpu.MyMemory.FetchByte;
            // No range check precedes the call, so a command byte of 20 or more falls outside the
            // 20-entry table and C# throws IndexOutOfRangeException.
            SubLoad[_Command]();
        }
        /// <summary>
        /// Check the process number
        /// </summary>
        /// <param name="_Min">Minimum process number</param>
        /// <returns>True if no errors</returns>
        bool _CeckCnNumber(int _Min)
        {
            // The valid range runs from _Min to Count minus one. Single-process commands pass 0,
            // and the group commands pass -1 so they also accept the all-processes index. With
            // three processes and _Min of 0, indexes 0 to 2 pass and 3 fails with 1082.
            if (CnIndex < _Min || CnIndex >= MyMaster.MyInterface.MultiProcess.ActiveProcess.Count)
            {
                MyCpu.RunTimeError = 1082;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calculate the start and end index for processing
        /// </summary>
        /// <param name="_Start">Returns the start index for processing</param>
        /// <param name="_Stop">Gives back the end index for processing</param>
        void _GetCnCStartStop(out int _Start, out int _Stop)
        {
            // Returns a half-open range for the loops of the group commands. With -1 and four
            // processes the range is 0 to 4; with index 2 it is 2 to 3, a single process.
            if (CnIndex == -1)
            {
                _Start = 0;
                _Stop = MyMaster.MyInterface.MultiProcess.ActiveProcess.Count;
                return;
            }
            _Start = CnIndex;
            _Stop = CnIndex + 1;
        }
        /// <summary>
        /// Write a process variable by name
        /// </summary>
        void _CnCWriteVarName()
        {
            // Copies a value from the caller's variable table
            // (MyMaster.MyInterface.UsGcodeVariables) into the selected process's variable of the
            // given name. The operands are an integer address followed by the name string.
            if (!_CeckCnNumber(0))
                return;
            int _Temp = MyCpu.MyMemory.FetchInt32;
            double _ValD = MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_Temp);
            string _Path = MyCpu.MyMemory.FetchString();
            bool _Ok = GetUsProcess.UsGcodeVariables.WriteVariableByName(_Path, _ValD);
            if (!_Ok)
            {
                // A false result from the named write raises 1090, the code used by every variable
                // and parameter access in this class.
                MyCpu.RunTimeError = 1090;
                return;
            }
        }
        /// <summary>
        /// Execute the homing of an axis of the process
        /// </summary>
        void _CnCHomeAxis()
        {
            // Starts homing of one axis of the selected process, then holds the instruction until
            // the axis reports homed or the deadline passes. A running process is refused with
            // 1088, and an axis at or above the process's axis count with 1089.
            if (!_CeckCnNumber(0))
                return;
            if (GetUsProcess.UsCnCStatusWord.IsStatusRun)
            {
                MyCpu.RunTimeError = 1088;
                return;
            }
            // The axis byte is fetched on every pass, including the waiting ones, so the stream
            // position is the same whether this pass starts homing or only polls.
            byte _AxIndex = MyCpu.MyMemory.FetchByte;
            if (_AxIndex >= GetUsProcess.UsConfig.NumberOfAxes)
            {
                MyCpu.RunTimeError = 1089;
                return;
            }
            // ─────────────────────────────────────────────
            if (MyCpu.HomeInCorso != -1)
            {   // Homing in progress: wait for the end
                // HomeInCorso holds the axis being homed, or -1 when none. Its done bit is bit 14
                // plus that axis in the first status word, so axis 0 tests 0x4000 and axis 2 tests
                // 0x10000. The wait uses the stored axis, not the one just fetched.
                uint _Flag = 0x00004000;
                _Flag <<= MyCpu.HomeInCorso;
                // The status word is read from the target process's memory at the fixed status
                // address on each pass.
                int[] _StatusI = GetUsProcess.UsCnCMemory.ReadArrayInt32Memory(GetUsProcess.MyMaster.GetLink.MyCpu.MyFixed.GetAddrStatus1, 1);
                if ((_StatusI[0] & _Flag) == _Flag)
                {
                    // Clearing HomeInCorso and returning without a rewind lets the program
                    // continue past the instruction.
                    MyCpu.HomeInCorso = -1;
                    return;
                }
                // TimeOutHome is an absolute deadline set when homing started; once TotalMillisec
                // reaches it, code 1005 is raised and no rewind is done.
                if (MyMaster.TotalMillisec >= TimeOutHome)
                {
                    MyCpu.RunTimeError = 1005;
                    return;
                }
                // Sleeps 5 milliseconds, then rewinds the current program's counter by 4 so the
                // same instruction is decoded again and the poll repeats on the next pass.
                System.Threading.Thread.Sleep(5);
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 4;
                return;
            }
            // ─────────────────────────────────────────────
            if (GetUsProcess.MyMaster.GetLink.MyCpu.SimulaIso)
                return;
            // In SimulaIso mode the line above returns, so the instruction completes at once
            // without moving any axis. Otherwise homing starts, the axis is recorded so later
            // passes take the wait branch, and the instruction is rewound. The deadline is
            // TotalMillisec plus the configured TimeOutHome: 10000 plus 30000 gives 40000.
            GetUsProcess.UsAxesHomingEnable.StartHomingAxis(_AxIndex);
            MyCpu.HomeInCorso = _AxIndex;
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 4;
            TimeOutHome = MyMaster.TotalMillisec + GetUsProcess.MyMaster.GetLoadConfig.TimeOutHome;
        }
        /// <summary>
        /// Enable an axis of the process
        /// </summary>
        void _CnCEnableAxis()
        {
            // Enables or disables one axis of the selected process and holds the instruction until
            // the axis status follows. Besides the axis byte, it takes the address of a caller
            // variable whose value selects the action: 1 enables, and any other value disables.
            if (!_CeckCnNumber(0))
                return;
            if (GetUsProcess.UsCnCStatusWord.IsStatusRun)
            {
                MyCpu.RunTimeError = 1088;
                return;
            }
            byte _AxIndex = MyCpu.MyMemory.FetchByte;
            if (_AxIndex >= GetUsProcess.UsConfig.NumberOfAxes)
            {
                MyCpu.RunTimeError = 1089;
                return;
            }
            // The enable value is truncated to int, so 1.0 enables while 0.5 or 2 disable. Like
            // the axis byte, it is fetched on every pass so the stream position stays fixed.
            int _Temp = MyCpu.MyMemory.FetchInt32;
            int _Enable = (int)MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_Temp);
            // ─────────────────────────────────────────────
            if (MyCpu.EnableInProgress != -1)
            {   // Enable in progress: wait for the end
                bool _Disable = false;
                // EnableInProgress packs the direction into the axis number: the axis index for an
                // enable, the index plus 100 for a disable. Disabling axis 2 stores 102, which
                // unpacks here to axis 2 with _Disable true.
                int _InProgress = MyCpu.EnableInProgress;
                if (_InProgress >= 100)
                {
                    _InProgress -= 100;
                    _Disable = true;
                }
                // The enabled bit is bit 23 plus the axis in the first status word; for axis 2 it
                // is 0x00800000 shifted by 2, or 0x02000000.
                uint _Flag = 0x00800000;
                _Flag <<= _InProgress;
                int[] _StatusI = GetUsProcess.UsCnCMemory.ReadArrayInt32Memory(GetUsProcess.MyMaster.GetLink.MyCpu.MyFixed.GetAddrStatus1, 1);
                // An enable finishes when the bit becomes set and a disable when it becomes clear.
                // Either case clears EnableInProgress and lets the program go on.
                if (!_Disable)
                {
                    if ((_StatusI[0] & _Flag) == _Flag)
                    {
                        MyCpu.EnableInProgress = -1;
                        return;
                    }
                }
                else if ((_StatusI[0] & _Flag) != _Flag)
                {
                    MyCpu.EnableInProgress = -1;
                    return;
                }
                // On timeout, code 1005 is raised and StopHomingAxis is called on the target
                // process's axis handler.
                if (MyMaster.TotalMillisec >= TimeOutEnable)
                {
                    MyCpu.RunTimeError = 1005;
                    GetUsProcess.UsAxesHomingEnable.StopHomingAxis();
                    return;
                }
                // The rewind is 8 rather than the 4 used by homing, which fetches no enable
                // address.
                System.Threading.Thread.Sleep(5);
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 8;
                return;
            }
            // ─────────────────────────────────────────────
            if (GetUsProcess.MyMaster.GetLink.MyCpu.SimulaIso)
                return;
            // Outside simulation the request is sent, and EnableInProgress records the axis (plus
            // 100 for a disable) so that later passes wait for the matching bit state.
            if (_Enable == 1)
            {
                GetUsProcess.UsAxesHomingEnable.EnableAxis(_AxIndex, true);
                MyCpu.EnableInProgress = _AxIndex;
            }
            else
            {
                GetUsProcess.UsAxesHomingEnable.EnableAxis(_AxIndex, false);
                MyCpu.EnableInProgress = _AxIndex + 100;
            }
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 8;
            // The deadline is computed once, when the request is sent: TotalMillisec plus the
            // configured TimeOutEnable.
            TimeOutEnable = MyMaster.TotalMillisec + GetUsProcess.MyMaster.GetLoadConfig.TimeOutEnable;
        }
        /// <summary>
        /// Write a process machine parameter
        /// </summary>
        void _CnCWriteParMac()
        {
            // Writes a machine parameter of the selected process by name, using a value taken from
            // a caller variable. The operands are the variable address, then the parameter name.
            if (!_CeckCnNumber(0))
                return;
            int _Temp = MyCpu.MyMemory.FetchInt32;
            string _Path = MyCpu.MyMemory.FetchString();
            // Download machine parameters, if not downloaded.
            if (GetUsProcess.UsMachineParameters.NumberOfParamaters == 0)
                GetUsProcess.UsMachineParameters.DownLoadParameters();
            double _ValD = MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_Temp);
            // Parameters are written as integers, and the cast truncates toward zero, so 3.9
            // becomes 3 and -3.9 becomes -3.
            int _ValI = (int)_ValD;
            // -----------------------------
            bool _Ok = GetUsProcess.UsMachineParameters.WriteParameterByName(_Path, _ValI, true);
            if (!_Ok)
            {
                // A false result from WriteParameterByName raises 1090, and nothing else is
                // changed here.
                MyCpu.RunTimeError = 1090;
                return;
            }
        }
        /// <summary>
        /// Read a process machine parameter
        /// </summary>
        void _CnCReadParMac()
        {
            // Reads a machine parameter of the selected process by name into a caller variable.
            // The operands are the destination address, then the name; the parameter list is
            // downloaded first if it is empty.
            if (!_CeckCnNumber(0))
                return;
            int _Temp = MyCpu.MyMemory.FetchInt32;
            string _Path = MyCpu.MyMemory.FetchString();
            // Download machine parameters, if not downloaded.
            if (GetUsProcess.UsMachineParameters.NumberOfParamaters == 0)
                GetUsProcess.UsMachineParameters.DownLoadParameters();
            int _ValI;
            bool _Ok = GetUsProcess.UsMachineParameters.GetParameterValueByName(_Path, out _ValI);
            if (!_Ok)
            {
                MyCpu.RunTimeError = 1090;
                return;
            }
            // The integer is stored only when the lookup succeeded; on failure the destination
            // keeps its previous value.
            MyCpu.MyGestIstr.SetVarIsoNs(_Temp, _ValI);
        }
        /// <summary>
        /// Read a process variable by name
        /// </summary>
        void _CnCReadVarName()
        {
            // Reads a variable of the selected process by name and stores it in the caller's
            // variable at the fetched address. On a failed lookup, 1090 is set and nothing is
            // written.
            if (!_CeckCnNumber(0))
                return;
            int _ValAd = MyCpu.MyMemory.FetchInt32;
            string _Path = MyCpu.MyMemory.FetchString();
            bool _Ok;
            double _ValD = GetUsProcess.UsGcodeVariables.ReadVariableByName(_Path, out _Ok);
            if (!_Ok)
            {
                MyCpu.RunTimeError = 1090;
                return;
            }
            MyCpu.MyGestIstr.SetVarIsoNs(_ValAd, _ValD);
        }
        /// <summary>
        /// Write a process variable by address
        /// </summary>
        void _CnCWriteVarAddr()
        {
            // Copies a caller value into the selected process by address. The first integer is the
            // destination address in the target, and the second is the source address on the
            // calling side.
            if (!_CeckCnNumber(0))
                return;
            int _AdVarInput = MyCpu.MyMemory.FetchInt32;
            int _Temp = MyCpu.MyMemory.FetchInt32;
            double _ValD = MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_Temp);
            bool _Ok = GetUsProcess.UsGcodeVariables.WriteVariableByAddress(_AdVarInput, _ValD);
            if (!_Ok)
            {
                MyCpu.RunTimeError = 1090;
                return;
            }
        }
        /// <summary>
        /// Read a process variable by address
        /// </summary>
        void _CnCReadVarAddr()
        {
            // Works the other way from the write by address: the first integer is the source
            // address in the target process, and the second is the destination address on the
            // calling side.
            if (!_CeckCnNumber(0))
                return;
            int _AdVarInput = MyCpu.MyMemory.FetchInt32;
            int _ValAd = MyCpu.MyMemory.FetchInt32;
            bool _Ok;
            double _ValD = GetUsProcess.UsGcodeVariables.ReadVariableByAddress(_AdVarInput, out _Ok);
            if (!_Ok)
            {
                MyCpu.RunTimeError = 1090;
                return;
            }
            MyCpu.MyGestIstr.SetVarIsoNs(_ValAd, _ValD);
        }
        /// <summary>
        /// Read a group of axes
        /// </summary>
        void _CnCGroup()
        {
            // Reads one kind of position for the first _AxCount axes of the selected process into
            // consecutive caller variables. The type byte selects theoretical coordinates (0),
            // real coordinates (1) or total offsets (2).
            if (!_CeckCnNumber(0))
                return;
            byte _AxCount = MyCpu.MyMemory.FetchByte;
            byte _AxType = MyCpu.MyMemory.FetchByte;
            int _AxVar = MyCpu.MyMemory.FetchInt32;
            int[] _VarI;
            int _Naxis = GetUsProcess.UsConfig.NumberOfAxes;
            // ─────────────────────────────────────────────
            if (_AxCount <= 0 || _AxCount > _Naxis)
            {
                // The count must run from 1 to the process's axis count; 0, or more than the axes,
                // raises 1089.
                MyCpu.RunTimeError = 1089;
                return;
            }
            // Holds _AxCount values. Cases 0 and 1 replace it with an array for all _Naxis axes,
            // of which only the first _AxCount are stored. Any other type leaves zeros, which are
            // then written.
            double[] _ValD = new double[_AxCount];
            switch (_AxType)
            {
                // ─────────────────────────────────────────────
                case 0:    // Theoretical co.
                    // The raw integer positions of every axis are read from link memory and scaled
                    // by ResQuote in _CvValueD.
                    _VarI = GetUsProcess.MyMaster.MyLink.ReadInt32Memory(GetUsProcess.MyMaster.MyFixedVar.AddrQuoteTeoriche, _Naxis);
                    _ValD = _CvValueD(_Naxis, _VarI);
                    break;
                // ─────────────────────────────────────────────
                case 1:    // Real co.
                    _VarI = GetUsProcess.MyMaster.MyLink.ReadInt32Memory(GetUsProcess.MyMaster.MyFixedVar.AddrQuoteReali, _Naxis);
                    _ValD = _CvValueD(_Naxis, _VarI);
                    break;
                // ─────────────────────────────────────────────
                case 2:    // Total offest
                    // Total offsets are computed one axis at a time with _GetTotalOffset.
                    for (int i = 0; i < _AxCount; i++)
                        _ValD[i] = _GetTotalOffset(i, _Naxis);
                    break;
                // ─────────────────────────────────────────────
            }
            // ─────────────────────────────────────────────
            for (int i = 0; i < _AxCount; i++)
            {
                // Values go to consecutive addresses: with _AxCount 3 and _AxVar 100, axis 0 goes
                // to 100, axis 1 to 101 and axis 2 to 102.
                MyCpu.MyGestIstr.SetVarIsoNs(_AxVar, _ValD[i]);
                _AxVar++;
            }
        }
        /// <summary>
        /// Read an axes
        /// </summary>
        void _CnCAxis()
        {
            // Reads one value for one axis of the selected process into a caller variable. Types 0
            // and 1 read raw theoretical or real coordinates scaled by ResQuote, types 2 and 3 ask
            // the process for demand and real position, and type 4 computes the total offset. Any
            // other type stores 0.
            if (!_CeckCnNumber(0))
                return;
            byte _AxIndex = MyCpu.MyMemory.FetchByte;
            byte _AxType = MyCpu.MyMemory.FetchByte;
            int _AxVal = MyCpu.MyMemory.FetchInt32;
            double _ValD = 0;
            int[] _VarI;
            int _Naxis = GetUsProcess.UsConfig.NumberOfAxes;
            // ─────────────────────────────────────────────
            if (_AxIndex < 0 || _AxIndex >= _Naxis)
            {
                // An axis index at or above the process's axis count raises 1089 before any memory
                // is read.
                MyCpu.RunTimeError = 1089;
                return;
            }
            switch (_AxType)
            {
                // ─────────────────────────────────────────────
                case 0:    // Theoretical co.
                    // The whole axis array is read, and only the requested element is converted.
                    _VarI = GetUsProcess.MyMaster.MyLink.ReadInt32Memory(GetUsProcess.MyMaster.MyFixedVar.AddrQuoteTeoriche, _Naxis);
                    _ValD = _CvValue(_AxIndex, _VarI);
                    break;
                // ─────────────────────────────────────────────
                case 1:    // Real co.
                    _VarI = GetUsProcess.MyMaster.MyLink.ReadInt32Memory(GetUsProcess.MyMaster.MyFixedVar.AddrQuoteReali, _Naxis);
                    _ValD = _CvValue(_AxIndex, _VarI);
                    break;
                // ─────────────────────────────────────────────
                case 2:    // Demand position mm
                    _ValD = GetUsProcess.UsAxesValue.ReadDemandPosition(_AxIndex);
                    break;
                // ─────────────────────────────────────────────
                case 3:    // Real position mm
                    _ValD = GetUsProcess.UsAxesValue.ReadRealPosition(_AxIndex);
                    break;
                // ─────────────────────────────────────────────
                case 4:    // Total offest
                    _ValD = _GetTotalOffset(_AxIndex, _Naxis);
                    break;
                // ─────────────────────────────────────────────
            }
            MyCpu.MyGestIstr.SetVarIsoNs(_AxVal, (double)_ValD);
        }
        /// <summary>
        /// Calculate the total offset
        /// </summary>
        /// <param name="_AxisIndex">Axis index</param>
        /// <param name="_Naxis">Number of axis</param>
        /// <returns>Return the total offset</returns>
        double _GetTotalOffset(int _AxisIndex, int _Naxis)
        {
            // Builds the total offset in raw integer units by adding each enabled contribution to
            // the tool length term from GetLenUtG43, then scales the sum once. Every value comes
            // from the target process's CPU, not from MyCpu.
            int _Val = GetUsProcess.MyMaster.GetLink.MyCpu.GetLenUtG43(_AxisIndex);
            // ---------------------------------
            if (GetUsProcess.MyMaster.GetLink.MyCpu.AbilitaZeri && !GetUsProcess.MyMaster.GetLink.MyCpu.SospendiZeriInterno)
                _Val += GetUsProcess.MyMaster.GetLink.MyCpu.ZeriAsse(_AxisIndex);
            // ---------------------------------
            if (GetUsProcess.MyMaster.GetLink.MyCpu.AbilitaOffset && !GetUsProcess.MyMaster.GetLink.MyCpu.SospendiOffsetInterno)
                _Val += GetUsProcess.MyMaster.GetLink.MyCpu.OffsetAsse(_AxisIndex);
            // ---------------------------------
            if (GetUsProcess.MyMaster.GetLink.MyCpu.SelectHd != -1 && !GetUsProcess.MyMaster.GetLink.MyCpu.SospendiOffsetTestaInterno)
            {
                // The head offset array is read only when a head is selected (SelectHd not -1) and
                // the head offset is not suspended; it is indexed by the axis.
                int[] _VarI = GetUsProcess.MyMaster.MyLink.ReadInt32Memory(GetUsProcess.MyMaster.MyFixedVar.AddrOffsetTesta, _Naxis);
                _Val += _VarI[_AxisIndex];
            }
            // ────────────────────────────────────
            double _ValD = _Val;
            // The division is done in double, so a raw sum of 12500 with a ResQuote of 1000 gives
            // 12.5.
            _ValD /= GetUsProcess.MyMaster.GetLink.MyCpu.ResQuote;
            // ---------------------------------
            return _ValD;
        }
        /// <summary>
        /// Convert an array of integers into an array of double
        /// </summary>
        /// <param name="_Naxis">Items number</param>
        /// <param name="_ValI">Input integers array</param>
        /// <returns>Returns the converted array</returns>
        double[] _CvValueD(int _Naxis, int[] _ValI)
        {
            // The result has _Naxis entries whatever the caller needs, so _ValI must hold at least
            // _Naxis items.
            double[] _ValD = new double[_Naxis];
            for (int i = 0; i < _Naxis; i++)
            {
                _ValD[i] = _ValI[i];
                // Each raw integer becomes a double before the division, so 1234 with a ResQuote
                // of 1000 gives 1.234 rather than 1.
                _ValD[i] = _ValD[i] / GetUsProcess.MyMaster.GetLink.MyCpu.ResQuote;
            }
            return _ValD;
        }
        /// <summary>
        /// Convert a item of an array of integers into a double
        /// </summary>
        /// <param name="_AxisIndex">items index</param>
        /// <param name="_ValI">Array of integers</param>
        /// <returns>Returns the value converted in double</returns>
        double _CvValue(int _AxisIndex, int[] _ValI)
        {
            // Applies the same scaling as _CvValueD to a single element: raw 2500 with a ResQuote
            // of 1000 gives 2.5.
            double _ValD = _ValI[_AxisIndex];
            _ValD /= GetUsProcess.MyMaster.GetLink.MyCpu.ResQuote;
            return _ValD;
        }
        /// <summary>
        /// Write a generic process parameter
        /// </summary>
        void _CnCWriteGeneric()
        {
            // Writes a generic item of the selected process. The operands are a type byte, the
            // address of a caller variable holding the item number, and the address of one holding
            // the value. Both variables are read before the type is examined.
            if (!_CeckCnNumber(0))
                return;
            byte _Gtype = MyCpu.MyMemory.FetchByte;
            int _GNum = MyCpu.MyMemory.FetchInt32;
            int _AdIn = MyCpu.MyMemory.FetchInt32;
            // The item number is truncated to int, so 3.7 selects item 3.
            int _Num = (int)MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_GNum);
            double _Val = MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_AdIn);
            // ─────────────────────────────────────────────
            bool _Bit;
            // ─────────────────────────────────────────────
            switch (_Gtype)
            {
                // ─────────────────────────────────────────────
                case 3:        // Write Machine output
                    // Digital outputs accept numbers 0 to 255 inclusive, otherwise 1008. Any
                    // nonzero value switches the output on.
                    if (!_TestGenericPar(_Num, 0, 255, 1008))
                        return;
                    // ─────────────────
                    if (_Val != 0)
                        _Bit = true;
                    else
                        _Bit = false;
                    // ─────────────────
                    GetUsProcess.UsInputOutput.WriteDigitalOutput(_Num, _Bit);
                    break;
                // ─────────────────────────────────────────────
                case 4:        // Write Utensil
                    // Tool parameters accept 0 to 19 inclusive, otherwise 1015. When no tool table
                    // is selected, the write is skipped and no error is raised.
                    if (!_TestGenericPar(_Num, 0, 19, 1015))
                        return;
                    // ─────────────────
                    if (GetUsProcess.UsToolsHeadsTable.SelectToolTable == -1)
                        return;
                    // ─────────────────
                    GetUsProcess.UsToolsHeadsTable.WriteToolParameter(_Val, GetUsProcess.UsToolsHeadsTable.SelectToolTable, _Num);
                    break;
                // ─────────────────────────────────────────────
                case 5:        // Write head
                    // Head parameters follow the same rule for the selected head: range 0 to 19 or
                    // 1015, and no write when SelectHead is -1.
                    if (!_TestGenericPar(_Num, 0, 19, 1015))
                        return;
                    // ─────────────────
                    if (GetUsProcess.UsToolsHeadsTable.SelectHead == -1)
                        return;
                    // ─────────────────
                    GetUsProcess.UsToolsHeadsTable.WriteHeadParameter(_Val, GetUsProcess.UsToolsHeadsTable.SelectHead, _Num);
                    break;
                // ─────────────────────────────────────────────
                case 14:        // Write User variable
                    // User variables accept 0 to 29, otherwise 1001, and the value is truncated to
                    // int.
                    if (!_TestGenericPar(_Num, 0, 29, 1001))
                        return;
                    GetUsProcess.UsUserGenericVariables.WriteUserCnCVariable(_Num, (int)_Val);
                    break;
                // ─────────────────────────────────────────────
                case 15:        // Write SpindleSpeed
                    // The spindle speed has no item number check; the value is truncated to int
                    // before it is passed on.
                    GetUsProcess.SpindleManager.WriteSpindleSpeed((int)_Val);
                    break;
                // ─────────────────────────────────────────────
                default:
                    // Types other than 3, 4, 5, 14 and 15 raise 1103.
                    MyCpu.RunTimeError = 1103;
                    break;
                // ─────────────────────────────────────────────
            }
        }
        /// <summary>
        /// Read a generic processor parameter
        /// </summary>
        void _CnCReadGeneric()
        {
            // Reads a generic item of the selected process into a caller variable. The operands
            // are a type byte, the address of a caller variable holding the item number, and the
            // destination address. A range failure or an unknown type returns without writing the
            // destination.
            if (!_CeckCnNumber(0))
                return;
            byte _Gtype = MyCpu.MyMemory.FetchByte;
            int _GNum = MyCpu.MyMemory.FetchInt32;
            int _AdOut = MyCpu.MyMemory.FetchInt32;
            int _Num = (int)MyMaster.MyInterface.UsGcodeVariables.ReadVariableByAddress(_GNum);
            // Starts at 0, which the flag-style cases store when their condition is false and
            // cases 10 and 11 store when nothing is set.
            double _Val = 0;
            // ─────────────────────────────────────────────
            bool _Bit;
            // ─────────────────────────────────────────────
            switch (_Gtype)
            {
                // ─────────────────────────────────────────────
                case 0:        // Read demand position axes
                    // Axis numbers are checked against 0 to the axis count minus one, so with 3
                    // axes item 3 raises 1089.
                    if (!_TestGenericPar(_Num, 0, GetUsProcess.UsConfig.NumberOfAxes - 1, 1089))
                        return;
                    _Val = GetUsProcess.UsAxesValue.ReadDemandPosition(_Num);
                    break;
                // ─────────────────────────────────────────────
                case 1:        // Read real position axes
                    if (!_TestGenericPar(_Num, 0, GetUsProcess.UsConfig.NumberOfAxes - 1, 1089))
                        return;
                    _Val = GetUsProcess.UsAxesValue.ReadRealPosition(_Num);
                    break;
                // ─────────────────────────────────────────────
                case 2:        // Read Machine input
                    if (!_TestGenericPar(_Num, 0, 255, 1008))
                        return;
                    // Inputs and outputs are stored as 1 or 0.
                    _Bit = GetUsProcess.UsInputOutput.ReadDigitalInput(_Num);
                    if (_Bit)
                        _Val = 1;
                    break;
                // ─────────────────────────────────────────────
                case 3:        // Read Machine output
                    if (!_TestGenericPar(_Num, 0, 255, 1008))
                        return;
                    _Bit = GetUsProcess.UsInputOutput.ReadDigitalOutput(_Num);
                    if (_Bit)
                        _Val = 1;
                    break;
                // ─────────────────────────────────────────────
                case 4:        // Read Utensil
                    // When no tool table is selected the read stores 0 instead of raising an
                    // error; heads below follow the same rule.
                    if (!_TestGenericPar(_Num, 0, 19, 1015))
                        return;
                    // ─────────────────
                    if (GetUsProcess.UsToolsHeadsTable.SelectToolTable == -1)
                        _Val = 0;
                    else
                        _Val = GetUsProcess.UsToolsHeadsTable.GetToolParameter(_Num);
                    break;
                // ─────────────────────────────────────────────
                case 5:        // Read head
                    if (!_TestGenericPar(_Num, 0, 19, 1015))
                        return;
                    // ─────────────────
                    if (GetUsProcess.UsToolsHeadsTable.SelectHead == -1)
                        _Val = 0;
                    else
                        _Val = GetUsProcess.UsToolsHeadsTable.GetHeadParameter(_Num);
                    break;
                // ─────────────────────────────────────────────
                case 6:        // Spindle Speed
                    // Spindle speed, feed, and the selected head and tool table indexes are read
                    // without checking the item number. The selected indexes are -1 when nothing
                    // is selected, as tested in cases 4 and 5.
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.ActSpeed;
                    break;
                // ─────────────────────────────────────────────
                case 7:        // Check Is Origin command
                    if (GetUsProcess.UsOffsetAndOrigins.IsOrigins)
                        _Val = 1;
                    break;
                // ─────────────────────────────────────────────
                case 8:        // Check Is Offset command
                    if (GetUsProcess.UsOffsetAndOrigins.IsOffset)
                        _Val = 1;
                    break;
                // ─────────────────────────────────────────────
                case 9:        // Feed rate
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.ActFeed;
                    break;
                // ─────────────────────────────────────────────
                case 10:        // Read Origin setted
                    // The origin of the requested axis is read only when IsOrigins is true;
                    // otherwise 0 is stored.
                    if (!_TestGenericPar(_Num, 0, GetUsProcess.UsConfig.NumberOfAxes - 1, 1089))
                        return;
                    // ──────────────
                    if (GetUsProcess.UsOffsetAndOrigins.IsOrigins)
                    {
                        double[] _Offsets = GetUsProcess.UsOffsetAndOrigins.GetCurrentOriginSetted();
                        _Val = _Offsets[_Num];
                    }
                    break;
                // ─────────────────────────────────────────────
                case 11:        // Read Offset setted
                    // Offsets follow case 10: the value is read only when IsOffset is true,
                    // otherwise 0 is stored.
                    if (!_TestGenericPar(_Num, 0, GetUsProcess.UsConfig.NumberOfAxes - 1, 1089))
                        return;
                    // ──────────────
                    if (GetUsProcess.UsOffsetAndOrigins.IsOffset)
                    {
                        double[] _Offsets = GetUsProcess.UsOffsetAndOrigins.GetCurrentOffsetSetted();
                        _Val = _Offsets[_Num];
                    }
                    break;
                // ─────────────────────────────────────────────
                case 12:        // Read Select Head (index)
                    _Val = GetUsProcess.UsToolsHeadsTable.SelectHead;
                    break;
                // ─────────────────────────────────────────────
                case 13:        // Read Selecr Tools table
                    _Val = GetUsProcess.UsToolsHeadsTable.SelectToolTable;
                    break;
                // ─────────────────────────────────────────────
                case 14:        // Read User variable
                    if (!_TestGenericPar(_Num, 0, 29, 1001))
                        return;
                    _Val = GetUsProcess.UsUserGenericVariables.ReadUserCnCVariable(_Num);
                    break;
                // ─────────────────────────────────────────────
                default:
                    // Unknown types raise 1103 and return, so the destination is not written.
                    MyCpu.RunTimeError = 1103;
                    return;
                // ─────────────────────────────────────────────
            }
            // Reached only after a recognised case that passed its checks.
            MyCpu.MyGestIstr.SetVarIsoNs(_AdOut, _Val);
        }
        /// <summary>
        /// Test a generic parameter
        /// </summary>
        /// <param name="_Par">Input parameter</param>
        /// <param name="_ValMin">Minimum value allowed</param>
        /// <param name="_ValMax">Maximum value allowed</param>
        /// <param name="_Error">Error code to be used in case of error</param>
        /// <returns>True if the parameter is correct</returns>
        bool _TestGenericPar(int _Par, int _ValMin, int _ValMax, int _Error)
        {
            // Both limits are inclusive: with 0 and 19, items 0 and 19 pass and 20 fails with the
            // given code.
            if (_Par < _ValMin || _Par > _ValMax)
            {
                MyCpu.RunTimeError = _Error;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Read a process parameter
        /// </summary>
        void _CnCInfo()
        {
            // Reads one piece of information about the selected process into a caller variable: 0
            // is the executing line, 1 the real executing line, 2 ResQuote and 3 ResFeed. Any
            // other info byte stores 0.
            if (!_CeckCnNumber(0))
                return;
            // ──────────────
            byte _Info = MyCpu.MyMemory.FetchByte;
            int _Ad = MyCpu.MyMemory.FetchInt32;
            // ──────────────
            int _Val = 0;
            switch (_Info)
            {
                // ─────────────────────────────────────────────
                case 0:        // Linea G code
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.NlineaEsec;
                    break;
                // ─────────────────────────────────────────────
                case 1:        // Linea reale G code
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.NlineaRealEsec;
                    break;
                // ─────────────────────────────────────────────
                case 2:        // Fattore di conversione linear co.
                    // ResQuote is the divisor that the position reads in this class use, so
                    // program code can scale raw values itself.
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.ResQuote;
                    break;
                // ─────────────────────────────────────────────
                case 3:        // Fattore di conversione feed rate
                    _Val = GetUsProcess.MyMaster.GetLink.MyCpu.ResFeed;
                    break;
                // ─────────────────────────────────────────────
            }
            // ──────────────
            MyCpu.MyGestIstr.SetVarIsoNs(_Ad, _Val);
        }
        /// <summary>
        /// Read the status of a process flag
        /// </summary>
        void _CnCStatusBit()
        {
            // Reads one bit of the status word built by _ReadAllStatus and stores 1 or 0. C# uses
            // only the low five bits of an int shift count, so bit number 33 reads bit 1.
            if (!_CeckCnNumber(0))
                return;
            byte _Bit = MyCpu.MyMemory.FetchByte;
            int _Ad = MyCpu.MyMemory.FetchInt32;
            // ─────────────────────────
            int _Status = _ReadAllStatus();
            int _Flag = 0x00000001;
            _Flag <<= _Bit;
            int _Val = 0;
            if ((_Status & _Flag) != 0)
                _Val = 1;
            MyCpu.MyGestIstr.SetVarIsoNs(_Ad, _Val);
        }
        /// <summary>
        /// Read all status bits of a process
        /// </summary>
        void _CnCStatus()
        {
            // Stores the whole composite status word as a number in the caller's variable.
            if (!_CeckCnNumber(0))
                return;
            int _Ad = MyCpu.MyMemory.FetchInt32;
            int _Status = _ReadAllStatus();
            MyCpu.MyGestIstr.SetVarIsoNs(_Ad, _Status);
        }
        /// <summary>
        /// Read status bits of a process
        /// </summary>
        int _ReadAllStatus()
        {
            // Builds the status word from the process's status flags: bit 0 run, bit 1 error, bit
            // 2 move, bit 3 pause, bit 4 plus the axis for homed, bit 13 plus the axis for
            // enabled, and bit 22 ready. With two axes both homed and enabled and nothing else
            // set, the word is 0x30 | 0x6000 | 0x400000 = 0x406030.
            int _Status = 0;
            _Status = _GetStatusRun(_Status);
            _Status = _GetStatusError(_Status);
            _Status = _GetStatusMove(_Status);
            _Status = _GetStatusPause(_Status);
            // ───────────────────────
            for (int i = 0; i < GetUsProcess.UsConfig.NumberOfAxes; i++)
                _Status = _GetStatusHome(_Status, i);
            // ────────────────────────
            for (int i = 0; i < GetUsProcess.UsConfig.NumberOfAxes; i++)
                _Status = _GetStatusEnable(_Status, i);
            // ───────────────────────
            _Status = _GetStatusReady(_Status);
            // ───────────────────────
            return _Status;
        }
        /// <summary>
        /// Gets the status of the ready bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        int _GetStatusReady(int _Status)
        {   // Ready
            // Ready is set only when every axis is both enabled and homed. With no axes the loop
            // does not run, and ready is set.
            bool _Ready = true;
            for (int i = 0; i < GetUsProcess.UsConfig.NumberOfAxes; i++)
            {
                if (!GetUsProcess.UsCnCStatusWord.IsStatusEnableAxes[i])
                    _Ready = false;
                if (!GetUsProcess.UsCnCStatusWord.IsStatusHomingAxes[i])
                    _Ready = false;
            }
            if (_Ready)
                _Status |= 0x00400000;
            return _Status;
        }
        /// <summary>
        /// Gets the status of the enable bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        /// <param name="_Index">Axis index</param>
        int _GetStatusEnable(int _Status, int _Index)
        {
            // Enable bits start at 0x2000 (bit 13), so axis 3 maps to 0x10000.
            int _Flag = 0;
            // ───────────────────────
            if (GetUsProcess.UsCnCStatusWord.IsStatusEnableAxes[_Index])
            {
                _Flag = 0x00002000;
                _Flag <<= _Index;
            }
            return _Status | _Flag;
        }
        /// <summary>
        /// Gets the status of the home bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        /// <param name="_Index">Axis index</param>
        int _GetStatusHome(int _Status, int _Index)
        {
            // Home bits start at 0x10 (bit 4), so axis 2 maps to 0x40.
            int _Flag = 0;
            // ───────────────────────
            if (GetUsProcess.UsCnCStatusWord.IsStatusHomingAxes[_Index])
            {
                _Flag = 0x00000010;
                _Flag <<= _Index;
            }
            return _Status | _Flag;
        }
        /// <summary>
        /// Gets the status of the pause bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        int _GetStatusPause(int _Status)
        {   // Pause
            if (GetUsProcess.UsCnCStatusWord.IsStatusPause)
                _Status |= 0x00000008;
            return _Status;
        }
        /// <summary>
        /// Gets the status of the move bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        int _GetStatusMove(int _Status)
        {   // Move
            if (GetUsProcess.UsCnCStatusWord.IsStatusAxesMove)
                _Status |= 0x00000004;
            return _Status;
        }
        /// <summary>
        /// Gets the status of the error bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        int _GetStatusError(int _Status)
        {   // Error
            if (GetUsProcess.UsCnCStatusWord.IsStatusError)
                _Status |= 0x00000002;
            return _Status;
        }
        /// <summary>
        /// Gets the status of the run bit
        /// </summary>
        /// <param name="_Status">Current status</param>
        int _GetStatusRun(int _Status)
        {   // Run
            // Each single-bit helper ORs its bit into the status passed in and returns it, so the
            // call order in _ReadAllStatus does not change the result.
            if (GetUsProcess.UsCnCStatusWord.IsStatusRun)
                _Status |= 0x00000001;
            return _Status;
        }
        /// <summary>
        /// Puts one or more processes in pause state
        /// </summary>
        void _CnCPause()
        {
            // Pauses the selected process, or every process for index -1, except the one at
            // MyMaster.IndexCn. No operands follow the index.
            if (!_CeckCnNumber(-1))
                return;
            // ──────────────────────────
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            for (int i = _Start; i < _Stop; i++)
            {
                if (i != MyMaster.IndexCn)
                    MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.PauseGcode();
            }
        }
        /// <summary>
        /// Stop  one or more processes
        /// </summary>
        void _CnCStop()
        {
            // Stops the selected process, or every process for index -1, again skipping
            // MyMaster.IndexCn. No operands follow the index.
            if (!_CeckCnNumber(-1))
                return;
            // ──────────────────────────
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            for (int i = _Start; i < _Stop; i++)
            {
                if (i != MyMaster.IndexCn)
                    MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.StopGcode();
            }
        }
        /// <summary>
        /// Simulate one or more processes
        /// </summary>
        void _CnCPreview()
        {
            // Starts a simulation on each targeted process that _IsFinishedRun reports as
            // finished, other than MyMaster.IndexCn.
            if (!_CeckCnNumber(-1))
                return;
            // ──────────────────────────
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            // The starts run synchronously through mContext, so all of them are issued before the
            // wait begins.
            MyMaster.mContext.Send((o) =>
            {
                for (int _Cn = _Start; _Cn < _Stop; _Cn++)
                {
                    if (_Cn != MyMaster.IndexCn && _IsFinishedRun(_Cn))
                        MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].UsSimulation.ExecuteSimulation();
                }
            }, null);
            // Blocks this instruction until every targeted process reports finished again.
            _WaitSimulation(_Start, _Stop);
        }
        /// <summary>
        /// Run one or more processes
        /// </summary>
        void _CnCRun()
        {
            // Runs each targeted process that is finished, skipping MyMaster.IndexCn.
            // ControlRunIsOk is false only while ExecuteGcode(0) is called and is set back to true
            // afterwards.
            if (!_CeckCnNumber(-1))
                return;
            // ──────────────────────────
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            for (int _Cn = _Start; _Cn < _Stop; _Cn++)
            {
                if (_Cn != MyMaster.IndexCn && _IsFinishedRun(_Cn))
                {
                    MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].UsGcodeRun.ControlRunIsOk = false;
                    MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].UsGcodeRun.ExecuteGcode(0);
                    MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].UsGcodeRun.ControlRunIsOk = true;
                }
            }
        }
        /// <summary>
        /// Load the code into one or more processes
        /// </summary>
        void _CnCLoad()
        {
            // Loads a file into the targeted processes and may then run or simulate it. The
            // operands are a run type byte and an editor flag byte; the path comes from
            // MyRemote.GetPath rather than from the stream.
            if (!_CeckCnNumber(-1))
                return;
            // ──────────────────────────
            byte _TypeRun = MyCpu.MyMemory.FetchByte;
            byte _LoadEditor = MyCpu.MyMemory.FetchByte;
            string _Path = MyCpu.MyCpuCore.MyRemote.GetPath();
            // ──────────────────────────
            if(!File.Exists(_Path))
            {
                // A path that does not exist raises 1086 before any process is touched.
                MyCpu.RunTimeError = 1086;
                return;
            }
            // ──────────────────────────
            bool _LoadInEditor = false;
            // Any nonzero editor byte asks for the code to be loaded into the editor as well.
            if (_LoadEditor!=0)
                _LoadInEditor = true;
            // ----------------------------
            Task _Task = Task.Run(() =>
            {
                // The load runs on a worker task, so the instruction returns before loading has
                // finished.
                bool _Loaded = false;
                // Loading and starting go through mContext synchronously, so _Loaded is already
                // set when the check below reads it. If any load fails, nothing is started.
                MyMaster.mContext.Send((o) =>
                {
                    if (!_LoadCode(_Path, _LoadInEditor))
                        return;
                    _Loaded = true;
                    _RunGcode(_TypeRun);
                }, null);
                // Types 2 and 3 simulate first, and this task then waits for every target to
                // finish. Type 1 runs directly, and any other type only loads.
                if (_Loaded && (_TypeRun == 2 || _TypeRun == 3))
                {
                    int _Start;
                    int _Stop;
                    _GetCnCStartStop(out _Start, out _Stop);
                    _WaitSimulation(_Start, _Stop);
                    // Type 3 then runs the code on every target other than MyMaster.IndexCn, with
                    // ControlRunIsOk false only around ExecuteGcode(0).
                    if (_TypeRun == 3)
                        MyMaster.mContext.Send((o) =>
                        {
                            for (int i = _Start; i < _Stop; i++)
                            {
                                if (i != MyMaster.IndexCn)
                                {
                                    MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.ControlRunIsOk = false;
                                    MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.ExecuteGcode(0);
                                    MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.ControlRunIsOk = true;
                                }
                            }
                        }, null);
                }
            });
            // The task is handed to MyCpu.SyncTask; this method itself does not wait on it.
            MyCpu.SyncTask.Add(_Task);
        }
        /// <summary>
        /// Run one or more code processes
        /// </summary>
        /// <param name="_TypeRun">Run type</param>
        void _RunGcode(byte _TypeRun)
        {
            // Called inside the mContext callback after a successful load. Type 1 starts execution
            // and type 2 starts a simulation. Type 3 sets the program counter of VarCpu[0] on the
            // target's CPU to 0 before simulating, so the simulation starts from the beginning.
            // Other types do nothing.
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            // -----------------------------
            for (int i = _Start; i < _Stop; i++)
            {
                if (i != MyMaster.IndexCn)
                {
                    switch (_TypeRun)
                    {
                        case 1:
                            MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsGcodeRun.ExecuteGcode(0);
                            break;
                        case 2:
                            MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsSimulation.ExecuteSimulation();
                            break;
                        case 3:
                            MyMaster.MyInterface.MultiProcess.ActiveProcess[i].MyMaster.GetLink.MyCpu.VarCpu[0].ProgramCounter = 0;
                            MyMaster.MyInterface.MultiProcess.ActiveProcess[i].UsSimulation.ExecuteSimulation();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Wait for the end of the simulation tasks
        /// </summary>
        /// <param name="_Start">First task index</param>
        /// <param name="_Stop">Last task index</param>
        private void _WaitSimulation(int _Start, int _Stop)
        {
            // Polls each targeted process in turn. While one is not finished, it sleeps 50
            // milliseconds and decrements _Cn so the loop tests the same index again. It returns
            // only after every target other than MyMaster.IndexCn has been seen finished.
            for (int _Cn = _Start; _Cn < _Stop; _Cn++)
            {
                if (_Cn != MyMaster.IndexCn && !_IsFinishedRun(_Cn))
                {
                    System.Threading.Thread.Sleep(50);
                    _Cn--;
                }
            }
        }
        /// <summary>
        /// Check if the task has ended
        /// </summary>
        /// <param name="_Cn">Processing index</param>
        /// <returns>True if processing has ended</returns>
        private bool _IsFinishedRun(int _Cn)
        {
            // A process counts as finished when it is paused, or when its CPU is not in run and
            // the program counter of VarCpu[0] is zero or positive. A process still in run counts
            // as not finished.
            if (MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].UsCnCStatusWord.IsStatusPause)
                return true;
            // ───────────────────
            if (MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].MyMaster.GetLink.MyCpu.VarCpu[0].ProgramCounter == 0 &&
                !MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].MyMaster.GetLink.MyCpu.ProgInRun)
                return true;
            // ───────────────────
            if (MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].MyMaster.GetLink.MyCpu.VarCpu[0].ProgramCounter > 0 &&
                !MyMaster.MyInterface.MultiProcess.ActiveProcess[_Cn].MyMaster.GetLink.MyCpu.ProgInRun)
                return true;
            // ───────────────────
            return false;
        }
        /// <summary>
        /// Load code into code processing
        /// </summary>
        /// <param name="_Path">File path</param>
        /// <param name="_LoadInEditor">Request to load the code in active editor</param>
        /// <returns>True if there are no errors</returns>
        private bool _LoadCode(string _Path, bool _LoadInEditor)
        {
            // Loads the file into every targeted process except MyMaster.IndexCn, in index order.
            // The first nonzero result raises 1084 and stops the loop, so processes before it keep
            // the new code and processes after it are not loaded.
            int _Start;
            int _Stop;
            _GetCnCStartStop(out _Start, out _Stop);
            for (int i = _Start; i < _Stop; i++)
            {
                if (i != MyMaster.IndexCn)
                {
                    UsWork.UsMultiProcess.MProcessResult _Result = MyMaster.MyInterface.MultiProcess.GcodeLoadFromFile(i, _Path, _LoadInEditor);
                    if (_Result != 0)
                    {
                        MyCpu.RunTimeError = 1084;
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
