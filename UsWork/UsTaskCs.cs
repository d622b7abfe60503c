/*
 * Controls two background tasks, numbered 0 and 1, that run in cpu slots 2 and 3 of the
 * controller. Task n uses VarCpu[n+2] for its code, program counter and variables, and MyCpu3[n]
 * for its run and pause flags. Code reaches a slot when LoadGcode compiles G-code or TaskLoadCmd
 * copies a stored command file. TaskRun, TaskPause and TaskStop only change the flags, plus the
 * program counter on a fresh start. The environment keys TaskCmdLoad_0 and TaskCmdLoad_1 hold a
 * command name and an autorun flag for TestTaskCmdAutoLoad.
 */
using System;
using GalmeNex; // IsoUs
using StyleProp; // UsStyles
using System.IO;

namespace UsWork
{
    public class UsTaskCs
    {
        public enum UsTaskError
        {
            /// <summary>
            /// No error!
            /// </summary>
            NoError,
            /// <summary>
            /// no task allowed (only 0-1)
            /// </summary>
            NoTask,
            /// <summary>
            /// Is already in run
            /// </summary>
            AlreadyInRun,
            /// <summary>
            /// Is alredy in pause
            /// </summary>
            AlreadyInPause,
            /// <summary>
            /// No execution is in progress
            /// </summary>
            NoTaskInRun,
            /// <summary>
            /// Address Variable out of range
            /// </summary>
            NoAddrVarValid,
            /// <summary>
            /// CmdCpu path not found
            /// </summary>
            CmdPathNotFound,
            /// <summary>
            /// Priority outofrange 0-100
            /// </summary>
            PrioriryOutOfRange,
            /// <summary>
            /// Load cmd for TaskCmd not set in the environment
            /// </summary>
            CmdAutoLoadNotSet,
            /// <summary>
            /// Typerun Cn/CnC
            /// </summary>
            NoTypeRun
        }

        public enum UsTaskStatus
        {
            /// <summary>
            /// System in Stop
            /// </summary>
            Stop = 0,
            /// <summary>
            /// System in Run
            /// </summary>
            Run = 1,
            /// <summary>
            /// System in Pause
            /// </summary>
            Pause = 2
        }

        private IsoUs MyIsoUs = null;

        public UsTaskCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        public IsoUs.UsErrorCompiler[] LoadGcode(string GCode, int UsTask, out UsTaskError Error)
        {
            // Compilation comes first, so compile errors are returned with Error still NoError,
            // whatever the task number. Only after a clean compile is the task checked and
            // NewComp.CodeOut loaded into slot UsTask+2. Both outcomes then return null.
            IsoUs.UsErrorCompiler[] _Errors = MyIsoUs.UsCompiler._CompileFileIso(GCode);
            Error = UsTaskError.NoError;
            if (_Errors != null)
                return _Errors;
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                MyIsoUs.MyMaster.LoadCode(MyIsoUs.NewComp.CodeOut, UsTask + 2);
                return _Errors;
            }
            Error = UsTaskError.NoTask;
            return null;
        }

        public UsTaskError TaskRun(int UsTask)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // There are three cases. Running and not paused gives AlreadyInRun. Paused resumes
                // from the current program counter. Stopped restarts at address 0.
                if (MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3 && !MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3)
                    return UsTaskError.AlreadyInRun;
                else
                {
                    if (!MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3)
                        MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[UsTask + 2].ProgramCounter = 0;
                    MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3 = true;
                    MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3 = false;
                    return UsTaskError.NoError;
                }
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskStop(int UsTask)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // Clearing pause as well makes the next TaskRun start again at address 0. The
                // program counter is not changed here.
                MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3 = false;
                MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3 = false;
                return UsTaskError.NoError;
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskPause(int UsTask)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                if (!MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3)
                    return UsTaskError.NoTaskInRun;
                else
                {
                    // Run stays true, which is what lets TaskRun resume. Pausing a task that is
                    // already paused returns NoError.
                    MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3 = true;
                    return UsTaskError.NoError;
                }
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskReadVar(int UsTask, int AddrVar, out double ValVar)
        {
            ValVar = 0.0;
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // Both bounds are inclusive, so addresses 0 to 32768 are accepted. On any failure
                // ValVar is 0.0.
                if ((AddrVar >= 0) && (AddrVar <= 32768))
                {
                    ValVar = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[UsTask + 2].VarIsoNs[AddrVar];
                    return UsTaskError.NoError;
                }
                return UsTaskError.NoAddrVarValid;
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskWriteVar(int UsTask, int AddrVar, double ValVar)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // Same address range as TaskReadVar; on failure nothing is written.
                if ((AddrVar >= 0) && (AddrVar <= 32768))
                {
                    MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[UsTask + 2].VarIsoNs[AddrVar] = ValVar;
                    return UsTaskError.NoError;
                }
                return UsTaskError.NoAddrVarValid;
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskStatus(int UsTask, out UsTaskStatus Status)
        {
            Status = UsTaskStatus.Stop;
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                if (MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3)
                    Status = UsTaskStatus.Run;
                // When both flags are set, Pause wins. With neither set, Status stays Stop.
                if (MyIsoUs.MyMaster.MyCpu3[UsTask].PauseCpu3)
                    Status = UsTaskStatus.Pause;
                return UsTaskError.NoError;
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskLoadCmd(int UsTask, string CmdName)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // A task is refused while its run flag is set, even when paused. LoadCmdCode
                // copies into slot UsTask+2 with no backup, unlike a cpu 0 command in RunCmd.
                string TargetPath = MyIsoUs.UsCmdManager.CombineCmdPath(CmdName);
                if (!File.Exists(TargetPath))
                    return UsTaskError.CmdPathNotFound;
                else if (MyIsoUs.MyMaster.MyCpu3[UsTask].RunCpu3)
                    return UsTaskError.AlreadyInRun;
                else
                {
                    MyIsoUs.UsCmdManager.LoadCmdCode(TargetPath, UsTask + 2);
                    return UsTaskError.NoError;
                }
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TestTaskCmdAutoLoad(int UsTask)
        {
            // Works only while the core's TypeRun is 0 or less, and this is checked before the
            // task number.
            if (MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0)
                return UsTaskError.NoTypeRun;
            if ((UsTask < 0) || (UsTask > 1))
                return UsTaskError.NoTask;
            // legge i valori
            string _KeyName = "TaskCmdLoad_" + UsTask.ToString();
            String Value = UsStyles.Instance.MyUsEnvironment.GetValue(_KeyName, "", MyIsoUs.GetIndexCnC);
            if (Value == "")
                return UsTaskError.CmdAutoLoadNotSet;
            // The value must be "name,flag". Example: "Probe,1" loads Probe.Usb and starts it,
            // while "Probe,0" only loads it. Any other number of comma-separated parts, as with a
            // name containing a comma, counts as not set.
            string[] Words = Value.Split(',');
            if (Words.Length != 2)
                return UsTaskError.CmdAutoLoadNotSet;
            String TargetPath = MyIsoUs.UsCmdManager.CombineCmdPath(Words[0]);
            if (!File.Exists(TargetPath))
                return UsTaskError.CmdPathNotFound;
            else
            {
                // The results of TaskLoadCmd and TaskRun are not passed on, so NoError only means
                // the file exists.
                TaskLoadCmd(UsTask, Words[0]);
                if (Words[1] == "1")
                    TaskRun(UsTask); // AutoRun
                return UsTaskError.NoError;
            }
        }

        public UsTaskError SetTaskCmdAutoLoad(int UsTask, string CmdName, bool IsAutoRun)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                string _KeyName = "TaskCmdLoad_" + UsTask.ToString();
                // Builds the "name,1" or "name,0" format that TestTaskCmdAutoLoad reads, stored
                // under the current CNC index.
                string _StrValue = CmdName + ",";
                if (IsAutoRun)
                    _StrValue = _StrValue + "1";
                else
                    _StrValue = _StrValue + "0";
                UsStyles.Instance.MyUsEnvironment.SetValue(_KeyName, _StrValue, MyIsoUs.GetIndexCnC);
                return UsTaskError.NoError;
            }
            return UsTaskError.NoTask;
        }

        public UsTaskError TaskSetPriority(int UsTask, int Priority)
        {
            if ((UsTask >= 0) && (UsTask <= 1))
            {
                // The range is 0 to 100 inclusive. The value goes both into the running task table
                // and into the loaded configuration.
                if (Priority < 0 || Priority > 100)
                    return UsTaskError.PrioriryOutOfRange;
                MyIsoUs.MyMaster.MyUsTask.TaskPriority[UsTask] = Priority;
                MyIsoUs.MyMaster.GetLoadConfig.PriorityTask[UsTask] = Priority;
                return UsTaskError.NoError;
            }
            return UsTaskError.NoTask;
        }
    }

    /// <summary>
    /// Static holder for one IsoUs instance, shared by all code that uses it; it stays null until
    /// assigned.
    /// </summary>
    internal static class GetIsoUsProcess
    {
        internal static IsoUs IsoUsProcess
        {
            get;
            set;
        }
    }
}
