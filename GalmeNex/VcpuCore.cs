/*
 * Runs compiled ISO/G-code bytecode as the instruction core of a virtual CPU. It keeps a table of
 * opcode handlers, EseguiIstr. SetDelegateReal builds that table from scratch for normal
 * execution, and the mode setters (DemoMode, Retrace, ModeCalcTime, ModeRealSimulation, GoBlock,
 * GoRetrace) then overwrite chosen slots with demo, no-op, time-calculation or go-block handlers,
 * and set TypeRun and where Vcpu sends motion. Handlers read inline operands through
 * MyCpu.FetchByte, FetchInt32, FetchUint and FetchDouble, and pass values through the shared
 * VcpuStack. The substitute handlers still read the same operands as the real ones, so the next
 * opcode is read from the right place. Other handlers queue axis moves as Axisc records, splice
 * imported files into the shared compiled code, drive positioners, and read or write machine
 * parameters.
 */
namespace GalmeNex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using MelleTia;
    using Simulation;
    using System.CodeDom.Compiler;

    // -------------------------------------------------------------------
	#region class VcpuCore
	public class VcpuCore
	{
        // --------------------------
        private const double VERO = 1;
        /// <summary>
        /// FALSO and VERO above are the 0 and 1 that the comparison and logical handlers push;
        /// JumpF treats a popped 0 as false.
        /// </summary>
        private const double FALSO = 0;
        //------------------------
        private const byte VAR_TIMER = 0x0A;
        /// <summary>
        /// These are target-kind codes that AssignStack and AssignStackDemo read as the first
        /// operand byte after the assign opcode. They choose where the popped value goes and how
        /// wide the index operand is: FetchUint for array, ISO and fixed variables, FetchByte for
        /// the others.
        /// </summary>
        private const byte VAR_TABUT = 0x4c;
        private const byte VAR_ISO = 0x1A;
        private const byte VAR_FIXED = 0x37;
        private const byte VAR_DIG_OUTPUT = 0x3d;
        private const byte VAR_ANALOG_OUTPUT = 0x40;
        private const byte VAR_PMAC = 0x48;
        private const byte VAR_USER = 0x9F;
        private const byte VAR_ARRAY = 0xDC;
        private const byte VAR_PREVIEW = 0x3E;
        private const byte VAR_SPINDLE = 0xE3;
        //------------------------
        public delegate void Istr();
        public delegate void IstrG103();
        //-----------------
        public RemoteCs MyRemote;
        /// <summary>
        /// This is the operand stack that all expression opcodes share. Handlers pop their inputs
        /// and push one double result.
        /// </summary>
        public VcpuStack MyStack;
        private Vcpu MyCpu;
        private Master MyMaster;
        /// <summary>
        /// This is the opcode dispatch table: the index is the opcode byte and the value is an
        /// Istr, a handler with no arguments and no return value. SetDelegateReal replaces it with
        /// a new 232-slot array, and the mode overlays patch entries of that array in place.
        /// </summary>
        public VcpuCore.Istr[] EseguiIstr;
        public IstrG103 PreviewG103 = null;
        /// <summary>
        /// UseComp sets this when a G41/G42 opcode runs under a demo or time overlay instead of
        /// real compensation. The demo and time overlays and SetDelegateToComp clear it.
        /// IsCompActive exposes it.
        /// </summary>
        private bool UseCompSimul;


        /// <summary>
        /// These are the values of TypeRun, which handlers check to avoid hardware side effects.
        /// MovePosiz, StopPosiz and ParPosiz only touch positioners under TYPE_RUN_NORMAL, and so
        /// does DebugInfo. Jump_NoPreview does not jump under TYPE_RUN_SIMULA. PushParGeneric
        /// selector 7 exposes the value to the program.
        /// </summary>
        internal const int TYPE_RUN_NORMAL =0;
        internal const int TYPE_RUN_SIMULA = 1;
        internal const int TYPE_RUN_GOBLOCK = 2;
        internal const int TYPE_RUN_GORETRACE = 3;
        internal const int TYPE_RUN_CALC_TIME = 4;
        internal const int TYPE_RUN_PREVIOUS_LIMIT = 5;
        public int TypeRun = TYPE_RUN_NORMAL;
        /// <summary>
        /// SelectFilterMode stores the ProfLhk value here when it forces filtering to 1, and a
        /// later positive argument restores it. The starting value is 1.
        /// </summary>
        internal int SaveFIlterMode = 1;
        
        
        //---------------------------------------------
        private bool _ModeCalcTime;
        private bool _ModeRealSimulation;

        /// <summary>
        /// Setting this also sets ModeCalcTime to the same value. The table is first rebuilt by
        /// SetDelegateReal. When true, the time-calculation overlay is added and the interpolator's
        /// RealSimulation flag is turned on.
        /// </summary>
        public bool ModeRealSimulation
        {
            get
            {
                return _ModeRealSimulation;
            }
            set
            {
                _ModeCalcTime = value;
                _ModeRealSimulation = value;
                // The flag is cleared before the rebuild, so assigning false leaves the
                // interpolator outside real simulation.
                MyCpu.MyUsTimeCalc.CalcPxInterp.RealSimulation = false;
                SetDelegateReal();
                if (value)
                {
                    MyCpu.MyUsTimeCalc.CalcPxInterp.RealSimulation = true;
                    SetDelegateToTime();
                }
            }
        }
        /// <summary>
        /// Unlike ModeRealSimulation, this setter always clears _ModeRealSimulation and the
        /// interpolator's RealSimulation flag. So enabling it alone computes times without real
        /// simulation. True adds SetDelegateToTime on top of a fresh real table.
        /// </summary>
        public bool ModeCalcTime
        {
            get
            {
                return _ModeCalcTime;
            }
            set
            {
                _ModeCalcTime = value;
                MyCpu.MyUsTimeCalc.CalcPxInterp.RealSimulation = false;
                _ModeRealSimulation = false;
                SetDelegateReal();
                if (value) SetDelegateToTime();
            }

            
        }
        private bool m_DemoCpu=false;
        /// <summary>
        /// This rebuilds the real table and, when true, adds the demo handlers. Assigning either
        /// value therefore also drops any Retrace or time overlay that was active before.
        /// </summary>
        public bool DemoMode
        {
            get
            {
                return m_DemoCpu;
            }
            set
            {
                m_DemoCpu = value;
                SetDelegateReal();
                if (value) SetDelegateDemo();
            }
        }
        //------------------------------
        // Reatrace : riparte dallo stato corrente
        private bool m_Reatrace=false;
        /// <summary>
        /// Like DemoMode, this starts from a fresh real table. True adds SetDelegateRetrace, which
        /// keeps SimulaIso false and sends motion through the retrace path.
        /// </summary>
        public bool Retrace
        {
            get
            {
                return m_Reatrace;
            }
            set
            {
                m_Reatrace = value;
                SetDelegateReal();
                if (value) SetDelegateRetrace();
            }
        }
        //---------------------------------
        // GoBlock : torna allo stato iniziale alla riga selezionata
        public void GoBlock()
        {
            // Unlike the property setters, this patches the current table without rebuilding it
            // first. SetDelegateGoBlock does nothing while SimulaIso is set, so GoBlock has no
            // table effect in demo or time modes, although IsG104 is still cleared.
            MyCpu.IsG104 = false;
            SetDelegateGoBlock();
        }
        /// <summary>
        /// Same as GoBlock but with the go-retrace overlay. It is also refused while SimulaIso is
        /// set, and it leaves IsG104 unchanged.
        /// </summary>
        public void GoRetrace()
        {
            SetDelegateGoRetrace();
        }
        //--------------------------------
        internal List<ImportF> MyImport = new List<ImportF>();
        //-------
		public VcpuCore(Master Ms, Vcpu Cpu)
		{
			// MyStack and MyRemote must exist before the first property assignment, because each
			// of those setters calls SetDelegateReal, which binds MyRemote.Remote. The four
			// assignments leave the core in normal mode with the real table built.
			this.MyCpu = Cpu;
			this.MyMaster = Ms;
            this.MyStack = new VcpuStack(this.MyCpu);
            MyRemote = new RemoteCs(MyMaster, Cpu);

			this.DemoMode = false;
            this.Retrace = false;
            this.ModeCalcTime = false;
            this.ModeRealSimulation = false;
            SaveFIlterMode = 1;
        }
        /// <summary>
        /// This allocates a new table, so no patch from an earlier mode survives, and binds every
        /// opcode to its normal handler. Many slots bind directly to methods of MyGestGcode,
        /// MyGestIstr, MyNsLib and MyRemote, so those objects must already exist on MyCpu. At the
        /// end it clears SimulaIso, sets TYPE_RUN_NORMAL, sends motion to the CPU and lets an
        /// extension patch its own slots.
        /// </summary>
        public void SetDelegateReal()
        {
            EseguiIstr = new VcpuCore.Istr[232];
            // Opcode 1, the axis move, is chosen from the StandardIJ setting at the time of the
            // rebuild. A configuration change only takes effect at the next SetDelegateReal.
            if (!MyMaster.GetLoadConfig.StandardIJ)
                EseguiIstr[1] = new Istr(MoveAxis);
            else
                EseguiIstr[1] = new Istr(MoveAxis_1);

            EseguiIstr[0] = new Istr(IsoG0);
            EseguiIstr[2] = new Istr(EndProgram_istr);
            EseguiIstr[3] = new Istr(AddStack);
            EseguiIstr[4] = new Istr(SubStack);
            EseguiIstr[5] = new Istr(MulStack);
            EseguiIstr[6] = new Istr(DivStack);
            EseguiIstr[7] = new Istr(Potenza);
            EseguiIstr[8] = new Istr(IsoG2);
            EseguiIstr[9] = new Istr(IsoG3);
            EseguiIstr[10] = new Istr(PushTimer);
            EseguiIstr[11] = new Istr(MaggioreStack);
            EseguiIstr[12] = new Istr(MinoreStack);
            EseguiIstr[13] = new Istr(MaggioreUgualeStack);
            EseguiIstr[14] = new Istr(MinoreUgualeStack);
            EseguiIstr[15] = new Istr(DiversoStack);
            EseguiIstr[16] = new Istr(UgualeStack);
            EseguiIstr[17] = new Istr(OrStack);
            EseguiIstr[18] = new Istr(AndStack);
            EseguiIstr[19] = new Istr(OrBitStack);
            EseguiIstr[20] = new Istr(AndBitStack);
            EseguiIstr[21] = new Istr(NegStack);
            EseguiIstr[22] = new Istr(NegBitStack);
            EseguiIstr[23] = new Istr(XorStack);
            EseguiIstr[24] = new Istr(ShiftDxStack);
            EseguiIstr[25] = new Istr(ShiftSxStack);
            EseguiIstr[26] = new Istr(PushVariabile);
            EseguiIstr[27] = new Istr(PushConst);
            EseguiIstr[28] = new Istr(SetCountX);
            EseguiIstr[29] = new Istr(SetCountY);
            EseguiIstr[30] = new Istr(SetCountZ);
            EseguiIstr[31] = new Istr(SetCountA);
            EseguiIstr[32] = new Istr(SetCountB);
            EseguiIstr[33] = new Istr(SetCountC);
            EseguiIstr[34] = new Istr(SetCountU);
            EseguiIstr[35] = new Istr(SetCountV);
            EseguiIstr[36] = new Istr(SetCountW);
            EseguiIstr[37] = new Istr(IsoG1);
            EseguiIstr[38] = new Istr(SinStack);
            EseguiIstr[39] = new Istr(CosStack);
            EseguiIstr[40] = new Istr(LogStack);
            EseguiIstr[41] = new Istr(ExpStack);
            EseguiIstr[42] = new Istr(SqrStack);
            EseguiIstr[43] = new Istr(TanStack);
            EseguiIstr[44] = new Istr(AtanStack);
            EseguiIstr[45] = new Istr(AsinStack);
            EseguiIstr[46] = new Istr(AcosStack);
            EseguiIstr[47] = new Istr(AssignStack);
            EseguiIstr[48] = new Istr(SetFeed);
            EseguiIstr[49] = new Istr(SetSpeed);
            EseguiIstr[50] = new Istr(SetCountI);
            EseguiIstr[51] = new Istr(SetCountJ);
            EseguiIstr[52] = new Istr(SetCountR);
            EseguiIstr[53] = new Istr(PushQuotaTeorica);
            EseguiIstr[54] = new Istr(PushQuotaReale);
            EseguiIstr[55] = new Istr(this.MyCpu.MyGestGcode.SetSingleIndexOrigin);
            EseguiIstr[56] = new Istr(IstrGoto);
            EseguiIstr[57] = new Istr(IstrGosub);
            EseguiIstr[58] = new Istr(IstrReturn);
            EseguiIstr[59] = new Istr(IstrNlinea);
            EseguiIstr[60] = new Istr(PushInputDigitale);
            EseguiIstr[61] = new Istr(PushUscitaDigitale);
            EseguiIstr[62] = new Istr(PushPreviewParamater);
            EseguiIstr[63] = new Istr(PushLimitePositivo);
            EseguiIstr[64] = new Istr(PushLimiteNegativo);
            EseguiIstr[65] = new Istr(JumpF);
            EseguiIstr[66] = new Istr(Jump);
            EseguiIstr[67] = new Istr(SdoDl);
            EseguiIstr[68] = new Istr(SdoUl);
            EseguiIstr[69] = new Istr(FuncM);
            EseguiIstr[70] = new Istr(TabUt);
            EseguiIstr[71] = new Istr(this.MyCpu.MyGestGcode.IsoG4);
            EseguiIstr[72] = new Istr(this.MyCpu.MyGestGcode.SetSingleOffsetOrigin);
            EseguiIstr[0x49] = new Istr(RunError);
            EseguiIstr[0x4A] = new Istr(ReadParMac);
            EseguiIstr[0x4B] = new Istr(WriteParMac);
            EseguiIstr[0x4C] = new Istr(PushParTabUt);
            EseguiIstr[0x4D] = new Istr(this.MyCpu.MyGestGcode.IsoG60);
            EseguiIstr[0x4E] = new Istr(this.MyCpu.MyGestGcode.IsoG61);
            EseguiIstr[0x4F] = new Istr(this.MyCpu.MyGestGcode.IsoG62);
            EseguiIstr[80] = new Istr(this.MyCpu.MyGestGcode.IsoG63);
            EseguiIstr[0x51] = new Istr(this.MyCpu.MyGestGcode.IsoG64);
            EseguiIstr[0x52] = new Istr(this.MyCpu.MyGestGcode.IsoG90);
            EseguiIstr[0x53] = new Istr(this.MyCpu.MyGestGcode.IsoG91);
            EseguiIstr[0x54] = new Istr(PushCountAxis);
            EseguiIstr[0x55] = new Istr(SelectPointerZero);
            EseguiIstr[0x56] = new Istr(SelectPointerOffset);
            EseguiIstr[0x57] = new Istr(this.MyCpu.MyGestIstr.WaitInput);
            EseguiIstr[0x58] = new Istr(this.MyCpu.MyGestGcode.IsoG96);
            EseguiIstr[0x59] = new Istr(this.MyCpu.MyGestGcode.IsoG97);
            EseguiIstr[90] = new Istr(this.MyCpu.MyGestGcode.IsoG98);
            EseguiIstr[0x5b] = new Istr(this.MyCpu.MyGestGcode.IsoG99);
            EseguiIstr[0x5c] = new Istr(this.MyCpu.MyGestGcode.IsoG24);
            EseguiIstr[0x5d] = new Istr(this.MyCpu.MyGestGcode.IsoG25);
            EseguiIstr[0x5e] = new Istr(this.MyCpu.MyGestGcode.IsoG20);
            EseguiIstr[0x5f] = new Istr(this.MyCpu.MyGestGcode.IsoG21);
            EseguiIstr[0x60] = new Istr(this.MyCpu.MyGestGcode.IsoG22);
            EseguiIstr[0x61] = new Istr(this.MyCpu.MyGestGcode.IsoG23);
            EseguiIstr[0x62] = new Istr(this.MyCpu.MyGestGcode.SetParz1);
            EseguiIstr[0x63] = new Istr(this.MyCpu.MyGestGcode.SetParz2);
            EseguiIstr[100] = new Istr(this.MyCpu.MyGestGcode.SetParz3);
            EseguiIstr[0x65] = new Istr(this.MyCpu.MyGestGcode.SetParz4);
            EseguiIstr[0x66] = new Istr(this.MyCpu.MyGestGcode.SetParz5);
            EseguiIstr[0x67] = new Istr(this.MyCpu.MyGestGcode.SetParz6);
            EseguiIstr[0x68] = new Istr(this.MyCpu.MyGestGcode.SetParz7);
            EseguiIstr[0x69] = new Istr(this.MyCpu.MyGestGcode.SetParz8);
            EseguiIstr[0x6a] = new Istr(this.MyCpu.MyGestGcode.SetParz9);
            EseguiIstr[0x6b] = new Istr(this.MyCpu.MyGestGcode.IsoG93);
            EseguiIstr[0x6c] = new Istr(this.MyCpu.MyGestGcode.IsoG94);
            EseguiIstr[0x6d] = new Istr(this.MyCpu.MyGestGcode.ResetParz);
            EseguiIstr[110] = new Istr(this.MyCpu.MyGestGcode.IsoG101);
            EseguiIstr[0x6f] = new Istr(this.MyCpu.MyGestGcode.IsoG92);
            EseguiIstr[0x70] = new Istr(this.MyCpu.MyGestGcode.IsoG95);
            EseguiIstr[0x71] = new Istr(this.MyCpu.MyGestGcode.IsoG17);
            EseguiIstr[0x72] = new Istr(this.MyCpu.MyGestGcode.IsoG18);
            EseguiIstr[0x73] = new Istr(this.MyCpu.MyGestGcode.IsoG19);
            EseguiIstr[0x74] = new Istr(this.MyCpu.MyGestGcode.IsoG70);
            EseguiIstr[0x75] = new Istr(this.MyCpu.MyGestGcode.IsoG43);
            EseguiIstr[0x76] = new Istr(this.MyCpu.MyGestGcode.IsoG44);
            EseguiIstr[0x77] = new Istr(this.MyCpu.MyGestGcode.IsoG50);
            EseguiIstr[120] = new Istr(this.MyCpu.MyGestGcode.IsoG51);
            EseguiIstr[0x79] = new Istr(this.MyCpu.MyGestGcode.IsoG10);
            EseguiIstr[0x7a] = new Istr(this.MyCpu.MyGestGcode.IsoG11);
            EseguiIstr[0x7b] = new Istr(this.MyCpu.MyGestGcode.IsoG45);
            EseguiIstr[0x7c] = new Istr(this.MyCpu.MyGestGcode.IsoG46);
            EseguiIstr[0x7d] = new Istr(SetCountD);
            EseguiIstr[0x7e] = new Istr(this.MyCpu.ActivatePause);
            EseguiIstr[0x7f] = new Istr(this.MyCpu.MyGestGcode.IsoG52);
            EseguiIstr[0x80] = new Istr(this.MyCpu.RestoreProcess);
            EseguiIstr[0x81] = new Istr(this.MyCpu.StopAllProcess);
            EseguiIstr[130] = new Istr(this.MyCpu.MyGestGcode.IsoG40);
            EseguiIstr[0x83] = new Istr(this.MyCpu.MyGestGcode.IsoG41);
            EseguiIstr[0x84] = new Istr(this.MyCpu.MyGestGcode.IsoG42);
            EseguiIstr[0x85] = new Istr(this.MyCpu.MyGestGcode.IsoG30);
            EseguiIstr[0x86] = new Istr(this.MyCpu.MyGestGcode.IsoG31);
            EseguiIstr[0x87] = new Istr(this.MyCpu.MyGestGcode.IsoG32);
            EseguiIstr[0x88] = new Istr(this.MyCpu.MyGestGcode.IsoG33);
            EseguiIstr[0x89] = new Istr(this.MyCpu.MyGestGcode.IsoG34);
            EseguiIstr[0x8a] = new Istr(this.MyCpu.MyGestGcode.IsoG35);
            EseguiIstr[0x8b] = new Istr(this.MyCpu.MyGestGcode.IsoG100);
            EseguiIstr[140] = new Istr(this.MyCpu.MyGestGcode.IsoG80);
            EseguiIstr[0x8d] = new Istr(this.MyCpu.MyGestGcode.IsoG102);
            EseguiIstr[0x8e] = new Istr(TabHd);
            EseguiIstr[0x8f] = new Istr(PushParTabHd);
            EseguiIstr[0x90] = new Istr(this.MyCpu.MyGestIstr.LoadVar);
            EseguiIstr[0x91] = new Istr(this.MyCpu.MyGestIstr.GetVar);
            EseguiIstr[0x92] = new Istr(this.MyCpu.MyGestIstr.WriteVar);
            EseguiIstr[0x93] = new Istr(this.MyCpu.MyGestIstr.SaveVar);
            EseguiIstr[0x94] = new Istr(this.MyCpu.MyGestIstr.FileExists);
            EseguiIstr[0x95] = new Istr(this.MyCpu.MyGestIstr.AddVar);
            EseguiIstr[150] = new Istr(this.MyCpu.MyGestIstr.RemoveVar);
            EseguiIstr[0x97] = new Istr(this.MyCpu.MyGestIstr.ClearVar);
            EseguiIstr[0x98] = new Istr(this.MyCpu.MyGestIstr.DimVar);
            EseguiIstr[0x99] = new Istr(this.MyCpu.MyGestIstr.CountVar);
            EseguiIstr[0x9a] = new Istr(PushParGeneric);
            EseguiIstr[0x9b] = new Istr(PushZeroPezzo);
            EseguiIstr[0x9c] = new Istr(PushOffsetPezzo);
            EseguiIstr[0x9d] = new Istr(this.MyCpu.MyGestGcode.IsoG82);
            EseguiIstr[0x9e] = new Istr(this.MyCpu.MyGestGcode.IsoG85);
            EseguiIstr[0x9f] = new Istr(PushVarUser);
            EseguiIstr[160] = new Istr(NegSegnoStack);
            EseguiIstr[0xa1] = new Istr(this.MyCpu.MyGestGcode.IsoG89);
            EseguiIstr[0xa2] = new Istr(this.MyCpu.MyGestGcode.IsoG26);
            EseguiIstr[0xa3] = new Istr(this.MyCpu.MyGestGcode.IsoG27);
            EseguiIstr[0xa4] = new Istr(this.MyCpu.MyGestGcode.IsoG28);
            EseguiIstr[0xa5] = new Istr(IntStack);
            EseguiIstr[0xa6] = new Istr(this.MyCpu.MyGestGcode.IsoG87);
            EseguiIstr[0xa7] = new Istr(this.MyCpu.MyGestGcode.IsoG88);
            EseguiIstr[0xa8] = new Istr(this.MyCpu.MyGestGcode.IsoG103);
            EseguiIstr[0xa9] = new Istr(this.MyCpu.MyGestGcode.IsoG104);
            EseguiIstr[170] = new Istr(this.MyCpu.MyGestGcode.IsoG105);
            EseguiIstr[0xab] = new Istr(SetDrg);
            EseguiIstr[0xac] = new Istr(SetRad);
            EseguiIstr[0xad] = new Istr(this.MyCpu.MyGestGcode.IsoG65);
            EseguiIstr[0xae] = new Istr(this.MyCpu.MyGestGcode.IsoG66);
            EseguiIstr[0xaf] = new Istr(this.MyCpu.MyGestGcode.IsoG67);
            EseguiIstr[0xb0] = new Istr(this.MyCpu.MyGestGcode.IsoG68);
            EseguiIstr[0xb1] = new Istr(this.MyCpu.MyGestGcode.IsoG54);
            EseguiIstr[0xb2] = new Istr(this.MyCpu.MyGestGcode.IsoG55);
            EseguiIstr[0xb3] = new Istr(this.MyCpu.MyGestGcode.IsoG56);
            EseguiIstr[180] = new Istr(this.MyCpu.MyGestGcode.IsoG57);
            EseguiIstr[0xb5] = new Istr(this.MyCpu.MyGestGcode.IsoG58);
            EseguiIstr[0xb6] = new Istr(this.MyCpu.MyGestGcode.IsoG59);
            EseguiIstr[0xb7] = new Istr(this.MyCpu.MyGestGcode.IsoG71);
            EseguiIstr[0xb8] = new Istr(this.MyCpu.MyGestGcode.IsoG69);
            EseguiIstr[0xb9] = new Istr(this.MyCpu.MyGestGcode.IsoG72);
            EseguiIstr[0xba] = new Istr(this.MyCpu.MyGestGcode.IsoG73);
            EseguiIstr[0xbb] = new Istr(this.MyCpu.MyGestGcode.IsoG74);
            EseguiIstr[0xbc] = new Istr(this.MyCpu.MyGestGcode.IsoG47);
            EseguiIstr[0xbd] = new Istr(this.MyCpu.MyGestGcode.IsoG36);
            EseguiIstr[190] = new Istr(this.MyCpu.MyGestGcode.IsoG48);
            EseguiIstr[0xbf] = new Istr(this.MyCpu.MyGestGcode.IsoG86);
            EseguiIstr[0xc0] = new Istr(SelectPauseMode);
            EseguiIstr[0xc1] = new Istr(this.UseRel);
            EseguiIstr[0xc2] = new Istr(this.FixStack);
            EseguiIstr[0xc3] = new Istr(this.AbsStack);
            EseguiIstr[0xc4] = new Istr(this.EndImport);
            EseguiIstr[0xc5] = new Istr(this.ImportFile);
            EseguiIstr[0xc6] = new Istr(this.SetQuotaPos);
            EseguiIstr[0xc7] = new Istr(this.SetFeedPos);
            EseguiIstr[200] = new Istr(this.MovePosiz);
            EseguiIstr[0xc9] = new Istr(this.StopPosiz);
            EseguiIstr[0xca] = new Istr(this.ParPosiz);
            EseguiIstr[0xcb] = new Istr(this.MyCpu.MyGestGcode.IsoG1000);
            EseguiIstr[0xcc] = new Istr(this.MyCpu.MyGestGcode.IsoG75);
            EseguiIstr[0xcd] = new Istr(this.MyRemote.Remote);
            EseguiIstr[0xce] = new Istr(this.MyCpu.MyGestGcode.IsoG76_77_78_79);
            EseguiIstr[0xcf] = new Istr(this.MyCpu.MyGestGcode.SetParzPos);
            EseguiIstr[0xd0] = new Istr(this.MyCpu.MyGestGcode.IsoG84);
            EseguiIstr[0xd1] = new Istr(this.MyCpu.MyGestGcode.IsoG81);
            EseguiIstr[0xd2] = new Istr(this.ResumeT);
            EseguiIstr[0xd3] = new Istr(this.MyCpu.MyNsLib.NsLib);
            EseguiIstr[0xd4] = new Istr(this.SaveT);
            EseguiIstr[0xd5] = new Istr(this.MyCpu.MyGestGcode.IsoG83);
            EseguiIstr[0xd6] = new Istr(this.MyCpu.MyGestGcode.IsoG120);
            EseguiIstr[0xd7] = new Istr(this.MyCpu.MyGestGcode.IsoG121);
            EseguiIstr[0xd8] = new Istr(this.MyCpu.MyGestGcode.SetExtendedG);
            EseguiIstr[0xd9] = new Istr(this.MyCpu.MyGestGcode.IsoG106);
            EseguiIstr[0xda] = new Istr(this.SelectFilterMode);
            EseguiIstr[0xdb] = new Istr(this.MyCpu.MyGestGcode.IsoG49);
            EseguiIstr[220] = new Istr(PushArray);
            EseguiIstr[0xdd] = new Istr(this.MyCpu.MyGestGcode.IsoG1051);
            EseguiIstr[0xde] = new Istr(this.MyCpu.MyGestGcode.IsoG1050);
            EseguiIstr[0xdf] = new Istr(Jump_NoPreview);
            EseguiIstr[0xe0] = new Istr(this.MyCpu.MyGestGcode.IsoG107);
            EseguiIstr[0xe1] = new Istr(this.SelectStopMode);
            EseguiIstr[0xe2] = new Istr(this.MyCpu.MyGestGcode.IsoG108);
            EseguiIstr[0xe3] = new Istr(PushSpindle);
            EseguiIstr[0xe4] = new Istr(this.MyCpu.MyGestGcode.SetParz10);
            EseguiIstr[0xe5] = new Istr(this.MyCpu.MyGestGcode.SetParz11);
            EseguiIstr[230] = new Istr(this.SetCountK);
            EseguiIstr[0xe7] = new Istr(this.DebugInfo);
            // These resets make the real table the baseline that every property setter starts
            // from.
            MyCpu.SimulaIso = false;
            TypeRun = TYPE_RUN_NORMAL;
            MyCpu.SetMoveToCpu();
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateReal();
        }
        //----------------------------------
        public void SetDelegateToNewComp()
        {
            // This only reinitialises the new compensation engine and redirects motion to it; the
            // dispatch table is left as it is.
            MyCpu.MyNewComp.Init();
            MyCpu.SetMoveToNewComp();
        }
        //------------
        internal void SetCompToReal()
        {
            // This puts the real G41/G42 handlers back in slots 0x83 and 0x84, replacing the
            // UseComp stubs that the demo and time overlays install. Unlike SetDelegateToComp, it
            // leaves UseCompSimul and the extension untouched.
            EseguiIstr[0x83] = new Istr(this.MyCpu.MyGestGcode.IsoG41);
            EseguiIstr[0x84] = new Istr(this.MyCpu.MyGestGcode.IsoG42);
        }
        //--------------------
        internal void SetDelegateDemo()
        {
            // All'avvio il G107 deve essere eseguito come demodelle
            // variabili
            EseguiIstr[0xE0] = MyCpu.MyGestGcode.IsoG107Demo;
            //----
            
            EseguiIstr[0x71] = MyCpu.MyGestGcode.IsoG17Sim;
            // These lines are part of the demo overlay that SetDelegateDemo puts on a fresh real
            // table. Plane selection uses the Sim variants and G103 to G105 go to the RTCP helper.
            // Assignments, SDO transfers, M functions and input waits go to stubs that leave
            // hardware alone. G41/G42 only mark UseCompSimul, and several G codes become IstrNull.
            EseguiIstr[0x72] = MyCpu.MyGestGcode.IsoG18Sim;
            EseguiIstr[0x73] = MyCpu.MyGestGcode.IsoG19Sim;
            EseguiIstr[0x74] = MyCpu.MyGestGcode.IsoG70Sim;

			EseguiIstr[0xA8] = MyMaster.MyUsRtcp.IsoG103;
			EseguiIstr[0xA9] = MyMaster.MyUsRtcp.IsoG104;
			EseguiIstr[0xAA] = MyMaster.MyUsRtcp.IsoG105;
			
			EseguiIstr[0xA1]= MyCpu.MyGestGcode.IsoG89_sim;
			
            // AssignStackDemo still stores program variables, timers and machine parameters. It
            // discards writes to outputs, the spindle and user variables, so program logic runs
            // without driving hardware.
            EseguiIstr[0x2f] = AssignStackDemo;
            // Both SDO opcodes use SdoDemo, which only reads the five operands. In this mode an
            // upload leaves its target variable unchanged.
            EseguiIstr[0x43] = SdoDemo;
            EseguiIstr[0x44] = SdoDemo;
            EseguiIstr[0x45] = FuncMDemo;
            EseguiIstr[0x47] = MyCpu.MyGestGcode.IsoG4Demo;


            // Slots set to IstrNull do nothing in this mode and read no operand.
            EseguiIstr[0x4e] = IstrNull;
            EseguiIstr[0x4F] = MyCpu.MyGestGcode.IsoG62Demo;
            EseguiIstr[80] = IstrNull;
            EseguiIstr[0x51] = IstrNull;
            EseguiIstr[0x52] = MyCpu.MyGestGcode.IsoG90_Demo;
            EseguiIstr[0x53] = MyCpu.MyGestGcode.IsoG91_Demo;
            EseguiIstr[0x57] = MyCpu.MyGestIstr.WaitInputDemo;
            EseguiIstr[0x6b] = MyCpu.MyGestGcode.IsoG93Demo;
            EseguiIstr[0x6c] = MyCpu.MyGestGcode.IsoG94Demo;
            EseguiIstr[110] = IstrNull;
            EseguiIstr[0x70] = MyCpu.MyGestGcode.IsoG95Demo;
            EseguiIstr[0x79] = IstrNull;
            EseguiIstr[0x7a] = IstrNull;
            EseguiIstr[0x83] = UseComp;
            EseguiIstr[0x84] = UseComp;
            EseguiIstr[0x8b] = MyCpu.MyGestGcode.IsoG100Demo;
            // Opcode 140, which is G80 in the real table, goes to the same demo G100 handler as
            // 0x8b.
            EseguiIstr[140] = MyCpu.MyGestGcode.IsoG100Demo;
            EseguiIstr[0x8d] = IstrNull;
            EseguiIstr[0xb1] = this.MyCpu.MyGestGcode.IsoG54Demo;
            EseguiIstr[0xb2] = this.MyCpu.MyGestGcode.IsoG55Demo;
            EseguiIstr[0xb3] = this.MyCpu.MyGestGcode.IsoG56Demo;
            EseguiIstr[180] = this.MyCpu.MyGestGcode.IsoG57Demo;
            EseguiIstr[0xb5] = this.MyCpu.MyGestGcode.IsoG58Demo;
            EseguiIstr[0xb6] = this.MyCpu.MyGestGcode.IsoG59Demo;

            EseguiIstr[190] = this.MyCpu.MyGestGcode.IsoG48Demo;
            // SelectPauseMode_demo and ResumeT_Demo pop their argument without acting on it. This
            // keeps the stack in the same state as the real handlers would leave it.
            EseguiIstr[0xC0] = SelectPauseMode_demo;
            EseguiIstr[210] = this.ResumeT_Demo;

            EseguiIstr[219] = IstrNull;

            // The demo overlay ends by clearing the compensation flag, marking SimulaIso and
            // setting TYPE_RUN_SIMULA. It then sends motion to the simulator and reinitialises it
            // before the extension adds its own demo overlay.
            UseCompSimul = false;
            MyCpu.SimulaIso = true;
            TypeRun =TYPE_RUN_SIMULA;
            MyCpu.SetMoveToSimula();
            MyCpu.Gsimula.Init();
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateDemo();
        }
        //--------------------
        internal void SetDelegateToTime()
        {
            // All'avvio il G107 deve essere eseguito come demodelle
            // variabili
            // Simula le commutazioni degli assi
            EseguiIstr[0xE0] = MyCpu.MyGestGcode.IsoG107Demo;
            //----
            EseguiIstr[0x71] = MyCpu.MyGestGcode.IsoG17Sim;
            // These lines belong to the time-calculation overlay, which is mostly the demo set. G4
            // and G62 go to MyUsTimeCalc so dwells are counted in the time. The plane opcodes end
            // up bound to MyUsTimeCalc, because later assignments below overwrite these Sim
            // bindings; the last write to a slot wins.
            EseguiIstr[0x72] = MyCpu.MyGestGcode.IsoG18Sim;
            EseguiIstr[0x73] = MyCpu.MyGestGcode.IsoG19Sim;
            EseguiIstr[0x74] = MyCpu.MyGestGcode.IsoG70Sim;			
			// Slots 0xA9 and 0xAA are set to IstrNull here and bound to the RTCP helper again
			// further down, so the RTCP handlers are what remain.
			EseguiIstr[0xA9] = IstrNull;
			EseguiIstr[0xAA] = IstrNull;
            EseguiIstr[0xA1] = MyCpu.MyGestGcode.IsoG89_sim;
            EseguiIstr[0x2f] = AssignStackDemo;
            EseguiIstr[0x43] = SdoDemo;
            EseguiIstr[0x44] = SdoDemo;
            EseguiIstr[0x45] = FuncMDemo;
            EseguiIstr[0x47] = MyCpu.MyUsTimeCalc.IsoG4;
            EseguiIstr[0x4e] = IstrNull;
            EseguiIstr[0x4F] = MyCpu.MyUsTimeCalc.IsoG62;
            EseguiIstr[80] = IstrNull;
            EseguiIstr[0x51] = IstrNull;
            EseguiIstr[0x52] = MyCpu.MyGestGcode.IsoG90_Demo;
            EseguiIstr[0x53] = MyCpu.MyGestGcode.IsoG91_Demo;
            EseguiIstr[0x57] = MyCpu.MyGestIstr.WaitInputDemo;
            EseguiIstr[0x6b] = MyCpu.MyGestGcode.IsoG93Demo;
            EseguiIstr[0x6c] = MyCpu.MyGestGcode.IsoG94Demo;
            EseguiIstr[110] = IstrNull;
            EseguiIstr[0x70] = MyCpu.MyGestGcode.IsoG95Demo;
            // These writes replace the Sim plane handlers set just above.
            EseguiIstr[0x71] = MyCpu.MyUsTimeCalc.IsoG17;
            EseguiIstr[0x72] = MyCpu.MyUsTimeCalc.IsoG18;
            EseguiIstr[0x73] = MyCpu.MyUsTimeCalc.IsoG19;
            EseguiIstr[0x74] = MyCpu.MyUsTimeCalc.IsoG70;
			EseguiIstr[0xA8] = MyMaster.MyUsRtcp.IsoG103;
			EseguiIstr[0xA9] = MyMaster.MyUsRtcp.IsoG104;
			EseguiIstr[0xAA] = MyMaster.MyUsRtcp.IsoG105;
            EseguiIstr[0x79] = IstrNull;
            EseguiIstr[0x7a] = IstrNull;
            EseguiIstr[0x83] = UseComp;
            EseguiIstr[0x84] = UseComp;

            EseguiIstr[0x8b] = MyCpu.MyGestGcode.IsoG100Demo;
            EseguiIstr[140] = MyCpu.MyGestGcode.IsoG100Demo;
            EseguiIstr[0x8d] = IstrNull;
            EseguiIstr[0xb1] = this.MyCpu.MyGestGcode.IsoG54Demo;
            EseguiIstr[0xb2] = this.MyCpu.MyGestGcode.IsoG55Demo;
            EseguiIstr[0xb3] = this.MyCpu.MyGestGcode.IsoG56Demo;
            EseguiIstr[180] = this.MyCpu.MyGestGcode.IsoG57Demo;
            EseguiIstr[0xb5] = this.MyCpu.MyGestGcode.IsoG58Demo;
            EseguiIstr[0xb6] = this.MyCpu.MyGestGcode.IsoG59Demo;

            EseguiIstr[190] = this.MyCpu.MyGestGcode.IsoG48Demo;
            EseguiIstr[0xC0] = SelectPauseMode_demo;
            EseguiIstr[210] = this.ResumeT_Demo;



            EseguiIstr[219] = this.IstrNull;
            EseguiIstr[0xA1] = this.MyCpu.MyGestGcode.IsoG89_sim;
            UseCompSimul = false;
            // SimulaIso is set as in demo mode, so GoBlock and GoRetrace overlays are refused
            // while times are calculated. Unlike SetDelegateDemo, the simulator is not
            // reinitialised and no extension hook runs.
            MyCpu.SimulaIso = true;
            TypeRun = TYPE_RUN_CALC_TIME;
            MyCpu.SetMoveToTimeCalc();
        }
        //-----------------
        private void SetDelegateGoRetrace()
        {
            // This is refused during any simulation and patches the current table, so it relies on
            // an earlier SetDelegateReal. The line-number opcode 0x3B goes to IstrNlineaGoBlock,
            // which only records NlineaEsec instead of calling MyGestIstr.IstrNlinea. Plane, RTCP
            // and most motion opcodes keep their real handlers.
            if (MyCpu.SimulaIso) return;
            EseguiIstr[0xE0] = MyCpu.MyGestGcode.IsoG107Demo;
			EseguiIstr[0x3B] = IstrNlineaGoBlock;
			EseguiIstr[0x2f] = AssignStackDemo;
			EseguiIstr[0x43] = SdoDemo;
			EseguiIstr[0x44] = SdoDemo;
			EseguiIstr[0x45] = FuncMDemo;
			EseguiIstr[0x47] = MyCpu.MyGestGcode.IsoG4Demo;
			EseguiIstr[0x4e] = IstrNull;
			EseguiIstr[0x4F] = IstrNull;
			EseguiIstr[80] = IstrNull;
			EseguiIstr[0x51] = IstrNull;
			EseguiIstr[0x52] = MyCpu.MyGestGcode.IsoG90_Demo;
			EseguiIstr[0x53] = MyCpu.MyGestGcode.IsoG91_Demo;
			EseguiIstr[0x57] = MyCpu.MyGestIstr.WaitInputDemo;
			EseguiIstr[110] = IstrNull;
			EseguiIstr[0x79] = IstrNull;
			EseguiIstr[0x7a] = IstrNull;
            // Both go modes bind 0x8b to the dedicated go-block G100 handler and opcode 140 to the
            // demo one.
            EseguiIstr[0x8b] = MyCpu.MyGestGcode.IsoG100GoBlock;
			EseguiIstr[140] = MyCpu.MyGestGcode.IsoG100Demo;
			EseguiIstr[0x8d] = IstrNull;
			EseguiIstr[0xC0] = SelectPauseMode_demo;
			EseguiIstr[210] = ResumeT_Demo;
			EseguiIstr[219] = IstrNull;
            EseguiIstr[0xA1] = this.MyCpu.MyGestGcode.IsoG89_sim;
            MyCpu.SetMoveToGoRetrace();
            TypeRun = TYPE_RUN_GORETRACE;
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateGoRetrace();
        }
        //--------------
        internal void SetDelegateGoBlock()
        {
            // This has the same SimulaIso guard as SetDelegateGoRetrace. It differs in using
            // IsoG69_Demo for 0xB8 and in handing line-number opcodes to GgoBlock's own
            // IstrNlinea.
            if (MyCpu.SimulaIso) return;
            EseguiIstr[0xE0] = MyCpu.MyGestGcode.IsoG107Demo;
            //----
            
            EseguiIstr[0x2f] = AssignStackDemo;
            EseguiIstr[0x43] = SdoDemo;
            EseguiIstr[0x44] = SdoDemo;
            EseguiIstr[0x45] = FuncMDemo;
            EseguiIstr[0x47] = MyCpu.MyGestGcode.IsoG4Demo;

            EseguiIstr[0x4e] = IstrNull;
            EseguiIstr[0x4F] = IstrNull;
            EseguiIstr[80] = IstrNull;
            EseguiIstr[0x51] = IstrNull;
            EseguiIstr[0x52] = MyCpu.MyGestGcode.IsoG90_Demo;
            EseguiIstr[0x53] = MyCpu.MyGestGcode.IsoG91_Demo;
            EseguiIstr[0x57] = MyCpu.MyGestIstr.WaitInputDemo;
            EseguiIstr[110] = IstrNull;
            EseguiIstr[0x79] = IstrNull;
            EseguiIstr[0x7a] = IstrNull;
            EseguiIstr[0x8b] = MyCpu.MyGestGcode.IsoG100GoBlock;
            EseguiIstr[140] = MyCpu.MyGestGcode.IsoG100Demo;
            EseguiIstr[0x8d] = IstrNull;
            EseguiIstr[0xB8] = MyCpu.MyGestGcode.IsoG69_Demo;
            EseguiIstr[0x3B] = MyCpu.GgoBlock.IstrNlinea;
            EseguiIstr[0xC0] = SelectPauseMode_demo;
            EseguiIstr[210] = ResumeT_Demo;
            EseguiIstr[219] = IstrNull;
            EseguiIstr[0xA1] = this.MyCpu.MyGestGcode.IsoG89_sim;
            MyCpu.SetMoveToGoBlock();
            TypeRun = TYPE_RUN_GOBLOCK;
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateGoBlock();
        }
        //----------------------
        internal void SetDelegateRetrace()
        {
            // This overlay keeps SimulaIso false and leaves the real line-number, plane, RTCP and
            // pause-mode handlers in place. It sets TypeRun to TYPE_RUN_GORETRACE, the same value
            // SetDelegateGoRetrace uses, so handlers that check TypeRun treat the two modes alike.
            EseguiIstr[0xE0] = MyCpu.MyGestGcode.IsoG107Demo;
			EseguiIstr[0x2f] = AssignStackDemo;
			EseguiIstr[0x43] = SdoDemo;
			EseguiIstr[0x44] = SdoDemo;
			EseguiIstr[0x45] = FuncMDemo;
			EseguiIstr[0x47] = MyCpu.MyGestGcode.IsoG4Demo;
			EseguiIstr[0x4e] = IstrNull;
			EseguiIstr[0x4F] = IstrNull;
			EseguiIstr[80] = IstrNull;
			EseguiIstr[0x51] = IstrNull;
			EseguiIstr[0x52] = MyCpu.MyGestGcode.IsoG90_Demo;
			EseguiIstr[0x53] = MyCpu.MyGestGcode.IsoG91_Demo;
			EseguiIstr[0x57] = MyCpu.MyGestIstr.WaitInputDemo;
			EseguiIstr[110] = IstrNull;
			EseguiIstr[0x79] = IstrNull;
			EseguiIstr[0x7a] = IstrNull;
			EseguiIstr[0x8b] = MyCpu.MyGestGcode.IsoG100Demo;
			EseguiIstr[140] = MyCpu.MyGestGcode.IsoG100Demo;
			EseguiIstr[0x8d] = IstrNull;
			EseguiIstr[210] = ResumeT_Demo;
			EseguiIstr[219] = IstrNull;
			MyCpu.SimulaIso = false;
            MyCpu.SetMoveToRetrace();
            TypeRun =TYPE_RUN_GORETRACE;
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateRetrace();
        }
        //-----------------
        public void SetDelegateToComp()
		{
			// This restores the real G41/G42 handlers and clears UseCompSimul, then lets an
			// extension do the same for its slots.
			EseguiIstr[0x83] = new Istr(this.MyCpu.MyGestGcode.IsoG41);
			EseguiIstr[0x84] = new Istr(this.MyCpu.MyGestGcode.IsoG42);
			this.UseCompSimul = false;
            if (MyMaster.MyExtension != null) MyMaster.MyExtension.SetDelegateToComp();
        }
        //-------------
        private void MovePosiz()
        {
            // Starts each positioner that SetQuotaPos has armed: the pending TempFineMov becomes
            // FineMov and both arming fields are cleared. Only TYPE_RUN_NORMAL calls SetPos; in
            // other modes FineMov is set back to 0, so no pending state carries over. A positive
            // SetPos result, or any exception, becomes ERROR_NO_AXIS.
            try
            {
                for (int t = 0; t < MyCpu.MyPosiz.Count; t++)
                {
                    if (MyCpu.MyPosiz[t].Move)
                    {
                        MyCpu.MyPosiz[t].FineMov = MyCpu.MyPosiz[t].TempFineMov;
                        MyCpu.MyPosiz[t].TempFineMov = 0;
                        MyCpu.MyPosiz[t].Move = false;
                        if (this.TypeRun == TYPE_RUN_NORMAL)
                        {
                            if (MyCpu.MyFuncPosiz.SetPos(t, MyCpu.MyPosiz[t].Quota, MyCpu.MyPosiz[t].Absolute) > 0) MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                        }
                        else MyCpu.MyPosiz[t].FineMov = 0;
                    }
                }
            }
            catch
            {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
            }
        }
        private void StopPosiz()
        {
            try
            {
                // The positioner index is fetched before any check, so the operand is read even
                // when no stop is sent. A stop is sent only in normal runs and only when
                // positioners are configured.
                int t = MyCpu.FetchByte;
                if (MyCpu.MyFixed.NumberPosiz <= 0) return;
                if (this.TypeRun == VcpuCore.TYPE_RUN_NORMAL)
                {
                    if (MyCpu.MyFuncPosiz.StopMov(t) > 0) MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                }
            }
            catch
            {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
            }
        }
        /// <summary>
        /// The operands are a positioner index byte, a move-type byte and a target popped from the
        /// stack. Type 2 starts homing. Type 3 enables the positioner for a value above 0 and
        /// disables it otherwise. Any other type stores the target, scaled by ResQuote and rounded,
        /// and arms the positioner for the next MovePosiz; with ResQuote 1000, 12.3456 becomes
        /// 12346.
        /// </summary>
        private void SetQuotaPos()
        {
            int Qposiz = MyCpu.FetchByte;
            int TipoMove = MyCpu.FetchByte;
            double Count=MyCpu.MyCpuCore.MyStack.Pop();
            try
            {
                // An index that MyPosiz cannot address throws, and the catch below turns that into
                // ERROR_NO_AXIS.
                if (MyCpu.MyFixed.NumberPosiz <= 0 || Qposiz > MyCpu.MyFixed.NumberPosiz)
                {
                    MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                    return;
                }
                if (TipoMove == 2)
                {
                    MyCpu.MyFuncPosiz.StartHoming(Qposiz);
                    return;
                }
                if (TipoMove == 3)
                {
                    if (Count>0.0) MyCpu.MyFuncPosiz.EnableDisable(Qposiz, true);
                    else MyCpu.MyFuncPosiz.EnableDisable(Qposiz, false);
                    return;
                }
                MyCpu.MyPosiz[Qposiz].Quota = Convert.ToInt32(Count * MyCpu.ResQuote);
                MyCpu.MyPosiz[Qposiz].Move = true;
                // The target is absolute unless a UseRel opcode just before set UseCountRel. The
                // flag is consumed here, so it affects a single target only.
                MyCpu.MyPosiz[Qposiz].Absolute = !MyCpu.UseCountRel;
                MyCpu.MyPosiz[Qposiz].TempFineMov = TipoMove;
                MyCpu.UseCountRel = false;
            }
            catch
            {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
            }
        }
        /// <summary>
        /// This reads the index byte, pops the feed and then fetches one more byte. Unlike
        /// MovePosiz, it does not check TypeRun. The feed is scaled by ResFeed and rounded before
        /// SetVel; 2.5 with ResFeed 1000 gives 2500.
        /// </summary>
        private void SetFeedPos()
        {
            int p = MyCpu.FetchByte;
            double f = MyCpu.MyCpuCore.MyStack.Pop();
            int mtipo = MyCpu.FetchByte;
            try
            {
                if (MyCpu.MyFixed.NumberPosiz <= 0) return;
                int fg = Convert.ToInt32(f * MyCpu.ResFeed);
                MyCpu.MyFuncPosiz.SetVel(p, fg);
            }
            catch
            {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
            }
        }
		//-----------
		private void UseComp()
		{
			this.UseCompSimul = true;
		}
        /// <summary>
        /// True once a G41/G42 opcode has been met under a demo or time overlay, until the next
        /// overlay or SetDelegateToComp clears the flag.
        /// </summary>
        public bool IsCompActive
        {
            get
            {
                return this.UseCompSimul;
            }
        }
		//---------------------------------
		#region ACTION
        private void IstrNull()
        {
        }
        //----------------------------
        private void IsoG0()
        {
            MyCpu.CodeG = 0;
        }
        private void IsoG1()
        {
            MyCpu.CodeG = 1;
        }
        /// <summary>
        /// Chooses the arc direction. With InvertG2G3 and a working plane on axes 0 and 2, the arc
        /// becomes G3. Mirroring on X sets 3 outright rather than toggling, and mirroring on Y then
        /// toggles whatever was chosen. For example, G2 with both mirrors gives 3, then 2.
        /// </summary>
        private void IsoG2()
        {
            MyCpu.CodeG = 2;
            if (MyMaster.GetLoadConfig.InvertG2G3)
            {
                if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) MyCpu.CodeG = 3;
            }
			if( MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX ) MyCpu.CodeG = 3 ;
			if( MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY ) {
				if( MyCpu.CodeG == 3 ) MyCpu.CodeG = 2 ;
				else MyCpu.CodeG = 3 ;
				}
        }
        /// <summary>
        /// This is the exact counterpart of IsoG2 with 2 and 3 swapped: X mirroring forces 2, and Y
        /// mirroring toggles the result.
        /// </summary>
        private void IsoG3()
        {
            MyCpu.CodeG = 3;
            if (MyMaster.GetLoadConfig.InvertG2G3)
            {
                if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) MyCpu.CodeG = 2;
            }
			if( MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX ) MyCpu.CodeG = 2 ;
			if( MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY ) {
				if( MyCpu.CodeG == 2 ) MyCpu.CodeG = 3 ;
				else MyCpu.CodeG = 2 ;
				}
        }
        /// <summary>
        /// Snapshots the current target, arc parameters and feed into a new Axisc and appends it to
        /// BufferMov with the executing line number. The counter array is cloned, so later
        /// SetCounter calls do not change the queued move. RealVel starts equal to Vel.
        /// </summary>
        private void MoveAxis()
        {
            Axisc MyMov = new Axisc();
            MyMov.AxisCounter = (double[])MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter.Clone();
            MyMov.m_CodeG = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG;
            MyMov.m_Count_I = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I;
            MyMov.m_Count_J = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J;
            MyMov.m_Count_R = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R;
            MyMov.LongWay = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.LongWay;
            MyMov.Vel = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.Vel;
            MyMov.RealVel = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.Vel;
            MyMov.IsScarto = false;
            MyMov.Nlinea = MyCpu.NlineaEsec;
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Add(MyMov);
            //--------------
            if (MyCpu.MyInterruptMcode.MyM50003.ProgramCounter != -1) return;
            if (MyCpu.MyInterruptMcode.MyM50004.ProgramCounter != -1) return;
            if (MyCpu.MyInterruptMcode.MyM50003.IsEnabled ||
                 MyCpu.MyInterruptMcode.MyM50004.IsEnabled)
                MyCpu.GoM50003_4 = true;
        }
		private void MoveAxis_1()
		{
			Axisc MyMov=new Axisc();
			MyMov.AxisCounter=(double[])MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter.Clone() ;
			if(MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG>1){
				// settando a 0 la variabile garantisce che la G2 G3 sia tratta come un segmento.
				if(!MyCpu.MyGestGcode.InsertI && !MyCpu.MyGestGcode.InsertR){
					MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R=Double.MaxValue;
					MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I=0 ;
					// StandardIJ is turned off only for the duration of the SetCountI call, and
					// the global setting is restored right after.
					Boolean tmpStandardIJ=MyMaster.GetLoadConfig.StandardIJ ;
					MyMaster.GetLoadConfig.StandardIJ=false;
					MyCpu.MyGestGcode.SetCountI(0);
					MyMaster.GetLoadConfig.StandardIJ=tmpStandardIJ ;
				}
				if( ! MyCpu.MyGestGcode.InsertJ && !MyCpu.MyGestGcode.InsertR){
					MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R=Double.MaxValue;
					MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J=0 ;
					Boolean tmpStandardIJ=MyMaster.GetLoadConfig.StandardIJ ;
					MyMaster.GetLoadConfig.StandardIJ=false;
					MyCpu.MyGestGcode.SetCountJ(0);
					MyMaster.GetLoadConfig.StandardIJ=tmpStandardIJ ;
				}
				// Clearing the flags here makes the next arc block start with none of I, J and R
				// marked as given.
				MyCpu.MyGestGcode.InsertI=false;
				MyCpu.MyGestGcode.InsertJ=false;
				MyCpu.MyGestGcode.InsertR=false;
			}
			
			MyMov.m_CodeG=MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG ;
			MyMov.m_Count_I=MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I ;
			MyMov.m_Count_J=MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J ;
			MyMov.m_Count_R=MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R ;

			MyMov.LongWay			=	MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.LongWay;
			MyMov.Vel				=	MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.Vel ;
			MyMov.RealVel			=	MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.Vel ;
			MyMov.IsScarto			= 	false;
			MyMov.Nlinea			=	MyCpu.NlineaEsec;
			
			MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Add(MyMov);

            //--------------
            if (MyCpu.MyInterruptMcode.MyM50003.ProgramCounter != -1) return;
            if (MyCpu.MyInterruptMcode.MyM50004.ProgramCounter != -1) return;
            if (MyCpu.MyInterruptMcode.MyM50003.IsEnabled ||
                 MyCpu.MyInterruptMcode.MyM50004.IsEnabled)
                MyCpu.GoM50003_4 = true;
        }
        private void SetSpeed()
		{
			this.MyCpu.MyGestGcode.SetSpeed(this.MyStack.Pop());
		}
		private void SetFeed()
		{
			this.MyCpu.MyGestGcode.SetFeed(this.MyStack.Pop());
		}
		private void EndProgram_istr()
		{
			EndProgram(false);
		}
		/// <summary>
		/// Handles both the END opcode (ForceStop false) and forced stops. A forced stop during
		/// time calculation ends that calculation, resetting positions first under real simulation.
		/// Pending moves with the new compensation still set for a last move turn the end into
		/// ERROR_G41G42_END. Without ForceStop, a newly compiled block program is loaded and
		/// started instead of ending, and on CPU 0 the end M routine runs first.
		/// </summary>
		public void EndProgram(bool ForceStop)
		{
            if (MyCpu.CalcTime && ForceStop)
            {
                if (ModeRealSimulation) MyMaster.ResetQuote();
                MyCpu.CalcTime = false;
                ModeCalcTime = false;
                MyCpu.MyUsTimeCalc.End();
            }
            if (MyCpu.MyNewComp.SetLastMove && MyCpu.MyNewComp.MyAxisCount.Count > 0)
            {
                MyCpu.RunTimeError = Vcpu.ERROR_G41G42_END;
                return;
            }
            if (ForceStop == false)
			{
				// Spins until RunThreadBlock has finished, so the compile state read next is
				// final.
				if(MyCpu.RunThreadBlock.IsAlive) 
					while(MyCpu.RunThreadBlock.IsAlive){}
				// A finished compile (state 2) that produced no blocks counts as nothing to load.
				if(MyCpu.NblockCompiled==0 && MyCpu.StatoCompileBl==2)
					MyCpu.StatoCompileBl=-1;
				// Copies the new program's M-routine entry addresses into CPU 0, writes the
				// compiled bytes to the program area through the link and restarts at address 0.
				// State 2 then becomes -1, and any other positive state becomes 0.
				if(MyCpu.StatoCompileBl>0){
					MyCpu.VarCpu[0].AddrMStop = MyMaster.MyInterface.NewComp.AddrMstop;
					MyCpu.VarCpu[0].AddrMgoBlock = MyMaster.MyInterface.NewComp.AddrMgoBlock;
					MyCpu.VarCpu[0].AddrMerror = MyMaster.MyInterface.NewComp.AddrMerror;
					MyCpu.VarCpu[0].AddrMpause = MyMaster.MyInterface.NewComp.AddrMpause;
					MyCpu.VarCpu[0].AddrMgoPause = MyMaster.MyInterface.NewComp.AddrMgoPause;
					MyCpu.VarCpu[0].AddrMgoRetrace = MyMaster.MyInterface.NewComp.AddrMgoRetrace;
					MyCpu.VarCpu[0].AddrMgoStart = MyMaster.MyInterface.NewComp.AddrMstartProgram;
					MyCpu.VarCpu[0].AddrMgoEnd = MyMaster.MyInterface.NewComp.AddrMendProgram;
					MyCpu.VarCpu[0].AddrMInterruptTime = MyMaster.MyInterface.NewComp.AddrMTime;
                    MyCpu.VarCpu[0].AddrMInterruptDI = MyMaster.MyInterface.NewComp.AddrMInterruptDI;
                    MyCpu.VarCpu[0].AddrMInterruptDO = MyMaster.MyInterface.NewComp.AddrMInterruptDO;
					MyCpu.VarCpu[0].AddrM50003 = MyMaster.MyInterface.NewComp.AddrM50003;
					MyCpu.VarCpu[0].AddrM50004= MyMaster.MyInterface.NewComp.AddrM50004;

                    // CodeOut is a list, so it is copied into an array for WriteCharMemory; the
                    // list count is passed as the length.
                    Byte[] tmp = new Byte[MyMaster.MyInterface.NewComp.CodeOut.Count];
					MyMaster.MyInterface.NewComp.CodeOut.CopyTo(tmp, 0);
					MyMaster.GetLink.WriteCharMemory(MyMaster.GetFixedVar.AddrProg, MyMaster.MyInterface.NewComp.CodeOut.Count, tmp);	
					tmp=null;
					MyCpu.VarCpu[0].ProgramCounter=0;

					if(MyCpu.StatoCompileBl==2) MyCpu.StatoCompileBl=-1;
					else MyCpu.StatoCompileBl=0;					
					return;
				}				
			}
            else
            {
	
                // eseguito solo dalla simulazionse
                if (MyCpu.ActualCpu == 1)
				{
					// A forced stop on CPU 1 marks the program ended with code 5 instead of 1 and
					// returns before the generic end below.
					MyCpu.ModeStep=0;
					MyCpu.BreakAt=-1;
					MyCpu.VarCpu[MyCpu.ActualCpu].EndProgram=5;
                    MyCpu.VarCpu[MyCpu.ActualCpu].StopProg = 0;
                    MyCpu.StatoCompileBl = -1;
					return ;
				}
			}
            if (!ForceStop)
			{
                // The end M routine runs only once, because RunEndM blocks re-entry. The program
                // counter is stepped back by one, so that when the routine returns, this END
                // opcode is executed again and reaches the final state.
                if (MyCpu.ActualCpu == 0 && MyCpu.VarCpu[0].AddrMgoEnd != -1 && !MyCpu.RunEndM)
                {
                    MyCpu.RunEndM = true;
                    MyCpu.VarCpu[0].ProgramCounter--;
                    MyCpu.MyGestIstr.IstrGosub(MyCpu.VarCpu[0].AddrMgoEnd);
                    return;
                }
            }
            // In the final state, step mode and the breakpoint are cleared, EndProgram is 1,
            // StopProg is 0 and the compile state returns to -1.
            MyCpu.ModeStep = 0;
            MyCpu.BreakAt = -1;
            MyCpu.VarCpu[MyCpu.ActualCpu].EndProgram = 1;
            MyCpu.VarCpu[MyCpu.ActualCpu].StopProg = 0;
            MyCpu.StatoCompileBl = -1;
        }
		//-----STACK
		private void AddStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			MyStack.Push(V1 + V2);
		}
		private void SubStack()
		{
			// Binary operators pop the right operand first. For 7 - 2 the stack holds 7, then 2:
			// V2 is 2, V1 is 7, and 5 is pushed.
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			MyStack.Push(V1 - V2);
		}
		private void MulStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			MyStack.Push(V1 * V2);
		}
		private void DivStack()
		{
			// Division by zero flags ERROR_DIV_BY_ZERO but still pushes the infinite result. 0/0
			// gives NaN, which IsInfinity does not match, so no error code is set for it.
			double V2 = MyStack.Pop();

			double V1 = MyStack.Pop();
			double tr = V1 / V2;
			if (double.IsInfinity(tr))
			{
				MyCpu.RunTimeError = Vcpu.ERROR_DIV_BY_ZERO;
			}
			MyStack.Push(tr);
		}
		private void XorStack()
		{
			double data;
			// Both operands are truncated toward zero to int before the xor; 6.9 and 3.2 become 6
			// ^ 3, which is 5.
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			V2 = V2 ^ V1;
			data = V2;
			MyStack.Push(data);
		}
        //-----------
        private void PushTimer()
        {
            // The timer number is the next instruction byte, not a stack value.
            double Val = MyCpu.MyGestIstr.GetNtimerIsoNs(MyCpu.FetchByte);
            this.MyStack.Push(Val);
        }
        private void PushParTabUt()
        {
            // The parameter index of the selected tool table entry is an inline byte.
            int tpar = MyCpu.FetchByte;
            double Val = MyCpu.GetParTab(tpar);
            this.MyStack.Push(Val);
        }
        private void PushParTabHd()
        {
            int tpar = MyCpu.FetchByte;
            double Val = MyCpu.GetParHd(tpar);
            this.MyStack.Push(Val);
        }
        
        /// <summary>
        /// An inline selector byte chooses a piece of CPU state to push, and booleans become 1 or
        /// 0. Selector 11 gives the length correction only while AttivaCorrL is set, and 0
        /// otherwise. An unknown selector sets ERROR_N_VAR but still pushes 0, so the stack depth
        /// is the same for every selector.
        /// </summary>
        private void PushParGeneric()
        {
            double Val;
            byte tpar = MyCpu.FetchByte;
            Val = 0;
            switch (tpar)
            {
                case 0: // Velocita utensile
                    Val = MyCpu.ActSpeed;
                    break;
                case 1: // Punt Zero Pezzo :Asse 0
                    Val = MyCpu.PuntZeroPezzo[0];
                    break;
                case 2: // Punt Offset
                    Val = MyCpu.VarCpu[0].PuntOffset;
                    break;
                case 3:
                    if (MyCpu.AbilitaZeri) Val = 1.0;
                    break;
                case 4:
                    if (MyCpu.AbilitaOffset) Val = 1.0;
                    break;
                case 5:
                    Val=MyCpu.SelectHd;
                    break;
                case 6:
                    Val = MyCpu.SelectTab;
                    break;
                case 7:
                    Val = TypeRun;
                    break;
                case 8:// Feed
					// The feed is converted back to program units; 2500 with ResFeed 1000 gives
					// 2.5.
					Val=MyCpu.ActFeed;
					Val/=MyCpu.ResFeed;
                    break;
                case 9:// Assoluto/incrementale
					
					if(MyCpu.VarCpu[0].Assoluto) Val=0;
					else Val=1;
                    break;
				// Maps the working-plane axis pair to a code: (0,1) gives 0, (0,2) gives 1, (1,2)
				// gives 2, and any other pair leaves -1.
				case 10:// Configurazione piano di lavoro	
					Val=-1;	// nessun piano specificato
					if ( MyCpu.VarCpu [ 0 ].PianoLav [ 0 ] == 0 && MyCpu.VarCpu [ 0 ].PianoLav [ 1 ] == 1 ) Val=0;
					if ( MyCpu.VarCpu [ 0 ].PianoLav [ 0 ] == 0 && MyCpu.VarCpu [ 0 ].PianoLav [ 1 ] == 2 ) Val=1;
					if ( MyCpu.VarCpu [ 0 ].PianoLav [ 0 ] == 1 && MyCpu.VarCpu [ 0 ].PianoLav [ 1 ] == 2 ) Val=2;
					break;
				case 11: // attiva L compensazione utensili
					if ( !MyCpu.AttivaCorrL )	
						Val = 0;
					else
						Val = MyCpu.CorrezzioneLunghezza;
					break;
				case 12: // correttore_lungh[0..8] che asse controlla
					Val = MyCpu.VarCpu[0].CorrettoreLungh.QualeAsse;
					break;
                case 13: // ritorna il tasto premuto dalla libreria
                    Val = MyMaster.LastButtonLibMessage;
                    break;
                case 14: // Primo cambio utensile?
                    if (MyCpu.IsM6Tn) Val = 1;
                    else Val = 0;
                    break;
                case 15: // Assse jog selezionato
                    Val = MyMaster.MyInterface.JogAxis.SelectAxisForJog;
                    break;
                case 16: // Legge lo stato dell'asse
                    Val = MyCpu.MyCommand.ReadStatusSpeedAxis(-1);
                    break;
                default:
                    MyCpu.RunTimeError = Vcpu.ERROR_N_VAR;
                    break;
            }
            MyStack.Push(Val);
        }

        //-------
        private void PushZeroPezzo()
        {
            double Val;
            byte tpar = MyCpu.FetchByte;
            // The axis byte chooses both the work-zero set, through PuntZeroPezzo[axis], and the
            // axis column in it. The value is always read from CPU 0's tables.
            Val = MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[tpar]].Count[tpar];
            MyStack.Push(Val);
        }
        private void PushOffsetPezzo()
        {
            double Val;
            byte tpar = MyCpu.FetchByte;
            // The offset set is chosen by CPU 0's PuntOffset, not by ActualProcess as in
            // Normalize.
            Val = MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[tpar];
            MyStack.Push(Val);
        }
		private void MaggioreStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			if (V1 > V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void MinoreStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			if (V1 < V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void MaggioreUgualeStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			if (V1 >= V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void MinoreUgualeStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			if (V1 <= V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void DiversoStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			// Equality is exact on doubles, so results of arithmetic such as 0.1 + 0.2 and the
			// constant 0.3 compare as different.
			if (V1 != V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void UgualeStack()
		{
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			if (V1 == V2) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void OrStack()
		{
			// The logical operators truncate to int first, so 0.5 counts as false: 0.5 OR 0 pushes
			// FALSO.
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			if (V1 != 0 || V2 != 0) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void AndStack()
		{
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			if (V1 != 0 && V2 != 0) MyStack.Push(VERO);
			else MyStack.Push(FALSO);
		}
		private void OrBitStack()
		{
			double data;
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			V2 = V2 | V1;
			data = V2;
			MyStack.Push(data);
		}
		private void AndBitStack()
		{
			double data;
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			V2 = V2 & V1;
			data = V2;
			MyStack.Push(data);
		}
		private void NegStack()
		{
			double data;
			// This is a logical not: any non-zero int gives 0 and zero gives 1. Values strictly
			// between -1 and 1 truncate to 0 and therefore give 1.
			int V1 = (int)MyStack.Pop();
			if (V1 != 0) V1 = 0;
			else V1 = 1;
			data = V1;
			MyStack.Push(data);
		}
        private void NegSegnoStack()
        {
            double V1 = MyStack.Pop();
            MyStack.Push(-V1);
        }
		private void NegBitStack()
		{
			double data;
			int V1 = (int)MyStack.Pop();
			// The bitwise complement is taken of the truncated int; 5 becomes -6 in two's
			// complement.
			V1 = ~V1;
			data = V1;
			MyStack.Push(data);
		}
		private void Potenza()
		{
			double data;
			double V2 = MyStack.Pop();
			double V1 = MyStack.Pop();
			// The deeper stack value is the base: with 2 and then 3 on the stack, Pow(2, 3) = 8 is
			// pushed.
			data = System.Math.Pow(V1, V2);
			MyStack.Push(data);
		}
		private void ShiftDxStack()
		{
			double data;
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			// The shift uses the truncated operands, and C# uses only the low five bits of an int
			// shift count: 20 >> 2 gives 5, and a count of 33 acts as 1.
			V1 = V1 >> V2;
			data = V1;
			MyStack.Push(data);
		}
		private void ShiftSxStack()
		{
			double data;
			int V2 = (int)MyStack.Pop();
			int V1 = (int)MyStack.Pop();
			V1 = V1 << V2;
			data = V1;
			MyStack.Push(data);
		}
		/// <summary>
		/// Queries positioner N_posiz with the query type given in Tipo. Outside normal runs it
		/// pushes 0 without touching hardware. Positions for types 1 and 2 are integers scaled back
		/// by ResQuote, so 12346 with ResQuote 1000 gives 12.346. An unknown type sets ERROR_N_VAR
		/// and pushes 0. An exception sets ERROR_NO_AXIS and pushes nothing.
		/// </summary>
		private void ParPosiz()
		{
			int N_posiz = MyCpu.FetchByte;
			int Tipo = MyCpu.FetchByte;
			double Dtipo = 0;
			try
			{
                if (this.TypeRun != VcpuCore.TYPE_RUN_NORMAL)
				{
					this.MyStack.Push(Dtipo);
					return;
				}
				int tr;
				switch (Tipo)
				{
					case 0: // E' in movimento
						if (MyCpu.MyFuncPosiz.IsMove(N_posiz)) Dtipo = 1;
						break;
					case 1: // Ritorna la quota teroica dell'asse
						tr=MyCpu.MyFuncPosiz.ReadPosT(N_posiz);
						Dtipo=tr;
						Dtipo=Dtipo/MyCpu.ResQuote;
						break;
					case 2: // Ritorna la quota reale di un asse
						tr=MyCpu.MyFuncPosiz.ReadPosR(N_posiz);
						Dtipo=tr;
						Dtipo=Dtipo/MyCpu.ResQuote;
						break;
					case 3: // E' abilitato
						if(MyCpu.MyFuncPosiz.IsEnable(N_posiz))Dtipo=1;						
						break;
					case 4: // E' in Homing
						if(MyCpu.MyFuncPosiz.IsHoming(N_posiz))Dtipo=1;	
						break;
					case 5: // E' in Allarme
						if(MyCpu.MyFuncPosiz.IsAllarm(N_posiz))Dtipo=1;		
						break;
					default:
						MyCpu.RunTimeError = Vcpu.ERROR_N_VAR;
						break;
				}
				this.MyStack.Push(Dtipo);
			}
			catch
			{
				MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
			}
		}
		//----------
		private void PushVariabile()
		{
			// The variable index is an unsigned inline operand read with FetchUint.
			int V = MyCpu.FetchUint;			
			MyStack.Push(MyCpu.MyGestIstr.GetVarIsoNs(V));
		}
		private void PushArray()
		{
			int V = MyCpu.FetchUint;            
            MyStack.Push(MyCpu.MyGestIstr.GetArrayIsoNs(V));
		}
		private void PushConst()
		{
			// The constant is stored inline as a double in the instruction stream.
			MyStack.Push(MyCpu.FetchDouble);
		}
		private void SetCountX()
		{
			// SetCountX to SetCountW pass axis indices 0 to 8 in the order X, Y, Z, A, B, C, U, V,
			// W, with the coordinate taken from the stack.
			MyCpu.MyGestGcode.SetCounter(0, MyStack.Pop());
		}
		private void SetCountD()
		{
			// Consente di far variare il valore di D
            double dia = MyStack.Pop();
            // The tool radius is half the popped diameter. The diameter is then scaled by 1000 and
            // truncated for the link: 10.0005 gives radius 5.00025 and writes 10000. In simulation
            // the preview receives the scaled diameter.
            MyCpu.VarCpu[0].CompensaUt.RaggioUt = dia / 2;
            dia *= 1000;
			int dd=(int)dia;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.DiametroUtensile, dd);
			if(MyCpu.SimulaIso) MyMaster.MySimula.MyPiano.SetDiaUt=dia;
		}
		/// <summary>
		/// Undoes the innermost entry of MyImport, the stack of open imports. It removes the code
		/// and variable declarations appended since that import began, returns the program counter
		/// to the saved point and signals the interface outside simulation. Imports therefore close
		/// in reverse order. With none open, it sets ERROR_END_IMPORT.
		/// </summary>
		private void EndImport()
		{
			if(MyImport.Count==0){
				MyCpu.RunTimeError=Vcpu.ERROR_END_IMPORT;
				return ;
				}
			int numIstr=MyMaster.MyInterface.NewComp.CodeOut.Count-MyImport[MyImport.Count-1].AddrStart;
			int t;
			// Removing at a fixed index on each pass drops the list tail one element at a time,
			// from AddrStart to the end.
			for(t=0;t<numIstr;t++) MyMaster.MyInterface.NewComp.CodeOut.RemoveAt(MyImport[MyImport.Count-1].AddrStart);
			int numVar=MyMaster.MyInterface.NewComp.VarDeclare.Count-MyImport[MyImport.Count-1].AddrVar;
			for(t=0;t<numVar;t++) MyMaster.MyInterface.NewComp.VarDeclare.RemoveAt(MyImport[MyImport.Count-1].AddrVar);
			// The saved counter was taken after the import opcode and its file name were read, so
			// execution continues with the next instruction.
			MyCpu.VarCpu[0].ProgramCounter=MyImport[MyImport.Count-1].ProgramCounter;
			if(!MyCpu.SimulaIso)
				MyMaster.MyInterface.GoEventEndImport("",MyImport[MyImport.Count-1].FileImport);
			MyImport.RemoveAt(MyImport.Count-1);
		}
		/// <summary>
		/// Reads a zero-terminated file name from the instruction stream, expands $APPPATH and
		/// requires the file to exist. The text comes from the file itself or from MyImportDll. It
		/// is compiled and appended at the current end of CodeOut, with its variables added to the
		/// shared declaration list. On success, an ImportF return record is pushed, execution jumps
		/// to the appended code and the whole buffer is reloaded.
		/// </summary>
		private void ImportFile()
		{
			string FileImport = "";
			char tmp;
			while (true)
			{
				// Each byte becomes one char, and the terminating 0 is read but not added to the
				// name.
				tmp = (char)MyCpu.FetchByte;
				if (tmp == 0) break;
				FileImport += tmp.ToString();
			}
			FileImport=FileImport.Replace("$APPPATH",MyMaster.GetLoadConfig.GetPathIsoNs);
			if(!File.Exists(FileImport)){
				MyCpu.RunTimeError=Vcpu.ERROR_FILE_VAR_NOT_FOUND;
				return ;
				}
			// Start and StartVar mark where the imported code and variables begin; EndImport later
			// truncates back to these points.
			int Start=MyMaster.MyInterface.NewComp.CodeOut.Count;
			int StartVar=MyMaster.MyInterface.NewComp.VarDeclare.Count;
			string CodeIso="";
			if(MyMaster.MyImportDll==null) CodeIso=File.ReadAllText(FileImport);
			else{
				if(!MyMaster.MyImportDll.ImportFile(FileImport,out CodeIso)){
					MyCpu.RunTimeError=Vcpu.ERROR_PARSE;
					return ;
					}
				// When the first character is '0', the handler returns without compiling and
				// without pushing an import record.
				if(CodeIso[0]=='0') return;	// Import simulato
				}
			MyMaster.MyInterface.NewComp.CompileFromImport(CodeIso,Start,MyMaster.MyInterface.NewComp.VarDeclare);
			Compiler.CodeIsoNs.Error[] Err=MyMaster.MyInterface.NewComp.GetError();
        
			if(Err!=null){
				// On a compile error, the first error's line minus one becomes the executing line
				// before ERROR_PARSE is raised.
				MyCpu.NlineaEsec=Err[0].Nlinea-1;
				MyCpu.RunTimeError=Vcpu.ERROR_PARSE;
				return ;
				}
			if(!MyCpu.SimulaIso) MyMaster.MyInterface.GoEventStartImport(CodeIso,FileImport);
			ImportF MyI=new ImportF(Start,StartVar,MyCpu.VarCpu[0].ProgramCounter,FileImport);
			MyImport.Add(MyI);
			MyCpu.VarCpu[0].ProgramCounter=Start;
			// The whole CodeOut is reloaded from address 0, so the appended code is in program
			// memory when execution continues at Start.
			MyMaster.LoadCode(MyMaster.MyInterface.NewComp.CodeOut,0);
		}
		private void SetCountY()
		{
			MyCpu.MyGestGcode.SetCounter(1, MyStack.Pop());
		}
		private void SetCountZ()
		{
			MyCpu.MyGestGcode.SetCounter(2, MyStack.Pop());
		}
		private void SetCountA()
		{
			MyCpu.MyGestGcode.SetCounter(3, MyStack.Pop());
		}
		private void SetCountB()
		{
			MyCpu.MyGestGcode.SetCounter(4, MyStack.Pop());
		}
		private void SetCountC()
		{
			MyCpu.MyGestGcode.SetCounter(5, MyStack.Pop());
		}
		private void SetCountU()
		{
			MyCpu.MyGestGcode.SetCounter(6, MyStack.Pop());
		}
		private void SetCountV()
		{
			MyCpu.MyGestGcode.SetCounter(7, MyStack.Pop());
		}
		private void SetCountW()
		{
			MyCpu.MyGestGcode.SetCounter(8, MyStack.Pop());
		}
		private void SetCountI()
		{
			MyCpu.MyGestGcode.SetCountI(MyStack.Pop());
		}
		private void SetCountJ()
		{
			MyCpu.MyGestGcode.SetCountJ(MyStack.Pop());
		}
		private void SetCountK()
		{
			MyCpu.MyGestGcode.SetCountK(MyStack.Pop());
		}
		private void SetCountR()
		{
			MyCpu.MyGestGcode.SetCountR(MyStack.Pop());
		}
		/// <summary>
		/// Selects one work-zero set for all axes at once. Valid indices are 0 to 255; anything
		/// else sets ERROR_NO_VECTOR_ZERI and keeps the current selection.
		/// </summary>
		private void SelectPointerZero()
		{
			int t;
			int n_punt = (int)MyStack.Pop();
			if (n_punt < 0 || n_punt >= 256)
			{
				MyCpu.RunTimeError = Vcpu.ERROR_NO_VECTOR_ZERI;
				return;
			}
			for (t = 0; t < MyCpu.PuntZeroPezzo.Length; t++)
				MyCpu.PuntZeroPezzo[t] = n_punt;
		}

        private void UseRel()
        {
            MyCpu.UseCountRel = true;
        }
        /// <summary>
        /// Clamps the mode to 0..2 instead of raising an error, so -1 becomes 0 and 7 becomes 2.
        /// </summary>
        private void SelectStopMode()
        {
            int n_punt = (int)MyStack.Pop();
            if (n_punt < 0) n_punt = 0;
            if (n_punt > 2) n_punt = 2;
            MyCpu.StopMode = n_punt;
        }
        /// <summary>
        /// Clamps the mode to 0..4; only mode 4 passes 1 to SetPauseI.
        /// </summary>
        private void SelectPauseMode()
        {
            int n_punt = (int)MyStack.Pop();
            if (n_punt < 0) n_punt = 0;
            if (n_punt > 4) n_punt = 4;
            MyCpu.PauseMode = n_punt;
            if (n_punt == 4) MyCpu.MyCommand.SetPauseI(1);
            else MyCpu.MyCommand.SetPauseI(0);
        }
        /// <summary>
        /// An argument of 0 or below saves the current ProfLhk and forces it to 1, and a positive
        /// argument restores the saved value. Two disables in a row save 1 the second time, so a
        /// later restore gives 1.
        /// </summary>
        private void SelectFilterMode()
        {
            int n_punt = (int)MyStack.Pop();
            if (n_punt <= 0)
            {
                SaveFIlterMode = MyCpu.VarCpu[0].ProfLhk;
                MyCpu.VarCpu[0].ProfLhk = 1;
            }else MyCpu.VarCpu[0].ProfLhk = SaveFIlterMode ;
        }
        private void SelectPauseMode_demo()
        {
            int n_punt = (int)MyStack.Pop();
        }
        /// <summary>
        /// Uses the same 0..255 range as SelectPointerZero, but stores a single offset pointer for
        /// ActualProcess.
        /// </summary>
        private void SelectPointerOffset()
		{
			int n_punt = (int)MyStack.Pop();
			if (n_punt < 0 || n_punt >= 256)
			{
				MyCpu.RunTimeError = Vcpu.ERROR_NO_VECTOR_OFFSET;
				return;
			}
			MyCpu.VarCpu[MyCpu.ActualProcess].PuntOffset = n_punt;
		}
		private void SinStack()
		{
			double data;
			double V1 = MyStack.Pop();
			// With UseDrg set, inputs are in degrees: sin of 30 converts 30 to π/6 and pushes 0.5.
			// CosStack and TanStack convert the same way.
			if (MyCpu.UseDrg)
			{
				V1 = V1 * Math.PI / 180;
			}
			data = System.Math.Sin(V1);
			MyStack.Push(data);
		}
		private void IntStack()
		{
			// IntStack rounds with Convert.ToInt32, which rounds halves to even (2.5 gives 2, 2.7
			// gives 3) and throws for values outside the int range. FixStack below truncates
			// instead (2.7 gives 2, -2.7 gives -2).
			int data = System.Convert.ToInt32( MyStack.Pop());
			MyStack.Push(data);
		}
		private void FixStack()
		{
			int p=(int)MyStack.Pop() ;
			MyStack.Push(p);
		}
		private void AbsStack()
		{
			double p=Math.Abs((double)MyStack.Pop());
			MyStack.Push(p);
		}
		
		private void SetDrg()
		{
			MyCpu.UseDrg = true;
		}
		private void SetRad()
		{
			MyCpu.UseDrg = false;
		}
		private void CosStack()
		{
			double data;
			double V1 = MyStack.Pop();
			if (MyCpu.UseDrg)
			{
				V1 = V1 * Math.PI / 180;
			}
			data = System.Math.Cos(V1);
			MyStack.Push(data);
		}
		private void LogStack()
		{
			double data;
			double V1 = MyStack.Pop();
			// This is the natural logarithm. An input of 0 gives -Infinity and a negative input
			// gives NaN; both are pushed without an error code, and SqrStack likewise pushes NaN
			// for negatives.
			data = System.Math.Log(V1);
			MyStack.Push(data);
		}
		private void ExpStack()
		{
			double data;
			double V1 = MyStack.Pop();
			data = System.Math.Exp(V1);
			MyStack.Push(data);
		}
		private void SqrStack()
		{
			double data;
			double V1 = MyStack.Pop();
			data = System.Math.Sqrt(V1);
			MyStack.Push(data);
		}
		private void TanStack()
		{
			double data;
			double V1 = MyStack.Pop();
			if (MyCpu.UseDrg)
			{
				V1 = V1 * Math.PI / 180;
			}
			data = System.Math.Tan(V1);
			MyStack.Push(data);
		}
		private void AtanStack()
		{
			double data;
			double V1 = MyStack.Pop();
			data = System.Math.Atan(V1);
			// The inverse functions convert their result rather than their input: atan(1) is π/4
			// and is pushed as 45 when UseDrg is set. AsinStack and AcosStack push NaN for inputs
			// outside -1..1.
			if (MyCpu.UseDrg)
			{
				data = data * 180 / Math.PI;
			}
			MyStack.Push(data);
		}
		private void AsinStack()
		{
			double data;
			double V1 = MyStack.Pop();
			data = System.Math.Asin(V1);
			if (MyCpu.UseDrg)
			{
				data = data * 180 / Math.PI;
			}
			MyStack.Push(data);
		}
		private void AcosStack()
		{
			double data;
			double V1 = MyStack.Pop();
			data = System.Math.Acos(V1);
			if (MyCpu.UseDrg)
			{
				data = data * 180 / Math.PI;
			}
			MyStack.Push(data);
		}
		/// <summary>
		/// The kind byte chooses the destination and the index width, and the value is popped after
		/// the index is fetched. For tool-table writes the value is popped even with no table
		/// selected, and the write is then skipped. An unknown kind byte fetches no index and pops
		/// nothing.
		/// </summary>
		private void AssignStack()
		{
			ushort NVar;
			switch (MyCpu.FetchByte)
			{
				case VAR_ARRAY:
					NVar = MyCpu.FetchUint;
					MyCpu.MyGestIstr.SetArryIsoNs(NVar, MyStack.Pop());
					break;
				case VAR_ISO: //Variabile
					NVar = MyCpu.FetchUint;
					MyCpu.MyGestIstr.SetVarIsoNs(NVar, MyStack.Pop());
					break;
				case VAR_FIXED:  // Var Fissa
					NVar = MyCpu.FetchUint;
					MyCpu.MyGestIO.SetVarFixed(NVar, MyStack.Pop());
					break;
				case VAR_DIG_OUTPUT: // Uscita digitale
					NVar = MyCpu.FetchByte;
					MyCpu.MyGestIO.SetResDigitalIO(NVar, MyStack.Pop());
					break;
				case VAR_ANALOG_OUTPUT: // Uscita analogica
					NVar = MyCpu.FetchByte;
					MyCpu.MyGestIO.WriteAnalogIO(NVar, MyStack.Pop());
					break;
                case VAR_SPINDLE: // Spindle
                    NVar = MyCpu.FetchByte;
                    MyCpu.MyCommand.WriteSpindle(MyStack.Pop());
                    break;
				case VAR_TIMER: // Timer
					NVar = MyCpu.FetchByte;
					MyCpu.MyGestIstr.SetTimer(NVar, MyStack.Pop());
					break;
				case VAR_PMAC: // Parametri
					NVar = MyCpu.FetchByte;
					MyCpu.MyGestIO.SetParMac(NVar, MyStack.Pop());
					break;
				case VAR_USER:// Variabili utente
					NVar = MyCpu.FetchByte;
					MyCpu.MyGestIO.SetVarUser(NVar, MyStack.Pop());
					break;
				case VAR_PREVIEW:// Preview
					NVar = MyCpu.FetchByte;
					double cp=MyStack.Pop();
					MyCpu.MyPreviewWritePar(NVar, cp);
					break;
				case VAR_TABUT:// Tabella utensili
					NVar = MyCpu.FetchByte;
					double tk = MyStack.Pop();
					if (MyCpu.SelectTab == -1) return;
					MyMaster.GetLoadConfig.WriteParTab(tk,MyCpu.SelectTab,NVar);
					break;
			}
		}
		/// <summary>
		/// Reads operands exactly like AssignStack. Any exception is swallowed without an error
		/// code. Preview writes happen only under TYPE_RUN_SIMULA with a preview callback present,
		/// so in go-block and retrace modes the value is popped and dropped.
		/// </summary>
		private void AssignStackDemo()
		{
			byte Tass = MyCpu.FetchByte;
			try
			{
				ushort NVar;
				switch (Tass)
				{
					case VAR_ARRAY:
						NVar = MyCpu.FetchUint;
						MyCpu.MyGestIstr.SetArryIsoNs(NVar, MyStack.Pop());
						break;
					case VAR_ISO: //Variabile
						NVar = MyCpu.FetchUint;
						MyCpu.MyGestIstr.SetVarIsoNs(NVar, MyStack.Pop());
						break;
					case VAR_FIXED:  // Var Fissa
						NVar = MyCpu.FetchUint;
						MyCpu.MyGestIO.SetVarFixed(NVar, MyStack.Pop());
						break;
					case VAR_DIG_OUTPUT: // Uscita digitale
						NVar = MyCpu.FetchByte;
						MyStack.Pop();
						break;
					case VAR_SPINDLE: // Spindle
					case VAR_ANALOG_OUTPUT: // Uscita analogica
						NVar = MyCpu.FetchByte;
						MyStack.Pop();
						break;
					case VAR_TIMER: // Timer
						NVar = MyCpu.FetchByte;
						MyCpu.MyGestIstr.SetTimer(NVar, MyStack.Pop());
						break;
					case VAR_PMAC: // Parametri
						NVar = MyCpu.FetchByte;
						MyCpu.MyGestIO.SetParMac(NVar, MyStack.Pop());
						break;
					case VAR_USER:
						NVar = MyCpu.FetchByte;
						MyStack.Pop();
						break;
					case VAR_PREVIEW:
						NVar = MyCpu.FetchByte;
						double ct=MyStack.Pop();
						if(TypeRun!=VcpuCore.TYPE_RUN_SIMULA || MyCpu.MyPreviewWritePar==null) return;
						MyCpu.MyPreviewWritePar(NVar, ct);
						break;
					case VAR_TABUT:// Tabella utensili
						NVar = MyCpu.FetchByte;
						double tk = MyStack.Pop();
						if (MyCpu.SelectTab == -1) return;
						MyMaster.GetLoadConfig.WriteParTab(tk,MyCpu.SelectTab, NVar);
						break;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// An axis byte of 100 or more asks for the raw reading: 102 reads axis 2 without
		/// Normalize. Below 100, the reading is converted to program coordinates by Normalize.
		/// </summary>
		private void PushQuotaTeorica()
		{
			double tr;
			byte Qasse;
			bool Absolute=false;
            Qasse = MyCpu.FetchByte;
			if(Qasse>=100){
				Absolute=true;
				Qasse-=100;
				}
			tr = MyCpu.MyGestIO.ReadQuotaTeor(Qasse);
			if(!Absolute) tr=Normalize(tr,Qasse);
			MyStack.Push(tr);
		}
		/// <summary>
		/// Converts a machine coordinate to program coordinates by subtracting, in order: the
		/// active work zero, the active offset, and the G43 length on its axis. An extension may
		/// then adjust the value, after which the head parameter and, with a table selected, the
		/// G45 tool length are subtracted; the G45 length is negated when Senso is set. Negative or
		/// out-of-range axes come back unchanged. Machine 150 with zero 100 and offset 10 gives 40.
		/// </summary>
		internal double Normalize(double Val,int Asse)
		{
			if(Asse<0) return Val ; // Asse spindle
			if( Asse >= MyMaster.GetLoadConfig.Nassi)return Val;
			if(MyCpu.AbilitaZeri && !MyCpu.SospendiZeriInterno)
				Val -= MyCpu.VarCpu[MyCpu.ActualProcess].AxisZeri[MyCpu.PuntZeroPezzo[Asse]].Count[Asse];
			if (MyCpu.AbilitaOffset && ! MyCpu.SospendiOffsetInterno)
				Val -= MyCpu.VarCpu[MyCpu.ActualProcess].AxisOffset[MyCpu.VarCpu[MyCpu.ActualProcess].PuntOffset].Count[Asse];
			if ( MyCpu.AttivaCorrG43 && Asse == MyCpu.VarCpu[0].CorrettoreLungh.QualeAsse )
				Val -= MyCpu.VarCpu[0].CorrettoreLungh.Lunghezza;
			if( MyMaster.MyExtension != null )Val=MyMaster.MyExtension.Normalize(Val,Asse);
			// Here the head correction is not gated by SospendiOffsetTestaInterno; that flag gates
			// only the G45 step below. PushCountAxis, by contrast, does gate the head correction
			// with it.
			if( MyCpu.SelectHd != -1)
				Val -=MyCpu.GetParHd(Asse);
			if (MyCpu.SelectTab != -1 && !MyCpu.SospendiOffsetTestaInterno )
			{
				if ( MyCpu.AttivaG45 && Asse == MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse ) {
					double t = MyCpu.GetParTab ( 1 ) ;
					if ( MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.Senso ) t = -t ;
					Val -= t ;
					}
			}
			return Val;
		}
		private void PushQuotaReale()
		{
			double Qr;
			byte Asse;
			bool Absolute=false;
			Asse=MyCpu.FetchByte;
			if(Asse>=100){
				Absolute=true;
				Asse-=100;
				}

            Qr = MyCpu.MyGestIO.ReadQuotaReal(Asse);
			if(!Absolute)Qr=Normalize(Qr,Asse);

			MyStack.Push(Qr);
		}
		private void PushVarUser()
		{
			MyStack.Push(MyCpu.MyGestIO.ReadVarUser(MyCpu.FetchByte));
		}
        private void PushSpindle()
        {
            byte v = MyCpu.FetchByte;
            // Pushes MyCommand._LastSpindleValue; the operand byte is still read.
            double t = MyCpu.MyCommand._LastSpindleValue;
            MyStack.Push(t);
        }

		private void IstrGoto()
		{
			MyCpu.MyGestIstr.IstrGoto(MyCpu.FetchInt32);
		}
		private void IstrGosub()
		{
			MyCpu.MyGestIstr.IstrGosub(MyCpu.FetchInt32);
		}
		private void IstrReturn()
		{
			MyCpu.MyGestIstr.IstrReturn();
		}
		/// <summary>
		/// The line-number operand is always fetched, but only CPU 0 passes it to MyGestIstr; on
		/// other CPUs the operand is skipped.
		/// </summary>
		public void IstrNlinea()
		{
			if(MyCpu.ActualCpu==0) MyCpu.MyGestIstr.IstrNlinea(MyCpu.FetchInt32);
			else{
				int N_block=MyCpu.FetchInt32;
				}
		}
		/// <summary>
		/// Records the line number directly, without the line handling that MyGestIstr.IstrNlinea
		/// performs.
		/// </summary>
		private void IstrNlineaGoBlock()
		{
			int N_block=MyCpu.FetchInt32;
            MyCpu.NlineaEsec = N_block;
		}
		private void PushInputDigitale()
		{
			MyStack.Push(MyCpu.MyGestIO.ReadDigitalInput(MyCpu.FetchByte));
		}
		private void PushUscitaDigitale()
		{
			MyStack.Push(MyCpu.MyGestIO.ReadDigitalOut(MyCpu.FetchByte));
		}
		private void PushPreviewParamater()
		{
			byte QParam=MyCpu.FetchByte;
			// With no preview reader registered, 0 is pushed so that expressions still evaluate.
			if(MyCpu.MyPreviewReadPar==null){
				MyStack.Push(0);
				return;
				}
			double data=MyCpu.MyPreviewReadPar(QParam);
			MyStack.Push(data);
		}
		/// <summary>
		/// Mirrors Normalize but starts from the programmed counter instead of a measured position.
		/// It applies the head correction only while SospendiOffsetTestaInterno is clear, has no
		/// G45 step, and calls the extension last.
		/// </summary>
		private void PushCountAxis()
		{
			double CountDisp;
			byte QAsse;
			QAsse = MyCpu.FetchByte;
			CountDisp = MyCpu.MyGestIstr.GetCounterAxis(QAsse);	
			
			if( MyCpu.AbilitaZeri && !MyCpu.SospendiZeriInterno) 
				CountDisp -= MyCpu.VarCpu[MyCpu.ActualProcess].AxisZeri[MyCpu.PuntZeroPezzo[QAsse]].Count[QAsse];
			if (MyCpu.AbilitaOffset && ! MyCpu.SospendiOffsetInterno)
				CountDisp -= MyCpu.VarCpu[MyCpu.ActualProcess].AxisOffset[MyCpu.VarCpu[MyCpu.ActualProcess].PuntOffset].Count[QAsse];
			if(MyCpu.AttivaCorrG43 && QAsse == MyCpu.VarCpu[0].CorrettoreLungh.QualeAsse) 
				CountDisp -= MyCpu.VarCpu[0].CorrettoreLungh.Lunghezza;
			if(MyCpu.SelectHd!=-1 && !MyCpu.SospendiOffsetTestaInterno)CountDisp -= MyCpu.GetParHd(QAsse);
			if( MyMaster.MyExtension != null )CountDisp=MyMaster.MyExtension.PushCountAxis(CountDisp,QAsse);
			MyStack.Push(CountDisp);
		}
		private void PushLimitePositivo()
		{
			double tLimite;
			int NAsse= MyCpu.FetchByte;
			if(!GetLim(NAsse,out tLimite,"LIMITE_P_"))return ;
			MyStack.Push(tLimite);
		}
		/// <summary>
		/// Axis numbers above 8 address positioners, with 9 meaning positioner 0; the result is the
		/// limit minus the positioner offset, scaled by ResQuote. Axes 0 to Nassi-1 read the
		/// machine parameter named by the prefix plus the axis name, scale it by ResQuote and
		/// convert it with Normalize. Out of range, ERROR_NO_AXIS is set, false is returned and the
		/// caller pushes nothing.
		/// </summary>
		private bool GetLim(int QualeAsse,out double Val,string NamePar)
		{
			Val=0;
			if(QualeAsse>8){// Limiti posiz
				QualeAsse-=9;
                if (QualeAsse >= MyCpu.MyPosiz.Count)
                {
					MyCpu.RunTimeError =Vcpu.ERROR_NO_AXIS;
					return false;
					}
				// For positioners, the prefix string also chooses between the positive and
				// negative limit. For example, index 10 with LimiteP 50000, Offset 2000 and
				// ResQuote 1000 gives 48.
				if(NamePar=="LIMITE_P_")
                {
					int tr=MyCpu.MyPosiz[QualeAsse].LimiteP;
					tr-=MyCpu.MyPosiz[QualeAsse].Offset;
					Val=tr;Val=Val/MyCpu.ResQuote;
				}else{
					int tr=MyCpu.MyPosiz[QualeAsse].LimiteN;
					tr-=MyCpu.MyPosiz[QualeAsse].Offset;
					Val=tr;Val=Val/MyCpu.ResQuote;
				}
				return true;
			}
			string[] NomiAssi;
			if(QualeAsse<0 || QualeAsse>= MyMaster.GetLoadConfig.Nassi) 
			{
				MyCpu.RunTimeError =Vcpu.ERROR_NO_AXIS;
				return false;
			}
			NomiAssi=MyMaster.GetLoadConfig.NomiAssi;
			NamePar+=NomiAssi[QualeAsse];
			Val=MyMaster.GetLoadConfig.GetValueParByName(NamePar);
			Val=Val/MyCpu.ResQuote;
			Val=Normalize(Val,QualeAsse);
			return true;
		}
		private void PushLimiteNegativo()
		{
			double tLimite;
			int NAsse= MyCpu.FetchByte;
			if(!GetLim(NAsse,out tLimite,"LIMITE_N_"))return ;
			MyStack.Push(tLimite);
		}
		/// <summary>
		/// The Int32 target is fetched before the condition is popped. The jump is taken when the
		/// condition truncates to 0, so 0.4 counts as false.
		/// </summary>
		private void JumpF()
		{
			int V2 = MyCpu.FetchInt32;
			int V1 = (int)MyStack.Pop();
			if (V1 == 0)
				MyCpu.MyGestIstr.IstrGoto(V2);
		}
		private void Jump()
		{
			int V2 = MyCpu.FetchInt32;
			MyCpu.MyGestIstr.IstrGoto(V2);
		}
		/// <summary>
		/// Under TYPE_RUN_SIMULA the target is read and ignored, so execution falls through to the
		/// next instruction.
		/// </summary>
		private void Jump_NoPreview()
		{
			int V2 = MyCpu.FetchInt32;
			if(TypeRun!=VcpuCore.TYPE_RUN_SIMULA) MyCpu.MyGestIstr.IstrGoto(V2);
		}
		/// <summary>
		/// The operands are five Int32 values; the last names an ISO variable whose value,
		/// truncated to int, is downloaded. SdoUl reads the same five operands and stores the
		/// uploaded value in that variable.
		/// </summary>
		private void SdoDl()
		{
			int Slot = MyCpu.FetchInt32;
			int Dictionary = MyCpu.FetchInt32;
			int Subindex = MyCpu.FetchInt32;
			int Len = MyCpu.FetchInt32;
			int NVar = MyCpu.FetchInt32;
			int Value = (int)(MyCpu.MyGestIstr.GetVarIsoNs(NVar));
			MyCpu.MyCommand.SdoDownLoad(Slot, Dictionary, Subindex, Len, Value);
		}
		private void SdoDemo()
		{
			int Slot = MyCpu.FetchInt32;
			int Dictionary = MyCpu.FetchInt32;
			int Subindex = MyCpu.FetchInt32;
			int Len = MyCpu.FetchInt32;
			int NVar = MyCpu.FetchInt32;
		}
		private void SdoUl()
		{
			int Slot = MyCpu.FetchInt32;
			int Dictionary = MyCpu.FetchInt32;
			int Subindex = MyCpu.FetchInt32;
			int Len = MyCpu.FetchInt32;
			int NVar = MyCpu.FetchInt32;
			double Var = MyCpu.MyCommand.SdoUpLoad(Slot, Dictionary, Subindex, Len);
			MyCpu.MyGestIstr.SetVarIsoNs(NVar, Var);
		}
		/// <summary>
		/// Does nothing while MyGestGcode.IfMove is set. Otherwise it sends the inline M number to
		/// FunzM and sets AggiornaCount.
		/// </summary>
		private void FuncM()
		{
            if (MyCpu.MyGestGcode.IfMove) return;
			int c=MyCpu.FetchInt32;
            MyCpu.MyCommand.FunzM(c);
			MyCpu.AggiornaCount=true;
		}
		private void FuncMDemo()
		{
			int c=MyCpu.FetchInt32;
		}
		/// <summary>
		/// Saves the address just before the current program counter in SaveProgramCounter and
		/// selects the tool-table entry popped from the stack. The entry's diameter and length are
		/// published to the link, scaled by 1000 and rounded; 6.35 becomes 6350. Any failure while
		/// reading or writing sets ERROR_PAR_UT.
		/// </summary>
		private void TabUt()
		{
			MyCpu.SaveProgramCounter=MyCpu.VarCpu[0].ProgramCounter-1;
			MyCpu.SelectTab = (int)MyStack.Pop();
			try
			{
				MyCpu.VarCpu[0].CompensaUt.RaggioUt = (MyCpu.GetParTab(0) / 2);
				int tDiUtens = Convert.ToInt32((MyCpu.GetParTab(0)*1000));
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.DiametroUtensile, tDiUtens);
				tDiUtens = Convert.ToInt32((MyCpu.GetParTab(1)*1000));
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.LungezzaUtensile, tDiUtens);
			}
			catch
			{
				MyCpu.RunTimeError = Vcpu.ERROR_PAR_UT;
			}
		}
		private void SaveT()
		{			
			try
			{
				MyMaster.GetLoadConfig.SaveTabUt();
			}
			catch
			{
				MyCpu.RunTimeError = Vcpu.ERROR_PAR_UT;
			}
		}
		/// <summary>
		/// If TabUt has saved an address, the gosub stack is cleared and execution resumes at that
		/// address without popping. Otherwise the tool number is popped and discarded.
		/// </summary>
		private void ResumeT()
		{
			if(MyCpu.SaveProgramCounter==-1){
				int Tn=(int)MyStack.Pop();
				}
			else{
                MyCpu.StackGosub.Clear();
				MyCpu.VarCpu[0].ProgramCounter=MyCpu.SaveProgramCounter;
				}
		}
		private void ResumeT_Demo()
		{
			int Tn=(int)MyStack.Pop();
		}
		/// <summary>
		/// Head selection is ignored while IfMove is set. Otherwise the popped value sets _SelectHd
		/// directly, which Normalize and PushCountAxis then use.
		/// </summary>
		private void TabHd()
		{
            if (MyCpu.MyGestGcode.IfMove) return;
            MyCpu._SelectHd = (int)MyStack.Pop();
		}
		
		/// <summary>
		/// Raises the runtime error whose code is the inline operand.
		/// </summary>
		private void RunError()
		{
			MyCpu.RunTimeError = MyCpu.FetchUint;
		}
		private void DebugInfo()
		{
			// Invia un messaggio di debug con lo stato di una variabile
			string StrOut = "";
			char tmp;
			while (true)
			{
				tmp = (char)MyCpu.FetchByte;
				if (tmp == 0) break;
				StrOut += tmp.ToString();
			}
			int Nvar = MyCpu.FetchInt32;
			// The text and the variable index are always read. The message, formatted as text, " :
			// " and the value using NewProvider, is sent only in normal runs with a notifier set.
			if (TypeRun != VcpuCore.TYPE_RUN_NORMAL || MyMaster.PutNotify == null) return;
            string tt = StrOut + " : " + MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar].ToString(MyCpu.NewProvider);
			MyMaster.PutNotify(tt);
		}
		
		/// <summary>
		/// Looks up the machine parameter named by the zero-terminated string and stores its
		/// integer value in the ISO variable given by the Int32 operand. Any exception sets
		/// ERROR_PAR_MAC.
		/// </summary>
		private void ReadParMac()
		{
			string StrOut = "";
			char tmp;
			while (true)
			{
				tmp = (char)MyCpu.FetchByte;
				if (tmp == 0) break;
				StrOut += tmp.ToString();
			}
			int Nvar = MyCpu.FetchInt32;
			try
			{
				int Val = MyMaster.GetLoadConfig.GetValueParByName(StrOut);
				MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar] = Val;
			}
			catch
			{
				MyCpu.RunTimeError = Vcpu.ERROR_PAR_MAC;
			}
		}
		/// <summary>
		/// Records a parameter's value only the first time that address is written. Later calls for
		/// the same address are ignored, so the list keeps the value from before the first change.
		/// </summary>
		void SvPar(int Addr,int Val)
		{
			for (int TrySv = 0; TrySv < MyCpu.AddrParMacSave.Count; TrySv++)
			{
				if (MyCpu.AddrParMacSave[TrySv] == Addr)
					return;
			}
			MyCpu.AddrParMacSave.Add(Addr);
			MyCpu.ValParMacSave.Add(Val);
		}
		/// <summary>
		/// Writes an ISO variable, converted to Int32, into the named parameter of the loaded
		/// configuration. In simulation nothing is sent to the controller. Otherwise a parameter
		/// with a controller address is written there and UpdateParaI refreshes, while one without
		/// an address reinitialises the internal parameters. Limits are recomputed in both cases.
		/// </summary>
		private void WriteParMac()
		{
			string StrOut = "";
			char tmp;
			while (true)
			{
				tmp = (char)MyCpu.FetchByte;
				if (tmp == 0) break;
				StrOut += tmp.ToString();
			}
			int Nvar = MyCpu.FetchInt32;
			try
			{
				int NpCn = MyMaster.GetLoadConfig.GetAddressParByName(StrOut);
				Int32 Val = Convert.ToInt32(MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar]);
				// SvPar must run before the assignment below so that it captures the old value.
				if (MyCpu.SimulaIso) SvPar(NpCn, MyMaster.GetLoadConfig.ParametriM[NpCn].Valore);
				MyMaster.GetLoadConfig.ParametriM[NpCn].Valore = Val;
				if (!MyCpu.SimulaIso)
				{
					if (MyMaster.GetLoadConfig.ParametriM[NpCn].AddressCn != -1)
					{
                        MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.MyCommand.GetAbsoluteAddress(MyMaster.GetLoadConfig.ParametriM[NpCn].AddressCn), GetValue(NpCn));
						MyCpu.MyCommand.UpdateParaI();
					}
					else
						MyCpu.InitInternalPara();
				}
				MyCpu.SetLimit();
			}
			catch
			{
				MyCpu.RunTimeError = Vcpu.ERROR_PAR_MAC;
			}
		}
		/// <summary>
		/// Forwards to MyCommand.GetValue; WriteParMac sends this result, not Val, to the
		/// controller address.
		/// </summary>
		private int GetValue(int Index)
		{
			return MyCpu.MyCommand.GetValue(Index);
		}
		#endregion
    }

    #endregion
}
