/*
 * Runs task-control commands for a virtual CPU and schedules two secondary tasks. TaskManager
 * reads an operation byte and a task index from the CPU's code stream, then calls the matching
 * handler from a delegate table. Index 0 is the main program. Indices 1 and 2 are tasks backed by
 * MyCpu3[TaskIndex-1] and variable slot TaskIndex+1. GoUsTask runs at most one task instruction
 * per call. It switches ActualCpu and ActualProcess to the task and restores them before
 * returning.
 */
using US;

namespace GalmeNex {
    public class UsTask {
        Master MyMaster;
        Vcpu MyCpu;

        /// <summary>
        /// Hold the CPU and process selectors that were active before GoUsTask switched to a task.
        /// _RestoreTask puts them back on every exit after the switch.
        /// </summary>
        int _SaveActualCpu;
        int _SaveActualProcess;
        /// <summary>
        /// Target of the last TaskManager call: 0 is the main program, 1 and 2 are the secondary
        /// tasks.
        /// </summary>
        int TaskIndex;
        delegate void DSubLoad();
        DSubLoad[] SubLoad; 
        /// <summary>
        /// Task number (1 or 2, same numbering as TaskIndex) last passed to GoUsTask. _TaskLoadCmd
        /// refuses to load code into this task.
        /// </summary>
        internal int _RunTask = 0;


        /// <summary>
        /// Per-task countdown. GoUsTask executes an instruction only when the countdown drops below
        /// zero, then reloads it from PriorityTask.
        /// </summary>
        public int[] TaskPriority = new int[2];
        public UsTask(Master _MyMaster, Vcpu _MyCpu) {
            MyMaster = _MyMaster;
            MyCpu = _MyCpu;
            _CreateDelegate();
        }


        /// <summary>
        /// The entry order is the operation code read by TaskManager: codes 0 to 7 map to run,
        /// stop, pause, read, write, status, load and priority.
        /// </summary>
        private void _CreateDelegate() {      
        	const byte NumConsts = 8;
            SubLoad = new DSubLoad[NumConsts];

            SubLoad[0] = _TaskRun;
            SubLoad[1] = _TaskStop;
            SubLoad[2] = _TaskPause;
            SubLoad[3] = _TaskReadVar;
            SubLoad[4] = _TaskWriteVar;
            SubLoad[5] = _TaskStatus;
            SubLoad[6] = _TaskLoadCmd;
            SubLoad[7] = _TaskSetPriority;           
        }


        /// <summary>
        /// Clamps the operand to 0..100, so 150 becomes 100 and -3 becomes 0. The value goes into
        /// both the live countdown and the configuration, so later reloads in GoUsTask use it too.
        /// </summary>
        private void _TaskSetPriority() {
            if (!_CheckTask(1, 2)) {
                return;
            }
            int NewP = MyCpu.MyMemory.FetchInt32;
            if (NewP < 0) {
                NewP = 0;
            }
            if (NewP > 100) {
                NewP = 100;
            }
            TaskPriority[TaskIndex - 1] = NewP;
            MyMaster.GetLoadConfig.PriorityTask[TaskIndex - 1] =  NewP;
        }

        internal void TaskManager() {
            int IndexSubLoad = MyCpu.MyMemory.FetchByte;
            // The sbyte cast turns bytes above 127 into negative numbers, which every handler's
            // range check rejects.
            TaskIndex = (sbyte)MyCpu.MyMemory.FetchByte;
            SubLoad[IndexSubLoad]();
        }


        bool _CheckTask(int _Min, int _Max) {
            if ((TaskIndex < _Min) || (TaskIndex > _Max)) {
                return false;
            }
            return true;
        }

        void _TaskLoadCmd() {
            if (!_CheckTask(1, 2)) {
                return;
            }
            // A load into the task currently being scheduled is ignored.
            if (TaskIndex == _RunTask) {
                return;
            }

            string CmdName = MyCpu.MyMemory.FetchString();
            string FileCod = MyMaster.MyInterface.UsCmdManager.CombineCmdPath(CmdName);
            if (!System.IO.File.Exists(FileCod)) {
                MyCpu.RunTimeError = 1111; // file nc non trovato !
                return;
            }
            if (MyMaster.MyCpu3[TaskIndex - 1].RunCpu3) {
                MyCpu.RunTimeError = 1112; // task in esecuzione !
                return;
            }

            // load NC file
            MyMaster.MyInterface.UsCmdManager.LoadCmdCode(FileCod, TaskIndex + 1);
        }

        /// <summary>
        /// Writes 0 for stopped, 1 for running or 2 for paused into the caller's variable at the
        /// fetched index. Pause takes precedence over run. Task 0 reports the main program's own
        /// flags.
        /// </summary>
        void _TaskStatus() {
            if (!_CheckTask(0, 2)) {
                return;
            }

            int WhereWriteStatus = MyCpu.MyMemory.FetchInt32;

            int TaskMode;
            if (TaskIndex == 0) {
                if (!MyCpu.ProgInRun) {
                    TaskMode = 0;
                }
                else {
                   TaskMode = 1;
                }
                if (MyCpu.ProgInPause) {
                    TaskMode = 2;
                }
            }
            else {
                if (!MyMaster.MyCpu3[TaskIndex - 1].RunCpu3) {
                    TaskMode = 0;
                }
                else {
                    TaskMode = 1;
                }
                if (MyMaster.MyCpu3[TaskIndex - 1].PauseCpu3) {
                    TaskMode = 2;
                }
            }

            MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[WhereWriteStatus] = TaskMode;
        }


        /// <summary>
        /// Copies a caller variable into the target's variables, with operands in
        /// destination-then-source order. The target slot is 0 for the main program, or TaskIndex+1
        /// (2 or 3) for a task.
        /// </summary>
        void _TaskWriteVar() {
            if (!_CheckTask(0, 2)) {
                return;
            }

            int DestNum = MyCpu.MyMemory.FetchInt32;
            int SrcNum = MyCpu.MyMemory.FetchInt32;
            double val = MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[SrcNum];

            int ActualProcess;
            if (TaskIndex > 0) {
                ActualProcess = TaskIndex + 1;
            }
            else {
                ActualProcess = 0;
            }

            MyCpu.VarCpu[ActualProcess].VarIsoNs[DestNum] = val;
        }


        /// <summary>
        /// Reverse of _TaskWriteVar, with operands in source-then-destination order: it copies from
        /// the target slot into the caller's variables.
        /// </summary>
        void _TaskReadVar() {
            if (!_CheckTask(0, 2)) {
                return;
            }

            int SrcNum = MyCpu.MyMemory.FetchInt32;
            int DestNum = MyCpu.MyMemory.FetchInt32;

            int ActualProcess;
            if (TaskIndex > 0) {
                ActualProcess = TaskIndex + 1;
            }
            else {
                ActualProcess = 0;
            }

            double val = MyCpu.VarCpu[ActualProcess].VarIsoNs[SrcNum];
            MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[DestNum] = val;
        }


        void _TaskPause() {
            if (!_CheckTask(1, 2)) {
                return; 
            }
            if (!MyMaster.MyCpu3[TaskIndex - 1].RunCpu3) { 
                return; // se il task non e' in esecuzione non fa la pausa
            }
            MyMaster.MyCpu3[TaskIndex - 1].PauseCpu3 = true; //TASK IN PAUSA
        }

        void _TaskStop() {
            if (!_CheckTask(1, 2)) {
                return;
            }
            MyMaster.MyCpu3[TaskIndex - 1].RunCpu3 = false;   // STOPPA IL TASK
            MyMaster.MyCpu3[TaskIndex - 1].PauseCpu3 = false; // TASK NON IN PAUSA
        }

        void _TaskRun() {
            if (!_CheckTask(1, 2)) {
                return;
            }
            if (MyMaster.NumberOfBytesCodeTask[TaskIndex - 1] <= 0) {
                return; // se non  presente il codice del task non lo fai eseguire
            }

            // Starting from stop resets the program counter, so the task begins at its first
            // instruction. Resuming from pause keeps the counter where it was.
            if (!MyMaster.MyCpu3[TaskIndex - 1].PauseCpu3) {
                MyCpu.VarCpu[TaskIndex + 1].ProgramCounter = 0;
            }
            MyMaster.MyCpu3[TaskIndex - 1].RunCpu3 = true;     //RUN
            MyMaster.MyCpu3[TaskIndex - 1].PauseCpu3 = false;  // TASK NON IN PAUSA 
        }


        /// <summary>
        /// Countdown trace with PriorityTask 2: it goes 2→1, then 1→0 (both calls skip), then 0→-1
        /// (executes and reloads to 2). So one instruction runs every third call.
        /// </summary>
        internal void GoUsTask(int _Task) {
            _RunTask = _Task +1;
            if (!MyMaster.MyCpu3[_Task].IsActive()) {
                return;
            }

            TaskPriority[_Task] --;
            if (TaskPriority[_Task] >= 0) {
                return;
            }
            TaskPriority[_Task] = MyMaster.GetLoadConfig.PriorityTask[_Task];

            _SaveTask();
            // Process and CPU slots 2 and 3 belong to tasks 0 and 1. UsStak records the running
            // task and is read by TestFineMovPosiz.
            MyCpu.ActualProcess = 2 + _Task;
            MyCpu.ActualCpu = 2 + _Task;
            MyMaster.UsStak = _Task;

            if (MyCpu.TestPauseG4Cpu3()) {
                _RestoreTask();
                return;
            }

            // While any positioner flagged for this task is still moving, the instruction is held
            // back and retried on a later call.
            if (MyCpu.MyFixed.NumberPosiz > 0) {
                if (TestFineMovPosiz()) {
                    _RestoreTask();
                    return;
                }
            }
            
            // Fetches the opcode at the task's program counter, advances the counter, and runs the
            // matching handler from the task's own instruction table.
            MyMaster.MyCpu3[_Task].EseguiIstr[MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter++]]();
            _RestoreTask();
        }

        /// <summary>
        /// Returns true if any positioner whose FineMov flag at index UsStak+1 is set is still
        /// moving. Flags of positioners that have stopped are cleared along the way, so they are
        /// not checked again.
        /// </summary>
        bool TestFineMovPosiz() {
            for (int x = 0; x < MyCpu.MyPosiz.Count; x++) {
                if (MyCpu.MyPosiz[x].FineMov[MyMaster.UsStak+1] == 1) {
                    if (MyCpu.MyFuncPosiz.IsMove(x)) {
                        return true;
                    }
                    else {
                        MyCpu.MyPosiz[x].FineMov[MyMaster.UsStak+1] = 0;
                    }
                }
            }
            return false;
        }


        void _SaveTask() {
            _SaveActualCpu = MyCpu.ActualCpu;
            _SaveActualProcess = MyCpu.ActualProcess;
        }

        void _RestoreTask() {
            MyCpu.ActualCpu     = _SaveActualCpu;
            MyCpu.ActualProcess = _SaveActualProcess;
        }

        /// <summary>
        /// Leaves both tasks stopped and unpaused, with program counters at 0 in slots 2 and 3 and
        /// countdowns reloaded from the configuration.
        /// </summary>
        internal void StopTasks() {
            MyMaster.MyCpu3[0].RunCpu3 = false;
            MyMaster.MyCpu3[1].RunCpu3 = false;
            MyMaster.MyCpu3[0].PauseCpu3 = false;
            MyMaster.MyCpu3[1].PauseCpu3 = false;
            MyCpu.VarCpu[2].ProgramCounter = 0;
            MyCpu.VarCpu[3].ProgramCounter = 0;
            TaskPriority[0] = MyMaster.GetLoadConfig.PriorityTask[0];
            TaskPriority[1] = MyMaster.GetLoadConfig.PriorityTask[1];
        }
    }
}
