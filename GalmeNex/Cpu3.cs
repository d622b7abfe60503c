using UsUtility;
using System;
using System.Collections.Generic;
using System.Threading;



namespace GalmeNex
{
    /// <summary>
    /// Stack machine for one task. Operands are read from the code stream through MyCpu.MyMemory,
    /// and values travel on MyStackCpu3 as doubles. Integer and logical results are pushed back as
    /// doubles too.
    /// </summary>
    public class Cpu3
    {
        // ogni singolo CPU avrà delle variabili personalizzate
        private Master MyMaster;                    // link a Master per accedere a tutti i listini pubblici
        /// <summary>
        /// Null until SetDelegateToTask runs.
        /// </summary>
        public VcpuCore.Istr[] EseguiIstr;           // Array di Delegate
        public VcpuStack MyStackCpu3;               // Stack personale cpu3
        public bool RunCpu3;                        // true se posso stampare cominci a stampare
        public bool PauseCpu3;                      // true se metto pausa
        /// <summary>
        /// Set by SetDrg and SetRad; in this class it changes only the trigonometric instructions.
        /// </summary>
        internal bool UseDrg;                       // true se uso quote in gradi
        public IList<double> VarSaveCpu3 = new List<double>(); // per salvataggio variabili temporanee devono essere public
        public Vcpu.Paus PauseG4Cpu3;                    // gestisce pause in centesimi da pop()
        internal Vcpu.WaitI TimerWaitCpu3;                      // gestisce pause di attesa di uscite
        /// <summary>
        /// Return addresses for Gosub/Return; it grows with nesting depth and has no limit.
        /// </summary>
        private List<int> StackGosub = new List<int>();
        /// <summary>
        /// Consumed by the next parametric write, which always clears it.
        /// </summary>
        internal bool UseCountRelCpu3;                      // serve per gestire la var parametrica walk quando è in relativo
        /// <summary>
        /// 30 entries, indices 0..29. SetParz1..SetParz11 write indices 0..10.
        /// </summary>
        internal bool[] ParzVarInsertCpu3 = new bool[30];   // true se variabile parametrica caricata, 0..30 interne, 100..110 quote
        internal double[] ParzVarCpu3 = new double[30];     // variabili globali da 100 a 29 e capa 100..110
        internal int[] TimerCpu3 = new int[10];
        // ---------------------------------------------------
        public Cpu3(Master _MyMaster)
        {
            MyMaster = _MyMaster;   // copio link a oggetto master
            // MyCpu is read through MyMaster.GetLink, so that link must be set before a Cpu3 is
            // constructed.
            MyStackCpu3 = new VcpuStack(MyCpu);
        }


        /// <summary>
        /// Resolved on every access, not cached.
        /// </summary>
        private Vcpu MyCpu { get { return MyMaster.GetLink.MyCpu; } }

        // set di delegate clessidra ingresso
        internal void SetDelegateToTask()
        {
            // Each slot number is an opcode, 0..235. A slot with no real behaviour must still
            // consume what its instruction carries. IstrNull consumes nothing, IstrNullPop drops
            // one stack value, and Fetch1Byte and Fetch2Byte read one or two code bytes. Binding
            // the wrong placeholder leaves the stack or the code stream misaligned for every
            // instruction that follows.
            EseguiIstr = new VcpuCore.Istr[236];

            // The delegates capture the MyCpuCore, MyGestGcode and MyGestIstr objects that exist
            // now. If those are replaced later, this table has to be built again.
            EseguiIstr[0] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);    //IsoLogica0
            EseguiIstr[1] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);    //IsoLogica1
            EseguiIstr[2] = new VcpuCore.Istr(EndProgram);          // fine programma

            //_______________________________________________________________________________operazioni di stackCounter
            EseguiIstr[3] = new VcpuCore.Istr(AddStack);
            EseguiIstr[4] = new VcpuCore.Istr(SubStack);
            EseguiIstr[5] = new VcpuCore.Istr(MulStack);
            EseguiIstr[6] = new VcpuCore.Istr(DivStack);
            EseguiIstr[7] = new VcpuCore.Istr(Potenza);
            EseguiIstr[8] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // MODULO
            EseguiIstr[9] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // JOLLY6

            //_______________________________________________________________________________operazioni di stackCpu3
            EseguiIstr[10] = new VcpuCore.Istr(PushTimer);

            //_______________________________________________________________________________operazioni logiche
            EseguiIstr[11] = new VcpuCore.Istr(MaggioreStack);
            EseguiIstr[12] = new VcpuCore.Istr(MinoreStack);
            EseguiIstr[13] = new VcpuCore.Istr(MaggioreUgualeStack);
            EseguiIstr[14] = new VcpuCore.Istr(MinoreUgualeStack);
            EseguiIstr[15] = new VcpuCore.Istr(DiversoStack);
            EseguiIstr[16] = new VcpuCore.Istr(UgualeStack);
            EseguiIstr[17] = new VcpuCore.Istr(OrStack);
            EseguiIstr[18] = new VcpuCore.Istr(AndStack);
            EseguiIstr[19] = new VcpuCore.Istr(OrBitStack);
            EseguiIstr[20] = new VcpuCore.Istr(AndBitStack);
            EseguiIstr[21] = new VcpuCore.Istr(NegStack);
            EseguiIstr[22] = new VcpuCore.Istr(NegBitStack);
            EseguiIstr[23] = new VcpuCore.Istr(XorStack);   // XOR
            EseguiIstr[24] = new VcpuCore.Istr(ShiftDxStack);
            EseguiIstr[25] = new VcpuCore.Istr(ShiftSxStack);

            //_______________________________________________________________________________operazioni di load
            EseguiIstr[26] = new VcpuCore.Istr(PushVariabile);              //Push Variabile nello CounterStak
            EseguiIstr[27] = new VcpuCore.Istr(PushConst);                  // Push di una costante nello stack

            //_______________________________________________________________________________operazioni di store
            EseguiIstr[28] = new VcpuCore.Istr(IstrNullPop);           //non implementato attenzione
            EseguiIstr[29] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[30] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[31] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[32] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[33] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[34] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[35] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[36] = new VcpuCore.Istr(IstrNullPop);

            //_______________________________________________________________________________funzioni
            EseguiIstr[37] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // non implementato attenzione SQRT
            EseguiIstr[38] = new VcpuCore.Istr(SinStack);        // SIN
            EseguiIstr[39] = new VcpuCore.Istr(CosStack);        // COS
            EseguiIstr[40] = new VcpuCore.Istr(LogStack);        // LOG
            EseguiIstr[41] = new VcpuCore.Istr(ExpStack);        // EXP
            EseguiIstr[42] = new VcpuCore.Istr(SqrStack);        // SQR radice quadrat
            EseguiIstr[43] = new VcpuCore.Istr(TanStack);
            EseguiIstr[44] = new VcpuCore.Istr(AtanStack);
            EseguiIstr[45] = new VcpuCore.Istr(AsinStack);
            EseguiIstr[46] = new VcpuCore.Istr(AcosStack);

            //_______________________________________________________________________________operazioni di assegnazione
            EseguiIstr[47] = new VcpuCore.Istr(MyCpu.MyCpuCore.AssignStack); // Mette assegna il valore

            //_______________________________________________________________________________operazioni di sitch
            EseguiIstr[48] = new VcpuCore.Istr(IstrNullPop);     //non implementato attenzione SWTCH
            EseguiIstr[49] = new VcpuCore.Istr(SetSpeed);
            EseguiIstr[50] = new VcpuCore.Istr(IstrNullPop);  // SetAcceleration
            EseguiIstr[51] = new VcpuCore.Istr(IstrNullPop);  // SetProfile
            EseguiIstr[52] = new VcpuCore.Istr(IstrNullPop);  // SetSpecial

            //_______________________________________________________________________________opriazioni di push sullo stack
            EseguiIstr[53] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushQuotaTeorica); // metto su stack quota teorica
            EseguiIstr[54] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushQuotaReale);   // metto su stack quota reale
            EseguiIstr[55] = new VcpuCore.Istr(Fetch1BytePop);   // OutAnalog ???
            EseguiIstr[56] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrGoto);   // salto
            EseguiIstr[57] = new VcpuCore.Istr(IstrGosub);    // push su stack
            EseguiIstr[58] = new VcpuCore.Istr(IstrReturn);    // pop su stack
            EseguiIstr[59] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNlinea); // numero di linea
            EseguiIstr[60] = new VcpuCore.Istr(PushInputDigitale);       // modificato
            EseguiIstr[61] = new VcpuCore.Istr(PushUscitaDigitale);   // OutputDigitale
            EseguiIstr[62] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushPreviewParamater); // Preview
            EseguiIstr[63] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushLimitePositivo);     // lettura limite dinamico positivo
            EseguiIstr[64] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushLimiteNegativo);     // lettura limite dinamico negativo
            EseguiIstr[65] = new VcpuCore.Istr(JumpF);  // salto condizionale
            EseguiIstr[66] = new VcpuCore.Istr(MyCpu.MyCpuCore.Jump);       // salto
            EseguiIstr[67] = new VcpuCore.Istr(MyCpu.MyCpuCore.SdoDl);   // setzero globale dinamico
            EseguiIstr[68] = new VcpuCore.Istr(MyCpu.MyCpuCore.SdoUl);      //setzero utensile dinamico
            EseguiIstr[69] = new VcpuCore.Istr(FuncM);                    // Gestione M
            EseguiIstr[70] = new VcpuCore.Istr(IstrNullPop);         // non implementato attenzione NameF
            EseguiIstr[71] = new VcpuCore.Istr(IsoG4);              // attesa tempo
            EseguiIstr[72] = new VcpuCore.Istr(Fetch1BytePop);  // non implementato ma fare, AnalogInput
            EseguiIstr[73] = new VcpuCore.Istr(MyCpu.MyCpuCore.RunError);     //uscita con allarme
            EseguiIstr[74] = new VcpuCore.Istr(MyCpu.MyCpuCore.ReadParMac);  // lettura parmac
            EseguiIstr[75] = new VcpuCore.Istr(MyCpu.MyCpuCore.WriteParMac); // scrittura parmac
            EseguiIstr[76] = new VcpuCore.Istr(PushParTabUt); // variabile parametrica tabella utensile
            EseguiIstr[77] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);        // non implementato attenzione POSTRUN
            EseguiIstr[78] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);        // attenzione COUNTER non più gestito
            EseguiIstr[79] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[80] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[81] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[82] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // *
            EseguiIstr[83] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato 
            EseguiIstr[84] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushCountAxis);  // Push Asse (carica su stack assecounter[AddrAsse])
            EseguiIstr[85] = new VcpuCore.Istr(IstrNullPop);         // non implementato attenzione FRALE
            EseguiIstr[86] = new VcpuCore.Istr(IstrNullPop);
            EseguiIstr[87] = new VcpuCore.Istr(WaitInput);


            // --------------------------------------------------- operazioni sugli indiretti

            EseguiIstr[88] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // LOAD INDIRETTO
            EseguiIstr[89] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // STORE INDIRETTO
            EseguiIstr[90] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // assign INDIRETTO
            EseguiIstr[91] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // set speed INDIRETTO
            EseguiIstr[92] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // StartFile INDIRETTO
            EseguiIstr[93] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // MoveRel INDIRETTO
            EseguiIstr[94] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // Move INDIRETTO
            EseguiIstr[95] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // ImpF INDIRETTO
            EseguiIstr[96] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // ParM INDIRETTO
            EseguiIstr[97] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // FunzM INDIRETTO


            // ----------------------------------------------------- operazioni su parametri gcode



            // vevengono passati dal pop() e messi in parametri
            EseguiIstr[98] = new VcpuCore.Istr(SetParz1);    // XYZing = pop()
            EseguiIstr[99] = new VcpuCore.Istr(SetParz2);    // X
            EseguiIstr[100] = new VcpuCore.Istr(SetParz3);   // Y
            EseguiIstr[101] = new VcpuCore.Istr(SetParz4);   // Z
            EseguiIstr[102] = new VcpuCore.Istr(SetParz5);   // A
            EseguiIstr[103] = new VcpuCore.Istr(SetParz6);   // B
            EseguiIstr[104] = new VcpuCore.Istr(SetParz7);   // C
            EseguiIstr[105] = new VcpuCore.Istr(SetParz8);   // U
            EseguiIstr[106] = new VcpuCore.Istr(SetParz9);   // V
            EseguiIstr[107] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);    // G non implementato attenzione
            EseguiIstr[108] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);    // T non implementato attenzione
            EseguiIstr[109] = new VcpuCore.Istr(ResetParz);  // Azzera le variabili parz

            EseguiIstr[110] = new VcpuCore.Istr(MyCpu.MyGestGcode.IsoG101);  //esegue IsoG101
            EseguiIstr[111] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione ANAL1
            EseguiIstr[112] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione ANAL2
            EseguiIstr[113] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione ANAL4
            EseguiIstr[114] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione ANAL8
            EseguiIstr[115] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione ANAL16
            EseguiIstr[116] = new VcpuCore.Istr(Fetch2Byte);  // non implementato attenzione SEI
            EseguiIstr[117] = new VcpuCore.Istr(Fetch2Byte);  // non implementato attenzione SETUT
            EseguiIstr[118] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // Avvio G110
            EseguiIstr[119] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // Avvio G130
            EseguiIstr[120] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // Avvio G140
            EseguiIstr[121] = new VcpuCore.Istr(MyCpu.MyGestGcode.IsoG10);   // Avvio G10
            EseguiIstr[122] = new VcpuCore.Istr(MyCpu.MyGestGcode.IsoG11);   // Avvio G11

            EseguiIstr[123] = new VcpuCore.Istr(Fetch2Byte);  // non implementato attenzione SAR
            EseguiIstr[124] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // non implementato attenzione IK? 
            EseguiIstr[125] = new VcpuCore.Istr(IstrNullPop);         // non implementato attenzione WAIT
            EseguiIstr[126] = new VcpuCore.Istr(MyCpu.ActivatePause);       // genero un pausa
            EseguiIstr[127] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // non implementato attenzione modo path continuous
            EseguiIstr[128] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);      // non implementato attenzione TIP
            EseguiIstr[129] = new VcpuCore.Istr(MyCpu.StopAllProcess);      // Stoppa l'esecuzione quale codice è arrivato
            EseguiIstr[130] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);    // non implementato attenzione trasformazioni assi
            EseguiIstr[131] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[132] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[133] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[134] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[135] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[136] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[137] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[138] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[139] = new VcpuCore.Istr(IstrNullPop);         // non implementato attenzione SByte
            EseguiIstr[140] = new VcpuCore.Istr(MyCpu.MyGestGcode.IsoG80);      // reset corsa altri assi
            EseguiIstr[141] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[142] = new VcpuCore.Istr(IstrNullPop);           // attenzione non implementato, attesa box
            EseguiIstr[143] = new VcpuCore.Istr(PushParTabHd);    // handling data
            EseguiIstr[144] = new VcpuCore.Istr(MyCpu.MyGestIstr.LoadVar);       // carica variabile nel namefile
            EseguiIstr[145] = new VcpuCore.Istr(MyCpu.MyGestIstr.GetVar);        // estrae valore da variabile
            EseguiIstr[146] = new VcpuCore.Istr(MyCpu.MyGestIstr.WriteVar);              // scrive un valore in una var user
            EseguiIstr[147] = new VcpuCore.Istr(MyCpu.MyGestIstr.SaveVar);      // salva su file
            EseguiIstr[148] = new VcpuCore.Istr(MyCpu.MyGestIstr.FileExists);   // true se il file esiste
            EseguiIstr[149] = new VcpuCore.Istr(MyCpu.MyGestIstr.AddVar);   // aggiunge un elemento vuoto alla lista a fondo lista
            EseguiIstr[150] = new VcpuCore.Istr(MyCpu.MyGestIstr.RemoveVar);   // rimuove l'elemento dalla lista se esiste
            EseguiIstr[151] = new VcpuCore.Istr(MyCpu.MyGestIstr.ClearVar);   // elimina tutti gli elementi della lista
            EseguiIstr[152] = new VcpuCore.Istr(MyCpu.MyGestIstr.DimVar);
            EseguiIstr[153] = new VcpuCore.Istr(MyCpu.MyGestIstr.CountVar); // conta il numero di elementi di una var di libreria
            EseguiIstr[154] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushParGeneric); // carica valore da parametrica generica
            EseguiIstr[155] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushZeroPezzo);     // carica zero pezzo
            EseguiIstr[156] = new VcpuCore.Istr(MyCpu.MyCpuCore.PushOffsetPezzo);     // carica offset pezzo
            EseguiIstr[157] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);           // non implementato attenzione G71
            EseguiIstr[158] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);           // Non implementato attenzione GS
            EseguiIstr[159] = new VcpuCore.Istr(PushVarUser); // carica variabile utente n
            EseguiIstr[160] = new VcpuCore.Istr(NegSegnoStack);  // fa inversione di segno
            EseguiIstr[161] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // T_CNC
            EseguiIstr[162] = new VcpuCore.Istr(IsoG26);          // globale impostazione G26
            EseguiIstr[163] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //T maschera msk
            EseguiIstr[164] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //operazioni su file
            EseguiIstr[165] = new VcpuCore.Istr(IntStack);          // push su stack fa solo int
            EseguiIstr[166] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // per connessioni remote
            EseguiIstr[167] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[168] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[169] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[170] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[171] = new VcpuCore.Istr(SetDrg);            // Set unità gradi
            EseguiIstr[172] = new VcpuCore.Istr(SetRad);            // Set unità radianti
            EseguiIstr[173] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G55 non implementato
            EseguiIstr[174] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G999 non implementato
            EseguiIstr[175] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //G65 sistema di riferimento da Galileo non implementato
            EseguiIstr[176] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G66 IK?
            EseguiIstr[177] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //G340 CIAMFER
            EseguiIstr[178] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //G17
            EseguiIstr[179] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //G18
            EseguiIstr[180] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); //G19
            EseguiIstr[181] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G72
            EseguiIstr[182] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G73 Ciclo T genera codice alley
            EseguiIstr[183] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G75 incisione continua di profili concavi
            EseguiIstr[184] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull); // G76 Ciclo di filettatura

            EseguiIstr[185] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[186] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[187] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[188] = new VcpuCore.Istr(IstrNullPop);    // dho non implementato
            EseguiIstr[189] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);   // Speed M
            EseguiIstr[190] = new VcpuCore.Istr(Fetch1Byte);  // incluso tipo spostamento G00
            EseguiIstr[191] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // G90assoluto
            EseguiIstr[192] = new VcpuCore.Istr(MyCpu.MyCpuCore.SelectPauseMode);     // G64a per attesa pause
            EseguiIstr[193] = new VcpuCore.Istr(UseRel);        // attiva la var relativa
            EseguiIstr[194] = new VcpuCore.Istr(FixStack);            // push su stack fa solo int
            EseguiIstr[195] = new VcpuCore.Istr(AbsStack);            // valore assoluto
            EseguiIstr[196] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // disabilita le quote su G17 G18 G19
            EseguiIstr[197] = new VcpuCore.Istr(MyCpu.MyCpuCore.ImportFile);
            EseguiIstr[198] = new VcpuCore.Istr(MyCpu.MyCpuCore.SetQuotaPos);     // scrive quota posiz
            EseguiIstr[199] = new VcpuCore.Istr(MyCpu.MyCpuCore.SetFeedPos);     // scrive feed posiz
            EseguiIstr[200] = new VcpuCore.Istr(MyCpu.MyCpuCore.MovePosiz);      // mov posiz
            EseguiIstr[201] = new VcpuCore.Istr(MyCpu.MyCpuCore.StopPosiz);      // stop posiz
            EseguiIstr[202] = new VcpuCore.Istr(MyCpu.MyCpuCore.ParPosiz);       // parz posiz
            EseguiIstr[203] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);          // par ris
            EseguiIstr[204] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);          // lettura risorse
            EseguiIstr[205] = new VcpuCore.Istr(MyCpu.MyCpuCore.MyRemote.Remote);         // istruzione remote  attenzione non allocabile dinamicamente
            EseguiIstr[206] = new VcpuCore.Istr(Fetch1Byte);  // non incluso attenzione 
            EseguiIstr[207] = new VcpuCore.Istr(SetParzPos);
            EseguiIstr[208] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[209] = new VcpuCore.Istr(MyCpu.MyGestGcode.IsoG81);      // crea un plc
            EseguiIstr[210] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[211] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[212] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[213] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[214] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[215] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[216] = new VcpuCore.Istr(SetExtendedG);      // Setta longezza buffer modo G
            EseguiIstr[217] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     //  riservato
            EseguiIstr[218] = new VcpuCore.Istr(IstrNullPop);           // riservato
            EseguiIstr[219] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // Avvio G506
            EseguiIstr[220] = new VcpuCore.Istr(PushArray);           //  carica variabili array su stack
            EseguiIstr[221] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[222] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[223] = new VcpuCore.Istr(Jump_NoPreview);      // attenzione non implementato
            EseguiIstr[224] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);
            EseguiIstr[225] = new VcpuCore.Istr(MyCpu.MyCpuCore.SelectStopMode);     // G61a
            EseguiIstr[226] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // riservato
            EseguiIstr[227] = new VcpuCore.Istr(PushSpindle);          // richiede xxx[a]
            EseguiIstr[228] = new VcpuCore.Istr(SetParz10);    // Setta leva x dell'utensile
            EseguiIstr[229] = new VcpuCore.Istr(SetParz11);    // Setta leva z dell'utensile
            EseguiIstr[230] = new VcpuCore.Istr(MyCpu.MyCpuCore.IstrNull);     // riservato
            EseguiIstr[231] = new VcpuCore.Istr(MyCpu.MyCpuCore.DebugInfo);    // richiede info per debug
            EseguiIstr[232] = new VcpuCore.Istr(MyCpu.MyCpuCore.MyCnCProcess.CnC);     // istruzioni di CNC
            EseguiIstr[233] = new VcpuCore.Istr(SetOnErrStp);      // stoppa esecuzione se non ci sono finecorsa
            EseguiIstr[234] = new VcpuCore.Istr(PushParGcode);     // push su stack
            EseguiIstr[235] = new VcpuCore.Istr(MyCpu.MyCpuCore.UsTaskManager);     // gestione file e processi
        }

        // ------------------------------------------------------ Gestione M automatica
        private void FuncM()
        {
            // The M number comes from a 32-bit code operand.
            MyCpu.MyCommand.FunzM(MyCpu.MyMemory.FetchInt32);
        }

        // --------------------------------------------------------- push del Timer
        internal void PushTimer()
        {
            // The byte operand selects which timer is read.
            double val = MyCpu.MyGestIstr.GetNtimerIsoNs(MyCpu.MyMemory.FetchByte);
            MyStackCpu3.Push(val);
        }


        // --------------------------------------------------- true se il task è attivo
        internal bool IsActive()
        {
            // Active only when running, not paused, and the core's TypeRun is 0 or less.
            if (RunCpu3 == false) return false;
            if (PauseCpu3) return false;
            if (MyCpu.MyCpuCore.TypeRun > 0) return false;
            return true;
        }


        // ----------------------------------------------------- Istruzioni di fine programma
        internal void EndProgram()
        {
            // The counter reset targets the process slot at UsStak + 2, not ActualProcess, which
            // gosub and the wait use. PauseCpu3 is cleared too, so a later start does not begin
            // paused.
            MyCpu.VarCpu[MyMaster.UsStak + 2].ProgramCounter = 0;       // modifico contatore di programma
            RunCpu3 = false;
            PauseCpu3 = false;
        }

        // ----------------------------------------------- aggiungi stack
        internal void AddStack()
        {
            double a, b;
            a = MyStackCpu3.Pop();
            b = MyStackCpu3.Pop();
            MyStackCpu3.Push(a + b);
        }

        // -------------------------------------------- sottrai 
        internal void SubStack()
        {
            double a, b;
            a = MyStackCpu3.Pop();
            b = MyStackCpu3.Pop();
            // a is the top of the stack and b the value below it, so operands come out in reverse.
            // Push 7 then 3 gives 7 - 3 = 4.
            MyStackCpu3.Push(b - a);
        }

        // ------------------------------------------ moltiplica
        internal void MulStack()
        {
            double a, b;
            a = MyStackCpu3.Pop();
            b = MyStackCpu3.Pop();
            MyStackCpu3.Push(b * a);
        }

        // -------------------------------------------- dividi
        internal void DivStack()
        {
            double a, b;
            a = MyStackCpu3.Pop();
            b = MyStackCpu3.Pop();
            // Push 6 then 3 gives 2. Only an infinite quotient, such as 6 / 0, sets error 1062,
            // and the result is pushed either way.
            a = b / a;
            if (double.IsInfinity(a))
            {
                MyCpu.RunTimeError = 1062;
            }
            MyStackCpu3.Push(a);
        }

        // ----------------------- Potenza di un numero  a**b
        internal void Potenza()
        {
            double c;
            // The exponent is on top and the base below it: push 2 then 3 gives 2^3 = 8.
            double b = MyStackCpu3.Pop();
            double ris = MyStackCpu3.Pop();
            c = Math.Pow(ris, b);                 // calcola la potenza
            MyStackCpu3.Push(c);
        }

        // ---------------------------------------------- maggiore
        internal void MaggioreStack()
        {
            // Comparisons test the lower value against the top one and push 1 or 0: push 5 then 3,
            // then > gives 1. If either value is NaN these tests are false, so the result is 0.
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            if (b > a)
            {
                MyStackCpu3.Push(1);         // se b > a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b <= a
            }
        }

        // -------------------------------------------- minore
        internal void MinoreStack()
        {
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            if (b < a)
            {
                MyStackCpu3.Push(1);         // se b < a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b >= a
            }
        }

        // ------------------------------------------- maggiore uguale
        internal void MaggioreUgualeStack()
        {
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            if (b >= a)
            {
                MyStackCpu3.Push(1);         // se b >= a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b < a
            }
        }

        // ------------------------------------------- minore uguale
        internal void MinoreUgualeStack()
        {
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            if (b <= a)
            {
                MyStackCpu3.Push(1);         // se b <= a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b > a
            }
        }

        // ---------------------------------------------- diverso
        internal void DiversoStack()
        {
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            // With a NaN operand this test is true, so the result is 1.
            if (b != a)
            {
                MyStackCpu3.Push(1);         // se b != a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b == a
            }
        }

        // --------------------------------------------- uguale
        internal void UgualeStack()
        {
            double a = MyStackCpu3.Pop();   //vale a
            double b = MyStackCpu3.Pop();  // vale d
            if (b == a)
            {
                MyStackCpu3.Push(1);         // se b == a metto 1
            }
            else
            {
                MyStackCpu3.Push(0);         // se b != a
            }
        }

        // ------------------------------------------------ or logico
        internal void OrStack()
        {
            // Operands are truncated to int first, so 0.5 counts as false.
            int a = (int)MyStackCpu3.Pop();
            int b = (int)MyStackCpu3.Pop();
            if (a != 0 || b != 0)
            {
                MyStackCpu3.Push(1);         // se almeno uno è vero metto 1
            }
            else
            {
                MyStackCpu3.Push(0);
            }
        }

        // ------------------------------------------------ and logico
        internal void AndStack()
        {
            int a = (int)MyStackCpu3.Pop();
            int b = (int)MyStackCpu3.Pop();
            if (a != 0 && b != 0)
            {
                MyStackCpu3.Push(1);         // se entrambi veri metto 1
            }
            else
            {
                MyStackCpu3.Push(0);
            }
        }

        // ------------------------------------------------- or bit a bit 
        internal void OrBitStack()
        {
            int a = (int)MyStackCpu3.Pop();
            int b = (int)MyStackCpu3.Pop();
            a = a | b;
            double c = a;
            MyStackCpu3.Push(c);
        }

        // ------------------------------------------------ and bit a bit
        internal void AndBitStack()
        {
            int a = (int)MyStackCpu3.Pop();
            int b = (int)MyStackCpu3.Pop();
            a = a & b;
            double c = a;
            MyStackCpu3.Push(c);
        }

        // -------------------------------------------------- negazione logica NEG_LOG (~)
        internal void NegStack()
        {
            int a = (int)MyStackCpu3.Pop();
            if (a != 0)
            {
                a = 0;
            }
            else
            {
                a = 1;
            }
            double c = a;
            MyStackCpu3.Push(c);
        }

        // -------------------------------------------------- negazione bit a bit NEG_BIT (!)
        internal void NegBitStack()
        {
            int a = (int)MyStackCpu3.Pop();
            // ~0 gives -1 and ~5 gives -6; the result goes back as a double.
            a = ~a;
            double c = a;
            MyStackCpu3.Push(c);
        }

        // -------------------------------------------------- or esclusivo bit a bit EXOR (^)
        internal void XorStack()
        {
            double c;
            int a = (int)MyStackCpu3.Pop();
            int b = (int)MyStackCpu3.Pop();
            // Both operands are truncated first: 6.9 ^ 3 gives 6 ^ 3 = 5.
            a = a ^ b;
            c = a;                      // trasforma in double per metterlo nello stack
            MyStackCpu3.Push(c);
        }

        // -------------------------------------------- shift 
        internal void ShiftDxStack()
        {
            int c;
            // The shift count is on top and the value below it: push 1 then 4 gives 1 << 4 = 16.
            // C# uses only the low five bits of an int shift count, so 33 shifts by 1.
            int b = (int)MyStackCpu3.Pop();
            int a = (int)MyStackCpu3.Pop();
            // Right shifts keep the sign: -8 >> 1 gives -4.
            c = a >> b;
            MyStackCpu3.Push(c);
        }

        internal void ShiftSxStack()
        {
            int c;
            int b = (int)MyStackCpu3.Pop();
            int a = (int)MyStackCpu3.Pop();
            c = a << b;
            MyStackCpu3.Push(c);
        }

        // -------------------------------------------------------- istruzioni di load Push Variabile sullo stack
        internal void PushVariabile()
        {
            // The variable address is a code operand, not a stack value.
            int Addr = MyCpu.MyMemory.FetchUint;
            MyStackCpu3.Push(MyCpu.MyGestIstr.GetVarIsoNs(Addr));
        }


        // --------------------------------------------------------- sequenza di push
        internal void PushConst()
        {
            MyStackCpu3.Push(MyCpu.MyMemory.FetchDouble);
        }


        // ---------------------------------------------------------istruzioni di funzione su stack sin
        internal void SinStack()
        {
            double a;
            double ris = MyStackCpu3.Pop();
            // Degrees are converted to radians before the call: 90 becomes π/2, giving 1.
            if (UseDrg == true) ris = ris * Math.PI / 180;
            a = Math.Sin(ris);
            MyStackCpu3.Push(a);
        }

        // --------------------------------------------------------istruzioni di funzione su stack cos
        internal void CosStack()
        {
            double a;
            double ris = MyStackCpu3.Pop();
            if (UseDrg == true) ris = ris * Math.PI / 180;
            a = Math.Cos(ris);
            MyStackCpu3.Push(a);
        }

        // ----------------------------------------------------istruzioni di funzione su stack log
        internal void LogStack()
        {
            double a;
            // Natural logarithm. 0 gives negative infinity and a negative value gives NaN; neither
            // sets an error.
            a = Math.Log(MyStackCpu3.Pop());
            MyStackCpu3.Push(a);
        }

        // ---------------------------------------------------- istruzioni di funzione su stack exp
        internal void ExpStack()
        {
            double a;
            a = Math.Exp(MyStackCpu3.Pop());
            MyStackCpu3.Push(a);
        }

        // ---------------------------------------------------- istruzioni di funzione su stack sqr
        internal void SqrStack()
        {
            double a;
            // A negative input gives NaN without an error.
            a = Math.Sqrt(MyStackCpu3.Pop());
            MyStackCpu3.Push(a);
        }

        // ---------------------------------------------------- tangente
        internal void TanStack()
        {
            double a;
            double ris = MyStackCpu3.Pop();
            // At 90 degrees this gives a very large finite number, not infinity, because π/2 is
            // not exact in a double.
            if (UseDrg == true) ris = ris * Math.PI / 180;
            a = Math.Tan(ris);
            MyStackCpu3.Push(a);
        }

        // ---------------------------------------------------- atan
        internal void AtanStack()
        {
            double ris = Math.Atan(MyStackCpu3.Pop());
            // Inverse functions convert their radian result to degrees: atan(1) gives 45.
            if (UseDrg == true) ris = ris * 180 / Math.PI;
            MyStackCpu3.Push(ris);
        }

        // ---------------------------------------------------- asin
        internal void AsinStack()
        {
            double ris = Math.Asin(MyStackCpu3.Pop());
            if (UseDrg == true) ris = ris * 180 / Math.PI;
            MyStackCpu3.Push(ris);
        }

        // ---------------------------------------------------- acos
        internal void AcosStack()
        {
            double ris = Math.Acos(MyStackCpu3.Pop());
            if (UseDrg == true) ris = ris * 180 / Math.PI;
            MyStackCpu3.Push(ris);
        }


        // ---------------------------------------------------------- Vel
        internal void SetSpeed()
        {
            MyCpu.MyGestGcode.SetSpeed(MyStackCpu3.Pop());
        }

        // ---------------------------------------------------------FetchPop
        internal void Fetch1BytePop()
        {
            int xAddr = MyCpu.MyMemory.FetchByte;
            int stak = (int)MyStackCpu3.Pop();                         // estrae valore da pop() per verificare errori
        }

        // ------------------------------------------------- salto condizionale
        internal void JumpF()
        {
            // The operand is fetched whether or not the jump is taken, so the code stream stays
            // aligned.
            int JumpAddr = MyCpu.MyMemory.FetchInt32;           // indirizzo di salto
            int stak = (int)MyStackCpu3.Pop();       // condizione
            // The condition is truncated to int, so 0.7 counts as false and jumps. Only a nonzero
            // integer part falls through.
            if (stak == 0)
            {
                MyCpu.MyGestIstr.IstrGoto(JumpAddr);        // salto se falso
            }
        }

        // -------------------------------------------------Return
        internal void IstrReturn()
        {
            // Return takes the most recent address, last in first out. With an empty gosub stack
            // it sets error 1007 and leaves the counter as it is.
            if (StackGosub.Count == 0)
            {
                MyCpu.RunTimeError = 1007;
                return;
            }
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = StackGosub[StackGosub.Count - 1];
            StackGosub.RemoveAt(StackGosub.Count - 1);
        }

        // --------------------------------------------------Gosub
        internal void IstrGosub()
        {
            // The jump address is fetched before the counter is saved, so Return resumes from the
            // counter value left after that fetch.
            int JumpAddr = MyCpu.MyMemory.FetchInt32;
            StackGosub.Add(MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter);
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = JumpAddr;
        }

        // ------------------------------------------------- lettura ingressi digitali
        internal void PushInputDigitale()
        {
            MyStackCpu3.Push(MyCpu.MyGestIO.ReadDigitalInput(MyCpu.MyMemory.FetchByte));
        }


        // -------------------------------------------------- Letturauscite digitali
        internal void PushUscitaDigitale()
        {
            MyStackCpu3.Push(MyCpu.MyGestIO.ReadDigitalOut(MyCpu.MyMemory.FetchByte));
        }

        // -------------------------------------------------- istruzione di pausa G4
        internal void IsoG4()
        {
            // Seconds become milliseconds, truncated: 1.5 gives 1500 and 0.0004 gives 0. The start
            // time comes from MyMaster.TotalMillisec.
            PauseG4Cpu3.Tempo_G4 = (int)(MyStackCpu3.Pop() * 1000);
            PauseG4Cpu3.ActualVal = MyMaster.TotalMillisec;
            // The pause is armed only after its duration and start time are in place.
            PauseG4Cpu3.ActivePause = 1;
        }

        // -------------------------------------------------- ParamacchineTabellaUtensili
        internal void PushParTabUt()
        {
            double xdati = MyCpu.GetParTab(MyCpu.MyMemory.FetchByte);
            MyStackCpu3.Push(xdati);
        }


        // ------------------------------------------------ attende valore ingresso digitale
        internal void WaitInput()
        {
            int Input, Stato, CodeAllarm;

            // primo passaggio
            if (TimerWaitCpu3.PrimaVolta == false)
            {
                int TempoWait;
                CodeAllarm = (int)MyStackCpu3.Pop();
                double Tempo = MyStackCpu3.Pop();
                Tempo *= 1000;
                TempoWait = (int)Tempo;
                Stato = (int)MyStackCpu3.Pop();
                Input = (int)MyStackCpu3.Pop();
                // An input outside 0..255 sets error 1008. All four values are already popped and
                // the counter is not stepped back, so the instruction ends here.
                if (Input < 0 || Input >= 256)
                {
                    MyCpu.RunTimeError = 1008;
                    return;
                }
                // A negative time or alarm code becomes 0, meaning no timeout and no alarm.
                if (TempoWait < 0) TempoWait = 0;
                if (CodeAllarm < 0) CodeAllarm = 0;
                TimerWaitCpu3.Input = Input;
                TimerWaitCpu3.Stato = Stato;
                TimerWaitCpu3.Tempo = TempoWait;
                TimerWaitCpu3.CodeAllarm = CodeAllarm;
                TimerWaitCpu3.TempoOld = MyMaster.TotalMillisec;
                TimerWaitCpu3.PrimaVolta = true;
                if (TempoWait > 0)
                {
                    TimerWaitCpu3.Enable = true;
                }
                else
                {
                    // With no timeout, Tempo is set to 1 instead of being left at 0. That way the
                    // Tempo == 0 check below does not end the wait on the first poll; Enable stays
                    // false.
                    TimerWaitCpu3.Tempo = 1;
                }
                // Stepping the counter back by one makes this same instruction run again on the
                // next cycle. That works because WaitInput takes all its arguments from the stack
                // and reads no code operands. On the next pass PrimaVolta is true, so it goes
                // straight to polling.
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;                 // al giro dopo rifò la stessa operazione
                return;
            }

            // Each poll blocks the executing thread for 5 ms before reading the input, which
            // limits how often the input is read.
            Thread.Sleep(5);
            Stato = (int)MyCpu.MyGestIO.ReadDigitalInput(TimerWaitCpu3.Input);
            // A match ends the wait. Both flags are cleared so the next WaitInput starts again
            // with a first pass.
            if (Stato == TimerWaitCpu3.Stato)
            {
                TimerWaitCpu3.Enable = false;
                TimerWaitCpu3.PrimaVolta = false;
                return;
            }
            // Tempo is not decreased in this method; the wait gives up when it reads 0. An alarm
            // is raised only for a nonzero code, so code 0 means a timeout just lets execution
            // continue.
            if (TimerWaitCpu3.Tempo == 0)
            {
                TimerWaitCpu3.Enable = false;
                TimerWaitCpu3.PrimaVolta = false;
                if (TimerWaitCpu3.CodeAllarm != 0)
                {
                    MyCpu.RunTimeError = TimerWaitCpu3.CodeAllarm;
                }
                return;
            }
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;                 // al giro dopo rifò la stessa operazione
        }


        // ----------------------------------------- Rende attiva la var relativa
        internal void UseRel()
        {
            UseCountRelCpu3 = true;                          // imposto a true
        }

        // ----------------------------------------- Normalizza le variabili
        private void NormParz(int Addr)
        {
            // Relative mode adds the current counter of the axis with the same index, always taken
            // from process 0. Example: value 5 with AxisCounter 100 gives 105.
            if (UseCountRelCpu3 == true)                                           // se posizione relativa
            {                                                                       // devo correggere valore
                ParzVarCpu3[Addr] = ParzVarCpu3[Addr] + MyCpu.VarCpu[0].CountAxis.AxisCounter[Addr];
            }
            // The flag is one-shot: it is cleared after every parametric write, relative or not.
            UseCountRelCpu3 = false;
        }

        // ------------------------------------------- Variabili parametriche
        internal void SetParz1()  // Addr = XYZPos           // XYZing x=pop()
        {
            _SetParz(0);
        }

        internal void SetParz2()   // Addr = XPos           // X
        {
            _SetParz(1);
        }

        internal void SetParz3()   // Addr = YPos           // Y
        {
            _SetParz(2);
        }

        internal void SetParz4()  // Addr = ZPos            // Z
        {
            _SetParz(3);
        }

        internal void SetParz5()   // Addr = APos           // A
        {
            _SetParz(4);
        }

        internal void SetParz6()   // Addr = BPos           // B
        {
            _SetParz(5);
        }

        internal void SetParz7()   // Addr = CPos           // C
        {
            _SetParz(6);
        }

        internal void SetParz8()   // Addr = UPos           // U
        {
            _SetParz(7);
        }

        internal void SetParz9()   // Addr = VPos           // V
        {
            _SetParz(8);
        }

        // --------------------------------- setta leva raggio utensile
        internal void SetParz10()
        {
            _SetParz(9);
        }

        internal void SetParz11()
        {
            _SetParz(10);
        }

        private void _SetParz(int _Addr)
        {
            // Pop first, then normalise, because NormParz corrects the value just stored.
            ParzVarCpu3[_Addr] = MyStackCpu3.Pop();
            NormParz(_Addr);
        }



        //  -------------------------------------PARZRESET  resetta tutti i parametri
        internal void ResetParz()
        {
            for (int i = 0; i < MyMaster.MyCpu3[MyMaster.UsStak].ParzVarCpu3.Length; i++)
            {
                // double.MinValue marks a parameter as not given. This resets the instance at
                // MyMaster.MyCpu3[MyMaster.UsStak], which need not be this one.
                MyMaster.MyCpu3[MyMaster.UsStak].ParzVarCpu3[i] = double.MinValue;          // valori da inserire
                MyMaster.MyCpu3[MyMaster.UsStak].ParzVarInsertCpu3[i] = false;              // non li ho inseriti
            }
        }

        // ---------------------------------------------------------------- FetchPop
        internal void Fetch2Byte()
        {
            int xAddr = MyCpu.MyMemory.FetchByte;
            xAddr = MyCpu.MyMemory.FetchByte;
        }

        // --------------------------------------------------- gestione parametrica handling data
        internal void PushParTabHd()
        {
            double xdati = MyCpu.GetParHd(MyCpu.MyMemory.FetchByte);  //fetch tipo parametrica
            MyStackCpu3.Push(xdati);      // salva dato su stack  emette errore se dati hd errato
        }

        // ----------------------------------------------- legge una variabile utente
        internal void PushVarUser()
        {
            MyStackCpu3.Push(MyCpu.MyGestIO.ReadVarUser(MyCpu.MyMemory.FetchByte));  //carica su stack var user
        }

        //  ---------------------------------------------- inverte il segno all'ultimo dato su stack NEG_SEG (moltiplica per -1)
        internal void NegSegnoStack()
        {
            double a = MyStackCpu3.Pop();
            MyStackCpu3.Push(-a);
        }

        // ----------------------------------------------- impostazione avvio G26
        internal void IsoG26()
        {
            byte B1 = MyCpu.MyMemory.FetchByte;
            byte B2 = MyCpu.MyMemory.FetchByte;
        }

        // ----------------------------------------------- converte in integer double letto dallo stack
        internal void IntStack()
        {
            // Convert.ToInt32 rounds to nearest with halves to even: 2.5 gives 2, 3.5 gives 4,
            // -2.7 gives -3. Outside the int range it throws OverflowException.
            int ris = Convert.ToInt32(MyStackCpu3.Pop());
            MyStackCpu3.Push(ris);
        }

        // --------------------------------------- setta globalmente l'unita in gradi
        internal void SetDrg()
        {
            UseDrg = true;
        }

        // --------------------------------------- setta globalmente l'unita in radianti 
        internal void SetRad()
        {
            UseDrg = false;
        }

        // ---------------------------------------- attenzione non implementato !!!!!!!!!!!!
        internal void Fetch1Byte()
        {
            int xAddr = MyCpu.MyMemory.FetchByte;
        }

        // ------------------------------------------- prende la parte intera (fix su stack) 
        internal void FixStack()
        {
            // The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2. IntStack rounds
            // instead.
            int xAddr = (int)MyStackCpu3.Pop();
            MyStackCpu3.Push(xAddr);
        }

        // ------------------------------------------- prende il valore assoluto di un numero 
        internal void AbsStack()
        {
            double xAddr = Math.Abs(MyStackCpu3.Pop());
            MyStackCpu3.Push(xAddr);
        }

        // ------------------------------------------ setta parametri tabella quote
        internal void SetParzPos()
        {
            double val = MyStackCpu3.Pop();
            byte xAddr = MyCpu.MyMemory.FetchByte;
            byte yAddr = xAddr;
            // Byte arithmetic wraps, so xAddr 5 gives yAddr 252. Such addresses fail the check
            // below whenever NumberPosiz is smaller than that.
            yAddr -= 9;
            if (yAddr < 0 || yAddr > MyCpu.MyFixed.NumberPosiz)
            {
                // On error the popped value is dropped and UseCountRelCpu3 stays set for the next
                // write.
                MyCpu.RunTimeError = 1018;
                return;
            }
            if (UseCountRelCpu3)
            {
                int posiz = MyCpu.MyFuncPosiz.ReadPosT(yAddr);
                // Copied to a double before dividing, so the result keeps its fraction. Example:
                // 12500 with ResQuote 1000 adds 12.5.
                double ris = posiz;
                ris /= MyCpu.ResQuote;
                val += ris;
            }
            ParzVarCpu3[xAddr] = val;
            UseCountRelCpu3 = false;
        }

        // ------------------------------------------ setta il codice G esteso
        internal void SetExtendedG()
        {
            // Truncated toward zero before it is stored.
            MyCpu.CodeGExtCpu3 = (int)MyStackCpu3.Pop();
        }

        // ------------------------------------------ esegue un pop (serve perchè ogni IstrEseguiPop() deve eseguire)
        internal void IstrNullPop()
        {
            // Drops one value so the stack stays balanced for instructions that push an argument
            // but have no behaviour here.
            MyStackCpu3.Pop();       // pop dallo stack
        }

        // ------------------------------------------ push array
        internal void PushArray()
        {
            int DatoArray = MyCpu.MyMemory.FetchUint;
            MyStackCpu3.Push(MyCpu.MyGestIstr.GetArrayIsoNs(DatoArray));
        }

        // ------------------------------------------ salto no preview
        internal void Jump_NoPreview()
        {
            int DatoArray = MyCpu.MyMemory.FetchInt32;
        }


        // ------------------- push del comando spindle per verificare se è cambiato il comando delle ore
        internal void PushSpindle()
        {
            byte byfetch;
            byfetch = MyCpu.MyMemory.FetchByte;
            double ret = MyCpu.MyCommand._LastSpindleValue;
            MyStackCpu3.Push(ret);
        }

        // ---------------------------------------------------------- analizza G120, G123, G121
        // fetch1 tipo di modo
        // fetch2 ritardo se finecorsa
        // fetch3 allarme
        internal void SetOnErrStp()
        {
            int fet1 = MyCpu.MyMemory.FetchByte;
            // The operand length depends on the first byte. 100 ends the instruction there; any
            // other value is followed by two 32-bit operands, and the encoder must emit the same
            // layout.
            if (fet1 == 100)
            {
                return;
            }
            int fet2 = MyCpu.MyMemory.FetchInt32;
            int fet3 = MyCpu.MyMemory.FetchInt32;
        }

        // ---------------------------------------------------------- push da parametrica gcode generale
        internal void PushParGcode()
        {
            byte byfetch;
            byfetch = MyCpu.MyMemory.FetchByte;
            double ret = MyCpu.MyCpuCore.MyParGcode.ReadM(byfetch);
            MyStackCpu3.Push(ret);
        }
    }
}
