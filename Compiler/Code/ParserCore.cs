/*
 * Turns the Scanner's token list into Vcpu byte code. The constructor reads the install path from
 * the registry to find the M and HM function files, collects the preconfigured M codes whose file
 * exists, creates ParseFunz and then fills the instruction, G code and Pcode tables. ParserCode
 * runs Decode, writes each GOTO/GOSUB target address into the code, reports IF and LOOP left open
 * and, for an error-free M or HM function compile, saves the tokens to its .isx file. ParseFunzCs
 * converts each expression into a postfix Pcode list by recursive descent and assigns variable
 * addresses. TabellaAscii maps each Pcode symbol to the method that generates its code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Compiler.Code
{
    /// <summary>
    /// Nucleo del Parser: costruttore, ciclo principale, campi, costanti,
    /// tabella Pcode -> codice Vcpu e risolutore delle espressioni (ParseFunz)
    /// </summary>
    public partial class Parser
    {
        #region Costanti

        /// <summary>
        /// NISTR and NUMG size Istr and CodeG in the constructor; SetIstr and SetCodeG fill them,
        /// and SetNomeAssi writes Istr indexes up to 69.
        /// </summary>
        const int NISTR = 107;          //Numero istruzioni (Istr)
        const int NUMG = 101;           //Numero codici G (CodeG)
        /// <summary>
        /// Must equal the length of both Nomi and Jmp in SetTabellaAscii (54 each), since the loop
        /// there indexes Jmp up to it.
        /// </summary>
        const int NUM_ASCII = 54;       //Numero voci tabella Pcode (e codice push quota reale)
        const int MAX_POSIZ = 20;       //Numero massimo posizionatori
        const int MAXTOKENS = 50000;    //Token letti per volta da _tokens.tmp

        internal const byte CODE_REMOTE = 205;
        const byte CODE_G1000 = 203;
        const byte CODE_G75 = 204;
        const byte CODE_G76_G77_G78_G79 = 206;
        const byte CODE_PARZ_POS = 207;
        const byte PAR_POSIZ = 202;
        const byte GOTO = 56;
        const byte GOSUB = 57;
        const byte END_PROGRAM = 2;
        const byte END_IMPORT = 196;

        const string NOME_RESERVED_M = "VAR_M_";
        //Tipi di variabili di sola lettura (vedi ParseFunzCs.SPECIALI)
        const string TIPI_ASSIGN_ESCLUSI = "@1;@4;@5;@7;@9;@10;@11;@12;@14;@16;@17";

        #endregion

        #region Campi

        /// <summary>
        /// Shared compile context: supplies settings, arrays and the imported variables, and
        /// receives the byte code in CodeOut and the errors through AddError.
        /// </summary>
        CodeIsoNs IsoNs;
        IList<object> Tokens;
        int Index;
        /// <summary>
        /// Line number used for errors found after decoding, such as IF or LOOP left open.
        /// </summary>
        int Nlinea;
        int TotalBlock;
        int EventCount;
        StreamReader LoadFileTemp;
        IList<object> TokensAdd;

        Istruzioni[] Istr;
        Gcode[] CodeG;
        /// <summary>
        /// TabellaAscii[i] holds the generator for the Pcode symbol Tabe[i]; SetTabellaAscii fills
        /// both in the same order.
        /// </summary>
        Tascii[] TabellaAscii;
        string[] Tabe;

        /// <summary>
        /// Scratch buffers for BitConverter output; Ar32 carries the four bytes of a label address
        /// while jumps are resolved.
        /// </summary>
        byte[] Ar16, Ar32, Ar64;

        /// <summary>
        /// Blocks still open after Decode; any entry left makes ParserCode report an error.
        /// </summary>
        IList<Lif> ListIf = new List<Lif>();
        IList<Loop> ListLoop = new List<Loop>();
        /// <summary>
        /// Jumps resolved only after the whole program is decoded, because a label may come after
        /// its GOTO.
        /// </summary>
        IList<Got> ListGoto = new List<Got>();
        public IList<Lbl> ListLabel = new List<Lbl>();
        IList<string> GlobalVar = new List<string>();

        public ParseFunzCs ParseFunz;

        string PathFuncM, PathFuncHM;
        /// <summary>
        /// Preconfigured M codes whose M_n.isx file exists in PathFuncM, built once in the
        /// constructor.
        /// </summary>
        int[] Mcfg;
        IList<int> Minserite = new List<int>();
        IList<int> HMinserite = new List<int>();

        string NomeMstop, NomeMerror, NomeMgoBlock, NomeMpause, NomeMgoPause, NomeMgoRetrace, NomeMstartProgram, NomeMendProgram;
        string NomeMtime, NomeMDI, NomeMDO, NomeM50003, NomeM50004;

        bool InsertEop = false;
        bool IsMoveAxis = false;
        bool IsMovePosiz = false;
        bool _IsSwitch = false;
        int UltimoCodeG = -1;
        string ExtCode = "";
        int DotG1000 = 0;
        int VarLoop = 0;

        IExtension MyExtension = null; //Nessuna estensione G1000 caricata

        NumberFormatInfo NewProvider = new NumberFormatInfo();

        string[] _ParG1051 = { "X", "Y", "Z", "I", "J", "K", "P" };
        string[] _ParG1051_1 = { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };

        static readonly string[] NOMI_ASSI = { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };
        //Codici G che ammettono l'estensione col punto (G0.1, G54.1 ...)
        static readonly int[] G_CON_PUNTO = { 0, 4, 18, 19, 44, 49, 54, 71, 106, 107, 108, 1000, 1051 };

        #endregion

        public Parser(CodeIsoNs _IsoNs)
        {
            IsoNs = _IsoNs;
            // Decimal point '.' and group separator ',' whatever the machine culture, for numbers
            // formatted with NewProvider.
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";

            //Percorso delle funzioni M e HM
            string PathIsoNs = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPath", "ISONS", "Not Install");
            string NomeConfig = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\NomeConfig", "ISONS", "Not Install");
            // With the IsoUs.cfg configuration the install path comes from a different registry
            // value, so PathFuncM and PathFuncHM point there.
            if (NomeConfig == "IsoUs.cfg")
                PathIsoNs = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs", "ISONS", "Not Install");
            PathFuncM = PathIsoNs + "\\Data_M\\";
            PathFuncHM = PathIsoNs + "\\Data_HM\\";

            //M preconfigurate con la loro funzione
            List<int> Mc = new List<int>();
            // A negative address means the function is not configured and is skipped; an address
            // without its M_n.isx file is skipped too, e.g. address 30 enters Mcfg only if
            // M_30.isx exists.
            int[] Mp = { IsoNs.AddrMstop, IsoNs.AddrMgoBlock, IsoNs.AddrMerror, IsoNs.AddrMpause, IsoNs.AddrMgoPause,
                         IsoNs.AddrMgoRetrace, IsoNs.AddrMstartProgram, IsoNs.AddrMendProgram, IsoNs.AddrMTime,
                         IsoNs.AddrMInterruptDI, IsoNs.AddrMInterruptDO, IsoNs.AddrM50003, IsoNs.AddrM50004 };
            for (int i = 0; i < Mp.Length; i++)
                if (Mp[i] >= 0 && File.Exists(PathFuncM + "M_" + Mp[i].ToString() + ".isx")) Mc.Add(Mp[i]);
            Mcfg = Mc.ToArray();

            ParseFunz = new ParseFunzCs(this);
            // When compiling from an import the imported variable list is reused, so names already
            // declared keep their addresses and new ones are appended after them.
            if (IsoNs._CompileFromImport && IsoNs.VarImport != null)
                ParseFunz.Variabili = IsoNs.VarImport;

            // Both arrays are allocated before SetIstr and SetCodeG, which write into their
            // elements.
            Istr = new Istruzioni[NISTR];
            CodeG = new Gcode[NUMG];
            SetIstr();
            SetCodeG();
            SetTabellaAscii();
        }

        /// <summary>
        /// Compila i token del Scanner, risolve GOTO/GOSUB e controlla IF/LOOP aperti
        /// </summary>
        public void ParserCode(IList<object> _Tokens, int _TotalBlock)
        {
            Tokens = _Tokens;
            // Blocks are counted in events: 250 events with NumEventForBlock 100 give 2 by integer
            // division, and fewer events than one block give 0, raised to 1.
            TotalBlock = _TotalBlock / IsoNs.NumEventForBlock;
            if (TotalBlock <= 0) TotalBlock = 1;

            // With a non-zero StartAddr and an existing CodeOut the new code is appended to the
            // code already there, so addresses continue from it.
            if (IsoNs.StartAddr == 0 || IsoNs.CodeOut == null)
                IsoNs.CodeOut = new List<byte>();

            //Numero linea: codice linea da 0, errori da 1
            Nlinea = IsoNs.TotalBlLine;
            if (!IsoNs.InsertNlinea) Nlinea++;

            // Decode fills CodeOut and the GOTO, label, IF and LOOP lists used below.
            Decode();

            //Risolve i salti alle etichette
            for (int i = 0; i < ListGoto.Count; i++)
            {
                Got _Got = ListGoto[i];
                // Pos is the index in ListLabel, or negative when the label was never defined;
                // then only an error is added and the four bytes at AddrPcode stay as Decode wrote
                // them.
                int Pos = ContrLabel(_Got.Label);
                if (Pos < 0)
                {
                    IsoNs.AddError(_Got.AddrLinea, "LABEL NOT FOUND", _Got.Label);
                    continue;
                }
                // The label address overwrites the four bytes at AddrPcode in BitConverter's byte
                // order; on a little-endian machine address 300 (0x12C) is written as 2C 01 00 00.
                Ar32 = BitConverter.GetBytes(ListLabel[Pos].Addr);
                IsoNs.CodeOut[_Got.AddrPcode] = Ar32[0];
                IsoNs.CodeOut[_Got.AddrPcode + 1] = Ar32[1];
                IsoNs.CodeOut[_Got.AddrPcode + 2] = Ar32[2];
                IsoNs.CodeOut[_Got.AddrPcode + 3] = Ar32[3];
            }

            // Open IF and LOOP are reported once each, at the last line, not at the line that
            // opened them.
            if (ListIf.Count > 0)
                IsoNs.AddError(Nlinea, "IF WITHOUT END_IF", "IF");
            if (ListLoop.Count > 0)
                IsoNs.AddError(Nlinea, "LOOP WITHOUT END_LOOP", "LOOP");

            //Generazione funzione M / HM: salva i token nel file M_n.isx / HM_n.isx
            if ((IsoNs.FuncM >= 0 || IsoNs.FuncHM >= 0) && IsoNs.GetError() == null)
            {
                string NomeFile;
                if (IsoNs.FuncM >= 0)
                {
                    AdaptTokens("_M" + IsoNs.FuncM.ToString());
                    NomeFile = PathFuncM + "M_" + IsoNs.FuncM.ToString() + ".isx";
                }
                else
                {
                    AdaptTokens("_HM" + IsoNs.FuncHM.ToString());
                    NomeFile = PathFuncHM + "HM_" + IsoNs.FuncHM.ToString() + ".isx";
                }
                // The StreamWriter replaces any existing file; each token goes on its own line as
                // its ToString text.
                StreamWriter Sw = new StreamWriter(NomeFile);
                for (int i = 0; i < Tokens.Count; i++)
                    Sw.WriteLine(Tokens[i].ToString());
                Sw.Close();
            }
        }

        /// <summary>
        /// Associa alle istruzioni 2..10 e 61..69 le lettere degli assi (X, DX ...)
        /// </summary>
        void SetNomeAssi()
        {
            // Istr[2..10] get the axis letters and Istr[61..69] the same letters prefixed with D,
            // which also jump to NoAsse. A name comes from IsoNs.NomeAssi when it has an entry at
            // that index, else from NOMI_ASSI: with NomeAssi {"X1","Y1"} the D entries are DX1,
            // DY1, DZ, DA and so on.
            for (int i = 0; i < NOMI_ASSI.Length; i++)
            {
                string Nome = NOMI_ASSI[i];
                if (IsoNs.NomeAssi != null && i < IsoNs.NomeAssi.Length) Nome = IsoNs.NomeAssi[i];
                Istr[2 + i].Code = Nome;
                Istr[61 + i].Code = "D" + Nome;
                Istr[61 + i].Jump = NoAsse;
            }
        }

        /// <summary>
        /// Vero se il codice G ammette l'estensione col punto
        /// </summary>
        bool CkIfDot(int CodeG)
        {
            // E.g. 54 and 1051 accept a dotted extension, 1 does not.
            return Array.IndexOf(G_CON_PUNTO, CodeG) >= 0;
        }

        /// <summary>
        /// Tabella simbolo Pcode -> generatore del codice Vcpu
        /// </summary>
        void SetTabellaAscii()
        {
            // Nomi and Jmp are parallel: position i names a Pcode symbol and its generator, so the
            // @n entries line up with ParseFunzCs.SPECIALI (QT_ is SPECIALI[0], gives "@1" and
            // runs PushVarQuotaT). Inserting into one array without the other shifts every later
            // pair.
            string[] Nomi = {
                "@0", "@1", "@2", "@3", "@4", "@5", "@6", "@7", "@8", "@9",
                "@10", "@11", "@12", "@13", "@14", "@15", "@16", "@17", "@18", "#",
                "+", "-", "*", "/", "^", ">", "<", ">=", "<=", "<>",
                "==", "||", "&&", "|", "&", "!", "~", "XOR", "FIX", "POSIZ",
                "ABS", ">>", "<<", "SIN", "INT", "COS", "LOG", "EXP", "SQR", "TAN",
                "ATAN", "ASIN", "ACOS", "NEG" };
            IstrCall1[] Jmp = {
                PushVarPcode, PushVarQuotaT, PushVarTimer, PushVarTabUt, PushVarTabHd, PushVarGeneric, WriteSpindle, PushVarZeroPezzo, PushVarUser, PushVarOffsetPezzo,
                PushVarCount, PushLimiteNegativo, PushLimitePositivo, PushPreview, PushDigInput, PushDigOutput, PushVarQuotaR, PushVarFixed, PushVarArray, PushConstPcode,
                Somma, Sottrazione, Moltiplicazione, Divisione, Potenza, Maggiore, Minore, MaggioreUguale, MinoreUguale, Diverso,
                Uguale, OrLogico, AndLogico, OrBit, AndBit, Negazione, NotBit, Xor, FixStack, PushParPosiz,
                AbsStack, ShiftDx, ShiftSx, Sin, IntStack, Cos, Log, Exp, Sqr, Tan,
                Atan, Asin, Acos, NegStack };
            Tabe = Nomi;
            TabellaAscii = new Tascii[NUM_ASCII];
            for (int i = 0; i < NUM_ASCII; i++) TabellaAscii[i].Jump = Jmp[i];
        }
    }

    /// <summary>
    /// Risolutore delle espressioni: token -> Pcode (notazione polacca inversa)
    /// e allocazione delle variabili
    /// </summary>
    public class ParseFunzCs
    {
        /// <summary>
        /// The index of a name is its ISO variable address; names are only appended, so addresses
        /// already given never change.
        /// </summary>
        public IList<string> Variabili = new List<string>();
        /// <summary>
        /// Names of the system variables met, each recorded once.
        /// </summary>
        public IList<string> VariabiliSpec = new List<string>();
        /// <summary>
        /// Output in postfix order: operators and function names follow their operands, constants
        /// are '#' then the text, variables the type then the address.
        /// </summary>
        public IList<string> Pcode = new List<string>();

        const int MAX_VAR = 32768;

        //Variabili di sistema: $<PREFISSO><numero> -> tipo Pcode
        static readonly string[] SPECIALI = { "QT_", "TIMER_", "TABUT_", "TABHD_", "PAR_", "SPINDLE_", "ZERO_", "USER_", "OFFSET_", "COUNT_", "LIMN_", "LIMP_", "PREVIEW_", "IN_", "OUT_", "QR_" };
        /// <summary>
        /// Functions accepted by Primario; each needs a bracketed argument and is emitted after it.
        /// </summary>
        static readonly string[] FUNZIONI = { "SIN", "COS", "TAN", "ATAN", "ASIN", "ACOS", "LOG", "EXP", "SQR", "ABS", "INT", "FIX" };

        Parser MyParser;
        string[] Exp;
        /// <summary>
        /// Cursor into Exp shared by the recursive descent methods; each one consumes tokens by
        /// advancing it.
        /// </summary>
        int Pos;

        public ParseFunzCs(Parser _Parser)
        {
            MyParser = _Parser;
        }

        /// <summary>
        /// Ritorna tipo ("@0" variabile ISO, "@n" variabile di sistema) e indirizzo;
        /// una variabile nuova viene dichiarata
        /// </summary>
        public void AllocVar(string Nome, out string Tipo, out string Addr)
        {
            // The leading '$' is optional. A name matches a system prefix only if something
            // follows it, and that suffix must parse as a byte: TIMER_5 gives type "@2" and
            // address "5", while TIMER_300 or TIMER_A stops the search and becomes an ordinary
            // variable. The first matching prefix decides; later prefixes are not tried.
            if (Nome.StartsWith("$")) Nome = Nome.Substring(1);
            for (int i = 0; i < SPECIALI.Length; i++)
            {
                if (Nome.StartsWith(SPECIALI[i]) && Nome.Length > SPECIALI[i].Length)
                {
                    string N = Nome.Substring(SPECIALI[i].Length);
                    byte B;
                    if (!byte.TryParse(N, out B)) break;
                    Tipo = "@" + (i + 1).ToString();
                    Addr = B.ToString();
                    if (!VariabiliSpec.Contains(Nome)) VariabiliSpec.Add(Nome);
                    return;
                }
            }
            Tipo = "@0";
            int Pv = Variabili.IndexOf(Nome);
            if (Pv < 0)
            {
                // Exception texts use 'MESSAGE#item': the part before '#' is the error, the part
                // after it the item it refers to.
                if (Variabili.Count >= MAX_VAR) throw new Exception("MAXIMUM NUMBER OF VARIABLE#" + Nome);
                Variabili.Add(Nome);
                Pv = Variabili.Count - 1;
            }
            Addr = Pv.ToString();
        }

        /// <summary>
        /// Traduce un'espressione (o una lista di espressioni separate da ',') in Pcode
        /// </summary>
        public void ReadFunction(string[] _Exp)
        {
            // Pcode is replaced on every call, so a caller must read it before the next one.
            Pcode = new List<string>();
            if (_Exp == null || _Exp.Length == 0) throw new Exception("MISSING EXPRESSION#");
            Exp = _Exp;
            Pos = 0;
            // Commas only separate expressions: each expression's Pcode is appended after the
            // previous one, and leading, repeated or trailing commas are skipped.
            while (Pos < Exp.Length)
            {
                if (Exp[Pos] == ",") { Pos++; continue; }
                Espressione();
            }
        }

        /// <summary>
        /// Past the end the current token is an empty string, so lookahead never indexes outside
        /// Exp and the checks compare against it.
        /// </summary>
        string Tok { get { return Pos < Exp.Length ? Exp[Pos] : ""; } }

        void Espressione() { Binario(0); }

        //Livelli di precedenza, dal più basso
        static readonly string[][] LIVELLI = {
            new string[] { "||" }, new string[] { "&&" }, new string[] { "|" }, new string[] { "XOR" }, new string[] { "&" },
            new string[] { "==", "=", "<>", "<", ">", "<=", ">=", "!=" }, new string[] { ">>", "<<" },
            new string[] { "+", "-" }, new string[] { "*", "/" } };

        /// <summary>
        /// Precedence climbing: level Liv parses an operand at Liv+1, then, while the token is an
        /// operator of its level, consumes it, parses the right operand at Liv+1 and emits the
        /// operator. Operators are left-associative: 8 - 3 - 1 gives # 8 # 3 - # 1 -, i.e. (8-3)-1.
        /// At Liv equal to the number of levels parsing moves to Unario.
        /// </summary>
        void Binario(int Liv)
        {
            if (Liv == LIVELLI.Length) { Unario(); return; }
            Binario(Liv + 1);
            // At the comparison level a '!' token followed by an '=' token is read as one
            // not-equal operator; '=' and '!=' are turned into '==' and '<>' so that only Tabe
            // symbols are emitted.
            while (Array.IndexOf(LIVELLI[Liv], Tok) >= 0 || (Liv == 5 && Tok == "!" && Pos + 1 < Exp.Length && Exp[Pos + 1] == "="))
            {
                string Op = Tok;
                Pos++;
                if (Op == "!") { Pos++; Op = "<>"; }
                if (Op == "=") Op = "==";
                if (Op == "!=") Op = "<>";
                // An operator at the end of the tokens has no right operand.
                if (Pos >= Exp.Length) throw new Exception("MISSING EXPRESSION#" + Op);
                Binario(Liv + 1);
                Pcode.Add(Op);
            }
        }

        void Unario()
        {
            string T = Tok;
            if (T == "-" || T == "+" || T == "!" || T == "~")
            {
                Pos++;
                if (Pos >= Exp.Length) throw new Exception("MISSING EXPRESSION#" + T);
                // A minus directly before a number becomes a negative constant and the power
                // applies to it: -2^2 gives # -2 # 2 ^, i.e. 4. Before anything else the minus is
                // emitted as NEG after the whole operand and its power: -$A^2 gives A, 2, ^, NEG.
                if (T == "-" && IsNum(Tok)) { Costante("-" + Tok); Pos++; Potenza(); return; }
                Unario();
                // Unary '+' emits nothing.
                if (T == "-") Pcode.Add("NEG");
                if (T == "!") Pcode.Add("!");
                if (T == "~") Pcode.Add("~");
                return;
            }
            Primario();
            Potenza();
        }

        void Potenza()
        {
            // The right operand is parsed by Unario, which calls Potenza again, so powers group to
            // the right: 2^3^2 gives # 2 # 3 # 2 ^ ^, i.e. 2^9.
            if (Tok == "^")
            {
                Pos++;
                Unario();
                Pcode.Add("^");
            }
        }

        bool IsNum(string S)
        {
            double V;
            // Only a sign and a decimal point are allowed, in invariant culture, so 1e3 or 1,5 are
            // not numbers and fall through to the later cases.
            return double.TryParse(S, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out V);
        }

        void Costante(string S)
        {
            // Normalises the text: +5 to 5, .5 to 0.5, -.5 to -0.5.
            if (S.StartsWith("+")) S = S.Substring(1);
            if (S.StartsWith(".")) S = "0" + S;
            if (S.StartsWith("-.")) S = "-0" + S.Substring(1);
            Pcode.Add("#");
            Pcode.Add(S);
        }

        void Chiudi(string Ch)
        {
            // At the end of the tokens the message shows an empty item.
            if (Tok != Ch) throw new Exception("MISSING '" + Ch + "'#" + Tok);
            Pos++;
        }

        void Primario()
        {
            string T = Tok;
            if (T == "") throw new Exception("MISSING EXPRESSION#");
            if (IsNum(T)) { Costante(T); Pos++; return; }
            // A group opened with ( must close with ) and one opened with [ with ].
            if (T == "(" || T == "[")
            {
                Pos++;
                Espressione();
                Chiudi(T == "(" ? ")" : "]");
                return;
            }
            if (T == "$")
            {
                Pos++;
                string Nome = Tok;
                // The token after '$' is the name; a missing or numeric name is rejected.
                if (Nome == "" || IsNum(Nome)) throw new Exception("THE VARIABLE CAN NOT BE A NUMBER#" + Nome);
                Pos++;
                Variabile(Nome);
                return;
            }
            if (Array.IndexOf(FUNZIONI, T) >= 0)
            {
                Pos++;
                string Ap = Tok;
                if (Ap != "(" && Ap != "[") throw new Exception("PARAMETERS ERROR#" + T);
                Pos++;
                Espressione();
                Chiudi(Ap == "(" ? ")" : "]");
                Pcode.Add(T);
                return;
            }
            if (T == "POSIZ")
            {
                //POSIZ(n,tipo): parametro del posizionatore n
                Pos++;
                // Chiudi also consumes the '(' and ',' here. Both arguments must be literal
                // integers 0..255, not expressions, and three entries are emitted: POSIZ, n, type.
                Chiudi("(");
                string N = Tok; Pos++;
                Chiudi(",");
                string Tp = Tok; Pos++;
                Chiudi(")");
                byte B1, B2;
                if (!byte.TryParse(N, out B1) || !byte.TryParse(Tp, out B2)) throw new Exception("ONLY NUMERICAL VALUES ARE ADMITTED#POSIZ");
                Pcode.Add("POSIZ"); Pcode.Add(B1.ToString()); Pcode.Add(B2.ToString());
                return;
            }
            throw new Exception("ILLEGAL ITEM#" + T);
        }

        void Variabile(string Nome)
        {
            //Elemento di array con indice costante: $NOME[n]
            IList<DimArray> Arr = MyParser.GetArray();
            // The name of a declared array takes precedence over ordinary variables and needs a
            // constant index in brackets. Element N lives at Addr + 1 + N: an array at 10 with
            // index 2 gives @0 13. Indexes outside 0..Dimension-1 are rejected.
            for (int i = 0; i < Arr.Count; i++)
            {
                if (Arr[i].NameVar != Nome) continue;
                if (Tok != "[") throw new Exception("INVALID ARRAY USE#" + Nome);
                Pos++;
                int N;
                if (!int.TryParse(Tok, out N)) throw new Exception("INVALID ARRAY USE#" + Nome);
                Pos++;
                Chiudi("]");
                if (N < 0 || N >= Arr[i].Dimension) throw new Exception("INVALID ARRAY USE#" + Nome);
                Pcode.Add("@0");
                Pcode.Add((Arr[i].Addr + 1 + N).ToString());
                return;
            }
            string Tipo, Addr;
            AllocVar(Nome, out Tipo, out Addr);
            Pcode.Add(Tipo);
            Pcode.Add(Addr);
        }
    }

    public partial class Parser
    {
        /// <summary>
        /// Lets ParseFunzCs read the arrays declared on IsoNs.
        /// </summary>
        internal IList<DimArray> GetArray() { return IsoNs.MyArray; }
    }
}
