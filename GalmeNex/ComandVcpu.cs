/*
 * Turns command requests into a handshake with the CPU. A handler reads its arguments from the
 * requester's slots (AddrCmdPar1 and up, through MyMaster.GetLink and GetFixedVar) and copies them
 * into the CPU's matching slots (through GetVeryLink at MyCpu.GetMyFixed addresses). It writes the
 * command code to the CPU's AddrCmd and calls Syncronyze, which polls until the CPU sets that word
 * back to zero or a timeout passes. Writing 0 to the requester's AddrCmd then tells the requester
 * the command is done. Some handlers skip the CPU and work locally, and M functions use their own
 * word, AddrFunzM, polled by SyncronyzeM.
 */
using System;
using System.Windows.Forms;
using MelleTia;
using GalmeNex.Gest;
namespace GalmeNex
{
    /// <summary>
    /// Classe per i comandi di sistema Implementa i comandi di asse singolo tutti i comandi del sistema
    /// Alcuni di questi comandi sono dichiarati in driver di sistema.
    /// </summary>
public class ComandVcpu
	{
        /************************************************ 
         * Variabili private
         * **********************************************/
        Master MyMaster;
        /// <summary>
        /// Every method goes through these two references. MyMaster reaches the requester's slots
        /// (GetLink.ReadInt32/WriteInt32 with GetFixedVar addresses) and the CPU's slots
        /// (GetLink.GetVeryLink with MyCpu.GetMyFixed addresses). MyCpu holds the state and status
        /// bits that the commands read and change.
        /// </summary>
        Vcpu MyCpu;
        const int TIME_OUT_RUN = 5000; // (ms) tempo di attesa risposta comando run alla CPU
        /// <summary>
        /// Holds the last value passed to the PotVper setter, starting at 0. EnablePotVper sends a
        /// percentage to the CPU without touching this field, so the getter can differ from what
        /// the CPU last received.
        /// </summary>
        int m_PotVper = 0;
        /************************************************ 
         * Costruttore
         * **********************************************/

        /// <summary>
        /// costruttore con parametri
        /// </summary>
        /// <param name="my"></param>
        /// <param name="Myc"></param>
        public ComandVcpu(Master my, Vcpu Myc)
        {
            // Both references are stored without checks, so a null argument shows up only as a
            // NullReferenceException at the first command that uses it.
            MyMaster = my;
            MyCpu = Myc;
        }
        /************************************************ 
         * Variabili internal, funzioni internal
         * **********************************************/
        internal int _LastSpindleValue = 0;
        /************************************************ 
         * Variabili public, funzioni public
         * **********************************************/

        /// <summary>
        /// legge dalla memoria CNC
        /// </summary>
        public void ReadCncMem()
        {
            // Par3 picks the element type, Par2 the count and Par1 the start address. Types 0, 1
            // and 2 fill the char, Int32 and Int16 buffers on MyMaster.GetCommand. Any other type
            // leaves all three buffers as they were.
            int Strutt = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar3);
            int Size = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2); // caratteri  
            int start = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1); // caratteri      
            switch (Strutt)
            {
                case 0:
                    //" CHAR")
                    MyMaster.GetCommand.ReadCncMemB = MyMaster.GetLink.GetVeryLink.ReadCharMemory(start, Size);
                    break;
                case 1:
                    //" INT32")
                    MyMaster.GetCommand.ReadCncMemL = MyMaster.GetLink.GetVeryLink.ReadInt32Memory(start, Size);
                    break;
                case 2:
                    //" INT16")
                    MyMaster.GetCommand.ReadCncMemI16 = MyMaster.GetLink.GetVeryLink.ReadIntMemory(start, Size);
                    break;
            }
            // The requester's token is cleared even when the type matched no case, so an unknown
            // type still counts as finished rather than leaving the requester waiting.
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------

        /// <summary>
        /// scrive dalla memoria CNC
        /// </summary>
        public void WriteCncMem()
        {
            // The type is read from Par2 here, not Par3 as in ReadCncMem, and there is no count
            // parameter. Each case writes the whole matching buffer, so that buffer must already
            // hold data, for example from an earlier ReadCncMem. A null buffer throws on .Length.
            int Strutt = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            int start = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1); // caratteri      
            switch (Strutt)
            {
                case 0:
                    //" CHAR")
                    MyMaster.GetLink.GetVeryLink.WriteCharMemory(start, MyMaster.GetCommand.ReadCncMemB.Length, MyMaster.GetCommand.ReadCncMemB);
                    break;
                case 1:
                    //" INT32")
                    MyMaster.GetLink.GetVeryLink.WriteInt32Memory(start, MyMaster.GetCommand.ReadCncMemL.Length, MyMaster.GetCommand.ReadCncMemL);
                    break;
                case 2:
                    //" INT16")
                    MyMaster.GetLink.GetVeryLink.WriteIntMemory(start, MyMaster.GetCommand.ReadCncMemI16.Length, MyMaster.GetCommand.ReadCncMemI16);
                    break;
            }
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------

        /// <summary>
        /// comando di preset degli encoder assoluti
        /// </summary>
        public void PresetAbsEnc()
        {
            // The value is passed through unchanged. Par1 is written before the command code so
            // that the argument is already in place when the code appears in AddrCmd.
            int Bit = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Bit);           
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.PRESETABSENC);
            // Syncronyze(true) waits for the CPU to zero its AddrCmd and then sets status bit 10.
            // The requester's token is cleared only after that wait ends, whether by
            // acknowledgement or by timeout.
            Syncronyze(true, "PresetAbsEnc()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------    
   
        /// <summary>
        /// Comand run / proseguire activa "RUN" job cn e mtoc
        /// </summary>
        public void RunProg()
        {
            // The pause flag is read before anything below changes state, because it later decides
            // whether the counters are reset: a resume from pause keeps the current counts.
            bool Pausa = MyCpu.PauseCn;
            MyCpu.SetBitStatus(4, false);//reset stop asse single        
            // Set before any branch, so ForceRunEvent is raised even on the PLC-scan, process and
            // demo paths that send nothing to the CPU.
            MyMaster.ForceRunEvent = true;

            //se sono in PLC-SCAN esegui in Scan JogMix e restituisci
            if (MyCpu.MyCpuCore.TypeRun == 4)
            {
                // With TypeRun 4 the request is answered at once: the token is cleared and bit 1
                // is set. No RUN_PROG is sent, and no step-mode or counter logic runs.
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
                MyCpu.SetBitStatus(1, true);//abilita circuiti comandi run/start
                return;
            }

            // Step modes 1 and 3 are moved to 2, and in that case bit 1 is not set here. Example:
            // ModeStep 3 becomes 2, so the later check ModeStep == 0 fails and SetInitialCount is
            // skipped.
            if (MyCpu.ModeStep == 1 || MyCpu.ModeStep == 3)// in Singolo Blocco resetta
                MyCpu.ModeStep = 2;
            else
                MyCpu.SetBitStatus(1, true);//abilita circuiti comandi run/start

            // A nonzero ActualProcess ends the command with only the token cleared. The step-mode
            // change above has already happened by then.
            if (MyCpu.ActualProcess != 0)
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);//token comando
                return;
            }

           
            // In demo mode nothing is sent to the CPU. SimulaIso is held false while
            // SetInitialCount runs and is then set true, and the token is cleared before the
            // counters are reset.
            if (MyCpu.MyCpuCore.DemoMode)
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);//token comando
                MyCpu.SimulaIso = false;
                MyCpu.SetInitialCount();
                MyCpu.SimulaIso = true;
       
            }
            else
            {
                // The counters are reset only on a fresh start: ModeStep 0 and no pause captured
                // at entry. Example: ModeStep 0 with Pausa true sends RUN_PROG but keeps the
                // counts.
                if (MyCpu.ModeStep == 0 && !Pausa)
                    MyCpu.SetInitialCount();
                // RUN_PROG carries no parameters. The requester's token is cleared only after
                // Syncronyze returns.
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RUN_PROG);
                Syncronyze(true, "RunProg()");
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
            }
        }//----------------------------------------

        /// <summary>
        /// Comando Riprendi process in CN
        /// </summary>
        internal void RiprendiProcess()
        {
            // Sets the same status bits as RunProg but never clears the requester's token, so it
            // is meant for callers outside the request path.
            MyCpu.SetBitStatus(4, false);//reset stop asse single
            MyCpu.SetBitStatus(1, true);//abilita circuiti comandi run/start
            // A pending go-block is used up here. Only when it was pending and IsG104 is also true
            // does the method return without sending RUN_PROG. When IsGoBlock is false, IsG104 is
            // not checked at all.
            if (MyCpu.GgoBlock.IsGoBlock)
            {
                MyCpu.GgoBlock.IsGoBlock = false;
                if (MyCpu.IsG104) // dead reckonig mode
                {                 
                    return;
                }
            }
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RUN_PROG);
            Syncronyze(true, "RiprendiProcess()");
        }

        /// <summary>
        /// comando jog in assi singoli /probe
        /// </summary>
        public void JogAsse()
        {
            // CnInStop(false) sends STOP_PROG only when the program is running and not paused, so
            // a jog during a running program first stops it. When idle or already paused, nothing
            // extra is sent.
            CnInStop(false);//if in run (pausa cn)
            int NomeAsse = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);            
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, NomeAsse);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.JOGASSE);
            Syncronyze(true, "JogAsse()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
           
        }//------------------------

        /// <summary>
        /// comando modo fast ethercat passato dal driver interfaccia
        /// </summary>
        internal void SetEthModeFast()
        {
            // The fast mode flag is always 1. No path in this method sends 0, and the requester's
            // token is left alone.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, 1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_ETHFAST_MODE);
            Syncronyze(true, "SetEthModeFast()");
        }//--------------------

        /// <summary>
        /// comando comand set G0 mode
        /// </summary>
        internal void SetG0ModeInCnc(int Val)
        {
            // Val is forwarded as is. Like the other internal commands, this method waits for the
            // CPU but does not touch the requester's token.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_G0_MODE);
            Syncronyze(true, "SetG0ModeInCnc()");
        }//--------------------

        internal void AckAlarm()
        {
            // When UseAckAlarm is false the call does nothing at all, not even a wait.
            if (!MyMaster.UseAckAlarm)
                return;
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.ACK_ALARM);
            Syncronyze(true, "AckAlarm()");
        }//----------------------------------

        /// <summary>
        /// comando synk set count T
        /// </summary>
   public void SynkSetCountT()
        {
            // Resets the counters locally and answers the request. Nothing is sent to the CPU, so
            // it returns at once.
            MyCpu.SetInitialCount();
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);//token comando
        }//--------------------
        

        /// <summary>
        /// comando setta asse per jog
        /// </summary>
        public void SelectAxisForJog()
        {
            // Par1 carries the axis and Par2 the step. Both are copied one-to-one into the CPU's
            // Par1 and Par2 before the SELECT_AXIS code.
            int NomeAsse = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Step = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, NomeAsse);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Step);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SELECT_AXIS);
            Syncronyze(true, "SelectAxisForJog()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);//token comando
        }//----------------------------------

        /// <summary>
        /// comando cn in Stop singolo
        /// </summary>
        public void CnInStop(bool Force)
        {
            // Force true skips the state check and always sends STOP_PROG. Force false sends it
            // only when RunCn is set and PauseCn is not. No token is cleared, so callers such as
            // JogAsse clear it themselves.
            if (!Force)
            {
                if (!MyCpu.RunCn || MyCpu.PauseCn)
                    return;
            }
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.STOP_PROG);
            Syncronyze(true, "CnInStop()");          
        }//----------------------------------
        public void CnInRun()
        {
            // Does nothing when RunCn is already set. Otherwise sends RUN_PROG without resetting
            // counters and without clearing any token.
            if (MyCpu.RunCn )
                return;
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RUN_PROG);
            Syncronyze(true, "CnInRun()");
        }//----------------------------------
        /// <summary>
        /// comando Stop Job (cioe' stoppa il cn tavola e lo stato cn diventa libero
        /// </summary>
        public void StopProg()
        {
            // When the displayed state is not run, the jog is stopped through the CPU, and the
            // link's StopProg runs only if a program is marked in run. Otherwise the link's
            // StopProg alone handles the stop.
            if (!MyMaster.MyInterface.StatusCn.IsStatusRun)//cn Jog
            {
                // StopJog already clears the requester's token, so this branch does not clear it
                // again.
                StopJog();
                if (MyMaster.GetLink.MyCpu.ProgInRun)
                    MyMaster.GetLink.StopProg();                   //stoppa mtoc               
            }
            else
            {
                // In the run branch no CPU command is sent from here, so the token is cleared
                // directly after the link call.
                MyMaster.GetLink.StopProg(); //stoppa cn e mtoc
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);//token comando
            }
        }//--------------------------------

        /// <summary>
        /// comando stop Ignora dead reckoning mode
        /// </summary>
        internal void StopJogI()
        {
            // Same CPU command as StopJog, but the requester's token is left untouched, for
            // internal callers.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.STOP_JOG);
            Syncronyze(true, "StopJogI()");
        }//--------------------------
        /// <summary>
        /// comando stop in jog o probe vedere param di StopJogG1()
        /// </summary>
        public void StopJog()
        {
            // The requester's token is cleared after the wait, so StopProg's jog branch relies on
            // this to finish the request.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.STOP_JOG);
            Syncronyze(true, "StopJog()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------------------

        internal void StopCnMacroI()
        {
            // Sends STOP_CN_MACRO without clearing the token. StopCnMacro below is the same plus
            // the token clear.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.STOP_CN_MACRO);
            Syncronyze(true, "StopCnMacroI()");          
        }//----------------------------
        public void StopCnMacro()
        {
            // Identical CPU command to StopCnMacroI. The only difference is the token clear after
            // the wait.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.STOP_CN_MACRO);
            Syncronyze(true, "StopCnMacro()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------------------

        internal void PresetCount(int Asse, double Val)
        {
            // The value is scaled by ResQuote and rounded by Convert.ToInt32, which rounds ties to
            // even. Example: 10.0025 with ResQuote 1000 gives 10002.5, which becomes 10002. A
            // result beyond the Int32 range throws OverflowException.
            Val = Val * MyCpu.ResQuote;
            int itmp = Convert.ToInt32(Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Asse);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, itmp);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.PRESET_COUNT);
            Syncronyze(true, "PresetCount()");           
        }//--------------------

        
        internal void CommandSetMasterSlaves(bool _Enable, int _Index)
        {            
            // State is recorded before the demo and availability checks, so the local flag changes
            // even when nothing is sent to the CPU.
            MyMaster.MyMasterSlave[_Index].State = _Enable;            

            // in DEMO su macchina non attivo i comandi :(
            if (MyMaster.GetLink.IsDemoVersion)
                return;

            // Without UseG108_0 the function is reported as unavailable through RunTimeError, and
            // no command is written.
            if (!MyMaster.UseG108_0)
            {
                MyCpu.RunTimeError = Vcpu.ERROR_FUNC_NOT_AVAILABLE;
                return;
            }
           
            //send clear master-slaves
            Int32 ItmpZero = 0, ItmpEnable = 0;
            // The master axis goes to Par1. Par2 and Par3 receive the slave masks built below,
            // which stay 0 when _Enable is false, so disabling sends empty masks.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, MyMaster.MyMasterSlave[_Index].Master);
            if (_Enable)
            {
                Int32 Itmp;
                for (int i = 0; i < MyMaster.MyMasterSlave[_Index].Slaves.Count; i++)
                {
                    int v = MyMaster.MyMasterSlave[_Index].Slaves[i];
                    bool Trasp = false;
                    // Each slave is stored as 100 plus a bit index, and a negative sign marks it
                    // for the second mask. Example: slaves 102 and -105 set bits 2 and 5, giving
                    // ItmpZero 36 and ItmpEnable 32.
                    if (v < 0) Trasp = true;
                    v = Math.Abs(v) - 100;

                    Itmp = 1;
                    // C# masks an Int32 shift count to its low five bits, so only indexes 0 to 31
                    // map to distinct bits. Index 33 would land on bit 1.
                    Itmp <<= v;
                    ItmpZero |= Itmp;
                    if (Trasp) ItmpEnable |= Itmp;
                }
            }

            // The masks are written before the command code, and all three parameters are in place
            // when SET_MASTER_SLAVES appears.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, ItmpZero);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, ItmpEnable);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_MASTER_SLAVES);
            Syncronyze(true, "CommandG108.x()");          
        }//---------------------

        internal void CommandSetChange(bool _Enable)
        {
            // Unlike CommandSetMasterSlaves, the demo or TypeRun > 0 check comes before State is
            // set. In those cases the local flag stays as it was.
            if (MyMaster.GetLink.IsDemoVersion || MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0)
                return;// in DEMO su macchina non attivo i comandi :(

            MyMaster.MyChangeAxes.State = _Enable;

            if (!MyMaster.UseG108_0)
            {
                MyCpu.RunTimeError = Vcpu.ERROR_FUNC_NOT_AVAILABLE;
                return;
            }

            //send clear master-slaves
            Int32 ItmpZero = 0, ItmpEnable = 0;
            // Same encoding and mask building as CommandSetMasterSlaves, applied to MyChangeAxes,
            // and sent with the same SET_MASTER_SLAVES code.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, MyMaster.MyChangeAxes.Master);

            if (_Enable)
            {
                Int32 Itmp;
                for (int i = 0; i < MyMaster.MyChangeAxes.Slaves.Count; i++)
                {
                    int v = MyMaster.MyChangeAxes.Slaves[i];
                    bool Trasp = false;
                    if (v < 0) Trasp = true;
                    v = Math.Abs(v) - 100;

                    Itmp = 1;
                    Itmp <<= v;
                    ItmpZero |= Itmp;
                    if (Trasp) ItmpEnable |= Itmp;
                }
            }
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, ItmpZero);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, ItmpEnable);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_MASTER_SLAVES);
            Syncronyze(true, "CommandG108.7.8()");           
        }//---------------------

        internal void CommandG103(double[] Par)
        {
            // Each element of the caller's array is scaled in place, so Par holds the scaled
            // values after the call. Every element is converted, even those past the fifth.
            // Convert.ToInt32 rounds ties to even and throws on overflow.
            int[] buffer = new int[Par.Length];
            for (Int32 i = 0; i < Par.Length; i++)
            {
                Par[i] *= MyCpu.ResQuote;
                buffer[i] = Convert.ToInt32(Par[i]);
            }

            int NumPar = Par.Length;
            // Only five parameter slots are sent. Example: seven values are all scaled, but only
            // the first five reach the CPU.
            if (NumPar > 5) NumPar = 5; // ho solo 5 registri a disposizione
            // The slots are taken as consecutive 4-byte words starting at AddrCmdPar1. Example:
            // {1.5, 2} with ResQuote 1000 writes 1500 at Par1 and 2000 at Par1 + 4.
            for (int Counter = 0; Counter < NumPar; Counter++)
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1 + (Counter * 4), buffer[Counter]);             

            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.COMMAND_G103);
            Syncronyze(true, "CommandG103()");            
        }//---------------------

        internal void SetMildMode(int Axes)
        {
            // The axes value is forwarded unchanged, and the method waits for acknowledgement
            // without clearing the requester's token.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Axes);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_MILD_MODE);
            Syncronyze(true, "SetMildMode()");
        }

        internal void CommandG104()
        {
            // CommandG104 and CommandG105 share one command code and differ only in Par1: 1 here,
            // 0 below.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1,1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.COMMAND_G104G105);
            Syncronyze(true, "CommandG104()"); 
        }//---------------------

        internal void CommandG105()
        {
            // Par1 0 selects the opposite state from CommandG104 under the same COMMAND_G104G105
            // code.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, 0);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.COMMAND_G104G105);
            Syncronyze(true, "CommandG105()"); 
        }//---------------------


        internal void PauseProgI()
        {
            // The link's PausaProg runs only after the CPU has acknowledged PAUSE_PROG or the wait
            // has timed out. No token is cleared.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.PAUSE_PROG);
            Syncronyze(true, "PauseProgI()"); 
            MyMaster.GetLink.PausaProg();
        }//------------------------------------------------------
        /// <summary>
        /// comando pausa in run
        /// </summary>
        public void PauseProg()
        {
            // With PauseMode 4 the request is answered with only the token cleared. Neither the
            // CPU nor the link is told to pause.
            if (MyCpu.PauseMode == 4) // ambiente plc
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);                
                return;
            }
           
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.PAUSE_PROG);
            Syncronyze(true, "PauseProg()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
            // The token is cleared before the link's PausaProg, so the requester can see
            // completion while the link pause is still running.
            MyMaster.GetLink.PausaProg();

        }//----------------------------

        public void EnablePotVper()
        {
            // The percentage is forwarded as received. Unlike the PotVper setter, it does not
            // update m_PotVper or set CommandPotVper.
            int Percent = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Percent);           
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.POT_VPER);
            Syncronyze(true, "EnablePotVper()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------
        
        public void EnableAxis()
        {
            // Par1 carries the enable flag and Par2 the axis, copied in that order into the CPU's
            // slots. StEnable sends the same code with its arguments given directly.
            int EnableFlag = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Axis = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, EnableFlag);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Axis);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.ENABLE_AXIS);
            Syncronyze(true, "EnableAxis()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------  

        internal void WriteUserGeneric()
        {
            // Par1 is a word index into the user-generic area, turned into an address by
            // GetAbsoluteGeneric, and Par2 is the value. The write is direct, with no command code
            // and no wait.
            int Val, Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyMaster.GetLink.GetVeryLink.WriteInt32(GetAbsoluteGeneric(Address), Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//--------------------------------


        /// <summary>
        /// writes ow for spindle
        /// </summary>
        internal void WriteSpindleOw()
        {
            // Par1 is read first. When TypeRun > 0 the request is only answered and nothing is
            // written.
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0)
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
                return;
            }
            // The override is clamped to 0 to 1024 before the direct write. Example: -5 is written
            // as 0, and 2000 as 1024.
            if (Val < 0) Val = 0;
            if (Val > 1024) Val = 1024;
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.FixedOwSpindle, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//---------------------------------

        /// <summary>
        /// write spindle
        /// </summary>
        internal void WriteSpindle(double _Val)
        {
            // The cast truncates toward zero, so 12.9 becomes 12 and -0.7 becomes 0. The value
            // goes through the requester's Par1 because the parameterless overload reads it from
            // there. That overload also clears the requester's token.
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)_Val);
            WriteSpindle();
        }//-------------------------//-------------------------------------

        internal void IsoG43()
        {
            // Handled locally by MyGestGcode with no CPU command. The token is cleared once ExtG43
            // returns.
            MyMaster.GetLink.MyCpu.MyGestGcode.ExtG43();
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-----------------------------
        internal void IsoG44()
        {
           
            // Same pattern as IsoG43: a local call, then the token clear.
            MyMaster.GetLink.MyCpu.MyGestGcode.ExtG44();
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------------
        internal void IsoG81()
        {
            // Par1 is handed to ExtG81 as an address, with no scaling or conversion.
            Int32 Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            MyMaster.GetLink.MyCpu.MyGestGcode.ExtG81(Address);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------------
        /// <summary>
        /// leggi spindle ow
        /// </summary>
        public void ReadSpindleOw()
        {
            // Reads the override straight from the CPU word, with no command or wait, and returns
            // it in the requester's Par1.
            int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.FixedOwSpindle);                    
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);            
        }//-------------------------------------------------  
        
        /// <summary>
        /// comando comand Spindle
        /// </summary>
        internal void WriteSpindle()
        {
            // Par1 is read before the mode check, but in a run mode other than 0 nothing is sent
            // and _LastSpindleValue stays as it was.
            Int32 Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);

            // in DEMO su macchina non attivo i comandi :(
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0)
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
                return;
            }

            // A channel or resolution of -1 means the spindle output is not set up. The request is
            // answered without sending anything.
            if (MyMaster.GetLoadConfig.SpindleAnalogBitRes == -1 || MyMaster.GetLoadConfig.SpindleAnalogCh == -1)
            {
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
                return; // no configuration
            }
            //manage limit   
            if (Val < 0) Val = 0;
            // The value is limited to 0 up to SpindleAnalogBitRes. Example: a resolution of 4095
            // and a request of 5000 sends 4095.
            if (Val > MyMaster.GetLoadConfig.SpindleAnalogBitRes) 
                Val = MyMaster.GetLoadConfig.SpindleAnalogBitRes;

            // Keeps the value after clamping, so it is what the CPU was asked to output. It stays
            // 0 until the first accepted call.
            _LastSpindleValue = Val;

            // Par1 carries the channel, Par2 the enable output from configuration, and Par3 the
            // clamped value. All three are written before WRITE_SPINDLE_VAL.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, MyMaster.GetLoadConfig.SpindleAnalogCh);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, MyMaster.GetLoadConfig.SpindleEnableOw);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.WRITE_SPINDLE_VAL);
            Syncronyze(true, "WriteSpindle()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------//-------------------------------------
        //-------------------------------------------------  
        internal void ReadUserGeneric()
        {
            // The value read replaces the address in the requester's Par1, so the requester reads
            // its result from the same slot it used to send the address.
            int Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1), Val;
            Val = MyMaster.GetLink.GetVeryLink.ReadInt32(GetAbsoluteGeneric(Address));
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//--------------------------------

        internal void ReadGroupInput()
        {
            Int32  Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            // Par1 is a word index: the address is index × 4 plus the input area's base. Example:
            // index 3 reads the word 12 bytes past GetIngVrt.
            int AddressCn = (Address * 4) + MyCpu.MyFixed.GetIngVrt;   
            int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(AddressCn);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//--------------------------------

        internal void ReadGroupOut()
        {
            int Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            // Same word-index mapping as ReadGroupInput, applied to the output area's base
            // GetOutVrt.
            int AddressCn = (Address * 4) + MyCpu.MyFixed.GetOutVrt;
            int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(AddressCn);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------    
        public void WriteSinglePara()
        {
            // Par1 is a parameter index mapped by GetAbsoluteAddress, and Par2 is the raw value.
            // Unlike WriteAllPara, no Transform conversion is applied.
            int Address = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyMaster.GetLink.GetVeryLink.WriteInt32(GetAbsoluteAddress(Address), Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------------     
        
        public void WriteCompilerSwitch()
        {  
            // With no compiler instance, no switches are installed and the method returns at once.
            if (MyMaster.MyInterface.NewComp == null) //nuovo compilatore da xml
                return;

            MyMaster.MyInterface.NewComp.InstallDefaultSwitch();

            for (int i = 0; i < MyMaster.GetLoadConfig.GetParMac.Count; i++)
            {
                // An AddressCn of -2 marks a parameter that becomes a compiler switch under its
                // name and value instead of being written to the CPU.
                if (MyMaster.GetLoadConfig.GetParMac[i].AddressCn == -2)
                {                    
                    MyMaster.MyInterface.NewComp.AddSwitch(MyMaster.GetLoadConfig.GetParMac[i].Nome, MyMaster.GetLoadConfig.GetParMac[i].Valore);
                    continue;
                }              
            }
        }//---------------------------------------

        public void WriteAllPara()
        {
            // Switches are installed first. Then every parameter with a non-negative AddressCn is
            // written, so the -2 switch entries and any other negative entries are skipped.
            WriteCompilerSwitch();
            
            for (int i = 0; i < MyMaster.GetLoadConfig.GetParMac.Count; i++)
            {
                if (MyMaster.GetLoadConfig.GetParMac[i].AddressCn < 0)            
                    continue;
                // Each value goes through GetValue, so its Transform setting decides the unit
                // conversion before the write.
                MyMaster.GetLink.GetVeryLink.WriteInt32(GetAbsoluteAddress(MyMaster.GetLoadConfig.GetParMac[i].AddressCn), GetValue(i));
            }
            // The token is cleared before the final block read. That read fetches four words
            // starting at the address of entry 0 and discards them, so the list must have at least
            // one entry or indexing throws.
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);    
            //check column
            MyMaster.GetLink.GetVeryLink.ReadInt32Memory(GetAbsoluteAddress(MyMaster.GetLoadConfig.GetParMac[0].AddressCn), 4);
        }
       
        /************************** FUNZIONI DI SERVIZIO PER LE PARAMETRI MACCHINA ***********
        */      
        /// <summary>
        /// Converte accelerazione da mm/s in inc/tau al quadrato
        /// </summary>
        /// <param name="Val"></param>
        /// <returns></returns>
        internal int ConvAcc(int Val)
        {
            // The factor is tau = TauMicro × ResQuote / 1000, squared, and the result is Val /
            // 1000 × tau². Example: TauMicro 1000 and ResQuote 1000 give tau 1000 and tau²
            // 1,000,000, so Val 500 returns 500000.
            double Tmp, tau = MyCpu.TauMicro, D = MyCpu.ResQuote;
            D /= 1000;
            tau *= D;
            tau *= tau;
            Tmp = Val;
            Tmp /= 1000;
            Tmp *= tau;
            int itmp = Convert.ToInt32(Tmp);
            // Results that round to zero or below are raised to 1, so a small or zero acceleration
            // never reaches the CPU as 0.
            if (itmp <= 0) itmp = 1;
            return itmp;
        }//---------------------------

        /// <summary>
        /// Restituisce il valore trasformato in base al parametro Transform
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        internal int GetValue(int Index)
        {
            // Transform decides the conversion. 1 and 3 scale by TauMicro / 60 and truncate with a
            // cast, 2 goes through ConvAcc, and any other value returns the raw Valore.
            Int32 Val;
            double Conv;
            Val = MyMaster.GetLoadConfig.GetParMac[Index].Valore;

            // Transform 1: Val / 1000 × ResFeed × TauMicro / 60. Example: 6000 with ResFeed 1000
            // and TauMicro 1000 gives 6 × 1000 × 1000 / 60 = 100000.
            if (MyMaster.GetLoadConfig.GetParMac[Index].Transform == 1)
            {
                Conv = Val;
                Conv /= 1000;
                Conv *= MyCpu.ResFeed;
                Conv = Conv * MyCpu.TauMicro / 60;
                Val = (int)Conv;
            }
           
           // Transform 3 skips the /1000 and ResFeed factors. Example: 600 with TauMicro 1000
           // gives 600000 / 60 = 10000, truncated toward zero.
           if (MyMaster.GetLoadConfig.GetParMac[Index].Transform == 3)//accelerazione int32
           {
               Conv = Val;
               Conv = Conv * MyCpu.TauMicro / 60;
               Val = (int)Conv;
           }
            
            // Unlike Transforms 1 and 3, ConvAcc rounds and has a floor of 1.
            if (MyMaster.GetLoadConfig.GetParMac[Index].Transform == 2)
                Val = ConvAcc(Val);
            return Val;
        }//-----------------------------------------

        /// <summary>
        /// convert address in absolute
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        //Address assoluto dall'offset logico
        internal int GetAbsoluteGeneric(int Address)
        {
            // Logical index to byte address: 4 bytes per word from the user-generic base. Example:
            // index 5 gives base + 20.
            return Address*4 + MyCpu.MyFixed.GetUserGeneric;
        }//--------------------

        //Address assoluto dall'offset logico
        public int GetAbsoluteAddress(int Address)
        {
            // Same mapping from the machine-parameter base. WriteAllPara and WriteSinglePara use
            // it for the parameter's AddressCn.
            return Address * 4 + MyCpu.MyFixed.GetParMac;
        }//--------------------

         /* GESTIONE COMANDI DI SERVIZIO*************************************************
        * **************************************************************************/

        public void UpdateParaI()
        {
            // Internal parameters are refreshed locally before the CPU is told to update, and the
            // requester's token is not cleared.
            MyCpu.InitInternalPara();
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.UPDATE_PARA);
            Syncronyze(true, "UpdateParaI()");
        }//------------------

        public void UpdatePara()
        {
            // Same order as UpdateParaI, with the token cleared after the wait.
            MyCpu.InitInternalPara();
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.UPDATE_PARA);
            Syncronyze(true, "UpdatePara()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//------------------

        internal void SetItoF(int _Axis, int _State)
        {
            // The axis and state go to Par1 and Par2. The method waits for acknowledgement and
            // leaves the token alone.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, _Axis);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, _State);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_ITOF);          
            Syncronyze(true, "SetItoF()"); 
        }//---------------------


        internal void StEnable(int _Axis, int _State)
        {
            // Sends the same ENABLE_AXIS code as EnableAxis, with the arguments passed directly
            // instead of read from the requester.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, _Axis);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, _State);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.ENABLE_AXIS);            
            Syncronyze(true, "EnableAxis()");
        }

        internal void StHome(int QualeAsse)
        {
            //Attenzione nelle CPU VEL i Parametri MAC e i parametri di asse sono
            //ancora diamensionati su un massimo di 9 assi
            //-------------------------------------
            Int32 param = 0;
            // Builds a mask with only the bit of QualeAsse set, and only if QualeAsse is below
            // Nassi. Example: axis 2 with 4 axes gives 4, while axis 6 with 4 axes gives 0.
            Int32 Tmp = 1;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
            {
                if (i == QualeAsse)
                    param |= Tmp;
                Tmp <<= 1;
            }
             // Homing takes two steps in order: the homing bit is reset through the mask, status
             // is read back, and then START_HOME is sent with the plain axis index.
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, param);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RESET_BIT_HOMING);
             Syncronyze(true, "StHome()");           
             //------------------------------------------
            MyCpu.GetStatus();
            //fix V 2.9.17 status update            
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, QualeAsse);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.START_HOME);
            Syncronyze(true, "StHome()");            
   
        }// -----------------------------
        /// <summary>
        /// comando startHome
        /// </summary>
        public void StartHome()
        {
            // Only START_HOME is sent here. Unlike StHome, there is no homing-bit reset first.
            int QualeAsse = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, QualeAsse);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.START_HOME);
             Syncronyze(true, "StartHome()");
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);

        }// -----------------------------

        //Set o get della Potenziometro in Percentuale
        public int PotVper
        {
            // Returns only what the setter last stored. It does not read back from the CPU.
            get
            {
                return m_PotVper;
            }
            set
            {
                // CommandPotVper is raised before the value is sent. The setter waits for
                // acknowledgement and clears no token.
                MyCpu.CommandPotVper = true; //inibisco il check di PotVPerMin
                m_PotVper = value;
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, value);
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.POT_VPER);
                Syncronyze(true, "PotVper");
            }
        }//-----------

        //comando operazioni singole (Enable asse singolo, scrinzata asse singolo...)
        public void EnableStepMode()
        {
            // Any nonzero Par1 sets status bit 7, and 0 clears it. Nothing is sent to the CPU.
            if (MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1) == 0)
                MyCpu.SetBitStatus(7, false);
            else
                MyCpu.SetBitStatus(7, true);
            // The token is cleared by indexing VarInt32 with the requester's AddrCmd rather than
            // through GetLink.WriteInt32.
            MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//-----------

        /// <summary>
        /// comando manuale assi
        /// </summary>
        public void MoveAxis()
        {
            // Par1 carries the axis and Par2 the value, forwarded unscaled to the CPU's Par1 and
            // Par2 for MUOVI_ASSE.
            int Asse =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);

            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Asse);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Val);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.MUOVI_ASSE);
             Syncronyze(true, "MoveAxis()");
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);      
        }//-----------------
        /// <summary>
        /// comando manuale Abs o Rel Ignora dead reckoning 
        /// </summary>
        internal void MovManualAbsRelI()
        {
            // Par1 is taken from the requester, but the token is left set. MovManualAbsRel below
            // is the same command with the token cleared.
            int AxisBit = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, AxisBit);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.ABS_REL);            
            Syncronyze(true, "MovManualAbsRelI()");
        }//--------------------
        /// <summary>
        /// comando manuale Abs o Rel
        /// </summary>
        public void MovManualAbsRel()
        {
            // The axis bit value is passed through unchanged, and the token is cleared after the
            // wait.
            int AxisBit = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, AxisBit);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.ABS_REL);
            Syncronyze(true, "MovManualAbsRel()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-----------
        /// <summary>
        /// comando digital out
        /// </summary>
        public void GestDigOut()
        {
            // SetResDigitalOut already clears the token, and it is cleared again here after that
            // call returns.
            int NumUscita = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            SetResDigitalOut(NumUscita, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//------------

        /// <summary>
        /// comando di gestione delle uscite digitali
        /// Ignora dead reckoning mode
        /// </summary>
        /// <param name="Nout"></param>
        /// <param name="Stato"></param>
        internal void SetResDigitalOutI(int Nout, int Stato)
        {
            // Uses Syncronyze(false), so a completed wait does not set status bit 10 or force a
            // status read.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nout);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Stato);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SETRES_OUT);
            // The sender text carries the output number and state, so a timeout message names the
            // output involved.
            Syncronyze(false, "SetResDigitalOutI(+" + Nout.ToString() + "," + Stato.ToString() + ")");
        }//--------------------
        
        /// <summary>
        /// comando uscite digitale
        /// </summary>
        /// <param name="Nout"></param>
        /// <param name="Stato"></param>
        public void SetResDigitalOut(int Nout, int Stato)
        {
            // Same as SetResDigitalOutI plus the token clear after the wait.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nout);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Stato);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SETRES_OUT);
            Syncronyze(false, "SetResDigitalOut(+" + Nout.ToString() + "," + Stato.ToString() + ")");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------

        /// <summary>
        /// comando uscite analogiche
        /// </summary>
        public void GestAnalogOut()
        {
             // The token is cleared inside WriteAnalogOut, so this method does not clear it
             // itself.
             int NumUscita = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
             WriteAnalogOut(NumUscita, Val);
          
        }//---------

        /// <summary>
        /// comando uscita analogica Ignora dead reckoning mode
        /// </summary>
        /// <param name="Nout"></param>
        /// <param name="Valore"></param>
        public void WriteAnalogOutI(int Nout, int Valore)
        {
            // Waits with Syncronyze(false) and leaves the token alone. WriteAnalogOut below adds
            // the token clear.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nout);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Valore);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.WRITE_ANALOG);
            Syncronyze(false, "WriteAnalogOutI()");
        }//--------------------------------

        /// <summary>
        /// comando uscita analogica
        /// </summary>
        /// <param name="Nout"></param>
        /// <param name="Valore"></param>
        public void WriteAnalogOut(int Nout, int Valore)
        {
            // The channel and value are forwarded unchanged.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nout);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Valore);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.WRITE_ANALOG);
            Syncronyze(false, "WriteAnalogOut()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------

        /// <summary>
        /// comando di salvataggio dei parametri macchina
        /// </summary>
        public void SaveParaMacchina()
        {
            // No parameters. The token is cleared once the save has been acknowledged or the wait
            // has timed out.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SAVE_PARA);
            Syncronyze(true, "SaveParaMacchina()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------

        /// <summary>
        /// comando gestione Input analogica
        /// </summary>
        public void GestAnalogInput()
        {
             // The value is written into the requester's Par1, replacing the input number, before
             // the token is cleared.
             int NumUscita = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             int Val = ReadAnalog(NumUscita);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
             
        }//--------

        /// <summary>
        /// comando di lettura degli ingressi analogici
        /// </summary>
        public int ReadAnalog(int Ninput)
        {
            // The CPU returns the reading in its own Par1, which is read after the wait. After a
            // timeout that slot may still hold the input number written here.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Ninput);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.READ_ANALOG);
            Syncronyze(false, "ReadAnalog()");
            // No token is cleared here, so ReadAnalog can be called outside the request path.
            return MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
        }//--------------------

        /// <summary>
        /// comando gestione Input encoder
        /// </summary>
        public void GestInputEncoder()
        {
            // The result goes into the requester's Par1. The token is cleared both inside ReadEnc
            // and again here.
            int NumUscita = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = ReadEnc(NumUscita);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);

        }//-----------

        /// <summary>
        /// comando di lettura degli encoder di input
        /// </summary>
        public int ReadEnc(int Ninput)
        {
            // Uses the same Par1 in-and-out pattern as ReadAnalog. The difference is that the
            // requester's token is cleared before the CPU's result is read.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Ninput);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.READ_ENCODER);
            Syncronyze(false, "ReadEnc()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
            return MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
        }//---------------------

        /// <summary>
        /// comando per l'SDO
        /// </summary>
        /// <param name="Nodo"></param>
        /// <param name="Index"></param>
        /// <param name="SubIndex"></param>
        /// <param name="Len"></param>
        /// <returns></returns>
        public int SdoUpLoad(int Nodo, int Index, int SubIndex, int Len)
        {
            // Node, index, subindex and length fill Par1 to Par4. After the wait the CPU reports
            // an error code in Par2 and the data in Par1.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nodo);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Index);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, SubIndex);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar4, Len);
            //comando per l'SDO
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SDO_UL);
            Syncronyze(true, "SdoUpLoad()");
            // Any nonzero code is treated as failure.
            int Err = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar2);
            // 0 ok  
            if (Err != 0)
            {
                // On failure the return value is 0, the same as a successful read of 0, so callers
                // have to check RunTimeError to tell them apart.
                MyCpu.RunTimeError = Vcpu.ERROR_SDO_UL;
                return 0;
            }
            else
                return MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
        }//---------------------

        /// <summary>
        /// comando per l'SDO
        /// </summary>
        /// <param name="Nodo"></param>
        /// <param name="Index"></param>
        /// <param name="SubIndex"></param>
        /// <param name="Len"></param>
        public void SdoDownLoad(int Nodo, int Index, int SubIndex, int Len, int Valore)
        {
            // Par5 carries the value. After the wait the error code is read back from Par1, not
            // Par2 as in SdoUpLoad.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Nodo);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Index);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, SubIndex);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar4, Len);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar5, Valore);
            //comando per l'SDO
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SDO_DL);
            Syncronyze(true, "SdoDownLoad()");
            // A nonzero code only sets RunTimeError. Nothing is returned, and the requester's
            // token is not touched.
            int Err = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
            // 0 ok            
            if (Err != 0)
                MyCpu.RunTimeError = Vcpu.ERROR_SDO_DL;           
        }//---------------------

        /// <summary>
        /// comando di shift degli assi
        /// </summary>
        public void ShiftAxis()
        {
            // The axis index and position are forwarded unscaled, unlike PresetCount, which scales
            // by ResQuote.
            int IdxAxix = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Pos = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, IdxAxix);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Pos);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_SHIFT_AXIS);
             Syncronyze(true, "SET_SHIFT_AXIS");
             // The token is cleared through the VarInt32 array, as in EnableStepMode.
             MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//---------------------


        /// <summary>
        /// comando di gestione UisIoMask
        /// </summary>
        internal void GestInternalIoMask()
        {
            // Type, register and value come from Par1 to Par3 and are copied in the same order.
            int Tipo = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Regs = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar3);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Tipo);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar2, Regs);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar3, Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_IOMASK);
            // Syncronyze(false): status bit 10 is not set on acknowledgement.
            Syncronyze(false, "SET_IOMASK");
            MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//---------------

        /// <summary>
        /// comando di somma algebrica metodo 2
        /// </summary>
        internal void GestInternalSyncPos()
        {
             // The result is computed locally by MyFuncPosiz.Posiz from four requester parameters,
             // and no CPU command is sent.
             int VOut= MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             int DataIn1 = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
             int DataIn2 = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar3);
             int TypeInput = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar4);
             // The result goes back into Par1 in place of VOut before the token is cleared.
             int Val = MyMaster.GetLink.MyCpu.MyFuncPosiz.Posiz(VOut, DataIn1, DataIn2, TypeInput);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------
        public  void SetInternalMachMap()
        {
            // No parameters. The token is cleared through VarInt32 after the wait.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_MACH_MAP);
            Syncronyze(true, "SET_MACH_MAP");
            MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//-------------------------
        /// <summary>
        /// comando set Pause Io mask Ignora dead reckoning mode
        /// </summary>
        internal void SetPauseI(int Val)
        {
            // The mask value is forwarded and acknowledged without clearing the token.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_PAUSE);
            Syncronyze(true, "SET_PAUSEI");
        }//---------------
        /// <summary>
        /// comando set Pause Io mask
        /// </summary>
        public void SetPause(int Val)
        {
            // Same command as SetPauseI plus the token clear.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Val);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.SET_PAUSE);
            Syncronyze(true, "SET_PAUSE");
            MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//---------------

        public void ResetAllarm()
        {
            // The alarm words are cleared one index apart, so these requester-side addresses step
            // by one per word, while CPU-side addresses elsewhere step by four.
            for (int i = 0; i < MyMaster.GetLoadConfig.GruppiAllarm; i++)
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrAllarmi + i, 0);

            // RESET_ALLARM is sent only after the local alarm words are zeroed.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RESET_ALLARM);
            Syncronyze(true, "ResetAllarm()");
            MyCpu.VarInt32[MyMaster.GetFixedVar.AddrCmd] = 0;
        }//-----------------
        /// <summary>
        /// leggi quota teorica
        /// </summary>
        public void ReadQuotaT()
        {
            // The theoretical position is scaled by ResQuote and rounded. Example: 12.3456 with
            // ResQuote 1000 gives 12345.6, so 12346 is returned.
            int Axis = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIO.ReadQuotaTeor(Axis);
            Val *= MyCpu.ResQuote;
            int itmp = Convert.ToInt32(Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, itmp);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//---------------------
        /// <summary>
        //// leggi quota reale
        /// </summary>
        public void ReadQuotaR()
        {
            // The same scaling and rounding as ReadQuotaT, applied to the real position.
            Int32 Axis =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIO.ReadQuotaReal(Axis);
            Val *= MyCpu.ResQuote;
            int itmp = Convert.ToInt32(Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, itmp);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//---------------------
        /// <summary>
        /// leggi variabili fixate
        /// </summary>
        public void ReadVarFixed()
        {
            // The double is cast to int, which truncates toward zero: 3.9 is returned as 3.
            int Idx = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIO.ReadVarFixed(Idx);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-----------------------------------

        /// <summary>
        /// leggi ingresso digitale
        /// </summary>
        public void ReadDigitalInput()
        {
            // Read locally through MyGestIO and truncated to int into Par1. There is no CPU
            // command.
            int Idx = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIO.ReadDigitalInput(Idx);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-----------------------------------

        /// <summary>
        /// leggi ingresso Uscita
        /// </summary>
        public void ReadDigitalOut()
        {
            // Same local read and truncation as ReadDigitalInput, for an output.
            int Idx = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIO.ReadDigitalOut(Idx);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-----------------------------------

        /// <summary>
        /// comando resistuisce la velocita' effettiva dell'asse sulla CPU
        /// </summary>
        internal double ReadStatusSpeedAxis(int _AxisIndex)
        {
            // The speed is read from the CPU's Par1 after the wait and returned as a double
            // without scaling.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, _AxisIndex);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.READ_AXIS_SPEED_STATUS);
            Syncronyze(false, "ReadStatusSpeedAxis()");
            // If the wait timed out, Par1 may still hold the axis index written above.
            double Speed = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
            return Speed;
        }//-------------------
        /// <summary>
        /// Scrive variabili fixate
        /// </summary>
        public void WriteFixed()
        {
            // The index and value are passed to MyGestIO locally, and nothing is sent to the CPU.
            int Idx = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyCpu.MyGestIO.SetVarFixed(Idx, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//------------
         
        /// <summary>
        /// legge Uscita analogica
        /// </summary>
        public void ReadAnalogOut()
        {
             // The channel goes out in Par1 and the CPU's reply comes back in the same slot. The
             // reply is copied into the requester's Par1 before the token is cleared.
             Int32 Canale =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, Canale);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.READ_ANALOG_OUT);
             Syncronyze(false, "ReadAnalogOut()");
             int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmdPar1);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------------------------

        //lettura del timer
        public void ReadTimer()
        {
            // The timer value from MyGestIstr is truncated to int.
            int Canale = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = MyCpu.MyGestIstr.GetNtimerIsoNs(Canale);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);

        }//------

        //scrittura del timer
        public void WriteTimer()
        {
            // Sets the timer locally with the raw value from Par2.
            int Canale = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            MyCpu.MyGestIstr.SetTimer(Canale, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//------
        //legge i parametri macchina

        public void ReadParMac()
        {
             // The parameter is read locally and truncated to int into Par1.
             int Indice =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             double dtmp = (double) MyCpu.MyGestIO.ReadParMac(Indice);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)dtmp);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//----------------------------------------


        //ritorna l'angolo particolare del fase controller===
        public void ReadSfasa()
        {
             // The phase index is a word index: the address is base + NFase × 4.
             int NFase =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             int Posiz = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.GetAddrSfasaTacche + (NFase * 4));;
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Posiz);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//===================


        public void ReadRLine()
        {
            int numLine;
            // A saved line number other than -1 wins. Only -1 makes the method read the live line
            // number from the CPU.
            if (MyCpu.SaveLastLineReal != -1)
                numLine = MyCpu.SaveLastLineReal;
            else
                numLine = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrNlineaReal);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, numLine);
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//=================

        public void ResetHoming()
        {
            // is zero salva in Isohoming il valore corrente della quota asse
            // implica di conseguenza salvataggio dati e verifica dati di ZeroPezzo

             int QuotaHoming = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
             // Par1 is forwarded as it stands. Unlike StHome, no bit mask is built here.
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, QuotaHoming);
             MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RESET_BIT_HOMING);
             Syncronyze(true, "ResetHoming()");
             MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
             // The status is refreshed only after the token has been cleared.
             MyCpu.GetStatus();
        }//-------------------------


        public void ReadParUt()
        {
            // The table value is truncated to int into Par1.
            int Indice = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            double Val = (double) MyCpu.GetParTab(Indice);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, (int)Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//---------------------------------


        internal void GoMtoCn()
        {
            //Indice Freccia
            int Indice = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            // Par1 is the M code handed to FunzM. The CPU's Par1 is then set to 0 on success or -1
            // if an exception is thrown, and the token is cleared either way. A timeout inside
            // SyncronyzeM does not throw, so it still ends with 0.
            try
            {
                FunzM(Indice);
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, 0);
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
            }
            catch
            {
                // Errore in MGotoCn
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, -1);
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
                return;
            }
        }//------------------------------------

        internal void WriteParM()
        {
            //Scrittura nella tabella dei parametri M
            int Indice =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar2);
            // The address comes from GetAddrParM. The value is written directly, with no command
            // or wait.
            int Add = MyCpu.MyFixed.GetAddrParM(Indice);
            MyMaster.GetLink.GetVeryLink.WriteInt32(Add, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);           
        }//-------------------------

        internal void ReadParM()
        {
            // Lettura nella tabella dei parametri M
            int Indice =  MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
            int Val;
            // Uses the same address lookup as WriteParM. The value read replaces the index in
            // Par1.
            int Add = MyCpu.MyFixed.GetAddrParM(Indice);
            Val = MyMaster.GetLink.GetVeryLink.ReadInt32(Add);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Val);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------

        internal void ResetAcqI()
        {
            // Status bit 14 is cleared locally right after the code is written, before the CPU
            // acknowledges. A completed wait then sets bit 10.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RESET_BIT_ACQ);
            MyMaster.GetLink.MyCpu.SetBitStatus(14, false);
            Syncronyze(true, "ResetAcqI()");
        }

        internal void ResetAcq()
        {
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, GestCommand.RESET_BIT_ACQ);
            // Same as ResetAcqI plus the token clear.
            MyMaster.GetLink.MyCpu.SetBitStatus(14, false);
            Syncronyze(true, "ResetAcq()");
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------

        internal void StartAcq()
          {
            Axisc Row = new Axisc();
            Row.m_CodeG = 102;
            Row.Nlinea = 1;
            Row.Vel = 10;//vel simbolica anche se non influisce
            // The positions are copied element by element, so later changes to QuoteAssiAcq do not
            // change this row.
            Row.AxisCounter = new double[MyMaster.QuoteAssiAcq.Length]; 
            for (int i = 0; i < MyMaster.QuoteAssiAcq.Length; i++)
                Row.AxisCounter[i] = MyMaster.QuoteAssiAcq[i];
            // No CPU command is sent from here, and the token is cleared after InterpolaAcq
            // returns.
            MyCpu.InterpolaAcq(Row);
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd, 0);
        }//-------------------------

        internal void FunzM(int CodeM)
        {
            // The code is recorded locally first, then written to AddrFunzM. SyncronyzeM waits on
            // that same word.
            MyCpu.MonCnC = CodeM;
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrFunzM, CodeM);
            // No parameter slots are used, so an M request travels only through AddrFunzM.
            SyncronyzeM(CodeM);
        }//----------------------

        internal void Syncronyze(bool SetCmd, string sender)
        {
            // Busy-waits with no sleep, comparing DateTime.Now against the start time on every
            // pass.
            DateTime Now = DateTime.Now;
            TimeSpan Eslapsed;
            double MilliSeconds;
            while (true)
            {
                Eslapsed = DateTime.Now - Now;
                MilliSeconds = Eslapsed.TotalMilliseconds;
                // After TimeOutCmd_Command ms an error message is raised. The method returns void,
                // so callers carry on the same way after a timeout as after a reply.
                if (MilliSeconds >= MyCpu.TimeOutCmd_Command)
                {
                    MyMaster.MessageError("CMD " + sender + " command not response....");
                    return;
                }
                // A zero in the CPU's AddrCmd is taken as the acknowledgement.
                if (MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrCmd) == 0)
                {
                    // Only with SetCmd true do status bit 10 and _ForceReadStatus get set. Output
                    // writes and analog or encoder reads pass false.
                    if (SetCmd)
                    {
                        MyCpu.SetBitStatus(10, true);//fix
                        MyCpu._ForceReadStatus = true;
                    }
                    return;
                }
            }
        }//-------------------------
        /// <summary>
        /// comando di sincronizzazione per avvio CN attende fino a che non si avvia in CPU comando RUN
        /// </summary>
        private void SyncronyzeRun()
        {
            DateTime Now = DateTime.Now;
            TimeSpan Eslapsed;
            double MilliSeconds;
            while (true)
            {
                Eslapsed = DateTime.Now - Now;
                MilliSeconds = Eslapsed.TotalMilliseconds;
                if (MilliSeconds >= TIME_OUT_RUN)
                {
                    MyMaster.MessageError("CN RUN  not response....");
                    return;
                }

                int Status = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.MyFixed.GetAddrStatus1);
                if ((Status & MyCpu.BIT_STATUS_RUN_SH) == MyCpu.BIT_STATUS_RUN_SH)
                    return;
            }
        }//-------------------------

        private void SyncronyzeM(int CodeM)
        {
            // Polls AddrFunzM until it reads 0, which sets status bit 9, or -1, which means the M
            // code is not found. Any other value keeps the loop running until TimeOutM.
            DateTime Now = DateTime.Now;
            TimeSpan Eslapsed;
            double MilliSeconds;
            while (true)
            {
                Eslapsed = DateTime.Now - Now;
                MilliSeconds = Eslapsed.TotalMilliseconds;
                if (MilliSeconds >= MyCpu.TimeOutM)
                {
                    MyMaster.MessageError("M command not response [M" + CodeM.ToString()+ "]");
                    return;
                }
                
                // A reply other than 0 or -1 means the CPU has not finished, so polling goes on.
                int Reply = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.GetMyFixed.AddrFunzM);
                if (Reply == 0)
                {
                    MyCpu.SetBitStatus(9, true);
                    return;
                }
                // For -1, the error and the missing code are stored on MyCpu. No message is raised
                // and bit 9 is not set.
                if (Reply == -1)
                {
                    MyCpu.RunTimeError = Vcpu.ERROR_M_NOT_FOUND;//Attenzione nè la funzione M nè la sottofunzione definite
                    MyCpu.MyMNotFound = CodeM;
                    return;
                }
            }
        }//-------------------------
    }


}
