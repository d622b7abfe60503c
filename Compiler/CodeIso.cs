/*
 * Compiles program text by building a Scanner over a file or string, passing its Tokens and
 * TotalBlock to Parser.ParserCode and copying the declared variables and labels back. CodeIsoNs
 * also holds the settings and shared state that Scanner and Parser read and write through the
 * instance passed to them. The file, memory and import entry points clear markers, progress and
 * errors before each run. Block mode keeps one Scanner open across calls, compiling one chunk per
 * CompileBlock call and restoring a saved set of M addresses before each chunk. Start, progress,
 * end and block-load events are raised through the SynchronizationContext captured at
 * construction, and ShowLinesFvModeCs keeps two alternating line buffers so a line and the two
 * after it can be looked up across a buffer switch.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Threading;


namespace Compiler
{
    using Code;

    public class CodeIsoNs
    {
#region Eventi
        /// <summary>
        /// Raised by SetPercento with a running total that grows by 5 per call; StartCompiler and
        /// EndCompiler always carry 0 and 100. Every event here is raised with mContext.Send, so
        /// handlers finish before the raising method continues.
        /// </summary>
        public event EventHandler<PercArgs> CompilerPerc;
        public event EventHandler<PercArgs> EndCompiler;
        public event EventHandler<PercArgs> StartCompiler;
        /// <summary>
        /// Raised only by CheckEventBlockLoad, and only while ActivatesBlockLoadEvent is true.
        /// </summary>
        public event EventHandler<BlockArgs> LoadNewBlock;
        /// <summary>
        /// Kept by CompileFromBlock so CompileBlock can reopen the same file after its input has
        /// been closed.
        /// </summary>
        String SavePathBlock;
#endregion
        /// <summary>
        /// Searched by GetDefine: element 0 of each array is matched against the name and element 1
        /// is returned.
        /// </summary>
        public List<string[]> ListDefine; //Define Variabili Pmac

        public List<DimArray> MyArray = new List<DimArray>();

        public IList<Parser.Lbl> MyLabel; //Label
        
        /// <summary>
        /// Captured when the instance is created; if that thread has no context, a plain
        /// SynchronizationContext runs the delegates on the calling thread.
        /// </summary>
        SynchronizationContext mContext = SynchronizationContext.Current ?? new SynchronizationContext();

        const int NUM_EVENT_FOR_BLOCK = 20;
        /// <summary>
        /// The constructor replaces this initial 20 with 10.
        /// </summary>
        internal int NumEventForBlock = NUM_EVENT_FOR_BLOCK;

        /// <summary>
        /// Set by AddError once ErrorCompiler holds more than MAXERROR entries, that is on the 51st
        /// error.
        /// </summary>
        internal bool IsMaxError = false;
        const int MAXERROR = 50;

        /// <summary>
        /// One record per compile error as filled by AddError from its line number, message and
        /// token arguments.
        /// </summary>
        public struct Error
        {
            public int Nlinea;
            public String Token;
            public string TipoErr;
        }

        public struct Dfn
        {
            public String Nome;
            public String Alias;
        }
        /// <summary>
        /// Holds the very array given to NomeAssi, not a copy.
        /// </summary>
        private string[] m_Nomeassi; //Lettere associate agli assi

        private int m_NblockComp = 0;
        /// <summary>
        /// Addresses are kept unique by AddMarker; the list is cleared at the start of every
        /// compile entry point.
        /// </summary>
        private List<MarkerCs> m_Marker = new List<MarkerCs>();

        public IList<byte> CodeOut; //Compilazione

        public IList<string> VarDeclare;
        internal IList<string> VarImport;
        public IList<string> VarDeclareSpec;

        public int AddrMstop;

        public int AddrMgoBlock;

        public int AddrMerror;

        public int AddrMpause;

        public int AddrMgoPause;

        public int AddrMgoRetrace;

        /// <summary>
        /// Both stay -1 until assigned from outside this class.
        /// </summary>
        public int AddrMstartProgram = -1;

        public int AddrMendProgram = -1;

        /// <summary>
        /// Defaults that ResetMI writes back before file, memory and block compiles.
        /// </summary>
        public int AddrMTime = 50000;
        public int AddrMInterruptDI = 50001;
        public int AddrMInterruptDO = 50002;
        public int AddrM50003 = 50003;
        public int AddrM50004 = 50004;

        /// <summary>
        /// Snapshot values for the five addresses above, written by _SaveM and ResetMI and read by
        /// _RestoreM.
        /// </summary>
        int s_AddrMTime = -1;
        int s_AddrMInterruptDI = -1;
        int s_AddrMInterruptDO = -1;
        int s_AddrM50003 = -1;
        int s_AddrM50004 = -1;

        public bool UseFileTokens = false;

        /// <summary>
        /// Non-zero only after CompileFromImport with a non-zero Start; a positive value makes
        /// SetPercento skip progress events.
        /// </summary>
        internal int StartAddr = 0;

        private bool m_InsertNlinea = true;

        public int TotalCodeLine = 0;

        int TotalPerc = 0;

        /// <summary>
        /// True from CompileFromBlock until the next file, import or memory compile; exposed as
        /// CompileBlockActive.
        /// </summary>
        bool m_compblolck = false;

        /// <summary>
        /// Snapshot of the M addresses taken by _SaveM so each CompileBlock call starts from the
        /// same values.
        /// </summary>
        int s_AddrMstop;
        int s_AddrMgoBlock;
        int s_AddrMerror;
        int s_AddrMpause;
        int s_AddrMgoPause;
        int s_AddrMgoRetrace;
        int s_AddrMstartProgram = -1;
        int s_AddrMendProgram = -1;

        public ShowLinesFvModeCs ShowLinesFvMode = new ShowLinesFvModeCs();

        /// <summary>
        /// Block-mode scanner and reader, kept between CompileBlock calls so each call continues
        /// where the last one stopped.
        /// </summary>
        Scanner ScannerBl;

        TextReader InputBl;

        public int TotalBlLine = 0;

        public List<Code.SwitchDef> SwitchCompiler = new List<Code.SwitchDef>();

        /// <summary>
        /// Field initializers run first, so InstallDefaultSwitch sees Naxis at 9 and registers AXES
        /// with 9; setting ActivatesBlockLoadEvent to false leaves no block line array allocated.
        /// </summary>
        public CodeIsoNs()
        {
            TokensBlock = new List<object>();
            Minserite = new List<int>();
            ActivatesBlockLoadEvent = false;
            NumEventForBlock = 10;
            InstallDefaultSwitch();
            RemoveLineNumber = false;
        }

        /// <summary>
        /// Removes every switch, including ones added by AddSwitch, and re-adds only AXES with the
        /// current Naxis, so it must run after Naxis changes and before further AddSwitch calls.
        /// </summary>
        public void InstallDefaultSwitch()
        {
            
            SwitchCompiler.Clear();
            SwitchDef mys = new SwitchDef("AXES", Naxis);
            SwitchCompiler.Add(mys);
        }       

        /// <summary>
        /// The name is upper-cased; no existing entry is checked, so the same name added twice
        /// yields two entries.
        /// </summary>
        public void AddSwitch(string Name, int Value)
        {
            SwitchDef mys = new SwitchDef(Name.ToUpper(), Value);
            SwitchCompiler.Add(mys);
        }

        /// <summary>
        /// Error is a struct, so adding StruError stores a copy and reusing the field does not
        /// alter earlier entries. ErrorCompiler is created by the compile entry points, so this
        /// must run during or after one of them.
        /// </summary>
        public void AddError(int Nlinea,string Err,String NomeToken)
        {
            StruError.Nlinea = Nlinea ;
            StruError.TipoErr = Err ;
            StruError.Token = NomeToken;
            ErrorCompiler.Add (StruError);
            if (ErrorCompiler.Count > MAXERROR) IsMaxError = true;
        }

        IList<Error> ErrorCompiler;
        Error StruError;

        /// <summary>
        /// Setting the slot pointer also clears the partial line text, so moving it always starts
        /// the next line empty.
        /// </summary>
        internal int PuntGcodeLinesBlock
        {
            get { return _PuntGcodeLinesBlock; }
            set { _PuntGcodeLinesBlock = value; _TempStringBlock = ""; }
        }

        

        /// <summary>
        /// Enabling allocates a new array of NblockCompiler slots at that moment, so NblockCompiler
        /// must be set first; disabling discards the array.
        /// </summary>
        public bool ActivatesBlockLoadEvent
        {
            get { return _ActivatesBlockLoadEvent; }
            set
            {
                _ActivatesBlockLoadEvent = value;
                if (value) _GcodeLinesBlock = new string[NblockCompiler];
                else _GcodeLinesBlock = null;
            }
        }

        #region Condizioni

        internal IList<int> Minserite;
        
        internal string NomeMstop, NomeMerror, NomeMgoBlock, NomeMpause, NomeMgoPause, NomeMgoRetrace, NomeMstartProgram, NomeMendProgram;
        internal string NomeMtime, NomeMDI, NomeMDO, NomeM50003, NomeM50004;

        internal IList<object> TokensBlock;

        internal bool InsertEop = false;

        internal string[] _GcodeLinesBlock = null;

        private int _PuntGcodeLinesBlock = 0;

        private string _TempStringBlock;

        private bool _ActivatesBlockLoadEvent;

        /// <summary>
        /// Read position in the token list used by SetGcodeBlock; CheckEventBlockLoad puts it back
        /// to 0.
        /// </summary>
        internal int _PuntTokens = 0;
        internal bool _CompileFromImport = false;

        /// <summary>
        /// Joins token texts from _PuntTokens up to the next EOB into one line; with tokens G1,
        /// X10, EOB, G0 and _PuntTokens 0 it stores "G1X10" and leaves _PuntTokens at 3.
        /// </summary>
        internal void SetGcodeBlock(IList<object> _Tokens)
        {
            _TempStringBlock = "";
            for (int q = _PuntTokens; q < _Tokens.Count; q++)
            {
                // The counter advances before the EOB test, so the EOB itself is consumed and the
                // next call starts on the following line.
                _PuntTokens++;
                String Gc = _Tokens[q].ToString();
                if (Gc == "EOB")
                {
                    break;
                }
                _TempStringBlock += Gc;
            }
            // Requires ActivatesBlockLoadEvent to have allocated _GcodeLinesBlock and the slot
            // pointer to be below its length.
            _GcodeLinesBlock[PuntGcodeLinesBlock] = _TempStringBlock;
            PuntGcodeLinesBlock++;
        }

        #endregion

        #region I/O
        
        /// <summary>
        /// Sends the gathered lines to LoadNewBlock handlers together with the start line and
        /// end-of-file flag.
        /// </summary>
        internal void CheckEventBlockLoad(int LineStart, bool _EndFile)
        {
            if (LoadNewBlock != null && ActivatesBlockLoadEvent)
            {
                _PuntTokens = 0;
                // Handlers receive a copy, so later writes by SetGcodeBlock do not change what
                // they were given.
                string[] _Temp = new string[_GcodeLinesBlock.Length];
                _GcodeLinesBlock.CopyTo(_Temp, 0);
                // Unfilled trailing slots are blanked: with NblockCompiler 10 and the pointer at
                // 7, slots 7 to 9 become empty strings.
                if (PuntGcodeLinesBlock != NblockCompiler)
                {
                    int m = PuntGcodeLinesBlock;
                    for (int q = m; q < NblockCompiler; q++) _Temp[q] = "";
                }
                mContext.Send(delegate
                {
                    LoadNewBlock(this, new BlockArgs(_Temp, LineStart, _EndFile));

                }, null);
            }
        }

        #endregion

        /// <summary>
        /// Sums the text lengths of the tokens around IndexToken, from the preceding EOB (or index
        /// 0) up to the next EOB. For G1, X10, EOB, G0, Y5, EOB and index 4 the range is indices 2
        /// to 4, giving 3 + 2 + 2 = 7.
        /// </summary>
        private int GetNcarInizio(int IndexToken, IList<object> Tokens)
        {
            int i = IndexToken;
            for (; i > 0; i--)
            {
                if (Tokens[i].Equals("EOB")) break;
            }
            int mystart = i;
            i = IndexToken;
            for (; i < Tokens.Count; i++)
            {
                if (Tokens[i].Equals("EOB")) break;
            }
            int myend = i;
            int ncar = 0;
            i = mystart;
            for (; i < myend; i++) ncar += Tokens[i].ToString().Length;
            return ncar;
        }

        /// <summary>
        /// The first loop counts EOB tokens and stops once Nlinea of them are seen; the second
        /// returns the index of the first token equal to NomeToken met before an EOB, or -1.
        /// </summary>
        private int GetIndexToken(int Nlinea, IList<object> Tokens, String NomeToken)
        {
            int NTr=0;
            for (int i = 0; i < Tokens.Count; i++)
            {
                if (Tokens[i].Equals("EOB"))
                {
                    NTr++;
                    if (NTr == Nlinea)
                    {
                        break;
                    }
                }
            }
            for (int i = NTr; i < Tokens.Count; i++)
            {
                if (Tokens[i].Equals("EOB")) return -1;
                if (Tokens[i].Equals(NomeToken)) return i;
            }
            return -1;
        }


        #region PUBLIC PART
        /// <summary>
        /// Returns false and keeps the existing entry when the address is already present, so the
        /// first marker for an address wins.
        /// </summary>
        internal bool AddMarker(int Addr, String NomeVar,String Descr)
        {
            
            for (int i = 0; i < m_Marker.Count; i++)
            {
                if (m_Marker[i].AddrVar == Addr) return false;
            }
            m_Marker.Add(new MarkerCs(Addr, NomeVar,Descr));
            return true;
        }

        /// <summary>
        /// Returns the live list, so callers see and can alter the markers directly.
        /// </summary>
        public  List<MarkerCs> GetMarker
        {
            get
            {
                return m_Marker;
            }
        }

        
        /// <summary>
        /// Returns null rather than an empty array when there are no errors; otherwise a copied
        /// array in the order the errors were added.
        /// </summary>
        public Error[] GetError()
        {
            if (ErrorCompiler.Count == 0) return null;
            Error[] myerr = new Error[ErrorCompiler.Count];
            for (int i = 0; i < ErrorCompiler.Count; i++) myerr[i] = ErrorCompiler[i];
            return myerr;
        }

        public List<string[]> Define
        {
            set
            {
                ListDefine = value ;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on element 0 with the first match winning; an empty string
        /// comes back both when no defines are set and when the name is absent.
        /// </summary>
        public String GetDefine(string Nome)
        {
            if (ListDefine == null) return "";
            for (int i = 0; i < ListDefine.Count; i++)
            {
                string[] mytok = ListDefine[i];
                if(mytok[0]==Nome) return mytok[1];
            }
            return "";
        }

        public String[] NomeAssi
        {
            get
            {
                return m_Nomeassi;
            }
            // The array allocated first is replaced at once by value, so the stored array is the
            // caller's own.
            set
            {
                m_Nomeassi = new string[value.Length];
                m_Nomeassi = value;
            }
        }
        private string m_PathDisassembler = "";
        public string PathDisassembler
        {
            get
            {
                return m_PathDisassembler;
            }
            set
            {
                m_PathDisassembler = value;
            }
        }

        private bool m_Gottimizzate = false;
        public bool Gottimizzate
        {
            get
            {
                return m_Gottimizzate;
            }
            set
            {
                m_Gottimizzate = value;
            }
        }

        /// <summary>
        /// Used as the slot count when ActivatesBlockLoadEvent allocates the block array and as the
        /// limit when CheckEventBlockLoad blanks slots.
        /// </summary>
        public int NblockCompiler
        {
            get
            {
                return m_NblockComp;
            }
            set
            {
                m_NblockComp = value;
            }
        }

        private int m_FuncM = -1, m_FuncHM = -1;
        public int FuncHM
        {
            get
            {
                return m_FuncHM;
            }
            set
            {
                m_FuncHM = value;
            }
        }

        public int FuncM
        {
            get
            {
                return m_FuncM;
            }
            set
            {
                m_FuncM = value;
            }
        }

        public bool RemoveLineNumber
        {
            get; set;
        }

        

        private int m_NreservedVarm = 0;
        public int NreservedVarm
        {
            get { return m_NreservedVarm; }
            set { m_NreservedVarm = value; }
        }

        private int m_Naxis = 9;
        public int Naxis
        {
            get { return m_Naxis; }
            set { m_Naxis = value; }
        }

        public bool InsertNlinea
        {
            get { return m_InsertNlinea; }
            set { m_InsertNlinea = value; }
        }

        /// <summary>
        /// Resets only the five interrupt-style addresses, in both live and snapshot form, to 50000
        /// to 50004; the other M addresses keep their values.
        /// </summary>
        internal void ResetMI()
        {
            AddrMTime = 50000;
            AddrMInterruptDI = 50001;
            AddrMInterruptDO = 50002;
            AddrM50003 = 50003;
            AddrM50004 = 50004;
            s_AddrMTime = 50000;
            s_AddrMInterruptDI = 50001;
            s_AddrMInterruptDO = 50002;
            s_AddrM50003 = 50003;
            s_AddrM50004 = 50004;
        }

        /// <summary>
        /// Full compile of a file: resets M defaults and state, raises StartCompiler, parses
        /// everything in one pass and raises EndCompiler.
        /// </summary>
        public void CompileFromFile(String PathFile)
        {
            ResetMI();
            StartAddr = 0;
            UseFileTokens = true;
            m_compblolck = false;
            StartCompileEvent();
            m_Marker.Clear();
            TotalPerc = 0;
            TotalBlLine = 0;
            Scanner MyScanner = null;
            Parser MyParser = null;

            ErrorCompiler = new List<Error>();
            FileInfo fi = new FileInfo(PathFile);
            TextReader Inp = File.OpenText(PathFile);
            // The file length in bytes from FileInfo is what the Scanner receives as its size.
            MyScanner = new Scanner(Inp, this, fi.Length);
            MyParser = new Parser(this);
            MyParser.ParserCode(MyScanner.Tokens,MyScanner.TotalBlock);
            VarDeclare = MyParser.ParseFunz.Variabili;
            VarDeclareSpec = MyParser.ParseFunz.VariabiliSpec;
            MyLabel = MyParser.ListLabel;
            EndCompileEvent();
        }

        /// <summary>
        /// Compiles imported text without resetting M addresses and without start or end events;
        /// the caller's variable list is exposed through VarImport.
        /// </summary>
        public void CompileFromImport(String Testo, int Start,IList<string>Var)
        {
            _CompileFromImport = true;
            // A positive Start also keeps SetPercento from raising progress events during the
            // import.
            StartAddr = Start;
            m_compblolck = false;
            UseFileTokens = false;
            m_Marker.Clear();
            TotalPerc = 0;
            TotalBlLine = 0;
            Scanner MyScanner = null;
            Parser MyParser = null;
            VarImport = Var;
            ErrorCompiler = new List<Error>();
            MyScanner = new Scanner(Testo, this, Testo.Length);
            MyParser = new Parser(this);
            MyParser.ParserCode(MyScanner.Tokens,MyScanner.TotalBlock);
            VarDeclare = MyParser.ParseFunz.Variabili;
            VarDeclareSpec = MyParser.ParseFunz.VariabiliSpec;
            MyLabel = MyParser.ListLabel;
            // The import flag is true only while this call runs.
            _CompileFromImport = false;
        }

        public bool CompileBlockActive
        {
            get{ return m_compblolck; }
        }

        /// <summary>
        /// Starts block-mode compilation of a file and compiles its first block; later blocks come
        /// from further CompileBlock calls. The first block's result is not returned, so errors
        /// from it are read with GetError.
        /// </summary>
        public void CompileFromBlock(String PathFile)
        {
            ResetMI();
            SavePathBlock = PathFile;
            StartAddr = 0;
            UseFileTokens = false;
            TokensBlock.Clear();
            Minserite.Clear();
            // The snapshot is taken after ResetMI, so each block restores these values and not
            // what an earlier block changed.
            _SaveM();
            m_compblolck = true;
            m_Marker.Clear();
            TotalPerc = 0;
            TotalBlLine = 0;
            ScannerBl = null;
            ErrorCompiler = new List<Error>();
            InputBl = File.OpenText(PathFile);
            // This Scanner overload takes the path instead of a length.
            ScannerBl = new Scanner(InputBl,this, PathFile);
            CompileBlock();
        }

        /// <summary>
        /// Compiles the next block and returns the scanner's result, or false when errors were
        /// recorded; the addresses are restored first so every block starts from the same M values.
        /// </summary>
        public bool CompileBlock()
        {
            StartAddr = 0;
            _RestoreM();
            // After the input was closed at the end of the file, the next call reopens it and a
            // new Scanner starts again from the first line.
            if (ScannerBl.Finput == null)
            {
                InputBl = File.OpenText(SavePathBlock );
                ScannerBl = new Scanner(InputBl, this,SavePathBlock );
            }
            bool Result = ScannerBl.ScanBlock();

            Parser MyParser = null;
            MyParser = new Parser(this);
            MyParser.ParserCode(ScannerBl.Tokens,ScannerBl.TotalBlock);
            VarDeclare = MyParser.ParseFunz.Variabili;
            VarDeclareSpec = MyParser.ParseFunz.VariabiliSpec;
            MyLabel = MyParser.ListLabel;
            // The sum cancels to the scanner's current line count: 120 + (150 - 120) gives 150.
            TotalBlLine = TotalBlLine + (ScannerBl.Nlinea - TotalBlLine);
            // With errors it returns before the close below, so the input stays open.
            if (ErrorCompiler.Count > 0) return false;
            // A false scan result closes the reader and clears Finput, which triggers the reopen
            // above on the next call.
            if (!Result)
            {
                ScannerBl.Finput.Close();
                ScannerBl.Finput = null;
            }
            return Result;
        }

        

        /// <summary>
        /// Copies all thirteen snapshot addresses back into the live fields.
        /// </summary>
        void _RestoreM()
        {
            AddrMstop = s_AddrMstop;
            AddrMgoBlock = s_AddrMgoBlock;
            AddrMerror = s_AddrMerror;
            AddrMpause = s_AddrMpause;
            AddrMgoPause = s_AddrMgoPause;
            AddrMgoRetrace = s_AddrMgoRetrace;
            AddrMstartProgram = s_AddrMstartProgram;
            AddrMendProgram = s_AddrMendProgram;
            AddrMTime = s_AddrMTime;
            AddrMInterruptDI = s_AddrMInterruptDI;
            AddrMInterruptDO = s_AddrMInterruptDO;
            AddrM50003 = s_AddrM50003;
            AddrM50004 = s_AddrM50004;

        }

        /// <summary>
        /// Copies all thirteen live M addresses into the snapshot fields.
        /// </summary>
        void _SaveM()
        {
            s_AddrMstop = AddrMstop;
            s_AddrMgoBlock = AddrMgoBlock;
            s_AddrMerror = AddrMerror;
            s_AddrMpause = AddrMpause;
            s_AddrMgoPause = AddrMgoPause ;
            s_AddrMgoRetrace = AddrMgoRetrace;
            s_AddrMstartProgram = AddrMstartProgram;
            s_AddrMendProgram = AddrMendProgram;
            s_AddrMTime = AddrMTime;
            s_AddrMInterruptDI = AddrMInterruptDI;
            s_AddrMInterruptDO = AddrMInterruptDO;
            s_AddrM50003 = AddrM50003;
            s_AddrM50004 = AddrM50004;

        }

        /// <summary>
        /// Same sequence as CompileFromFile but over a string; UseFileTokens keeps whatever value
        /// it had.
        /// </summary>
        public void CompileFromMemory(String Testo)
        {
            ResetMI();
            m_compblolck = false;
            StartAddr = 0;
            StartCompileEvent();
            m_Marker.Clear();
            TotalPerc = 0;
            TotalBlLine = 0;
            Scanner MyScanner = null;
            Parser MyParser = null;

            ErrorCompiler = new List<Error>();
            MyScanner = new Scanner(Testo, this, Testo.Length);
            MyParser = new Parser(this);
            MyParser.ParserCode(MyScanner.Tokens,MyScanner.TotalBlock);
            VarDeclare = MyParser.ParseFunz.Variabili;
            VarDeclareSpec = MyParser.ParseFunz.VariabiliSpec;
            MyLabel = MyParser.ListLabel;
            EndCompileEvent();
        }



        /// <summary>
        /// No progress is sent during block compiles or imports with a positive StartAddr.
        /// </summary>
        internal void SetPercento()
        {
            if (CompileBlockActive || StartAddr > 0) return;
            if (CompilerPerc != null)
            {
                int myperc = 5;
                TotalPerc = TotalPerc + myperc;
                // Each call adds 5, so the twentieth call reports 100 and later calls stop sending
                // while the total keeps growing.
                if (TotalPerc > 100) return;
                mContext.Send(delegate
                {
                    CompilerPerc(this, new PercArgs(TotalPerc));

                }, null);
            }
           }

        internal void EndCompileEvent()
        {
            if (EndCompiler != null)
            {
                mContext.Send(delegate
                {
                    EndCompiler(this, new PercArgs(100));

                }, null);
            }
        }

        internal void StartCompileEvent()
        {
            if (StartCompiler != null)
            {
                mContext.Send(delegate
                {
                    StartCompiler(this, new PercArgs(0));

                }, null);
            }
        }


        #endregion

    }
}

namespace Compiler.Code
{
    /// <summary>
    /// Reads characters from a string and, every EventTokens reads, resets the scanner's counter
    /// and asks for a progress step.
    /// </summary>
    public class CpFromMem
    {
        String Testo;
        int Punt;
        Scanner MyScanner;
        public CpFromMem(String txt,Scanner sc)
        {
            Testo = txt;
            Punt = 0;
            MyScanner = sc;
        }

        /// <summary>
        /// Returns the next character code without advancing, or -1 at the end.
        /// </summary>
        public int Peek()
        {
            if (Punt == Testo.Length) return -1;
            return Testo[Punt];
            
        }

        public int Read()
        {
            // The count rises before the end check, so reads past the end still move progress.
            MyScanner.TotalRead++;
            if (MyScanner.TotalRead == MyScanner.EventTokens)
            {
                MyScanner.TotalRead = 0;
                MyScanner.IsoNs.SetPercento();
            }
            if (Punt == Testo.Length) return -1;
            return Testo[Punt++];
        }
    }
}

namespace Compiler
{
    using Code;
    /// <summary>
    /// Event data for LoadNewBlock: the block's line texts, the line number the block starts at and
    /// whether the file has ended.
    /// </summary>
    public class BlockArgs : System.EventArgs
	{
        public BlockArgs(String[] _GcodeLines,int _NlineaStartBlock,bool _EndFile)
        {
            GcodeLines = _GcodeLines;
           EndFile = _EndFile;
           NlineaStartBlock = _NlineaStartBlock;
        }

        public int NlineaStartBlock { get; set; }

        public String[] GcodeLines { get; set; }

        public bool EndFile { get; set; }
        
	}

    /// <summary>
    /// Percentage carried by the compile start, progress and end events.
    /// </summary>
    public class PercArgs : System.EventArgs
	{
		private int value;

		public PercArgs(int value)
		{
			this.value = value;
		}

		public int Perc
		{
			get { return value; }
		}
	}

    /// <summary>
    /// Address, dimension and variable name of one array.
    /// </summary>
    public class DimArray
    {
        public DimArray(int _Addr,int _Dimension,String _NameVar)
        {
            Addr = _Addr;
            Dimension = _Dimension;
            NameVar=_NameVar;
        }
        public int Addr { get; set; }                                              
        public int Dimension { get; set; }
        public string NameVar { get; set; }
    }

    /// <summary>
    /// Marker record whose address, name and description are fixed at construction.
    /// </summary>
    public class MarkerCs
    {

        string m_NomeVar;
        string m_DescrizioneVar;
        int m_AddrVar;

        public MarkerCs(int AddrVar,string NomeVar, string DescrizioneVar )
        {
            m_AddrVar = AddrVar;
            m_NomeVar = NomeVar ;
            m_DescrizioneVar = DescrizioneVar;
        }

        public int AddrVar
        {
            get
            {
                return m_AddrVar;
            }
        }
        public String NomeVar
        {
            get
            {
                return m_NomeVar;
            }
        }
        public String DescrizioneVar
        {
            get
            {
                return m_DescrizioneVar;
            }
        }
    }

    /// <summary>
    /// Two line buffers that fill alternately, so a line and the two after it can be read even when
    /// they fall in the next buffer.
    /// </summary>
    public class ShowLinesFvModeCs
    {
        String[] LineFvMode1;
        String[] LineFvMode2;
        int[] NlineaFv;
        int[] NlineaFv1;
        int PuntWriteFv;
        String TempFvMode;
        int SaveNblock;
        int TotalLine;
        int QualeFv = 0;

        /// <summary>
        /// Does nothing for zero or negative sizes; CheckEndBlock needs a positive size set here,
        /// since SaveNblock is its divisor.
        /// </summary>
        internal void Init(int NblockCompiler)
        {
            if(NblockCompiler > 0)
            {
                LineFvMode1 = new string[NblockCompiler];
                LineFvMode2 = new string[NblockCompiler];
                SaveNblock = NblockCompiler;
                NlineaFv = new int[2];
                NlineaFv1 = new int[2];
                NlineaFv[0] = 0;
                NlineaFv1[0] = 0;
                QualeFv = 0;
                PuntWriteFv = 0;
                TotalLine = 0;
                TempFvMode = "";
            }
        }

        /// <summary>
        /// Gathers characters into the current line and stores it in the active buffer at each
        /// newline while that buffer has room; a NumScanBlock of -1 skips tracking.
        /// </summary>
        internal void CkFvMode(char ch, int NumScanBlock)
        {
            if (NumScanBlock == -1) return;
            TempFvMode += ch;
            if (ch == '\n')
            {
                TotalLine++;
                if (PuntWriteFv < SaveNblock)
                {
                    if (QualeFv == 0) LineFvMode1[PuntWriteFv++] = TempFvMode;
                    else LineFvMode2[PuntWriteFv++] = TempFvMode;
                    TempFvMode = "";
                }
            }
        }

        /// <summary>
        /// Records the first and one-past-last line numbers for the active buffer, then flips to
        /// the other one. With SaveNblock 10 and TotalLine 10 buffer 0 gets 0 and 10 and QualeFv
        /// becomes 1.
        /// </summary>
        internal void ChangeBuffer()
        {
            NlineaFv[QualeFv] = TotalLine - SaveNblock;
            NlineaFv1[QualeFv++] = TotalLine;
            if (QualeFv == 2) QualeFv = 0;
            PuntWriteFv = 0;
        }

        /// <summary>
        /// True when the line count is an exact multiple of the buffer size, that is the buffer was
        /// filled completely.
        /// </summary>
        private bool CheckEndBlock(int NblockAct)
        {
            int Result = NblockAct % SaveNblock;
            if (Result != 0) return false;
            return true;
        }

        public string[] GetLineFvMode(int Nlinea)
        {
            int Ind;
            string[] Result = new string[3];
            Result[0] = "";
            Result[1] = "";
            Result[2] = "";
            Ind = Nlinea - NlineaFv[QualeFv];
            // Lines outside the current buffer give three empty strings.
            if (Ind < 0 || Ind >= SaveNblock) return Result;
            if (QualeFv == 0)
            {
                Result[0] = LineFvMode1[Ind];
                if (Nlinea < NlineaFv1[0] - 1) Result[1] = LineFvMode1[Ind + 1];
                else
                {
                    // A partly filled buffer has no following lines, so asterisk markers fill both
                    // continuation entries.
                    if (!CheckEndBlock(NlineaFv1[0]))
                    {
                        Result[1] = "********";
                        Result[2] = "********";
                        return Result;
                    }
                    Result[1] = LineFvMode2[0];
                }
                if (Nlinea < NlineaFv1[0] - 2) Result[2] = LineFvMode1[Ind + 2];
                else Result[2] = LineFvMode2[1];
            }
            else
            {
                Result[0] = LineFvMode2[Ind];
                if (Nlinea < NlineaFv1[1] - 1) Result[1] = LineFvMode2[Ind + 1];
                else
                {
                    if (!CheckEndBlock(NlineaFv1[1]))
                    {
                        Result[1] = "********";
                        Result[2] = "********";
                        return Result;
                    }
                    Result[1] = LineFvMode1[0];
                }
                if (Nlinea < NlineaFv1[1] - 2) Result[2] = LineFvMode2[Ind + 2];
                else Result[2] = LineFvMode1[1];
            }
            return Result;
        }
    }
}
