/*
 * Intercepts the moves and line markers of a program run that is skipping ahead to a target line,
 * and calls a handler subroutine once that line is reached. MoveGoBlock and MoveGoRetrace share
 * one pattern. Each G0, G1 and G2/G3 handler first asks its private TestNlinea whether the block's
 * line number equals the target held on the Vcpu, and otherwise clears AttMov on the active Vcpu
 * slot and returns true. On a hit, TestNlinea waits in 10 ms steps for run status, calls IstrGosub
 * on the stored address, saves process 0, switches to Vcpu slot 1 and restores the real
 * interpolation delegate. It then resets the target to -1, so the hit fires once.
 */
using System;
using System.Threading;

namespace GalmeNex
{
	//Classe di gestione del goblock.
    class MoveGoBlock
    {
        private Master MyMaster;
        /// <summary>
        /// Set true only after the goblock subroutine has been called; nothing in this class sets
        /// it back to false.
        /// </summary>
        internal bool IsGoBlock = false;
        private Vcpu MyCpu;
        //ctor
        public MoveGoBlock(Master Ms, Vcpu Cp)
        {
            this.MyMaster = Ms;
            this.MyCpu = Cp;
        }
        /// <summary>
        /// G0 durante goblock
        /// </summary>
        public bool EseguiG0(Axisc Count)
        {
            // Axis conversion runs before the line test, so coordinates are converted even when
            // the target line is hit and false is returned.
            MyCpu.ConvAssi(Count);
            if (TestNlinea(Count.Nlinea)) return false; //gestione goblock
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;

        }
        /// <summary>
        /// G1 durante goblock
        /// </summary>
        public bool EseguiG1(Axisc Count)
        {
            MyCpu.ConvAssi(Count);
            if (TestNlinea(Count.Nlinea)) return false; //gestione goblock
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;

        }        
        /// <summary>
        /// linea
        /// </summary>
        internal void IstrNlinea()
        {
            // Reads the next 32-bit operand from the Vcpu program as the line number and records
            // it as the executing line before testing it against the target; the result of the
            // test is discarded here.
            int istr = MyCpu.FetchInt32;
            MyCpu.NlineaEsec = istr;           
            TestNlinea(istr); // gestione goblock
        }
        /// <summary>
        /// Gestione gosub per Istr GoBlock
        /// </summary>
        private Boolean TestNlinea(int Nlinea)
        {            
            // With a marker set, every listed variable of slot 0 must equal its expected value;
            // one mismatch returns false at once, even if the line number matches.
            if (MyCpu.MyMarker.AddrVar != null)
            {///gestione di un marker
                Boolean Test = true;
                for (int i = 0; i < MyCpu.MyMarker.AddrVar.Length; i++)
                {
                    if (MyCpu.VarCpu[0].VarIsoNs[MyCpu.MyMarker.AddrVar[i]] != MyCpu.MyMarker.Val[i]) Test = false;
                    if (!Test) return false;
                    if (MyCpu.LineGoBlock == 0) Nlinea = MyCpu.LineGoBlock;
                }
            }
            if (Nlinea == MyCpu.LineGoBlock)
            {/// se ho raggiunto la linea          
                // -1 means no subroutine address is stored, which sets ERROR_M_GOBLOCK; the
                // EndProgram, delegate, G69 and target resets below run in both cases.
                if (MyCpu.VarCpu[0].AddrMgoBlock != -1)
                {// effettuo gosub con asse 0
                    // Busy-waits in 10 ms steps until the controller reports run status, calling
                    // GetCommand on every pass.
                    while (true)
                    {
                        if (MyMaster.MyInterface.StatusCn.IsStatusRun) break;
                        System.Threading.Thread.Sleep(10);
                        MyCpu.GetCommand();
                    }                  
                    MyCpu.MyGestIstr.IstrGosub(MyCpu.VarCpu[0].AddrMgoBlock);
                    // Process 0 is selected before SaveValProcess, then execution moves to Vcpu
                    // slot 1 with its counters reset by SetInitialCountCpu1.
                    MyCpu.ActualProcess = 0;
                    MyCpu.SaveValProcess();
                    MyCpu.ActualCpu = 1;
                    MyCpu.SetInitialCountCpu1();
                    IsGoBlock = true;
                }
				else
					MyCpu.RunTimeError = Vcpu.ERROR_M_GOBLOCK;

                //azzero VarCpu[0].EndProgram
                MyCpu.VarCpu[0].EndProgram = 0;
                MyCpu.VarCpu[1].EndProgram = 0;

                //riabilito interpolazione lineare
                MyCpu.MyCpuCore.SetDelegateReal();

                MyCpu.RestoreG69();

                // Clearing the target to -1 keeps later blocks from triggering again until a new
                // target line is set.
                MyCpu.LineGoBlock = -1;
                return true;
            }
            else return false;

        }
        /// <summary>
        /// Gestione movimenti circolari
        /// </summary>
        public bool EseguiG2G3(Axisc Count, int CodeG)
        {
            // Unlike G0 and G1, the line test runs before any conversion, so a hit skips
            // ConvCentro entirely.
            if (TestNlinea(Count.Nlinea)) return false; //gestione goblock::
            int xa;
            int ya;
            // A false from ConvCentro aborts the block with ERROR_ARCO and leaves AttMov
            // unchanged; the computed xa and ya are not used further.
            if (!MyCpu.ConvCentro(Count, out xa, out ya, CodeG))
            {
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;
        }
    }
    //Classe di gestione del goretrace.
    class MoveGoRetrace
    {
        private Master MyMaster;

        private Vcpu MyCpu;
        //ctor
        public MoveGoRetrace(Master Ms, Vcpu Cp)
        {
            this.MyMaster = Ms;
            this.MyCpu = Cp;
        }
        /// <summary>
        /// G0 durante goretrace
        /// </summary>
        public bool EseguiG0(Axisc Count)
        {
            MyCpu.ConvAssi(Count);
            if (TestNlinea(Count.Nlinea)) return false; //gestione goretrace
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;

        }
        /// <summary>
        /// G1 durante goretrace
        /// </summary>
        public bool EseguiG1(Axisc Count)
        {
            MyCpu.ConvAssi(Count);
            if (TestNlinea(Count.Nlinea)) return false; //gestione goretrace
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;

        }
        /// <summary>
        /// Gestione gosub per Istr GoRetrace
        /// </summary>
        private Boolean TestNlinea(int Nlinea)
        {
            // Same flow as the goblock test, but with no marker check, no GetCommand while
            // waiting, no error when the address is -1, and no EndProgram, G69 or IsGoBlock
            // handling.
            if (Nlinea == MyCpu.LineGoRetrace)
            {/// se ho raggiunto la linea          
                if (MyCpu.VarCpu[0].AddrMgoRetrace != -1)
                {// effettuo gosub con asse 0
                    while (true)
                    {if (MyMaster.MyInterface.StatusCn.IsStatusRun) break; System.Threading.Thread.Sleep(10); }
                    
                    MyCpu.MyGestIstr.IstrGosub(MyCpu.VarCpu[0].AddrMgoRetrace);
                    MyCpu.ActualProcess = 0;
                    MyCpu.SaveValProcess();
                    MyCpu.ActualCpu = 1;
                    MyCpu.SetInitialCountCpu1();
                }

                //riabilito interpolazione lineare
                MyCpu.MyCpuCore.SetDelegateReal();
                
                MyCpu.LineGoRetrace = -1;
                return true;
            }
            else return false;

        }
        /// <summary>
        /// Gestione movimenti circolari
        /// </summary>
        public bool EseguiG2G3(Axisc Count, int CodeG)
        {
            if (TestNlinea(Count.Nlinea)) return false; //gestione goretrace
            int xa;
            int ya;
            if (!MyCpu.ConvCentro(Count, out xa, out ya, CodeG))
            {
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            return true;
        }        
    }    
}
