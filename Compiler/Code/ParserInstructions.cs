/*
 * Turns parsed instruction tokens into bytecode appended to IsoNs.CodeOut: axis and feed values,
 * positioner moves, labels, GOTO/GOSUB, LOOP/END_LOOP, IF/ELSE/END_IF and IFDEF switches. Every
 * handler reads from the shared Tokens list through the Index cursor and leaves Index on the last
 * token it consumed. Handlers report problems with IsoNs.AddError against the current line Nlinea
 * and return early instead of throwing. Forward jumps are written as four zero bytes whose offsets
 * go on the ListGoto, ListLoop and ListIf lists. Closing instructions pop the innermost ListLoop
 * or ListIf entry and overwrite those bytes with the real address, so the lists behave as nesting
 * stacks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace Compiler.Code
{
    public partial class Parser
    {
        /// <summary>
        /// Pairs an instruction keyword with the parameterless handler that compiles it.
        /// </summary>
        private struct Istruzioni
        {
            public string Code;
            public IstrCall Jump;
        }

        /// <summary>
        /// Pairs a numeric instruction code with the parameterless handler that compiles it.
        /// </summary>
        public struct Gcode
        {
            public int Code;
            public IstrCall Jump;
        }

        public struct Lbl
        {
            /// <summary>
            /// Offset in IsoNs.CodeOut at which the label was declared, taken from CodeOut.Count in
            /// ReadLabel.
            /// </summary>
            public int Addr;
            public string Nome;
        }

        /// <summary>
        /// A queued GOTO or GOSUB target: the label name, the source line Nlinea of the jump, and
        /// the offset of the four zero bytes reserved for the target address.
        /// </summary>
        private struct Got
        {
            /// <summary>
            /// Offset of the first of the four operand bytes, taken after the jump opcode has been
            /// written.
            /// </summary>
            public int AddrPcode;
            public string Label;
            public int AddrLinea;
        }

        /// <summary>
        /// Open IF block on the ListIf stack, holding the offsets of the jump operands that
        /// IstrElse and IstrEndif overwrite.
        /// </summary>
        private struct Lif
        {
            public int AddrIf;
            /// <summary>
            /// Offset of the ELSE block's unconditional-jump operand, or -1 while no ELSE has been
            /// seen.
            /// </summary>
            public int AddrElse;
        }

        /// <summary>
        /// Open LOOP block on the ListLoop stack, holding the counter variable and the two
        /// addresses IstrEndLoop needs.
        /// </summary>
        private struct Loop
        {
            /// <summary>
            /// Offset of the opcode 26 test at the loop head; the END_LOOP back jump targets it so
            /// the test runs again on each pass.
            /// </summary>
            public int AddrInitLoop;
            /// <summary>
            /// Offset of the four-byte exit-jump operand written after opcode 65 and overwritten by
            /// IstrEndLoop.
            /// </summary>
            public int AddrEndLoop;
            public string Tipo;
            /// <summary>
            /// Counter variable address as returned by AllocVar; it is later parsed with
            /// ushort.Parse, so it must be a decimal string from 0 to 65535.
            /// </summary>
            public string Addr;
            /// <summary>
            /// True when the token K follows the loop count; it selects opcode 223 instead of 66
            /// for the back jump.
            /// </summary>
            public bool IsPreview;
        }

        /// <summary>
        /// Holds a handler that takes a token index and a token list and returns an int.
        /// </summary>
        private struct Tascii
        {
            public IstrCall1 Jump;
        }

        public delegate void IstrCall();
        private delegate int IstrCall1(int Index, IList<string> Temp);

        /// <summary>
        /// Asse C
        /// </summary>
        private void SetOc()
        {
            // The Set* axis handlers differ only in the code passed to SetOr and the axis letter:
            // 55 for SetOc to SetOw, 72 for every SetDO* method.
            SetOr(55, "C");
        }

        /// <summary>
        /// Asse U
        /// </summary>
        private void SetOu()
        {
            SetOr(55, "U");
        }

        /// <summary>
        /// Asse V
        /// </summary>
        private void SetOv()
        {
            SetOr(55, "V");
        }

        /// <summary>
        /// Asse W
        /// </summary>
        private void SetOw()
        {
            SetOr(55, "W");
        }

        /// <summary>
        /// Asse X
        /// </summary>
        private void SetDOx()
        {
            SetOr(72, "X");
        }

        /// <summary>
        /// Asse Y
        /// </summary>
        private void SetDOy()
        {
            SetOr(72, "Y");
        }

        /// <summary>
        /// Asse Z
        /// </summary>
        private void SetDOz()
        {
            SetOr(72, "Z");
        }

        /// <summary>
        /// Asse A
        /// </summary>
        private void SetDOa()
        {
            SetOr(72, "A");
        }

        /// <summary>
        /// Asse B
        /// </summary>
        private void SetDOb()
        {
            SetOr(72, "B");
        }

        /// <summary>
        /// Asse C
        /// </summary>
        private void SetDOc()
        {
            SetOr(72, "C");
        }

        /// <summary>
        /// Asse U
        /// </summary>
        private void SetDOu()
        {
            SetOr(72, "U");
        }

        /// <summary>
        /// Asse V
        /// </summary>
        private void SetDOv()
        {
            SetOr(72, "V");
        }

        /// <summary>
        /// Asse W
        /// </summary>
        private void SetDOw()
        {
            SetOr(72, "W");
        }

        /// <summary>
        /// Prendi parametri e ritorna il numero del posizionatore
        /// </summary>
        /// <param name="FineMov"></param>
        /// <param name="UnSoloPar"></param>
        /// <returns></returns>
        private int PrendiParPosiz(out int FineMov, bool UnSoloPar)
        {
            // Defaults to 1, so the one-argument form "(n)" reports FineMov 1. Accepted forms are
            // "(n)" and "(n,m)"; UnSoloPar allows only the first. Both parameters must be integer
            // tokens. Example: tokens "( 3 , 0 )" return 3 with FineMov 0 and leave Index on ")".
            // Every error is reported and returns -1.
            FineMov = 1;
            string Token = Tokens[Index].ToString();
            if (Token != "(")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati
                return -1;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return -1;
            }

            string Par1 = Tokens[Index].ToString();
            if (!IsNumericInt(Par1))
            {
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Par1);
                return -1;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return -1;
            }

            Token = Tokens[Index].ToString();
            if (!UnSoloPar)
            {
                if ((Token != ")") && (Token != ","))
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati
                    return -1;
                }
            }
            else
            {
                if (Token != ")")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati
                    return -1;
                }
            }
            // A closing parenthesis straight after the first parameter ends the call and leaves
            // FineMov at its default of 1.
            if (Token == ")")
                return int.Parse(Par1);

            Index++;
            string Par2 = Tokens[Index].ToString();
            if (!IsNumericInt(Par2))
            {
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Par2);
                return -1;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return -1;
            }

            Token = Tokens[Index].ToString();
            if (Token != ")")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati
                return -1;
            }
            FineMov = int.Parse(Par2);
            
            return int.Parse(Par1);
        }

        /// <summary>
        /// Attiva un posizionamento assoluto
        /// </summary>
        private void SetPosizAbs()
        {
            // Absolute and relative moves both use code 198. The relative form differs only by the
            // 193 prefix that SetPosiz writes. Only these two handlers set IsMovePosiz;
            // SetPosizFeed does not.
            SetPosiz(false, 198);
            IsMovePosiz = true;
        }

        /// <summary>
        /// Attiva un posizionamento relativo
        /// </summary>
        private void SetPosizRel()
        {
            SetPosiz(true, 198);
            IsMovePosiz = true;
        }

        /// <summary>
        /// Attiva un posizionamento assoluto feed
        /// </summary>
        private void SetPosizFeed()
        {
            SetPosiz(false, 199);
        }

        /// <summary>
        /// Stop del posizionatore
        /// </summary>
        private void SetPosizStop()
        {
            // Moves from the keyword onto the "(" that PrendiParPosiz expects.
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return;
            }

            int FineMov;
            int NumPos = PrendiParPosiz(out FineMov, true);
            if (NumPos == -1) return;

            // Writes code 201 followed by the positioner number as one byte; the single-parameter
            // form means FineMov is not emitted.
            IsoNs.CodeOut.Add(201);
            IsoNs.CodeOut.Add((byte)NumPos);
        }

        /// <summary>
        /// Genera codice macchina per posizionamento
        /// </summary>
        /// <param name="UseRel">uso del movimento relativo</param>
        /// <param name="Code">codice asse</param>
        private void SetPosiz(bool UseRel, byte Code)
        {
            // Moves from the keyword onto the "(" that PrendiParPosiz expects; after it returns,
            // Index sits on ")".
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return;
            }

            int FineMov;
            int NumPos = PrendiParPosiz(out FineMov, false);
            if (NumPos == -1) return;

            // Limits the number to 0 through MAX_POSIZ - 1 before it is narrowed to a byte.
            if ((NumPos >= MAX_POSIZ) || (NumPos < 0))
            {
                IsoNs.AddError(Nlinea, "POSITIONER NUMBER", ""); //Numero posizionatore non corretto
                return;
            }

            if (UseRel)
                IsoNs.CodeOut.Add(193);//Attiva abilitazione asse per movimenti relativi

            // ReadAsse steps past ")" to the coordinate and writes its value bytes followed by
            // Code. The output is therefore [193] value Code NumPos FineMov, with NumPos and
            // FineMov one byte each.
            ReadAsse(Code); //Dichiara coordinata asse
            IsoNs.CodeOut.Add((byte)NumPos);
            IsoNs.CodeOut.Add((byte)FineMov);
        }

        private void ReadA()
        {
            // Same as the one-argument overload, since that overload also passes true.
            ReadAsse((byte)31, true);
            IsMoveAxis = true;
        }

        private void ReadAd()
        {
            // The D variants write the same 193 prefix that SetPosiz uses for relative moves, then
            // compile the axis exactly like the plain handler.
            IsoNs.CodeOut.Add(193);
            ReadA();
        }

        private void ReadB()
        {
            ReadAsse((byte)32); //Dichiara coordinata asse
            IsMoveAxis = true;
        }

        private void ReadBd()
        {
            IsoNs.CodeOut.Add(193);
            ReadB();
        }

        private void ReadC()
        {
            ReadAsse((byte)33); //Dichiara coordinata asse
            IsMoveAxis = true;
        }

        private void ReadCd()
        {
            IsoNs.CodeOut.Add(193);
            ReadC();
        }

        private void ReadU()
        {
            ReadAsse((byte)34); //Dichiara coordinata asse
            IsMoveAxis = true;
        }

        private void ReadUd()
        {
            IsoNs.CodeOut.Add(193);
            ReadU();
        }

        private void ReadV()
        {
            ReadAsse((byte)35); //Dichiara coordinata asse
            IsMoveAxis = true;
        }

        private void ReadVd()
        {
            IsoNs.CodeOut.Add(193);
            ReadV();
        }

        private void ReadW()
        {
            ReadAsse((byte)36); //Dichiara coordinata asse
            IsMoveAxis = true;
        }

        private void ReadWd()
        {
            IsoNs.CodeOut.Add(193);
            ReadW();
        }

        public void ReadAsse(byte CodeAsse)
        {
            // Always asks for the axis code to be written, so every one-argument caller emits
            // value bytes followed by CodeAsse.
            ReadAsse(CodeAsse, true);
        }
        /// <summary>
        /// Scrive il codce di un assse ponendo il risultato del risolutore delle espressioni
        /// </summary>
        /// <param name="CodeAsse">codce della variabile</param>
        /// <param name="_AddCode">True se deve essere aggiunto il codce dell'asse</param>
        public void ReadAsse(byte CodeAsse, bool _AddCode)
        {
            // Reads the value after the current token in one of two forms. A bracketed expression
            // is compiled by ParseFunz. Otherwise a number is accepted, with an optional sign held
            // as a separate token. With _AddCode false the value is still consumed and checked,
            // but nothing is written.
            string Token;
            string[] Espress;
            IList<string> ListPcode = new List<string>();
            
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return;
            }

            Token = Tokens[Index].ToString();
            if (Token == "[")
            {
                // Steps past "[" because ReadEspr starts at depth 1 on the first inner token and
                // stops on the matching "]".
                Index++;
                //Leggo un espressione
                Espress = ReadEspr();

                //Parsifico l'espressione
                try
                {
                    ParseFunz.ReadFunction(Espress);
                    ListPcode = ParseFunz.Pcode;
                }
                catch (Exception Ex)
                {
                    //Errore esegzione
                    string[] Err = Ex.Message.Split('#');

                    // ParseFunz error messages have the form "message#detail". The part before '#'
                    // becomes the error text and the part after it the detail.
                    if (Err.Length == 2)
                        IsoNs.AddError(Nlinea, Err[0], Err[1]);
                    else
                        IsoNs.AddError(Nlinea, Err[0], "");
                    return;
                }
                if (_AddCode)
                {
                    //Converto l'espressione in Binario
                    ConvertBinario(ListPcode);
                    IsoNs.CodeOut.Add(CodeAsse);
                }
            }
            else
            {
                // A sign arrives as its own token and is joined to the number, and a leading dot
                // is padded. Example: "-" ".5" becomes "-0.5", and ".5" alone becomes "0.5".
                if ((Token == "-") || (Token == "+"))
                {
                    Index++;
                    if (Index >= Tokens.Count)
                    {
                        IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                        return;
                    }
                    string Token1 = Tokens[Index].ToString();
                    if (Token1[0] == '.')
                        Token1 = "0" + Token1;
                    Token += Token1;
                }
                else
                {
                    if (Token[0] == '.')
                        Token = "0" + Token;
                }

                if (!IsNumeric(Token))
                {
                    //Errore, non è una velore numerico
                    IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES OR EXPRESSIONS ARE ADMITTED", Token);
                }
                else if (_AddCode)
                {
                    // A literal is passed to ConvertBinario as the pair "#" and value, the same
                    // Pcode list shape that ParseFunz returns for expressions.
                    ListPcode.Add("#");
                    ListPcode.Add(Token);

                    //Converto l'espressione in Binario
                    ConvertBinario(ListPcode);
                    IsoNs.CodeOut.Add(CodeAsse);
                }
            }
        }
        
        /// <summary>
        /// SetPointerZero, SetPointerOffset, SetPauseMode, SetStopMode and SetFilterMode each read
        /// one value or bracketed expression and write it followed by their own code.
        /// </summary>
        private void SetPointerZero()
        {
            ReadAsse(85);//Setta il puntatore a 0
        }

        private void SetPointerOffset()
        {
            ReadAsse(86);//Setta il puntatore come Offset
        }

        private void SetPauseMode()
        {
            ReadAsse(192);//Setta la pausa
        }

        private void SetStopMode()
        {
            ReadAsse(225);//Setta lo stop
        }

        private void EndIfDef()
        {
        }

        private void ElseDef()
        {
            // Sets the same flag that _TestSwitch leaves set when a condition fails.
            _IsSwitch = true;
        }

        private void IfDef()
        {
            // Expects NAME OP VALUE. After this step the check guarantees that all three tokens
            // exist at Index, Index + 1 and Index + 2.
            Index++;
            if (Index + 2 >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return;
            }

            string _NameValue = Tokens[Index].ToString();
            int _Index = _IndexSwitch(_NameValue);

            // On every error the rest of the line is skipped with ReadEsprEob, so the remaining
            // tokens are not parsed as instructions.
            if (_Index == -1)
            {
                IsoNs.AddError(Nlinea, "VARIABLE NAME NOT CORRECT", ""); //Nome variabile non corretto
                ReadEsprEob();
                return;
            }

            Index++;
            string _OperatorComp = Tokens[Index].ToString();
            if (
                (_OperatorComp != "=") &&
                (_OperatorComp != "<") &&
                (_OperatorComp != ">") &&
                (_OperatorComp != "<=") &&
                (_OperatorComp != ">=") &&
                (_OperatorComp != "<>"))
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", ""); //Parametri errati
                ReadEsprEob();
                return;
            }

            Index++;
            string Val = Tokens[Index].ToString();
            if (!IsNumeric(Val))
            {
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES OR EXPRESSIONS ARE ADMITTED", Val);
                ReadEsprEob();
                return;
            }

            //Se non è uguale valorizzo il SWITCH
            int _Val = int.Parse(Val);
            _TestSwitch(_Index, _OperatorComp, _Val);
        }

        private void _TestSwitch(int _Index, string _Operando, int _Value)
        {
            int Val = IsoNs.SwitchCompiler[_Index].ValueDef;

            // Starts true and is cleared only when the comparison between the switch's defined
            // value and _Value holds. Example: with S defined as 3, "S >= 2" clears the flag and
            // "S < 2" leaves it set.
            _IsSwitch = true;
            switch (_Operando)
            {
                case "=":
                    if (Val == _Value) _IsSwitch = false;
                    break;
                case "<":
                    if (Val < _Value) _IsSwitch = false;
                    break;
                case ">":
                    if (Val > _Value) _IsSwitch = false;
                    break;
                case "<=":
                    if (Val <= _Value) _IsSwitch = false;
                    break;
                case ">=":
                    if (Val >= _Value) _IsSwitch = false;
                    break;
                case "<>":
                    if (Val != _Value) _IsSwitch = false;
                    break;
            }
        }

        private int _IndexSwitch(string _NameSwitch)
        {
            int cnt;

            // Linear search with exact, case-sensitive string equality; returns the first match or
            // -1.
            for (cnt = 0; cnt < IsoNs.SwitchCompiler.Count; cnt++)
            {
                if (_NameSwitch == IsoNs.SwitchCompiler[cnt].NameDef) return cnt;
            }
            return -1;
        }

        private void SetFilterMode()
        {
            ReadAsse(218);//Setta il filtraggio
        }

        /// <summary>
        /// Feed, speed and D do not set IsMoveAxis, while I, J, K and R do.
        /// </summary>
        private void ReadFeed()
        {
            ReadAsse((byte)48);//Dichiara feed
        }

        private void ReadSpeed()
        {
            ReadAsse((byte)49);//Dichiara Velocità
        }

        private void ReadD()
        {
            ReadAsse((byte)125);//Dichiara D
        }

        private void ReadI()
        {
            ReadAsse((byte)50);//Dichiara I
            IsMoveAxis = true;
        }

        private void ReadJ()
        {
            ReadAsse((byte)51);//Dichiara J
            IsMoveAxis = true;
        }

        private void ReadK()
        {
            ReadAsse((byte)230);//Dichiara K
            IsMoveAxis = true;
        }

        private void ReadR()
        {
            ReadAsse((byte)52);//Dichiara R
            IsMoveAxis = true;
        }

        private int ContrLabel(string Nome)
        {
            Lbl Lb;

            // Linear search by exact name; returns the first index or -1.
            for (int cnt = 0; cnt < ListLabel.Count; cnt++)
            {
                Lb = ListLabel[cnt];
                if (Lb.Nome == Nome)
                    return cnt;
            }
            return -1;
        }

        private void ReadLabel()
        {
            // The token after the current one is taken as the label name, so a label is one token.
            Index++;
            string NewLbl = Tokens[Index].ToString();

            //Verifica la duplicazione dell'etichetta
            if (ContrLabel(NewLbl) >= 0)
                IsoNs.AddError(Nlinea, "DUPLICATE LABEL", NewLbl); //Etichetta duplicata

            //Inserisce l'etichetta
            Lbl Lb;
            Lb.Nome = NewLbl;
            // The label's address is the offset of the next byte to be written, so a jump to it
            // lands on the code that follows the label.
            Lb.Addr = IsoNs.CodeOut.Count;
            ListLabel.Add(Lb);

            // A special address field is filled only while it is not -1, and only if the label
            // matches its Nome* name. The checks run in a fixed order and the first match returns,
            // so a label fills at most one field.
            if (IsoNs.AddrMstop != -1)
            {
                if (NewLbl == NomeMstop)
                {
                    IsoNs.AddrMstop = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMstartProgram != -1)
            {
                if (NewLbl == NomeMstartProgram)
                {
                    IsoNs.AddrMstartProgram = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMendProgram != -1)
            {
                if (NewLbl == NomeMendProgram)
                {
                    IsoNs.AddrMendProgram = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMgoBlock != -1)
            {
                if (NewLbl == NomeMgoBlock)
                {
                    IsoNs.AddrMgoBlock = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMgoRetrace != -1)
            {
                if (NewLbl == NomeMgoRetrace)
                {
                    IsoNs.AddrMgoRetrace = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMerror != -1)
            {
                if (NewLbl == NomeMerror)
                {
                    IsoNs.AddrMerror = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMpause != -1)
            {
                if (NewLbl == NomeMpause)
                {
                    IsoNs.AddrMpause = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMgoPause != -1)
            {
                if (NewLbl == NomeMgoPause)
                {
                    IsoNs.AddrMgoPause = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMTime != -1)
            {
                if (NewLbl == NomeMtime)
                {
                    IsoNs.AddrMTime = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMInterruptDI != -1)
            {
                if (NewLbl == NomeMDI)
                {
                    IsoNs.AddrMInterruptDI = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrMInterruptDO != -1)
            {
                if (NewLbl == NomeMDO)
                {
                    IsoNs.AddrMInterruptDO = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrM50003 != -1)
            {
                if (NewLbl == NomeM50003)
                {
                    IsoNs.AddrM50003 = Lb.Addr;
                    return;
                }
            }

            if (IsoNs.AddrM50004 != -1)
            {
                if (NewLbl == NomeM50004)
                    IsoNs.AddrM50004 = Lb.Addr;
            }
        }

        private string GetLabel()
        {
            int cnt;
            string strLabel = "";
            // Takes the rest of the line and concatenates its tokens with no separator, so "@"
            // "12" becomes "@12".
            string[] Temp = ReadEsprEob();
            if (Temp == null)
                return null;

            for (cnt = 0; cnt < Temp.Length; cnt++)
            {
                strLabel += Temp[cnt];
            }

            // A numeric label written after '@' is renamed. Example: "@12" becomes "_LBL_N_12",
            // the same name GotoLabel and GosubLabel look for. A non-numeric text after '@' is
            // reported and gives null.
            if (strLabel[0] == '@')
            {
                strLabel = strLabel.Remove(0, 1);
                if (!IsNumeric(strLabel))
                {
                    IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES OR EXPRESSIONS ARE ADMITTED", strLabel); //Dato non numerico
                    return null;
                }
                strLabel = "_LBL_N_" + strLabel;
            }
            return strLabel;
        }
        /// <summary>
        /// Istruzione di goto ad etichetta
        /// </summary>
        private void GotoLabel()
        {
            Index++;
            string strLabel = GetLabel();
            if (strLabel == null)
                return;

            Got _Got;
            _Got.Label = strLabel;
            _Got.AddrLinea = Nlinea;
            IsoNs.CodeOut.Add(GOTO);
            // Taken after the GOTO opcode, so it points at the first of the four operand bytes
            // written next.
            _Got.AddrPcode = IsoNs.CodeOut.Count;
            // A target of "@-1" still writes GOTO and its four zero bytes, but no ListGoto entry
            // is queued for it.
            if (strLabel != "_LBL_N_-1")
                ListGoto.Add(_Got);

            //Indica dove è presente la funzione
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
        }

        /// <summary>
        /// Fine di un loop
        /// </summary>
        private void IstrEndLoop()
        {
            Loop _Loop;
            IList<string> Temp = new List<string>();

            if (ListLoop.Count == 0)
            {
                IsoNs.AddError(Nlinea, "END_LOOP WITHOUT LOOP", "END_LOOP"); //"ENDLOOP",  ma non è stato trovato il loop corrispondente
                return;
            }
            
            // END_LOOP always closes the innermost open LOOP.
            _Loop = ListLoop[ListLoop.Count - 1];

            //Incrementa L'indice del ciclo
            IsoNs.CodeOut.Add(26);//Loop
            ushort A = ushort.Parse(_Loop.Addr);
            Ar16 = BitConverter.GetBytes(A);
            IsoNs.CodeOut.Add(Ar16[0]);
            IsoNs.CodeOut.Add(Ar16[1]);

            //Incrementa l'indice
            double Ee = 1;
            Ar64 = BitConverter.GetBytes(Ee);
            IsoNs.CodeOut.Add(27); //Valore Double
            IsoNs.CodeOut.Add(Ar64[0]);
            IsoNs.CodeOut.Add(Ar64[1]);
            IsoNs.CodeOut.Add(Ar64[2]);
            IsoNs.CodeOut.Add(Ar64[3]);
            IsoNs.CodeOut.Add(Ar64[4]);
            IsoNs.CodeOut.Add(Ar64[5]);
            IsoNs.CodeOut.Add(Ar64[6]);
            IsoNs.CodeOut.Add(Ar64[7]);
            IsoNs.CodeOut.Add(4); //Piu

            //Lettura variabile
            IsoNs.CodeOut.Add(47);//Leggi variabile
            Temp.Add(_Loop.Tipo);
            Temp.Add(_Loop.Addr);
            ConvertBinario(Temp);

            //Scrive il salto
            if (!_Loop.IsPreview)
                IsoNs.CodeOut.Add(66);
            else
                IsoNs.CodeOut.Add(223);
            // The back jump targets AddrInitLoop, so the head test runs again after each
            // increment.
            AddInt32(_Loop.AddrInitLoop);

            //Riscrive l'indirizzo di fine loop
            Ar32 = BitConverter.GetBytes(IsoNs.CodeOut.Count);
            IsoNs.CodeOut[_Loop.AddrEndLoop] = Ar32[0];
            IsoNs.CodeOut[_Loop.AddrEndLoop + 1] = Ar32[1];
            IsoNs.CodeOut[_Loop.AddrEndLoop + 2] = Ar32[2];
            IsoNs.CodeOut[_Loop.AddrEndLoop + 3] = Ar32[3];

            ListLoop.RemoveAt(ListLoop.Count - 1);
        }

        /// <summary>
        /// Nuovo ciclo loop
        /// </summary>
        private void IstrLoop()
        {
            Loop _Loop = new Loop();
            IList<string> Temp = new List<string>();
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return;
            }
            // Forms are "LOOP n" and "LOOP $ name". K is looked for right after the first token,
            // so in the numeric form "LOOP n K" marks a preview loop.
            string Token = Tokens[Index].ToString();
            //Variabile di preview
            _Loop.IsPreview = false;
            if (Index + 1 < Tokens.Count)
            {
                string Token1 = Tokens[Index + 1].ToString();
                if (Token1 == "K")
                {
                    Index++;
                    _Loop.IsPreview = true;
                }
            }

            if (IsNumericInt(Token))
            {
                //Crea indice del ciclo
                string _Name = "$VAR_INT_LOOP_N" + VarLoop.ToString();
                VarLoop++;

                string VType;
                string VAddr;
                ParseFunz.AllocVar(_Name, out VType, out VAddr);
                _Loop.Addr = VAddr;
                _Loop.Tipo = VType;

                //Inizializza il ciclo
                IsoNs.CodeOut.Add(27); //Valore Double
                double TestoDouble = double.Parse(Token);
                Ar64 = BitConverter.GetBytes(TestoDouble);
                IsoNs.CodeOut.Add(Ar64[0]);
                IsoNs.CodeOut.Add(Ar64[1]);
                IsoNs.CodeOut.Add(Ar64[2]);
                IsoNs.CodeOut.Add(Ar64[3]);
                IsoNs.CodeOut.Add(Ar64[4]);
                IsoNs.CodeOut.Add(Ar64[5]);
                IsoNs.CodeOut.Add(Ar64[6]);
                IsoNs.CodeOut.Add(Ar64[7]);

                IsoNs.CodeOut.Add(47);//Leggi variabile
                Temp.Add(VType);
                Temp.Add(VAddr);
                ConvertBinario(Temp);
            }
            else if (Token == "$")
            {
                Index++;
                Token = Tokens[Index].ToString();
                //Ritorna informazioni sulla variabile
                string VType;
                string VAddr;
                ParseFunz.AllocVar(Token, out VType, out VAddr);
                _Loop.Addr = VAddr;
                _Loop.Tipo = VType;
            }
            else
            {
                IsoNs.AddError(Nlinea, "LOOP - ONLY VARIABLES OR NUMBERS ARE ADMITTED", Token);
                return;
            }

            // Recorded before the test opcode, because the END_LOOP back jump must re-run the
            // test.
            _Loop.AddrInitLoop = IsoNs.CodeOut.Count;
            //Controlla indice del ciclo
            IsoNs.CodeOut.Add(26);//Loop
            ushort A = ushort.Parse(_Loop.Addr);
            Ar16 = BitConverter.GetBytes(A);
            IsoNs.CodeOut.Add(Ar16[0]);
            IsoNs.CodeOut.Add(Ar16[1]);

            //Salto se il ciclo è terminato
            IsoNs.CodeOut.Add(65);
            // Points at the four zero bytes after opcode 65 that IstrEndLoop overwrites. The entry
            // is pushed now so inner LOOPs stack above it.
            _Loop.AddrEndLoop = IsoNs.CodeOut.Count;
            ListLoop.Add(_Loop);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
        }

        private void IstrIf()
        {
            //Estrae l'espressione
            Index++;
            // The condition is the rest of the line. It is compiled into Pcode and written before
            // the false jump, opcode 65.
            string[] Temp = ReadEsprEob();
            IList<string> Espress = new List<string>();
            try
            {
                ParseFunz.ReadFunction(Temp);
                Espress = ParseFunz.Pcode;
            }
            catch (Exception Ex)
            {
                //Errore esegzione
                string[] Err = Ex.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
            }

            ConvertBinario(Espress);
            //Scrivi il salto su falso
            IsoNs.CodeOut.Add(65);

            Lif _If;
            // Offset of the four zero bytes that ELSE or END_IF overwrites with the address of the
            // code to run when the condition is false.
            _If.AddrIf = IsoNs.CodeOut.Count;
            _If.AddrElse = -1;
            ListIf.Add(_If);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
        }

        private void IstrElse()
        {
            // Ends the true branch with an unconditional jump, opcode 66, whose operand END_IF
            // overwrites with the address after the block.
            IsoNs.CodeOut.Add(66);//Salta a fine if in ogni caso

            if (ListIf.Count == 0)
            {
                IsoNs.AddError(Nlinea, "ELSE WITHOUT IF", "ELSE"); //ELSE, ma non è stato trovato il IF corrispondente
                return;
            }
                
            Lif _If = ListIf[ListIf.Count - 1];
            _If.AddrElse = IsoNs.CodeOut.Count;
            ListIf[ListIf.Count - 1] = _If;

            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);

            //Inserisce il salto falso qui
            Ar32 = BitConverter.GetBytes(_If.AddrElse + 4);
            IsoNs.CodeOut[_If.AddrIf] = Ar32[0];
            IsoNs.CodeOut[_If.AddrIf + 1] = Ar32[1];
            IsoNs.CodeOut[_If.AddrIf + 2] = Ar32[2];
            IsoNs.CodeOut[_If.AddrIf + 3] = Ar32[3];
        }

        private void IstrEndif()
        {
            if (ListIf.Count == 0)
            {
                IsoNs.AddError(Nlinea, "END_IF WITHOUT IF", "END_IF"); //ENDIF, ma non è stato trovato il IF corrispondente
                return;
            }

            Lif _If = ListIf[ListIf.Count - 1];

            //Inserisce l'indirizzo di uscita dal if
            Ar32 = BitConverter.GetBytes(IsoNs.CodeOut.Count);
            // Without ELSE, the IF's false jump exits to here. With ELSE, the false jump already
            // points to the else branch, and the end of the true branch is the jump that must
            // exit.
            if (_If.AddrElse == -1)
            {
                IsoNs.CodeOut[_If.AddrIf] = Ar32[0];
                IsoNs.CodeOut[_If.AddrIf + 1] = Ar32[1];
                IsoNs.CodeOut[_If.AddrIf + 2] = Ar32[2];
                IsoNs.CodeOut[_If.AddrIf + 3] = Ar32[3];
            }
            else
            {
                IsoNs.CodeOut[_If.AddrElse] = Ar32[0];
                IsoNs.CodeOut[_If.AddrElse + 1] = Ar32[1];
                IsoNs.CodeOut[_If.AddrElse + 2] = Ar32[2];
                IsoNs.CodeOut[_If.AddrElse + 3] = Ar32[3];
            }
            ListIf.RemoveAt(ListIf.Count - 1);
        }

        private void GosubLabel()
        {
            Index++;
            string strLabel = GetLabel();
            if (strLabel == null)
                return;

            Got _Got;
            _Got.Label = strLabel;
            _Got.AddrLinea = Nlinea;
            IsoNs.CodeOut.Add(GOSUB);
            // Unlike GotoLabel, every GOSUB target is queued, including "@-1".
            _Got.AddrPcode = IsoNs.CodeOut.Count;
            ListGoto.Add(_Got);

            //Indica dove è presente la funzione
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
            IsoNs.CodeOut.Add(0);
        }

        private void ReturnGosub()
        {
            IsoNs.CodeOut.Add(58);
        }

        /// <summary>
        /// Salva la posizione del tool
        /// </summary>
        private void SaveT()
        {
            IsoNs.CodeOut.Add(212);
        }

        /// <summary>
        /// Legge un espressione contenuta nelle []
        /// </summary>
        /// <returns>Array contenente un espressione o null se non è il formato corretto</returns>
        private string[] ReadEspr()
        {
            string[] Espr = null;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", ""); //Mancano dei parametri
                return null;
            }
            
            string Token = "";            
            // The caller has already stepped past "[", so the depth starts at 1. Inner brackets
            // are kept in the result, and the loop stops on the matching "]" with Index left on it
            // and that bracket left out. Example: "1 + [ 2 ] ]" gives "1", "+", "[", "2", "]".
            int NParenthesis = 1;
            bool Fine = true;
            while (true)
            {
                #region Controlli
                //Controllo EOB
                if (Index >= Tokens.Count)
                    break;

                Token = Tokens[Index].ToString();

                //Skippa il + iniziale
                if ((Token == "+") && (Fine))
                {
                    Index++;
                    continue;
                }
                Fine = false;

                //Controllo Parentesi Aperte
                if (Token == "[")
                    NParenthesis++;

                //Controllo Fine
                if (Token == "]")
                {
                    NParenthesis--;
                    if (NParenthesis == 0)
                        break;
                }
                #endregion

                Index++;
                
                if (Token == "EOB")
                {
                    IsoNs.AddError(Nlinea, "MISSING END EXPRESSION ']'", Token); //Manca la fine dell'espressione ']'
                    return null;
                }

                if (Espr == null)
                {
                    Espr = new string[1];
                    Espr[0] = Token;
                }
                else
                {
                    // The array grows by one element per token through a copy.
                    string[] Temp = (string[])Espr.Clone();
                    Espr = new string[Espr.Length + 1];
                    Temp.CopyTo(Espr, 0);

                    //Rilevato qualcosa del tipo ]] 
                    //aggiunta variabile a fine di un espressioni contenute in GET
                    if (Token.Contains("]]"))
                    {
                        Token = Token.Replace("]]", "]");
                        Espr[Espr.Length - 1] = Token;
                        Index--;
                        break;
                    }
                    Espr[Espr.Length - 1] = Token;
                }
            }
            //Controllo di Array vuoto
            if (Espr == null)
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati

            return Espr;
        }

        /// <summary>
        /// Legge un espressione fino a fine riga EOB
        /// </summary>
        /// <returns>Array contenente un espressione o null se non è il formato corretto</returns>
        public string[] ReadEsprEob()
        {
            string[] Espr = null;
            string Token;
            while (true)
            {
                //Aggiungi punto e virgola fittizio
                if (Index == Tokens.Count)
                    Tokens.Add("EOB");

                Token = Tokens[Index].ToString();
                if (Token == "EOB")
                {
                    // Stepping back from "EOB" puts Index on the last expression token, so the
                    // caller's next Index++ lands on "EOB". A ";" instead stops with Index on the
                    // ";".
                    Index--;//Lascia a l'indice sull'evento "EOB"
                    break;
                }

                if (Token == ";")
                {
                    break;
                }
                Index++;

                //Prendi argomento
                if (Espr == null)
                {
                    Espr = new string[1];
                    Espr[0] = Token;
                }
                else
                {
                    string[] Temp = (string[])Espr.Clone();
                    Espr = new string[Espr.Length + 1];
                    Temp.CopyTo(Espr, 0);
                    Espr[Espr.Length - 1] = Token;
                }
            }

            //Controllo di Array vuoto
            if (Espr == null)
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Token); //Parametri errati

            return Espr;
        }

        /// <summary>
        /// Controlla se la stringa è di tipo numerico virgola
        /// </summary>
        /// <param name="_S"></param>
        /// <returns></returns>
        private bool IsNumeric(string _S)
        {
            try
            {
                double Value;
                // Accepts only an optional leading sign and a decimal point, read with
                // NewProvider. Whitespace, exponents and group separators make it fail, so "1e3"
                // and " 5" are rejected.
                bool Ins = double.TryParse(_S, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    NewProvider, out Value);
                return Ins;
            }
            catch
            {
                return false;
            }
        }

        private bool IsNumericInt(string _S)
        {
            try
            {
                int Value;
                // Uses the default integer style with the current culture, which also allows
                // surrounding whitespace and a sign.
                bool Ins = int.TryParse(_S, out Value);
                return Ins;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Aggiunge alle etichette e ai goto il nome del file compilato fittizio
        /// in modo da non avere gotoe o funzioni in comune tra gli applicativi
        /// di più file
        /// </summary>
        /// <param name="Temp"></param>
        private void AdaptTokens(string Temp)
        {
            // Rewrites Tokens in place from the start and leaves Index at Tokens.Count, so the
            // normal parse must reset Index afterwards.
            Index = 0;
            while (Index < Tokens.Count)
            {
                // Appends Temp to the token after "@", "GOTO" or "GOSUB". Example: "GOTO" "10"
                // with Temp "_F1" becomes "GOTO" "10_F1".
                if (Tokens[Index].ToString() == "@")
                    Tokens[Index + 1] += Temp;

                if (Tokens[Index].ToString() == "GOTO")
                    Tokens[Index + 1] += Temp;

                if (Tokens[Index].ToString() == "GOSUB")
                    Tokens[Index + 1] += Temp;

                if (Tokens[Index].ToString() == "$")
                {
                    string Token = Tokens[Index + 1].ToString();
                    // Variable names get Temp too, unless they are in GlobalVar or start with '['.
                    if (!ContrGlobalVar(Token))
                    {
                        if (Token[0] != '[')
                            Tokens[Index + 1] += Temp;
                    }
                }
                Index++;
            }
        }

        /// <summary>
        /// Controlla se una variabile è globale
        /// </summary>
        /// <param name="Var"></param>
        /// <returns></returns>
        internal bool ContrGlobalVar(string Var)
        {
            // Linear, exact and case-sensitive comparison against GlobalVar.
            for (int cnt = 0; cnt < GlobalVar.Count; cnt++)
            {
                if (Var == GlobalVar[cnt])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ritorna la quantità di variabili passate in get
        /// </summary>
        /// <param name="Hm"></param>
        /// <returns></returns>
        private int GetNparHm(int Hm)
        {
            // The path is PathFuncHM joined directly to "HM_n.isx", so PathFuncHM must already end
            // with a directory separator. A missing file returns -1.
            string nomeFile = "HM_" + Hm.ToString() + ".isx";
            if (!File.Exists(PathFuncHM + nomeFile))
                return -1;

            StreamReader Ro = new StreamReader(PathFuncHM + nomeFile);
            string Rigo;
            while (true)
            {
                // "EOB" lines before the first other line are skipped. If that first line is not
                // "GET", the result is 0. The first loop pass always returns, so it never really
                // repeats.
                Rigo = Ro.ReadLine();
                // EndOfStream is checked after ReadLine, so reaching the last line returns 0 even
                // if that line was "GET".
                if (Ro.EndOfStream)
                {
                    Ro.Close();
                    return 0;
                }
                if (Rigo == "EOB")
                    continue;
                
                if (Rigo != "GET")
                {
                    Ro.Close();
                    return 0;
                }
                // Counts "$" lines between GET and the next "EOB". Example: the lines EOB, GET, $,
                // a, $, b, EOB give 2. A file that ends before that "EOB" gives 0.
                int cont = 0;
                while (!Ro.EndOfStream)
                {
                    Rigo = Ro.ReadLine();
                    if (Rigo == "EOB")
                    {
                        Ro.Close();
                        return cont;
                    }
                    if (Rigo == "$") cont++;
                }
                Ro.Close();
                return 0;
            }
        }
    }
}
